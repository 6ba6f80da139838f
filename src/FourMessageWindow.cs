/*
 * Message window with a two-by-two grid of buttons, each with its own label and callback. SetInfo
 * fills every label and callback in one call and then opens the window. Each click handler runs
 * its callback if one was given and then closes the window.
 */
using UnityEngine;
using System;

public class FourMessageWindow : BaseMessageWindow {

	public Action aboveLeftAction;

	public Action aboveRightAction;

	public Action bottomLeftAction;

	public Action bottomRightAction;

	public UILabel lblAboveLeft;

	public UILabel lblAboveRight;

	public UILabel lblBottomLeft;

	public UILabel lblBottomRight;

	/// <summary>
	/// Texts and actions come in pairs, in the order above-left, above-right, bottom-left,
	/// bottom-right; a null action still lets that button close the window.
	/// </summary>
	public void SetInfo(string title, string message
					  , string aboveLeftText, Action aboveLeftAction
					  , string aboveRightText, Action aboveRightAction
					  , string bottomLeftText, Action bottomLeftAction
					  , string bottomRightText, Action bottomRightAction) {
		this.title.text = title;
		this.message.text = message;
		lblAboveLeft.text = aboveLeftText;
		lblAboveRight.text = aboveRightText;
		lblBottomLeft.text = bottomLeftText;
		lblBottomRight.text = bottomRightText;
		this.aboveLeftAction = aboveLeftAction;
		this.aboveRightAction = aboveRightAction;
		this.bottomLeftAction = bottomLeftAction;
		this.bottomRightAction = bottomRightAction;
		Open();
	}

	public void OnClickAboveLeft() {
		if(aboveLeftAction != null) {
			aboveLeftAction();
		}
		// The callback runs before Close is called, and Close still runs when the action is null.
		Close();
	}

	public void OnClickAboveRight() {
		if(aboveRightAction != null) {
			aboveRightAction();
		}
		Close();
	}

	public void OnClickBottomLeft() {
		if(bottomLeftAction != null) {
			bottomLeftAction();
		}
		Close();
	}

	public void OnClickBottomRight() {
		if(bottomRightAction != null) {
			bottomRightAction();
		}
		Close();
	}
}
