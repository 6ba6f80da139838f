/*
 * Two-button message dialog with an extra sub-message line. The left button runs the positive
 * callback and the right button the negative one, then the window closes.
 */
using UnityEngine;

public class SubMessageWindow : BaseMessageWindow {

	public System.Action positiveAction;
	public System.Action negativeAction;

	public UILabel lblPositive;
	public UILabel lblNegative;
	public UILabel lblSubMessage;

	/// <summary>
	/// title and message are label fields of the base window; the dialog opens only after all
	/// labels and callbacks are set.
	/// </summary>
	public void SetInfo (string title, string message, string subMessage, System.Action positive, System.Action negative) {
		this.title.text = title;
		this.message.text = message;
		this.lblSubMessage.text = subMessage;

		this.positiveAction = positive;
		this.negativeAction = negative;

		this.Open ();
	}

	/// <summary>
	/// Sets custom button captions and then uses the basic overload.
	/// </summary>
	public void SetInfo (string title, string message, string subMessage, System.Action positive, System.Action negative, string positiveText, string negativeText) {
		lblPositive.text = positiveText;
		lblNegative.text = negativeText;
		SetInfo (title, message, subMessage, positive, negative);
	}

	public void OnClickLeft () {
		// Left is positive; either callback may be null.
		if (positiveAction != null) {
			positiveAction ();
		}

		Close ();
	}

	public void OnClickRight () {
		if (negativeAction != null) {
			negativeAction ();
		}

		Close ();
	}
}
