/*
 * Blocks and unblocks touches through a PlayMaker state machine by sending it named events. It
 * also runs a one-shot callback when this object is clicked while the machine is in its
 * DisableTouch state.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(PlayMakerFSM))]
public class TouchManager : SingletonMonoBehaviour<TouchManager> {

	PlayMakerFSM fsm;
	public enum OnTouchedParam{
		WAIT,
		DISABLE,
		ENABLE,
		NONE,
	}
	public Action disableTouchedAction = null;

	protected override void Awake() {
		base.Awake();
		fsm = GetComponent<PlayMakerFSM>();
	}

	/// <summary>
	/// Turns this object's collider off so it no longer takes clicks, and drops any pending
	/// callback.
	/// </summary>
	void SetEnable () {
		disableTouchedAction = null;
		collider.enabled = false;
	}
	void SetDisable () {
		collider.enabled = true;
	}

	/// <summary>
	/// NONE sends no event.
	/// </summary>
	public void TouchedEvent (OnTouchedParam param) {
		switch (param) {
		case OnTouchedParam.WAIT:
			WaitTouchEnable();
			break;
		case OnTouchedParam.DISABLE:
			DisableTouch();
			break;
		case OnTouchedParam.ENABLE:
			SetTouchEnable();
			break;
		}
	}

	void OnClick(){
		// The callback runs at most once, because it is cleared right after it is invoked.
		if (disableTouchedAction != null && fsm.ActiveStateName.Equals("DisableTouch")) {
			disableTouchedAction.Invoke();
			disableTouchedAction = null;
		}

	}

	public void WaitTouchEnable (){
		fsm.SendEvent("WAIT_TOUCH_ENABLE");
	}
	
	public void SetTouchEnable (){
		fsm.SendEvent("SET_TOUCH_ENABLE");
	}
	
	public void DisableTouch (){
		fsm.SendEvent("DISABLE_TOUCH");
	}
}
