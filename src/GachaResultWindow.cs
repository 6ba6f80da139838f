/*
 * Fills a pooled result list in a fixed order (the cut first, then each item of every set, then
 * gacha points), lays out the grid and opens the window. Closing it runs the stored callback
 * first.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaResultWindow : BaseMessageWindow {

	private System.Action action;
	public UIGrid grid;
	public GameObject prefab;

	/// <summary>
	/// Pool of row components under the grid, indexed by position. Example: a cut, two sets of
	/// three values and points fill indices 0 to 7.
	/// </summary>
	private List<UIGachaResultItem> list = new List<UIGachaResultItem> ();

	public void SetInfo (System.Action action, MCut cut, List<MItemSet> sets, int gachaPoint) {
		this.action = action;

		int index = 0;

		// カットを追加
		if (cut != null) {
			UIGachaResultItem uiCut = GetUIButton (index);
			uiCut.SetInfo (cut);
			index++;
		}

		// アイテムを追加
		if (sets != null) {
			foreach (MItemSet set in sets) {
				foreach (MItemSetValue item in set.ItemSetValue) {
					UIGachaResultItem uiItem = GetUIButton (index);
					uiItem.SetInfo (item.ItemMaster, item.ItemNum);
					index++;
				}
			}
		}

		// ガチャポイント
		if (gachaPoint > 0) {
			// Points take the slot after the last item and only appear when above zero.
			UIGachaResultItem uiPoint = GetUIButton (index);
			uiPoint.SetInfo (gachaPoint);
		}

		// Rows are placed in the grid only after all of them are filled.
		grid.Reposition ();

		Open ();
	}

	public void OnClickButton () {
		// SE
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (SoundManager.SEPath.CLICK);
		// The callback runs after touch handling is reset and before the window closes.
		SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable ();
		if (action != null) {
			action ();
		}
		Close ();
	}

	private UIGachaResultItem GetUIButton (int index) {
		// Reuses an existing row when there is one; otherwise instantiates the prefab under the
		// grid and appends it, so indices must be requested in ascending order.
		if (index < list.Count) {
			return list [index];
		} else {
			GameObject obj = NGUITools.AddChild (grid.gameObject, prefab);
			UIGachaResultItem item = obj.GetComponent<UIGachaResultItem> ();
			list.Add (item);
			return item;
		}
	}
}
