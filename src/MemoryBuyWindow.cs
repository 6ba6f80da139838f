using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Lists the priced item sets made only of memory items. Picking one hands it to the caller, which
/// checks the price and limits and asks again with ShopItemBuyWindow.
/// </summary>
public class MemoryBuyWindow : BaseMessageWindow {

	public UIShopItemPage page;

	private Action<MItemSet> selectAction;
	private Action cancelAction;

	public void SetInfo (Action<MItemSet> onSelect, Action onCancel) {
		selectAction = onSelect;
		cancelAction = onCancel;

		// An empty set also counts as all memory, so sets without items are left out here.
		List<MItemSet> sets = MItemSet.FindItemSetByType (MItem.ItemTypeValue.memory).FindAll (obj => obj.Price > 0 && obj.ItemSetValue.Count > 0);
		page.SetMessage (gameObject, "OnClickItemButton");
		page.SetInfo (sets);

		Open ();
	}

	/// <summary>
	/// The button plays its own sound. The action runs before Close.
	/// </summary>
	private void OnClickItemButton (UIShopItemButton btn) {
		if (selectAction != null) {
			selectAction (btn.item);
		}
		Close ();
	}

	public void OnClickNegative () {
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (SoundManager.SEPath.CANCEL);
		if (cancelAction != null) {
			cancelAction ();
		}
		Close ();
	}
}
