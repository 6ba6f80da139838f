/*
 * Fills the inherited title and message labels and the item sprite from the present, keeps both
 * callbacks, and opens the window. Either button plays its sound, runs its callback if one was
 * given, and then closes the window.
 */
using UnityEngine;
using System;

/// <summary>
/// Asks before giving the chosen present.
/// </summary>
public class PresentConfirmWindow : BaseMessageWindow {

	public UISprite imgItem;

	private Action positiveAction;
	private Action negativeAction;

	public void SetInfo (TItem present, Action positive, Action negative) {
		imgItem.spriteName = present.Master.ItemImage;
		title.text = present.Master.ItemName;
		// The message names the present and adds the count held, taken from ItemNum.
		message.text = string.Format ("「{0}」をプレゼントしますか？\n所持数：{1}", present.Master.ItemName, present.ItemNum);

		positiveAction = positive;
		negativeAction = negative;

		Open ();
	}

	public void OnClickPositive () {
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (SoundManager.SEPath.CLICK);
		if (positiveAction != null) {
			positiveAction ();
		}
		Close ();
	}

	public void OnClickNegative () {
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (SoundManager.SEPath.CANCEL);
		if (negativeAction != null) {
			negativeAction ();
		}
		Close ();
	}
}
