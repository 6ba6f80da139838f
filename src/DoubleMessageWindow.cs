/*
 * Two-button message window: SetInfo fills the title, message and callbacks and opens it, and each
 * click runs its callback if set and then closes.
 */
using UnityEngine;
using System;

public class DoubleMessageWindow : BaseMessageWindow {

	public Action positiveAction;

	public Action negativeAction;

	public UILabel lblPositive;

	public UILabel lblNegative;

	public void SetInfo(string title, string message, Action positive, Action negative) {
		this.title.text = title;
		this.message.text = message;
		this.positiveAction = positive;
		this.negativeAction = negative;
		Open();
	}
	
	/// <summary>
	/// Sets the button labels, then calls the four-argument overload, which opens the window.
	/// </summary>
	public void SetInfo(string title, string message, Action positive, Action negative, string positiveText, string negativeText) {
		lblPositive.text = positiveText;
		lblNegative.text = negativeText;
		SetInfo(title, message, positive, negative);
	}

	public void OnClickLeft() {
		if(positiveAction != null) {
			positiveAction();
		}
		// Close is called after the callback, and also when no callback was given.
		Close();
	}

	public void OnClickRight() {
		if(negativeAction != null) {
			negativeAction();
		}
		Close();
	}
}
