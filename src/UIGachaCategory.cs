/*
 * Fills one gacha category panel. It picks a title, colors and a note from the category number,
 * then lists the names of the item sets referenced by the category's gacha items, one per line.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIGachaCategory : MonoBehaviour {
    public enum Category {
        SPECIAL_GACHA = 1,
        NORMAL_GACHA = 2,
        ITEM = 3,
    }

	/// <summary>
	/// Shared with the category select buttons so that tabs and panels use matching colors.
	/// </summary>
	public static readonly Color SPECIAL_COLOR = new Color (1f, 0.5f, 0.5f);
	public static readonly Color NORMAL_COLOR = new Color (0f, 0f, 1f);
	public static readonly Color OTHER_COLOR = new Color (  0 / 255f,  255 / 255f,   0 / 255f);
	
	public UIScrollView scroll;
	public UISprite imgLine;
	public UILabel lblTitle;
	public UILabel lblValue;
	public UILabel lblSub;

    public void SetInfo (List<MGachaItem> gachaItem, int category) {
		// Only SPECIAL and NORMAL have their own case; ITEM and any unknown number fall to the
		// default item styling.
		switch (category) {
		case (int)Category.SPECIAL_GACHA:
			lblTitle.text = "スペシャルカット";
			imgLine.color = SPECIAL_COLOR;
			lblTitle.color = SPECIAL_COLOR;
			lblSub.text = "※出現率は全カット同じです";
			break;
		case (int)Category.NORMAL_GACHA:
			lblTitle.text = "ノーマルカット";
			imgLine.color = NORMAL_COLOR;
			lblTitle.color = NORMAL_COLOR;
			lblSub.text = "※出現率は全カット同じです";
			break;
		default:
			lblTitle.text = "アイテム";
			imgLine.color = OTHER_COLOR;
			lblTitle.color = OTHER_COLOR;
			lblSub.text = "※出現率は全セット同じです";
			break;
		}
				
		List<int> item_set_ids = new List<int> ();
		foreach (MGachaItem item in gachaItem) {
			item_set_ids.Add (item.ItemSetId);
		}

		// Each set appears once even if several gacha items point to it, in the order FindAll
		// returns them.
		List<MItemSet> sets = MItemSet.FindAll (obj => item_set_ids.Contains (obj.Id));

		string result_text = string.Empty;
		// Newlines go only between names, so there is no trailing blank line; an empty list leaves
		// the label empty.
		for (int i = 0; i < sets.Count; i++) {
			result_text += sets [i].SetName;
			if (i + 1 < sets.Count) {
				result_text += "\n";
			}
		}

		lblValue.text = result_text;
		
		// スクロールのリセット
		scroll.ResetPosition();
	}
}
