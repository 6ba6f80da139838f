/*
 * Three-button dialog. SetInfo fills in the title, the message and the button labels, stores one
 * callback per button and opens the window. Each click handler runs its callback if one is set and
 * then closes the window.
 */
using UnityEngine;
using System;

public class TripleMessageWindow : BaseMessageWindow {

	public Action leftAction = null;
	public Action rightAction = null;
	public Action centerAction = null;

	public UILabel lblLeft;
	public UILabel lblRight;
	public UILabel lblCenter;

	public void SetInfo (string title,string message,string leftText,Action leftAction, string rightText ,Action rightAction,string centeText,Action centerAction) {
		this.title.text = title;
		this.message.text = message;
		lblLeft.text = leftText;
		lblRight.text = rightText;
		lblCenter.text = centeText;

		this.leftAction = leftAction;
		this.rightAction = rightAction;
		this.centerAction = centerAction;
		Open();
	}
	
	/// <summary>
	/// Close runs even when the action is null, so a button without a callback still dismisses the
	/// dialog.
	/// </summary>
	public void OnClickLeft (){
		if (leftAction != null) {
			leftAction();
		}
		Close ();
	}

	public void OnClickRight (){
		if (rightAction != null) {
			rightAction();
		}
		Close ();
	}
	
	public void OnClickCenter (){
		if (centerAction != null) {
			centerAction();
		}
		Close ();
	}
}
