/*
 * Sets up the header and the gacha point display, fills the grid with one button per gacha that is
 * in its period and drawable, then sends GO_NEXT to the PlayMakerFSM. A tap on a gacha or on the
 * tweet button is accepted only in the Ready state. The tap stores the scene to load and its
 * arguments and sends GO_NEXT again; OnMoveNextScene then loads what was stored.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shop screen listing the gachas in their period, and the tweet button that earns gacha points.
/// </summary>
public class ShopGachaListScene : BaseSceneObject {

	private PlayMakerFSM fsm;
	public GameObject prefab;
	public UIGrid grid;
	public UIGachaTweetTitleButton btnTweet;

	private List<UIGachaCategoryButton> buttons = new List<UIGachaCategoryButton> ();
	/// <summary>
	/// Set together by a tap and read by OnMoveNextScene. The tweet scene is given null arguments.
	/// </summary>
	private ShopSceneManager.SceneName nextSceneName;
	private Dictionary<string, object> nextArgs;

	protected override SoundManager.BGMPath SceneBGM {
		get{ return SoundManager.BGMPath.SHOP; }
	}
	public override bool IsBackEnable {
		get{ return fsm.ActiveStateName == "Ready"; }
	}

	void Awake () {
		fsm = this.GetComponent<PlayMakerFSM> ();
		btnTweet.SetMessage (this.gameObject, "OnClickTweetButton");
	}

	private void OnInit () {
		SingletonMonoBehaviour<Header>.Instance.IsBackEnable = true;
		SingletonMonoBehaviour<Header>.Instance.IsNormal = true;
		SingletonMonoBehaviour<Header>.Instance.SetHeader (Header.HeaderText.SHOP);
		SingletonMonoBehaviour<Header>.Instance.Refresh ();
		SingletonMonoBehaviour<Header>.Instance.Show (false);
		ShopSceneManager.Instance.gachaPoint.Refresh ();

		// Buttons are reused by index; the ones past the gachas listed (in their period, with
		// something left to draw) are hidden.
		List<MGacha> gachas = MGacha.FindAll (obj => obj.IsPeriod && obj.IsGachaEnable);
		for (int i = 0; i < gachas.Count || i < buttons.Count; i++) {
			UIGachaCategoryButton btn = GetUIButton (buttons, i, grid.gameObject, prefab);
			// Hidden buttons keep their earlier gacha and message target; only the shown ones are
			// refreshed.
			btn.gameObject.SetActive (i < gachas.Count);
			if (i < gachas.Count) {
				btn.SetInfo (gachas [i]);
				btn.SetMessage (this.gameObject, "OnClickGachaButton");
			}
		}
		grid.Reposition ();

		GoNext ();
	}

	private void OnMoveNextScene () {
		ShopSceneManager.Instance.LoadScene (nextSceneName, nextArgs);
	}

	private void OnClickGachaButton (UIGachaCategoryButton btn) {
		if (IsBackEnable) {
			nextSceneName = ShopSceneManager.SceneName.ShopGachaDetailScene;
			nextArgs = new Dictionary<string, object> ();
			// The detail scene reads this entry as its MGacha.
			nextArgs ["gacha"] = btn.gacha;
			GoNext ();
		}
	}

	private void OnClickTweetButton (CommonButton btn) {
		if (IsBackEnable) {
			nextSceneName = ShopSceneManager.SceneName.ShopTweetScene;
			nextArgs = null;
			GoNext ();
		}
	}

	private void GoNext () {
		fsm.SendEvent ("GO_NEXT");
	}
}
