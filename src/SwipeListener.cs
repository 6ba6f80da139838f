/*
 * Adds up drag movement along one axis and, when the press is released, reports a swipe to the
 * callback if the total reached fire; true means the swipe went in the positive direction.
 */
using UnityEngine;
using System;
[RequireComponent(typeof(BoxCollider))]
public class SwipeListener : MonoBehaviour {

	public enum Direction{
		HORIZONTAL,
		VERTICAL
	}
	public Direction direction;
	Action<bool> action;
	public void SetInfo (Action<bool> action,Direction direction){
		this.action = action;
		this.direction = direction;
	}
	float moved = 0;
	public float fire = 5f;
	void OnDrag (Vector2 delta){
		float d = (direction == Direction.HORIZONTAL)?delta.x:delta.y;
		// A drag step of 1 or less resets the total, so a slow drag never fires.
		if (Mathf.Abs(d) <= 1f) {
			moved = 0;
		} else {
			moved += d;
		}
	}
	void OnPress (bool isDown){
		if (!isDown && Mathf.Abs(moved) >= fire) {
			action (moved>0);
			
		}
		moved = 0;
	}
	
	
	
	
}
