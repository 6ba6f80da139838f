/*
 * Shop item button. It shows the set's icon, a gray summary line and the description, and keeps
 * the set for the click handler.
 */
using UnityEngine;

public class UIShopItemButton : CommonButton {

	public UISprite imgIcon;
	public UILabel lblSummury;
	public UILabel lblDetail;
	public MItemSet item;
    public GameObject objSell;
	
	public void SetInfo (MItemSet item) {
		this.item = item;
		imgIcon.spriteName = item.ItemImage;
		string str;
        // A set on sale shows the base price, then the sale price in pink, using NGUI color tags;
        // objSell is optional.
        if (item.IsSell) {
            if (objSell != null)
                objSell.SetActive(true);
            str = string.Format("[606060]{0} ({1}→[-][ff8080]{2}[-][606060]GT)[-]", item.SetName, item.BasePrice, item.SellPrice);
        } else {
            if (objSell != null)
                objSell.SetActive(false);
			// Otherwise only the regular price is shown, in gray.
			str = string.Format("[606060]{0} ({1}GT)[-]", item.SetName, item.Price);
        }
		lblSummury.text = str;
		lblDetail.text = item.SetText;
	}
}
