/*
 * Runs the shop's top screen. A PlayMakerFSM on the same object drives a chain of steps: header
 * setup, login bonus, master data and asset bundle checks, update check and item counts. Each step
 * reports back by sending GO_NEXT, POSITIVE, NEGATIVE or SKIP to it. The shop and gacha buttons
 * act only while the machine is in its Ready state; they record the target in nextSceneName and
 * advance the machine, and OnMoveNextScene then loads that scene. The underscore methods are
 * tutorial variants that match a method name and return whether they took the step over; save
 * point 8 ends by saving the tutorial cut and flag to the server in two chained requests and
 * reloading the title.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShopDefaultScene : BaseSceneObject
{
	#region Memberes
	/// <summary>
	/// State machine on this GameObject; the step methods signal it through SendEvent.
	/// </summary>
	PlayMakerFSM fsm;
	
	public GameObject objItemNum;
	public UILabel lblDrink;
	public UILabel lblCloud;
	public UILabel lblMemory;
	public UILabel lblPresents;
	
	/// <summary>
	/// Set by the shop and gacha click handlers and read by OnMoveNextScene.
	/// </summary>
	ShopSceneManager.SceneName nextSceneName;
	#endregion
	
	#region Properties
	protected override SoundManager.BGMPath SceneBGM {
		get {
			return SoundManager.BGMPath.SHOP;
		}
	}
	
	/// <summary>
	/// True only in the FSM state named Ready, so the click handlers below ignore clicks while
	/// other steps run.
	/// </summary>
	public override bool IsBackEnable {
		get {
			return fsm.ActiveStateName == "Ready";
		}
	}
	#endregion
	
	#region MonoBehaviour methods
	void Awake()
	{
		fsm = gameObject.GetComponent<PlayMakerFSM>();
	}
	
	#endregion
	
	/// <summary>
	/// Refreshes the gacha point display and puts the header in shop mode with its back button off.
	/// If the header was hidden, both header and footer are shown; otherwise only Show(false) is
	/// called on the header.
	/// </summary>
	void InitHeader()
	{
		
		ShopSceneManager.Instance.gachaPoint.Refresh();
		SingletonMonoBehaviour<Header>.Instance.IsBackEnable = false;
		SingletonMonoBehaviour<Header>.Instance.IsNormal = true;
		SingletonMonoBehaviour<Header>.Instance.SetHeader(Header.HeaderText.SHOP);
		SingletonMonoBehaviour<Header>.Instance.Refresh();
		
		if(SingletonMonoBehaviour<Header>.Instance.IsHide)
		{
			SingletonMonoBehaviour<Header>.Instance.Show(true);
			SingletonMonoBehaviour<Footer>.Instance.Show(true);
		}
		else
		{
			SingletonMonoBehaviour<Header>.Instance.Show(false);
		}
		
		
		// Null args is treated as a fresh entry: cached textures are cleared and a garbage
		// collection runs, then an empty dictionary is stored on the current scene.
		if(args==null)
		{
			SingletonMonoBehaviour<TextureManager>.Instance.Clear();
			System.GC.Collect();
			
			ShopSceneManager.Instance.currentScene.args = new Dictionary<string, object>();
		}
		
		// When the default-scene checks have not passed yet, a black panel keyed by this object's
		// name covers the screen and the check chain starts; OnInitSceneObject hides the same
		// panel. Otherwise SKIP is sent instead of GO_NEXT.
		if(!SingletonMonoBehaviour<Common>.Instance.IsDefaultSceneCheckOK)
		{
			SingletonMonoBehaviour<BlackPanelManager>.Instance.Show(name);
			GoNext();
		}
		else
		{
			fsm.SendEvent( "SKIP" );
		}
	}
	
	void OnCheckLogin()
	{
		// The login bonus check receives GoNext as its completion callback, so the machine
		// advances only when that check calls back.
		SingletonMonoBehaviour<LoginBonusManager>.Instance.Check(GoNext);
	}
	
	void OnBackToTitle()
	{
		SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.LoadLevel( "Title" );
	}
	
	/// <summary>
	/// Skips the updater, waits 0.1 seconds, then loads all master data and polls once per frame
	/// until loading reports complete.
	/// </summary>
	IEnumerator OnLoadMasterData()
	{
		//スキップ
		SingletonMonoBehaviour<MasterDataUpdater>.Instance.Skip();
		yield return new WaitForSeconds(.1f);
		
		//マスターデータのロード
		SingletonMonoBehaviour<MasterDataManager>.Instance.LoadAll();
		
		//ロード待ち
		while(!SingletonMonoBehaviour<MasterDataManager>.Instance.IsLoadComplete)
		{
			yield return null;
		}
		
		// Clearing isCheckOK makes the next OnCheckUpdate run a full update check instead of
		// advancing at once.
		SingletonMonoBehaviour<MasterDataUpdater>.Instance.isCheckOK = false;
		
		GoNext();
	}
	
	/// <summary>
	/// Outside the tutorial, an incomplete asset bundle load triggers a cache check that is polled
	/// each frame. If loading is then complete the chain continues. Otherwise a one-button window
	/// opens and the machine is not advanced; its OK button disables touch and loads the title.
	/// </summary>
	IEnumerator OnCheckAssetBundle()
	{
		if(!SingletonMonoBehaviour<TutorialManager>.Instance.IsTutorial)
		{
			//AssetBundleのキャッシュチェック
			if(!SingletonMonoBehaviour<AssetBundleManager>.Instance.IsLoadComplete)
			{
				SingletonMonoBehaviour<AssetBundleManager>.Instance.CachCheck();
				
				//キャッシュチェックの終了まで待つ
				while(!SingletonMonoBehaviour<AssetBundleManager>.Instance.IsCachChecked)
				{
					yield return null;
				}
				
				//新しいのがなければ次のシーンへ
				if(SingletonMonoBehaviour<AssetBundleManager>.Instance.IsLoadComplete)
				{
					GoNext();
				}
				else
				{
					//エラーハンドリング //ワンタップエラー
					SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenSingleMessageWindow(
						"アップデート", 
						"新しいアップデートが確認されました\nタイトルに戻ります",
						()=> {
							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
							SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
							SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.LoadLevel( Common.SceneName.Title );
						} , 
						"OK"
					);
				}
			}
			else
			{
				GoNext();
			}
		}
		else
		{
			GoNext();
		}
	}
	
	
	
	void OnInitSceneObject()
	{
		// Each count is shown as a multiplication sign followed by the number, e.g. a recovery
		// item count of 3 becomes ×3.
		lblDrink.text = string.Format("×{0}", TItem.RecoveryItemNum);
		lblCloud.text = string.Format("×{0}", TItem.PublicItemNum);
		lblMemory.text = string.Format("×{0}", SingletonMonoBehaviour<UserDataManager>.Instance.User.MemoryLimitPlus);
		lblPresents.text = string.Format("×{0}", TItem.PresentItemNum);
		objItemNum.gameObject.SetActive( true );
		
		SingletonMonoBehaviour<Header>.Instance.Refresh();
		ShopSceneManager.Instance.gachaPoint.Refresh();
		
		
		// Hides the panel shown under the same name in InitHeader.
		SingletonMonoBehaviour<BlackPanelManager>.Instance.Hide(name);
		
		GoNext();
	}
	
	
	
	/// <summary>
	/// Runs the check only when the updater has not already passed it; otherwise it advances at
	/// once.
	/// </summary>
	IEnumerator OnCheckUpdate()
	{
		if(!SingletonMonoBehaviour<MasterDataUpdater>.Instance.isCheckOK)
		{
			//アップデートチェック開始
			SingletonMonoBehaviour<MasterDataUpdater>.Instance.UpdateCheck();
			
			// Two frames pass after UpdateCheck before IsLoading is polled; the loops then wait
			// for loading to end and for the update check to finish.
			yield return null;
			yield return null;
			
			//ロード中
			while(SingletonMonoBehaviour<MasterDataUpdater>.Instance.IsLoading)
			{
				yield return null;
			}
			
			//アップデートチェック終了まで待つ
			while(!SingletonMonoBehaviour<MasterDataUpdater>.Instance.IsUpdateFinished)
			{
				yield return null;
			}
			
			// After one more frame, gacha points and money are requested. Both the success and
			// error callbacks advance the machine, so a failed request does not stop the chain;
			// only success refreshes the header and gacha point display.
			yield return null;
			
			//ガチャ回数を取得（戻る用）
			SingletonMonoBehaviour<PlayerDataSynchronizer>.Instance.AddRequest(
				(string success)=>{ 
					//Gachaポイント更新
					SingletonMonoBehaviour<PlayerDataSynchronizer>.Instance.ParsePlayerJsonData(success, APIManager.PlayerDatas.GACHA_POINT, APIManager.PlayerDatas.MONEY);
					SingletonMonoBehaviour<Header>.Instance.Refresh();
					ShopSceneManager.Instance.gachaPoint.Refresh();
					GoNext();
				} , 
				(string error) => {
					GoNext();
				} , 
				APIManager.PlayerDatas.GACHA_POINT, APIManager.PlayerDatas.MONEY, APIManager.PlayerDatas.GACHA_POINT
			);
			
			
		}
		else
		{
			GoNext();
		}
	}
	
	/// <summary>
	/// Sends POSITIVE when the date-time manager is already ready; otherwise connects first and
	/// sends POSITIVE on success or NEGATIVE on error.
	/// </summary>
	void GetTime()
	{
		if( SingletonMonoBehaviour<DateTimeManager>.Instance.IsReady )
		{
			fsm.SendEvent( "POSITIVE" );
		}
		else
		{
			SingletonMonoBehaviour<DateTimeManager>.Instance.Connect(
				(string success) => {
					fsm.SendEvent( "POSITIVE" );
				} , 
				(string error) => {
					fsm.SendEvent( "NEGATIVE" );
				}
			);
		}
	}
	
	void OnMoveNextScene()
	{
		// Passes null args; nextSceneName holds whichever button click was last accepted.
		ShopSceneManager.Instance.LoadScene( nextSceneName, null );
	}
	
	/// <summary>
	/// Both click handlers do nothing unless the machine is in Ready.
	/// </summary>
	void OnClickShopButton(CommonButton btn)
	{
		if(IsBackEnable)
		{
			nextSceneName = ShopSceneManager.SceneName.ShopItemScene;
			GoNext();
		}
	}
	
	void OnClickGachaButton(CommonButton btn)
	{
		if(IsBackEnable)
		{
			nextSceneName = ShopSceneManager.SceneName.ShopGachaListScene;
			GoNext();
		}
	}
	
	void GoNext()
	{
		fsm.SendEvent( "GO_NEXT" );
	}
	
	public override void OnClickChargeButton ()
	{
		base.OnClickChargeButton ();
	}

	void TutorialSetting()
	{
		if( SingletonMonoBehaviour<TutorialManager>.Instance.IsTutorial )
		{
		}
	}
		
	#region TutorialAction
	/// <summary>
	/// Tutorial variant: clears the footer's enabled scenes and pushed actions and advances at
	/// once.
	/// </summary>
	bool _OnInitHeader(string methodName)
	{
		if(methodName != "OnInitHeader")
		{
			return false;
		}
		
		SingletonMonoBehaviour<Footer>.Instance.ClearEnableScene();
		SingletonMonoBehaviour<Footer>.Instance.ClearPushedAction();
		GoNext();
		return true;
	}
		
	bool _OnCheckLogin(string methodName)
	{
		if(methodName != "OnCheckLogin")
		{
			return false;
		}
		
		// Sends POSITIVE in place of the login bonus check.
		fsm.SendEvent( "POSITIVE" );
		return true;
	}
	
	bool _OnCheckUpdate(string methodName)
	{
		if(methodName != "OnCheckUpdate")
		{
			return false;
		}
		
		// Advances without any update check.
		GoNext();
		return true;
	}
	
	bool _MasterDataType(string methodName)
	{
		if(methodName != "MasterDataType")
		{
			return false;
		}
		
		// Loads the master data as the normal step does, and moves on once it is loaded.
		StartCoroutine(OnLoadMasterData());
		
		return true;
	}
	
	bool _OnLoadMasterData(string methodName)
	{
		if(methodName != "OnLoadMasterData")
		{
			return false;
		}
		
		// Once the name matches this returns true for every save point; only save points 7 and 8
		// open a dialogue.
		if(TutorialManager.SavePoint == 7)
		{
			SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow();
			
			//Gachaポイント表示
			SingletonMonoBehaviour<UserDataManager>.Instance.User.GachaPoint = MGacha.Find( (obj)=> { return obj.Id==1; }).GachaPoint;
			ShopSceneManager.Instance.gachaPoint.Refresh();
			
			CharacterMessageWindow window = SingletonMonoBehaviour<TutorialManager>.Instance.GetCharacterWindow();
			window.imgFace.spriteName = "face_navi";
			List<CharacterMessageWindow.Message> messages = new List<CharacterMessageWindow.Message>();
			List<CharacterMessageWindow.Message> messages2 = new List<CharacterMessageWindow.Message>();
			List<CharacterMessageWindow.Message> messages3 = new List<CharacterMessageWindow.Message>();
			
			// Each callback runs after its message and queues the next list. The lambdas capture
			// the variables, so they see messages2 and messages3 as assigned below. 62 moves the
			// arrow to (0, -200), 63 moves it to (-192, 300), and 64 closes the window.
			messages = CharacterMessageWindow.GetMessage(62, ()=>{
				UIArrow arrow = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow(0);
				arrow.Position = new Vector2(0f, -200f);
				arrow.Rotation = 90f;
				window.AddMessages(messages2);
			});
			
			messages2 = CharacterMessageWindow.GetMessage(63, ()=>{
				UIArrow arrow = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow(0);
				arrow.Position = new Vector2(-192, 300f);
				arrow.Rotation = -45f;
				window.AddMessages(messages3);
			});
			
			messages3 = CharacterMessageWindow.GetMessage(64, () => {
				window.Close();
			});
			
			window.AddMessages( messages );
			window.Open();
		}
		else if(TutorialManager.SavePoint == 8)
		{
			CharacterMessageWindow window = SingletonMonoBehaviour<TutorialManager>.Instance.GetCharacterWindow();
			window.imgFace.spriteName = "face_navi";
			List<CharacterMessageWindow.Message> messages = new List<CharacterMessageWindow.Message>();
			List<CharacterMessageWindow.Message> messages2 = new List<CharacterMessageWindow.Message>();
			List<CharacterMessageWindow.Message> messages3 = new List<CharacterMessageWindow.Message>();
			List<CharacterMessageWindow.Message> messages4 = new List<CharacterMessageWindow.Message>();
			List<CharacterMessageWindow.Message> messages5 = new List<CharacterMessageWindow.Message>();
			List<CharacterMessageWindow.Message> messages6 = new List<CharacterMessageWindow.Message>();
			List<CharacterMessageWindow.Message> messages7 = new List<CharacterMessageWindow.Message>();
			List<CharacterMessageWindow.Message> messages8 = new List<CharacterMessageWindow.Message>();
			List<CharacterMessageWindow.Message> messages9 = new List<CharacterMessageWindow.Message>();
			
			// Dialogue graph: 70 and 71 place the arrow and 72 asks yes or no. Yes goes to 73; no
			// goes to 74. From 74 through 76 each yes jumps to 73 and each no moves one step on,
			// and 77 sends both answers to 73. 73 always leads to 78, so every path ends there.
			messages = CharacterMessageWindow.GetMessage(70, ()=>{
				UIArrow arrow = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow(0);
				arrow.Position = new Vector2(128f, 440f);
				arrow.Rotation = -90f;
				window.AddMessages(messages2);
			});
			
			
			messages2 = CharacterMessageWindow.GetMessage(71, ()=>{
				UIArrow arrow = SingletonMonoBehaviour<TutorialManager>.Instance.GetArrow(0);
				arrow.Position = new Vector2(208f, 440f);
				arrow.Rotation = 0f;
				window.AddMessages(messages3);
			});
			
			messages3 = CharacterMessageWindow.GetMessage(72, ()=>{
				SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow();
				window.AddMessages(messages4);
			} ,()=>{
				SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow();
				window.AddMessages(messages5);
			}, "はい", "いいえ");
			
			
			messages4 = CharacterMessageWindow.GetMessage(73, ()=>{
				window.AddMessages(messages9);
			});
			
			messages5 = CharacterMessageWindow.GetMessage(74, ()=>{
				window.AddMessages(messages4);
			}, ()=>{
				window.AddMessages(messages6);
			}, "はい", "いいえ");
			
			messages6 = CharacterMessageWindow.GetMessage(75, ()=>{
				window.AddMessages(messages4);
			}, ()=>{
				window.AddMessages(messages7);
			}, "はい", "いいえ");
			
			messages7 = CharacterMessageWindow.GetMessage(76, ()=>{
				window.AddMessages(messages4);
			}, ()=>{
				window.AddMessages(messages8);
			}, "はい", "いいえ");
			
			messages8 = CharacterMessageWindow.GetMessage(77, ()=>{
				window.AddMessages(messages4);
			}, ()=>{
				window.AddMessages(messages4);
			}, "はい", "YES");
			
			
			// Cut id and level are read when the dialogue is built and captured by the final
			// callback; the level defaults to 1 when the preference is missing.
			int cut_id = TutorialManager.CUT_ID;
			int dkdk_level = EncryptPrefs.GetInt("TutorialDkdkLevel", 1);
			
			// The final message submits the cut result with the user's photos, chaining to
			// OnTutorialPhotoDataSave or OnTutorialFinishError, and closes the window without
			// waiting for the reply.
			messages9 = CharacterMessageWindow.GetMessage(78, ()=>{				
				SingletonMonoBehaviour<APIManager>.Instance.ActionCutEnd(
					cut_id, 
					dkdk_level, 
					SingletonMonoBehaviour<UserDataManager>.Instance.Photo,
					OnTutorialPhotoDataSave, OnTutorialFinishError);
				window.Close();
			});
			
			
			window.AddMessages( messages );
			window.Open();
		}
		
		return true;
	}
	
	bool _OnClickGachaButton(string methodName)
	{
		if(methodName != "OnClickGachaButton")
		{
			return false;
		}
		
		// At save point 7 the arrow is cleared and false is returned; at any other save point it
		// returns true.
		if(TutorialManager.SavePoint == 7)
		{
			SingletonMonoBehaviour<TutorialManager>.Instance.ClearArrow();
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Parses the cut-end reply. A reply that is not a dictionary, has a missing or zero status, or
	/// lacks a contents dictionary goes to the error window. Example: status 1 with contents
	/// holding two dictionary entries replaces the local photo list with two TPhoto objects;
	/// entries that are not dictionaries are skipped.
	/// </summary>
	void OnTutorialPhotoDataSave(string success)
	{
		Dictionary<string, object> response = Serializer.Deserialize( success ) as Dictionary<string, object>;
		if(response == null)
		{
			OnTutorialFinishError(string.Empty);
			return;
		}
		
		// int.Parse throws if status is present but not an integer string.
		int status = response.ContainsKey("status") ? int.Parse(response["status"].ToString()) : 0;		
		if(status == 0)
		{
			OnTutorialFinishError(string.Empty);			
			return;
		}
		
		Dictionary<string, object> photoData = response.ContainsKey("contents") ? response["contents"] as Dictionary<string, object> : null;		
		if(photoData == null)
		{
			OnTutorialFinishError(string.Empty);			
			return;
		}
		
		List<string> keys = new List<string>(photoData.Keys);
		
		SingletonMonoBehaviour<UserDataManager>.Instance.Photo.Clear();
		foreach(var key in keys)
		{
			var data = photoData[key] as Dictionary<string, object>;
			if(data != null)
			{
				SingletonMonoBehaviour<UserDataManager>.Instance.Photo.Add(new TPhoto(data));
			}
		}
		
		// The tutorial-end request is sent only after the photos are stored.
		SingletonMonoBehaviour<APIManager>.Instance.ActionTutorialEnd(OnTutorialFlagSave, OnTutorialFinishError);
	}
	
	/// <summary>
	/// Checks the reply the same way, then sets the tutorial flag before Save so the flag is
	/// written, advances the tutorial and loads the title.
	/// </summary>
	void OnTutorialFlagSave(string success)
	{
		Dictionary<string, object> response = Serializer.Deserialize( success ) as Dictionary<string, object>;
		if(response == null)
		{
			OnTutorialFinishError(string.Empty);
			return;
		}
		
		int status = response.ContainsKey("status") ? int.Parse(response["status"].ToString()) : 0;		
		if(status == 0)
		{
			OnTutorialFinishError(string.Empty);			
			return;
		}
		
		SingletonMonoBehaviour<UserDataManager>.Instance.User.TutorialFlg = 1;
		
		SingletonMonoBehaviour<TutorialManager>.Instance.GoNext();
		SingletonMonoBehaviour<UserDataManager>.Instance.Save();
		SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.LoadLevel(Common.SceneName.Title);		
	}
	
	/// <summary>
	/// Shared failure path for both requests: a one-button window whose button loads the title.
	/// </summary>
	void OnTutorialFinishError(string error)
	{
		SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenSingleMessageWindow(
			"接続エラー","データの保存に失敗しました\nタイトルに戻ります",
			()=>{
				SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.LoadLevel(Common.SceneName.Title);
			}, "OK");
	}
	#endregion
}
