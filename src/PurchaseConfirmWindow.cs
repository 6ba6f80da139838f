using UnityEngine;
using System;

/// <summary>
/// Asks before buying one GT product. Yes readies PurchaseManager (touch off, its panel shown) and
/// runs the positive action, which moves PurchaseManager on to the store.
/// </summary>
public class PurchaseConfirmWindow : BaseMessageWindow {

	public UILabel lblPrice;

	private Action positiveAction;
	private Action negativeAction;

	public void SetInfo (MPurchaseItems item, Action positive, Action negative) {
		title.text = item.ProductName;
		message.text = item.Desc;
		lblPrice.text = string.Format ("￥{0}", item.Price);

		positiveAction = positive;
		negativeAction = negative;

		Open ();
	}

	/// <summary>
	/// PurchaseManager is only readied while it waits in Ready, so a refused purchase cannot leave
	/// touch disabled.
	/// </summary>
	public void OnClickPositive () {
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (SoundManager.SEPath.CLICK);
		if (SingletonMonoBehaviour<PurchaseManager>.Instance.IsReady) {
			SingletonMonoBehaviour<PurchaseManager>.Instance.ConnectReady ();
		}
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
