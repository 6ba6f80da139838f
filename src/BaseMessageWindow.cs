using UnityEngine;

[RequireComponent(typeof(PlayMakerFSM))]
[RequireComponent(typeof(Animation))]
public abstract class BaseMessageWindow : MonoBehaviour
{
	public UILabel title;
	public UILabel message;

	protected PlayMakerFSM fsm;

	/// <summary>
	/// The same id passed to Show must be passed to Hide so the matching black panel is removed.
	/// </summary>
	private string id;

	protected virtual void Awake () {
		fsm = GetComponent<PlayMakerFSM> ();
	}

	public virtual void Open () {
		// The time and the window's own hash give the key, so two windows opened in the same frame
		// keep apart.
		id = Time.time.ToString () + GetHashCode ();

		BlackPanelManager.Instance.Show(id);
		fsm.SendEvent ("Open");
	}

	public virtual void Close () {
		BlackPanelManager.Instance.Hide(id);
		fsm.SendEvent ("Close");
	}
}
