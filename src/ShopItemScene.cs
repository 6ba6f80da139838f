/*
 * Item shop page: priced item sets are split into pages of four in a horizontal scroll view. A
 * PlayMaker state machine drives the purchase, with each step method sending POSITIVE, NEGATIVE or
 * GO_NEXT. Taps and arrows work only in the Ready state. selectedItem carries the chosen set from
 * the tap through the server call and the sync to the completion dialog. The page counter follows
 * the scroll position every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopItemScene : BaseSceneObject {

	private PlayMakerFSM fsm;
	public GameObject prefab;
	public GameObject windowPrefab;
	public UIGrid grid;
	public UILabel lblPage;
	public CommonButton btnLeft;
	public CommonButton btnRight;

	private UIScrollView scroll;
	private UIPanel panel;
	private UISprite imgRight;
	private UISprite imgLeft;

	private List<UIShopItemPage> pages = new List<UIShopItemPage> ();
	/// <summary>
	/// Horizontal distance between pages in the scroll view's local units; it converts both ways
	/// between page index and scroll offset.
	/// </summary>
	private static readonly int PAGE_SIZE = 640;
	
	/// <summary>
	/// Read by every later purchase step, so it must stay unchanged until the flow ends.
	/// </summary>
	private MItemSet selectedItem; // 選択したアイテムを積んでおく
	private int requestCount;
	
	protected override SoundManager.BGMPath SceneBGM {
		get{ return SoundManager.BGMPath.SHOP; }
	}
	public override bool IsBackEnable {
		// Back navigation is allowed only while the state machine is idle in Ready.
		get{ return IsReady; }
	}

	private UISprite ImageRight {
		get {
			// The arrow sprites are looked up on first use and then cached.
			if (imgRight == null) {
				imgRight = btnRight.button.GetComponent<UISprite> ();
			}
			return imgRight;
		}
	}
	
	private UISprite ImageLeft {
		get {
			if (imgLeft == null) {
				imgLeft = btnLeft.button.GetComponent<UISprite> ();
			}
			return imgLeft;
		}
	}
	
	private bool IsReady {
		get{ return fsm.ActiveStateName.Equals ("Ready"); }
	}

	private int currentPage;
	/// <summary>
	/// Setting the page or the page count refreshes the label and arrows at once.
	/// </summary>
	private int CurrentPage {
		get{ return currentPage; }
		set {
			currentPage = value;
			RefreshPager ();
		}
	}

	private int maxPage;
	private int MaxPage {
		get{ return maxPage; }
		set{
			maxPage = value;
			RefreshPager ();
		}
	}

	void Awake () {
		fsm = this.GetComponent<PlayMakerFSM> ();
		scroll = grid.GetComponent<UIScrollView> ();
		panel = scroll.GetComponent<UIPanel> ();

		btnRight.SetMessage (this.gameObject, "OnClickRight");
		btnLeft.SetMessage (this.gameObject, "OnClickLeft");
	}

	protected override void OnEnable () {
		// The header is set to show the shop title and enable back.
		base.OnEnable ();

		SingletonMonoBehaviour<Header>.Instance.IsBackEnable = true;
		SingletonMonoBehaviour<Header>.Instance.IsNormal = true;
		SingletonMonoBehaviour<Header>.Instance.SetHeader (Header.HeaderText.SHOP);
		SingletonMonoBehaviour<Header>.Instance.Refresh ();
		SingletonMonoBehaviour<Header>.Instance.Show (false);
		
		List<MItemSet> itemSets = MItemSet.FindAll (obj => obj.Price > 0); // 値段がついてないアイテムセットは表示しない
		CurrentPage = 0;
		// Example: 9 priced sets give ceil(9/4.0) = 3 pages, and the last page gets only index 8.
		MaxPage = Mathf.CeilToInt (itemSets.Count / 4.0f);
		
		for (int i = 0; i < MaxPage; i++) {
			UIShopItemPage page = GetPage (i);
			List<MItemSet> show_items = new List<MItemSet> ();
			for (int j = 0; j < 4; j++) {
				int index = i * 4 + j;
				if (index < itemSets.Count) {
					show_items.Add (itemSets [index]);
				}
			}
			page.SetInfo (show_items);
			// Item taps on every page are routed back to OnClickItemSet on this object.
			page.SetMessage (this.gameObject, "OnClickItemSet");
		}
		grid.Reposition ();
		// Returns the scroll to the first page after the grid is rebuilt.
		scroll.ResetPosition ();
	}

	void Update () {
		// The scroll moves left as pages advance, so x is negated. Example: x = -700 gives 700/640
		// = 1.09, which rounds to page 1 and shows "02".
		CurrentPage = Mathf.RoundToInt (-scroll.transform.localPosition.x / PAGE_SIZE);
	}

	/////////// アイテム購入フロー

	// 1. アイテムをクリックして購入画面を出す
	private void OnClickItemSet (UIShopItemButton btn) {
		// Taps during any other state, such as mid-purchase, are ignored.
		if (!IsReady) {
			return;
		}

		this.selectedItem = btn.item;
		string title = string.Empty;
		string message = string.Empty;
		
		// 値段が足りない
		if (SingletonMonoBehaviour<UserDataManager>.Instance.User.Money < selectedItem.Price) {
			title = "GT不足";
			message = "GTが足りません";
			ShopSceneManager.Instance.OpenSingleMessageWindow (title, message, () => {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (SoundManager.SEPath.CLICK);
			}, "OK");
			
			return;
		}

		List<MItemSetValue> items = selectedItem.ItemSetValue;
		// A single item over its holding limit blocks the whole set.
		foreach (MItemSetValue item in items) {
			if (!item.IsWithInLimit) {
				title = "所持数超過";
				message = "これ以上持てません";
				ShopSceneManager.Instance.OpenSingleMessageWindow (title, message, () => {
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (SoundManager.SEPath.CLICK);
				}, "OK");
				
				return;
			}
		}

		// 購入のダイアログ
		ShopItemBuyWindow window = ShopSceneManager.Instance.SetMessageWindow<ShopItemBuyWindow> (windowPrefab);
		// The black panel is keyed by this object's name; every exit path below hides it with the
		// same key.
		SingletonMonoBehaviour<BlackPanelManager>.Instance.Show (this.name);
		// The confirm callback ignores its argument and only advances the state machine;
		// selectedItem already holds the choice.
		window.SetInfo (selectedItem, (item) => {
			Positive ();
		}, () => {
			SingletonMonoBehaviour<BlackPanelManager>.Instance.Hide (this.name);
		});
	}

	// 2. 購入アクションを起す
	private void OnConnectServer () {
		// On success the money balance returned in contents.money replaces the local value when
		// present; otherwise local money is left as is.
		SingletonMonoBehaviour<APIManager>.Instance.ActionItemBuy (selectedItem.Id, (string success) => 
		{
			// Analytics are recorded before the response is parsed.
			SingletonMonoBehaviour<AnalysisManager>.Instance.ConsumeGT("アイテム購入", this.name, selectedItem.Price);
			SingletonMonoBehaviour<AnalysisManager>.Instance.BuyItem(selectedItem, this.name);
			Dictionary<string, object> data = Serializer.Deserialize(success) as Dictionary<string, object>;
			Dictionary<string, object> contents = data.ContainsKey("contents") ? data["contents"] as Dictionary<string,object> : null;
			
			if( contents != null && contents.ContainsKey("money")){ 
				SingletonMonoBehaviour<UserDataManager>.Instance.User.Money = int.Parse(contents["money"].ToString());
			}
			Positive();
		},
		(string error) => {
			// On failure the panel is hidden here and the state machine takes the NEGATIVE branch.
			SingletonMonoBehaviour<BlackPanelManager>.Instance.Hide (this.name);
			Negative();
		});
	}

	// 3. 購入完了
	private void OnSynchronized () {
		// A set containing a new item is synced from the server asynchronously, and ConnectOK or
		// ConnectNG finish the step. Other sets are granted locally and the step finishes at once.
		if (selectedItem.IsNewItem) {
			SingletonMonoBehaviour<PlayerDataSynchronizer>.Instance.AddRequest (APIManager.PlayerDatas.ITEM, ConnectOK, ConnectNG);
		} else {
			// 獲得したら獲得アイテムを
			selectedItem.GainItems ();
			SingletonMonoBehaviour<BlackPanelManager>.Instance.Hide (this.name);
			Positive ();
		}

		// 保存
		SingletonMonoBehaviour<UserDataManager>.Instance.Save ();
	}

	private void OnConfirmBackToTitle () {
		string title = "データロードエラー";
		string message = "データの読み込みに失敗しました\nタイトルに戻りますがよろしいですか？";

		// "Yes" hides the panel and sends POSITIVE; "no" sends NEGATIVE and leaves the panel to
		// the state machine's next step.
		ShopSceneManager.Instance.OpenDoubleMessageWindow (title, message, () => {
			SingletonMonoBehaviour<BlackPanelManager>.Instance.Hide (this.name);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (SoundManager.SEPath.CLICK);
			Positive ();
		}, () => {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (SoundManager.SEPath.CLICK);
			Negative ();
		}, "はい", "いいえ");
	}

	private void OnBackToTitle () {
		// Touch is disabled before the title scene loads, so no further input reaches this page.
		SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch ();
		SingletonMonoBehaviour<Common>.Instance.Load ("Title");
	}

	private void OnBuyItem () {
		string title = "購入完了";
		string message = "アイテムを購入しました";

		// Saves and refreshes the header so the new GT balance shows before the dialog.
		SingletonMonoBehaviour<UserDataManager>.Instance.Save ();
		SingletonMonoBehaviour<Header>.Instance.Refresh ();
		ShopSceneManager.Instance.OpenSingleMessageWindow (title, message, () => {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (SoundManager.SEPath.CLICK);
			GoNext ();
		}, "OK");
	}

	// 矢印
	private void OnClickRight () {
		// Does nothing on the last page.
		if (!IsReady || CurrentPage + 1 >= MaxPage) {
			return;
		}
		
		// Target offset of the next page: from page 1 it is 1280, and the tween moves
		// x to -1280 over 0.25s.
		float pageX = (CurrentPage + 1) * PAGE_SIZE;
		// The clip offset is set at once while iTween slides the scroll; Update then picks up the
		// new page from the position.
		panel.clipOffset = new Vector2 (pageX, 0);
		iTween.MoveTo (scroll.gameObject, iTween.Hash ("x", -pageX, "islocal", true, "time", 0.25f));
	}
	
	private void OnClickLeft () {
		// Does nothing on the first page.
		if (!IsReady || CurrentPage - 1 < 0) {
			return;
		}

		float pageX = (CurrentPage - 1) * PAGE_SIZE;
		panel.clipOffset = new Vector2 (pageX, 0);
		iTween.MoveTo (scroll.gameObject, iTween.Hash ("x", -pageX, "islocal", true, "time", 0.25f));
	}
	
	private void RefreshPager () {
		// With no pages, the label and arrows are left unchanged.
		if (MaxPage < 1) {
			return;
		}
		
		// One-based, zero-padded: page index 0 of 3 reads "01/03".
		lblPage.text = string.Format ("{0:D2}/{1:D2}", CurrentPage + 1, MaxPage);
		
		if (CurrentPage + 1 == MaxPage) {
			// An arrow at either end has its collider disabled and shows the disabled sprite;
			// otherwise it is clickable and shows the pressed sprite.
			btnRight.button.collider.enabled = false;
			ImageRight.spriteName = btnRight.button.disabledSprite;
		} else {
			btnRight.button.collider.enabled = true;
			ImageRight.spriteName = btnRight.button.pressedSprite;
		}
		
		if (CurrentPage == 0) {
			btnLeft.button.collider.enabled = false;
			ImageLeft.spriteName = btnLeft.button.disabledSprite;
		} else {
			btnLeft.button.collider.enabled = true;
			ImageLeft.spriteName = btnLeft.button.pressedSprite;
		}
	}

	// アイテム表示
	private UIShopItemPage GetPage (int index) {
		// Uses the inherited helper with the page cache, the grid as parent and the page prefab.
		return GetUIButton (pages, index, grid.gameObject, prefab);
	}

	private void GoNext () {
		fsm.SendEvent ("GO_NEXT");
	}
	
	private void Positive () {
		fsm.SendEvent ("POSITIVE");
	}
	
	private void Negative () {
		fsm.SendEvent ("NEGATIVE");
	}

	private void ConnectOK (string success) {
		SingletonMonoBehaviour<BlackPanelManager>.Instance.Hide (this.name);
		Positive ();
	}
	
	private void ConnectNG (string error) {
		Negative ();
	}

	// ガチャポイント購入ボタン
	public override void OnClickChargeButton () {
		// The charge button works only in the Ready state.
		if (IsReady) {
			base.OnClickChargeButton ();
		}
	}
}
