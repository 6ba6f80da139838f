/*
 * Moves through a PlayMakerFSM on this object with the events GO_NEXT, POSITIVE and NEGATIVE, and
 * accepts input only while the FSM's state is Ready. OnInit builds one tab per non-empty category
 * of the gacha in args and moves on. A draw button checks the balance and sends POSITIVE. The
 * server reply then updates the user's money and points, is logged, and becomes nextArgs before
 * GO_NEXT leads to the animation scene. A failed call or a refused draw sends NEGATIVE.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shop screen of one gacha (args "gacha"): its contents by category, and the draw with GT or
/// gacha points, which goes on to ShopGachaAnimationScene with what was won.
/// </summary>
public class ShopGachaDetailScene : BaseSceneObject {

	private PlayMakerFSM fsm;
	public UITexture imgTitle;
	public UILabel lblPoint;
	public UIGachaCategory category;
	public GameObject prefab;
	public UIGrid grid;
	public CommonButton btnMoney;
	public CommonButton btnPoint;

	private MGacha gacha;
	/// <summary>
	/// The currency of the pending draw: true for GT, false for gacha points. Draw sets it, and the
	/// server call and the logging of the reply read it.
	/// </summary>
	private bool isMoney;
	private List<UIGachaCategorySelectButton> buttons = new List<UIGachaCategorySelectButton> ();
	/// <summary>
	/// Built by OnDrawn and handed to ShopGachaAnimationScene by OnMoveNextScene.
	/// </summary>
	private Dictionary<string, object> nextArgs;

	protected override SoundManager.BGMPath SceneBGM {
		get{ return SoundManager.BGMPath.SHOP; }
	}
	public override bool IsBackEnable {
		get{ return fsm.ActiveStateName == "Ready"; }
	}

	void Awake () {
		fsm = this.GetComponent<PlayMakerFSM> ();
		btnMoney.SetMessage (this.gameObject, "OnClickMoneyButton");
		btnPoint.SetMessage (this.gameObject, "OnClickPointButton");
	}

	private void OnInit () {
		// args must hold an MGacha under "gacha"; a value of another type makes the cast throw.
		gacha = (MGacha)args ["gacha"];

		SingletonMonoBehaviour<Header>.Instance.IsBackEnable = true;
		SingletonMonoBehaviour<Header>.Instance.Refresh ();
		ShopSceneManager.Instance.gachaPoint.Refresh ();

		SingletonMonoBehaviour<TextureManager>.Instance.LoadShop (gacha.GetTitle (MGacha.GachaTitleColor.c), (Texture2D tex) => {
			// The title texture is assigned in the loader's callback, not in this line's order of
			// steps.
			imgTitle.mainTexture = tex;
		});
		lblPoint.text = gacha.NeedPointString;

		// One tab per category holding items; the first one is shown.
		int index = 0;
		// Tabs are numbered only over non-empty categories. If the enum has three values and only
		// the first and third have items, those take buttons 0 and 1, the first is shown, and
		// every kept button from 2 on is hidden.
		foreach (int value in System.Enum.GetValues (typeof(UIGachaCategory.Category))) {
			if (GetItems (value).Count > 0) {
				UIGachaCategorySelectButton btn = GetUIButton (buttons, index, grid.gameObject, prefab);
				btn.gameObject.SetActive (true);
				btn.SetInfo (value);
				btn.SetMessage (this.gameObject, "OnClickCategoryButton");
				if (index == 0) {
					OnClickCategoryButton (btn);
				}
				index++;
			}
		}
		for (int i = index; i < buttons.Count; i++) {
			buttons [i].gameObject.SetActive (false);
		}
		grid.Reposition ();

		GoNext ();
	}

	/// <summary>
	/// Items of a tab; every category past the normal cuts shows under ITEM.
	/// </summary>
	private List<MGachaItem> GetItems (int value) {
		// CategoryId is clamped to ITEM's value. If ITEM were 2, an item with CategoryId 5 gives
		// Min(5, 2) = 2 and falls in the ITEM tab, while one with 1 stays in tab 1. Enum values
		// above ITEM therefore never match an item and get no tab.
		return gacha.GachaItem.FindAll (obj => Mathf.Min (obj.CategoryId, (int)UIGachaCategory.Category.ITEM) == value);
	}

	private void OnClickCategoryButton (UIGachaCategorySelectButton btn) {
		category.SetInfo (GetItems (btn.category), btn.category);
	}

	private void OnClickMoneyButton (CommonButton btn) {
		Draw (true);
	}

	private void OnClickPointButton (CommonButton btn) {
		Draw (false);
	}

	private void Draw (bool isMoney) {
		// Nothing happens unless the FSM is in Ready.
		if (!IsBackEnable) {
			return;
		}

		TUser user = SingletonMonoBehaviour<UserDataManager>.Instance.User;
		string title = null;
		string message = null;
		// The balance is checked here before anything is sent. A balance equal to the price is
		// enough; only a smaller one opens the one-button shortage message and stops the draw.
		if (isMoney && user.Money < gacha.Price) {
			title = "GT不足";
			message = "GTが足りません";
		} else if (!isMoney && user.GachaPoint < gacha.GachaPoint) {
			title = "ガチャポイント不足";
			message = "ガチャポイントが足りません";
		}
		if (title != null) {
			ShopSceneManager.Instance.OpenSingleMessageWindow (title, message, () => {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (SoundManager.SEPath.CLICK);
			}, "OK");
			return;
		}

		this.isMoney = isMoney;
		fsm.SendEvent ("POSITIVE");
	}

	private void OnConnectServer () {
		// Touch stays off through the draw: the first tap in the animation opens the capsule.
		SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch ();
		// The error text is not used; any failure of the call sends NEGATIVE.
		SingletonMonoBehaviour<APIManager>.Instance.ActionGachaStart (gacha.Id, isMoney, OnDrawn, (string error) => {
			Negative ();
		});
	}

	/// <summary>
	/// The reply holds what was drawn (cut_id, item_set_id, return_gacha_point when the cut was
	/// already unlocked) and the new money and gacha_point; status 0 is a refused draw.
	/// </summary>
	private void OnDrawn (string success) {
		Dictionary<string, object> data = Serializer.Deserialize (success) as Dictionary<string, object>;
		Dictionary<string, object> contents = data != null && data.ContainsKey ("contents") ? data ["contents"] as Dictionary<string, object> : null;
		// The reply is refused when it has no contents dictionary or its status is not "1". status
		// is compared as text, so the string "1" and the number 1 both pass.
		if (contents == null || data ["status"].ToString () != "1") {
			Negative ();
			return;
		}

		TUser user = SingletonMonoBehaviour<UserDataManager>.Instance.User;
		// The new balances come from the reply, not from subtracting the price here. int.Parse
		// throws if a field is missing or not a whole number.
		user.Money = int.Parse (contents ["money"].ToString ());
		user.GachaPoint = int.Parse (contents ["gacha_point"].ToString ());
		SingletonMonoBehaviour<AnalysisManager>.Instance.GachaExecute (gacha, isMoney);
		// Spending gacha points is logged only for point draws; every draw is logged as executed.
		if (!isMoney) {
			SingletonMonoBehaviour<AnalysisManager>.Instance.ConsumeGachaPoint (gacha.Id, gacha.GachaPoint);
		}

		int cutId = int.Parse (contents ["cut_id"].ToString ());
		int setId = int.Parse (contents ["item_set_id"].ToString ());
		int point = int.Parse (contents ["return_gacha_point"].ToString ());
		MItemSet set = MItemSet.Find (obj => obj.Id == setId);
		// A cut_id of 0 or less means the draw gave only an item set.
		MCut cut = cutId > 0 ? MCut.Find (obj => obj.Id == cutId) : null;

		// A cut already unlocked is a miss paid back in gacha points.
		nextArgs = new Dictionary<string, object> ();
		nextArgs ["texture"] = cut != null ? cut.BackgroundImage : set.ItemImage;
		// With no cut the sprite is gacha_text_item. A cut that returned 10 points gives
		// gacha_text_false. A cut that returned 0 points gives gacha_text_normal or
		// gacha_text_special, chosen by IsNormal.
		nextArgs ["sprite_name"] = cut == null ? "gacha_text_item" : point > 0 ? "gacha_text_false" : cut.IsNormal ? "gacha_text_normal" : "gacha_text_special";
		nextArgs ["text"] = set.SetName;
		nextArgs ["gacha_point"] = point;
		// An item draw passes its set under "sets" and a new cut passes it under "cut". A returned
		// cut passes neither, so the next scene gets only the texture, texts and points.
		if (cut == null) {
			nextArgs ["sets"] = new List<MItemSet> { set };
		} else if (point == 0) {
			nextArgs ["cut"] = cut;
		}

		SingletonMonoBehaviour<Header>.Instance.Refresh ();
		ShopSceneManager.Instance.gachaPoint.Refresh ();
		GoNext ();
	}

	private void OnMoveNextScene () {
		ShopSceneManager.Instance.LoadScene (ShopSceneManager.SceneName.ShopGachaAnimationScene, nextArgs);
	}

	private void OnConfirmBackToTitle () {
		// Touch may still be off from OnConnectServer; it is turned back on so the dialog's
		// buttons can be tapped. Yes sends POSITIVE and No sends NEGATIVE.
		SingletonMonoBehaviour<TouchManager>.Instance.SetTouchEnable ();
		ShopSceneManager.Instance.OpenDoubleMessageWindow ("データロードエラー", "データの読み込みに失敗しました\nタイトルに戻りますがよろしいですか？", () => {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (SoundManager.SEPath.CLICK);
			fsm.SendEvent ("POSITIVE");
		}, () => {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (SoundManager.SEPath.CLICK);
			Negative ();
		}, "はい", "いいえ");
	}

	private void OnBackToTitle () {
		SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch ();
		SingletonMonoBehaviour<Common>.Instance.Load ("Title");
	}

	private void GoNext () {
		fsm.SendEvent ("GO_NEXT");
	}

	private void Negative () {
		fsm.SendEvent ("NEGATIVE");
	}
}
