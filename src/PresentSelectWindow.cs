/*
 * Shows one button per present held with a count above zero, each set to report its tap back to
 * this window. The tapped button is passed by SendMessage to the target under the method name
 * SetInfo received, and the window then closes. Buttons are created on demand and kept, so each
 * reopening reuses them.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lists the presents the player holds. A tap sends the target the chosen UIPresentButton and
/// closes the window.
/// </summary>
public class PresentSelectWindow : BaseMessageWindow {

	public UIGrid grid;
	/// <summary>One row per present; the prefab carries a UIPresentButton.</summary>
	public GameObject prefab;

	private GameObject target;
	private string messageName;

	private List<UIPresentButton> buttons = new List<UIPresentButton> ();

	public void SetInfo (GameObject target, string message) {
		this.target = target;
		this.messageName = message;

		List<TItem> items = SingletonMonoBehaviour<UserDataManager>.Instance.Items.FindAll (obj => obj.ItemNum > 0 && obj.Master.ItemType == "present");

		// Runs to the longer of the two lists. With 3 presents and 5 kept buttons, buttons 0 to 2
		// are filled and shown, and 3 and 4 are hidden.
		for (int i = 0; i < items.Count || i < buttons.Count; i++) {
			UIPresentButton btn = GetButton (i);
			if (i < items.Count) {
				btn.SetInfo (items [i]);
				btn.SetMessage (gameObject, "OnClickPresentButton");
				btn.gameObject.SetActive (true);
			} else {
				btn.gameObject.SetActive (false);
			}
		}
		grid.Reposition ();

		Open ();
	}

	private void OnClickPresentButton (UIPresentButton btn) {
		target.SendMessage (messageName, btn);
		Close ();
	}

	public void OnClickNegative () {
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (SoundManager.SEPath.CANCEL);
		Close ();
	}

	private UIPresentButton GetButton (int index) {
		if (index < buttons.Count) {
			return buttons [index];
		}
		// A new row is added only when the index passes the kept buttons, so indexes must be asked
		// for in order.
		GameObject obj = NGUITools.AddChild (grid.gameObject, prefab);
		UIPresentButton btn = obj.GetComponent<UIPresentButton> ();
		buttons.Add (btn);
		return btn;
	}
}
