/*
 * Shows a texture loaded from a path in a message window. A tap on the image runs the close
 * callback and closes the window; a tap outside it does so only when a callback for outside taps
 * was given.
 */
using UnityEngine;
using System;

public class TextureWindow : BaseMessageWindow {

	public UITexture image;
	public Action onClosedAction;
	public Action onOtherTapAction;

	public void SetInfo (string path,Action onClosedAction, Action onOtherTapAction = null){
		this.onClosedAction = onClosedAction;
		this.onOtherTapAction = onOtherTapAction;
		SingletonMonoBehaviour<TextureManager>.Instance.Load (path, delegate(Texture2D obj) {
			image.mainTexture = obj;
		}); 	
		Open ();
	}
	public void OnClickTexture (){
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (SoundManager.SEPath.CLICK);
		if (onClosedAction != null) {
			onClosedAction();
		}
		Close ();
	}
	public void OnClickOtherZone (){
		// With no onOtherTapAction, a tap outside the image plays no sound and leaves the window
		// open.
		if (onOtherTapAction != null) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (SoundManager.SEPath.CANCEL);
			onOtherTapAction ();
			Close ();
		}
	}
}
