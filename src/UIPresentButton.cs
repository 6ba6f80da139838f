/*
 * A button for one present item: SetInfo keeps the TItem and shows its sprite, its name and the
 * number held.
 */
using UnityEngine;

public class UIPresentButton : CommonButton
{
    public TItem item;
    public UISprite imgItem;
    public UILabel lblName;
    public UILabel lblNum;

    public void SetInfo(TItem item)
    {
        this.item = item;

        imgItem.spriteName = item.Master.ItemImage;
        lblName.text = item.Master.ItemName;
        lblNum.text = item.ItemNum.ToString();
    }
}
