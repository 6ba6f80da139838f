using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Lists the store's GT products that are in their sale period. Tapping one tells the target,
/// whose receiver opens PurchaseManager's confirm window for that product.
/// </summary>
public class PurchaseItemWindow : BaseMessageWindow {

	public UIGrid grid;
	/// <summary>One row per product; the prefab carries a CommonTextButton.</summary>
	public GameObject prefab;

	public Action onCancelAction;

	private GameObject target;
	private string messageName;

	private List<MPurchaseItems> items = new List<MPurchaseItems> ();
	private List<CommonTextButton> rows = new List<CommonTextButton> ();

	public void SetInfo (GameObject target, string message) {
		this.target = target;
		this.messageName = message;

		items = MPurchaseItems.FindAll (obj => obj.IsAndroid && obj.IsPeriod);

		// Rows left over from a longer list are hidden, not destroyed.
		for (int i = 0; i < items.Count || i < rows.Count; i++) {
			CommonTextButton row = GetRow (i);
			if (i < items.Count) {
				row.textLabel.text = string.Format ("{0}\n￥{1}", items [i].ProductName, items [i].Price);
				row.SetMessage (gameObject, "OnClickItemButton");
				row.gameObject.SetActive (true);
			} else {
				row.gameObject.SetActive (false);
			}
		}
		grid.Reposition ();

		Open ();
	}

	private void OnClickItemButton (CommonButton btn) {
		int index = rows.IndexOf (btn as CommonTextButton);
		if (index < 0 || index >= items.Count) {
			return;
		}
		MPurchaseItems item = items [index];
		if (target != null) {
			target.SendMessage (messageName, item, SendMessageOptions.DontRequireReceiver);
		}
		Close ();
	}

	public void OnClickNegative () {
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (SoundManager.SEPath.CANCEL);
		if (onCancelAction != null) {
			onCancelAction ();
		}
		Close ();
	}

	private CommonTextButton GetRow (int index) {
		if (index < rows.Count) {
			return rows [index];
		}
		GameObject obj = NGUITools.AddChild (grid.gameObject, prefab);
		CommonTextButton row = obj.GetComponent<CommonTextButton> ();
		rows.Add (row);
		return row;
	}
}
