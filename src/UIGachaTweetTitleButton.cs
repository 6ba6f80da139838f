/*
 * Loads the white tweet title texture asynchronously each time the button is enabled.
 */
using UnityEngine;

public class UIGachaTweetTitleButton : CommonButton {

	public UITexture imgText;

	protected override void OnEnable () {
		base.OnEnable ();
		SingletonMonoBehaviour<TextureManager>.Instance.LoadShop ("gacha_title_tweet_w", (Texture2D tex) => {
			imgText.mainTexture = tex;
		});
	}
}
