/*
 * Confirmation dialog for one item set: it shows the icon, name, price in GT and description, then
 * passes the set to the confirm callback or calls the cancel callback before closing.
 */
using UnityEngine;

public class ShopItemBuyWindow : BaseMessageWindow {

	public System.Action<MItemSet> positiveAction;
	public System.Action negativeAction;

	public UISprite imgIcon;
	public UILabel lblSummary;
	public UILabel lblDetail;

	/// <summary>
	/// Kept so the confirm callback receives the same set that was displayed.
	/// </summary>
	private MItemSet item;

	public void SetInfo (MItemSet item, System.Action<MItemSet> positive, System.Action negative) {
		this.item = item;
		imgIcon.spriteName = item.ItemImage;
		lblSummary.text = string.Format ("{0} ({1}GT)", item.SetName, item.Price);
		lblDetail.text = item.SetText;

		this.positiveAction = positive;
		this.negativeAction = negative;

		this.Open ();
	}

	public void OnClickPositive () {
		// Confirm and cancel play different sound effects; both callbacks are optional.
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (SoundManager.SEPath.CLICK);

		if (positiveAction != null) {
			positiveAction (item);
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
