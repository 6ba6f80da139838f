/*
 * Two buttons act as a toggle. The left one sets State true and the right one false. The selected
 * side is drawn fully opaque and the other at half alpha, and each change goes to the caller's
 * callback.
 */
using UnityEngine;
using System;

public class UIConfigCategoryButton : MonoBehaviour
{
	public UILabel lblCategory;
	public CommonButton leftButton;
	public CommonButton rightButton;
	
	UIWidget leftWidget;
	UIWidget rightWidget;
	
	Action<bool> onClickAction;
	
	bool state;
	
	bool State {
		get {
			return state;
		}
		// Fires the callback even when the value is unchanged.
		set {
			state = value;
			if(value)
			{
				leftWidget.alpha = 1f;
				rightWidget.alpha = 0.5f;
			}
			else
			{
				leftWidget.alpha = 0.5f;
				rightWidget.alpha = 1f;
			}
			
			if(onClickAction != null) onClickAction(value);
		}
	}
	
	void Awake(){
		leftButton.SetMessage(gameObject, "OnClickLeft");
		rightButton.SetMessage(gameObject, "OnClickRight");
		
		leftWidget = leftButton.container.GetComponent<UIWidget>();
		rightWidget = rightButton.container.GetComponent<UIWidget>();
	}
	
	/// <summary>
	/// State is set before the new callback is stored, so the initial value does not reach it;
	/// Awake must have run so the widgets exist.
	/// </summary>
	public void SetInfo(string category, bool state, Action<bool> onClickAction){
		lblCategory.text = category;
		
		State = state;
		this.onClickAction = onClickAction;
	}
	
	void OnClickLeft(){ State = true; }
	void OnClickRight(){ State = false; }
}
