/*
 * One row of the gacha result list. Each overload shows the sprite and hides the texture, then
 * sets the icon and caption for a cut, an item set, a counted item or gacha points.
 */
using UnityEngine;

public class UIGachaResultItem : MonoBehaviour {

	public UITexture imgTexture;
	public UISprite imgSprite;
	public UILabel lblName;

	public void SetInfo (MCut cut) {
		imgSprite.gameObject.SetActive (true);
		imgTexture.gameObject.SetActive (false);
		// The icon depends only on whether the cut is normal; the caption puts the situation name
		// above the cut name.
		imgSprite.spriteName = cut.IsNormal ? "get_normal" : "get_special";
		lblName.text = string.Format ("{0}\nカット「{1}」", cut.Situation.SituationName, cut.CutName);
	}

	public void SetInfo (MItemSet set) {
		imgTexture.gameObject.SetActive (false);
		imgSprite.gameObject.SetActive (true);
		imgSprite.spriteName = set.ItemImage;
		lblName.text = set.SetName;
	}

	public void SetInfo (MItem item, int num) {
		imgTexture.gameObject.SetActive (false);
		imgSprite.gameObject.SetActive (true);
		string imageName = item.ItemImage;
		if (item.IsItemType (MItem.ItemTypeValue.memory)) {
			// Memory items use a numbered sprite: num 3 gives the suffix "_03".
			imageName += string.Format ("_{0:D2}", num);
		}
		imgSprite.spriteName = imageName;

		string value = item.ItemName;
		// A count suffix appears only for more than one item.
		if (num > 1) {
			value += string.Format ("({0}個)", num);
		}
		lblName.text = value;
	}

	public void SetInfo (int gachaPoint) {
		imgTexture.gameObject.SetActive (false);
		imgSprite.gameObject.SetActive (true);
		imgSprite.spriteName = "item_gachapoint";
		lblName.text = string.Format ("ガチャポイント：{0}", gachaPoint);
	}
}
