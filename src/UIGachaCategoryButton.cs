/*
 * Gacha list button: applies the gacha's background and head sprites, loads the white title
 * texture asynchronously, and shows the needed points and description. The gacha is kept on the
 * button for click handling.
 */
using UnityEngine;

public class UIGachaCategoryButton : CommonButton {

	public UISprite imgBackground;
	public UISprite imgHead;
	public UITexture imgTitle;
	public UILabel lblValue;
	public UILabel lblPoint;

	public MGacha gacha;

	public void SetInfo (MGacha gacha) {
		this.gacha = gacha;

		imgBackground.spriteName = gacha.LineColor;
		imgHead.spriteName = gacha.BrockColor;
		
		// The title texture is applied whenever the load completes.
		SingletonMonoBehaviour<TextureManager>.Instance.LoadShop (gacha.GetTitle (MGacha.GachaTitleColor.w), (Texture2D tex) => {
			imgTitle.mainTexture = tex;
		});

		lblPoint.text = gacha.NeedPointString;
		lblValue.text = gacha.GachaText;
	}
}
