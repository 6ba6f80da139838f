/*
 * Category tab button. It maps the category number to a caption, a line sprite and the matching
 * panel color, then makes that sprite the button's normal state.
 */
using UnityEngine;

public class UIGachaCategorySelectButton : CommonButton {

	public int category;
	
	public UILabel lblTitle;
	public UISprite imgSprite;
	
	private static readonly string SPECIAL_SPRITE = "color_pink_line";
	private static readonly string NORMAL_SPRITE = "color_blue_line";
	private static readonly string OTHER_SPRITE = "color_green_line";

	public void SetInfo (int category) {
		this.category = category;

		// Like the panel, any number other than 1 or 2 is styled as items.
		switch (category) {
		case (int)UIGachaCategory.Category.SPECIAL_GACHA:
			lblTitle.text = "スペシャル";
			imgSprite.spriteName = SPECIAL_SPRITE;
			lblTitle.color = UIGachaCategory.SPECIAL_COLOR;
			break;
		case (int)UIGachaCategory.Category.NORMAL_GACHA:
			lblTitle.text = "ノーマル";
			imgSprite.spriteName = NORMAL_SPRITE;
			lblTitle.color = UIGachaCategory.NORMAL_COLOR;
			break;
		default:
			lblTitle.text = "アイテム";
			imgSprite.spriteName = OTHER_SPRITE;
			lblTitle.color = UIGachaCategory.OTHER_COLOR;
			break;
		}

		// Copies the chosen sprite into the button so its normal state keeps the category line.
		button.normalSprite = imgSprite.spriteName;

	}
}
