/*
 * Adds a text label to CommonButton; SetInfo sets the text and the message receiver.
 */
using UnityEngine;

public class CommonTextButton : CommonButton {
	public UILabel textLabel;

	private void SetInfo(GameObject controller, string message, string text) {
		textLabel.text = text;
		SetMessage(controller, message);
	}
}
