/*
 * A button that on click hands the touch to TouchManager, plays a sound effect, optionally plays a
 * push animation, then sends a message to a receiver object. It can also slide its container in
 * from a screen edge with iTween, or out with a named animation. Awake expects button to be
 * assigned, and SlideIn and SlideOut expect container to be set.
 */
using UnityEngine;

/// <summary>
/// イージング機能の付いた汎用ボタンクラス
/// </summary>
public class CommonButton : MonoBehaviour {
	public Direction direction;
	public GameObject container;	// イージング対象のオブジェクト
	public UIButton button;
	public GameObject controller;	// メッセージのレシーバ
	public string message;
	public SoundManager.SEPath touchedSE;
	/// <summary>
	/// Passed unchanged to TouchManager.TouchedEvent on every click.
	/// </summary>
	public TouchManager.OnTouchedParam onTouchedParam;
	/// <summary>
	/// ON plays the "button_push" animation on container.
	/// </summary>
	public PushAnim onPushAnimation;

	public enum Direction
	{
		LEFT,
		RIGHT,
		BOTTOM,
		TOP,
	}

	public enum OnTouched
	{
		WAIT,		// タッチイベントのwait/resumeを行う
		DISABLE,	// お手軽ボタン（ダブルクリックの抑制のみに使用します）
	}

	public enum PushAnim
	{
		ON,
		OFF,
	}

	protected virtual void Awake() {
		// ClickAnimationを反応させないために2つの状態を
		// DefaultColorと同じにしておく
		button.hover = button.defaultColor;
		button.pressed = button.defaultColor;

		// ボタンのclickイベントを登録
		button.onClick.Add(new EventDelegate(this, "OnClick"));
	}

	protected virtual void OnEnable() {
		// ボタンの状態をリセット
		container.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// このボタンが持つメッセージの送り先を設定します。
	/// </summary>
	/// <param name="controller"></param>
	/// <param name="message"></param>
	public void SetMessage(GameObject controller, string message) {
		this.controller = controller;
		this.message = message;
	}

	/// <summary>
	/// タッチ時の処理
	/// </summary>
	private void OnClick()
	{
		// TouchManagerにタッチの処理を任せる
		TouchManager.Instance.TouchedEvent(onTouchedParam);

		SoundManager.Instance.PlaySE(touchedSE);

		if(onPushAnimation == PushAnim.ON) {
			container.animation.Play("button_push");
		}
		
		// レシーバにメッセージを送る
		if(controller != null) {
			// The button passes itself as the argument, so one receiver can tell which button sent
			// the message; nothing is sent when controller is null.
			controller.SendMessage(message, this);
		}
	}

	/// <summary>
	/// ボタンの横幅を設定する
	/// </summary>
	public void SetWidth(int width) {
		button.GetComponent<UISprite>().width = width;
	}

	/// <summary>
	/// ボタンの横幅を取得する
	/// </summary>
	/// <returns>The width.</returns>
	public int GetWidth() {
		UISprite sprite = button.GetComponent<UISprite>();
		if(sprite == null) {
			// Falls back to UITexture when there is no UISprite; GetHeight and SetWidth have no
			// such fallback.
			return button.GetComponent<UITexture>().width;
		}
		return sprite.width;
	}

	/// <summary>
	/// ボタンの縦幅を取得する
	/// </summary>
	/// <returns>The height.</returns>
	public int GetHeight() {
		return button.GetComponent<UISprite>().height;
	}

	/// <summary>
	/// ポジションの位置へスライドインさせる
	/// </summary>
	public void SlideIn() {
		float x = 0.0f;
		float y = 0.0f;
		switch(direction) {
		case Direction.LEFT:
			// Integer division: screen width 1080 and button width 201 give x = -(1080 + 100) =
			// -1180, placing the button left of the view.
			x = -(Screen.width + GetWidth() / 2);
			break;
		case Direction.RIGHT:
			x = Screen.width + GetWidth() / 2;
			break;
		case Direction.BOTTOM:
			y = -(Screen.height + GetHeight() / 2);
			break;
		case Direction.TOP:
			y = Screen.height + GetHeight() / 2;
			break;
		}

		// Both x and y are overwritten, so the axis not chosen starts at 0.
		Vector3 pos = container.transform.localPosition;
		pos.x = x;
		pos.y = y;
		container.transform.localPosition = pos;

		// Tweens to local (0, 0) over 0.5 seconds, so the container's local origin is the resting
		// position.
		iTween.MoveTo(container, iTween.Hash("x", 0, "y", 0, "islocal", true, "time", 0.5f));
	}

	/// <summary>
	/// スライドアウトする
	/// </summary>
	public void SlideOut() {
		string animationName = string.Empty;
		// Only LEFT and RIGHT have slide-out animations; for BOTTOM or TOP nothing plays.
		switch(direction) {
		case Direction.LEFT:
			animationName = "slide_out_left";
			break;
		case Direction.RIGHT:
			animationName = "slide_out_right";
			break;
		}
		
		if(!string.IsNullOrEmpty(animationName)) {
			container.animation.Play(animationName);
		}
	}
}
