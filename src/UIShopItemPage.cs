/*
 * One page of the item shop. It fills a pooled set of item buttons from the given sets, hides
 * leftover buttons, and forwards taps to the controller and message name given by SetMessage.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIShopItemPage : MonoBehaviour {

	public GameObject prefab;
	public UIGrid grid;

	private GameObject controller;
	private string message;
	
	private List<UIShopItemButton> uiList = new List<UIShopItemButton> ();
	
	/// <summary>
	/// Must be called before any tap, since the relay reads these fields.
	/// </summary>
	public void SetMessage (GameObject controller, string message) {
		this.controller = controller;
		this.message = message;
	}

	public void SetInfo (MItemSet[] infos) {
		// Runs to the larger of the data and pool counts. Example: a pool of 4 and 1 set shows
		// button 0 and hides buttons 1 to 3.
		for (int i = 0; i < infos.Length || i < uiList.Count; i++) {
			UIShopItemButton uiItem = GetUIButton (i);
			if (i < infos.Length) {
				uiItem.SetInfo (infos [i]);
				uiItem.gameObject.SetActive (true);
				uiItem.SetMessage (this.gameObject, "OnClickItemButton");
			} else {
				uiItem.gameObject.SetActive (false);
			}
		}
		
		grid.Reposition ();
	}

	public void SetInfo (List<MItemSet> infos) {
		SetInfo (infos.ToArray ());
	}

	private void OnClickItemButton (UIShopItemButton btn) {
		// The tapped button itself is passed to the controller's method by SendMessage.
		controller.SendMessage (message, btn);
	}

	private UIShopItemButton GetUIButton (int index) {
		// Creates a new button from the prefab only when the index is past the pool, so indices
		// must rise one at a time.
		if (index < uiList.Count) {
			return uiList [index];
		} else {
			GameObject obj = NGUITools.AddChild (grid.gameObject, prefab);
			UIShopItemButton btn = obj.GetComponent<UIShopItemButton> ();
			uiList.Add (btn);
			return btn;
		}
	}
}
