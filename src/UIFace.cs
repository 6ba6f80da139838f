using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// The model's face in a bubble, showing how she feels about what just happened. It pops open,
/// stays until Close, then shrinks away and removes itself.
/// </summary>
public class UIFace : MonoBehaviour
{
	/// <summary>
	/// The face sprite is "face_" + the character's image name + "_" + the state in lower case.
	/// </summary>
	public enum State
	{
		NORMAL,
		NICE,
		BAD,
		ANGRY,
	}

	public UISprite imgFace;

	private static readonly float TIME = 0.2f;

	private bool isOpen;

	private bool isClosed;

	private Action onClosed;

	/// <summary>
	/// True once it has popped open, until Close.
	/// </summary>
	public bool IsOpen {
		get { return isOpen; }
	}

	public void Open(MCharacter character, State state, Action onOpened, Action onClosed)
	{
		this.onClosed = onClosed;
		imgFace.spriteName = "face_" + character.CharacterImage + "_" + state.ToString().ToLower();
		transform.localScale = Vector3.zero;
		iTween.ScaleTo(gameObject, iTween.Hash("x", 1f, "y", 1f, "time", TIME));
		StartCoroutine(InnerOpen(onOpened));
	}

	private IEnumerator InnerOpen(Action onOpened)
	{
		yield return new WaitForSeconds(TIME);
		// A Close while it pops open wins.
		if (isClosed) {
			yield break;
		}
		isOpen = true;
		if (onOpened != null) {
			onOpened();
		}
	}

	public void Close()
	{
		if (isClosed) {
			return;
		}
		isOpen = false;
		isClosed = true;
		iTween.ScaleTo(gameObject, iTween.Hash("x", 0f, "y", 0f, "time", TIME));
		StartCoroutine(InnerClose());
	}

	private IEnumerator InnerClose()
	{
		yield return new WaitForSeconds(TIME);
		if (onClosed != null) {
			onClosed();
		}
		Destroy(gameObject);
	}
}
