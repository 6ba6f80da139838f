/*
 * Runs the album entry sequence as steps of a PlayMaker state machine on the same object. Each
 * step does its work, then sends GO_NEXT, POSITIVE, NEGATIVE or SKIP so the state machine can pick
 * the next step. The steps reset the header and textures, check the login bonus, load master data,
 * recheck asset bundles, get server time and sync photo data. The last step opens the album show
 * scene. During a tutorial, Awake attaches handlers to tutorialAction that each answer one named
 * step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AlbumDefaultScene : BaseSceneObject
{
	// ==============================================
	// 定義
	// ==============================================
	
	private PlayMakerFSM fsm;

	// ==============================================
	// プロパティ
	// ==============================================
	
	public override bool IsBackEnable
	{
		get { return false; }
	}

	// ==============================================
	// ビルドイン関数
	// ==============================================

	/// <summary>
	///  初期化
	/// </summary>
	void Awake()
	{
		fsm = GetComponent<PlayMakerFSM>();
		
		TutorialSetting();
	}	

	// ==============================================
	// カスタム関数
	// ==============================================

	/// <summary>
	/// ヘッダー情報の初期化
	/// </summary>
	void InitHeader()
	{
		SingletonMonoBehaviour<Header>.Instance.IsBackEnable = false;
		SingletonMonoBehaviour<Header>.Instance.IsNormal = true;
		SingletonMonoBehaviour<Header>.Instance.SetHeader(Header.HeaderText.ALBUM);
		SingletonMonoBehaviour<Header>.Instance.Refresh();

		SingletonMonoBehaviour<Header>.Instance.Show(false);
		
		SingletonMonoBehaviour<TextureManager>.Instance.Clear();
		
		System.GC.Collect();

		// 初期化済みであれば処理飛ばす
		if(SingletonMonoBehaviour<Common>.Instance.IsDefaultSceneCheckOK && SingletonMonoBehaviour<DateTimeManager>.Instance.IsReady)
		{
			// Skipping needs both the default-scene check and ready server time; if either is
			// missing, the full sequence runs.
			fsm.SendEvent("SKIP");
		}
		else
		{
			// Keyed by this object's name, so the Hide in GoAlbumPage removes this same panel.
			SingletonMonoBehaviour<BlackPanelManager>.Instance.Show(base.name);
		
			GoNext();
		}
	}

	/// <summary>
	///  ログイン
	/// </summary>
	void OnCheckLogin()
	{
		// GoNext is the callback, so the state machine advances only when the login bonus check
		// calls back.
		SingletonMonoBehaviour<LoginBonusManager>.Instance.Check(GoNext);
	}

	/// <summary>
	/// タイトルに戻る
	/// </summary>
	void OnBackToTitle()
	{
		Common.Instance.CurrentSceneManager.LoadLevel("Title");
	}

	/// <summary>
	/// マスターデータロード
	/// </summary>
	/// <returns></returns>
	IEnumerator OnLoadMasterData()
	{
		// マスターデータアップデータのスキップ
		MasterDataUpdater.Instance.Skip();

		//ローディング待ち
		yield return new WaitForSeconds(0.1f);
		MasterDataManager.Instance.LoadAll();

		// Polls once per frame with no time limit until IsLoadComplete turns true.
		while (!SingletonMonoBehaviour<MasterDataManager>.Instance.IsLoadComplete)
		{
			yield return null;

		}
		MasterDataUpdater.Instance.isCheckOK = false;

		GoNext();
	}

	/// <summary>
	/// アセットバンドルの最終チェック
	/// </summary>
	/// <returns></returns>
	IEnumerator OnCheckAssetBundle()
	{
		// A tutorial skips the check entirely, and a bundle set that is already complete also
		// passes straight through.
		if(!SingletonMonoBehaviour<TutorialManager>.Instance.IsTutorial)
		{
			// アセットバンドルの再チェック
			if(!SingletonMonoBehaviour<AssetBundleManager>.Instance.IsLoadComplete)
			{
				SingletonMonoBehaviour<AssetBundleManager>.Instance.CachCheck();
				while(!SingletonMonoBehaviour<AssetBundleManager>.Instance.IsCachChecked)	
				{
					yield return null;
				}

				// If the set is still incomplete after the recheck, a message is shown; OK
				// disables touch and loads the title scene without sending any state machine
				// event.
				if(SingletonMonoBehaviour<AssetBundleManager>.Instance.IsLoadComplete)
				{
					GoNext();
				}
				else
				{
					Common.Instance.CurrentSceneManager.OpenSingleMessageWindow("アップデート","新しいアップデートが確認されました\nタイトルに戻ります",
					() => {
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
						SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
						Common.Instance.CurrentSceneManager.LoadLevel(Common.SceneName.Title);
					},
					"OK");
				}
			}
			else
			{
				GoNext();
			}
		}
		else
		{
			// チュートリアル中はチェックしない			
			GoNext();
		}
	}
	
	/// <summary>
	/// 時間の取得
	/// </summary>
	void GetTime()
	{
		// Reuses server time that is already ready; otherwise it connects and maps success to
		// POSITIVE and error to NEGATIVE.
		if(SingletonMonoBehaviour<DateTimeManager>.Instance.IsReady)
		{
			Positive();
		}
		else
		{
			SingletonMonoBehaviour<DateTimeManager>.Instance.Connect((string success)=>{
				Positive();
			},(string error)=>{
				Negative();
			});
		}
	}

	/// <summary>
	/// サーバーとの同期完了
	/// </summary>
	void OnSynchronized()
	{
		// With no photos there is nothing to fetch, so POSITIVE is sent at once; otherwise
		// ConnectOK or ConnectError sends the event later.
		if(UserDataManager.Instance.Photo.Count > 0)
		{
			//写真情報の取得
			PlayerDataSynchronizer.Instance.AddRequest(APIManager.PlayerDatas.PLAYER_PHOTO, ConnectOK, ConnectError);
		}
		else
		{
			Positive();
		}	
	}

	/// <summary>
	/// タイトルに戻る確認処理
	/// </summary>	
	void OnConfirimBackToTitle()
	{
		Common.Instance.CurrentSceneManager.OpenDoubleMessageWindow("タイトルに戻る","タイトルに戻ります\nよろしいですか？",
			()=>{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
				Positive();
			},
			()=>{
				// No sends NEGATIVE when server time is ready and GO_NEXT when it is not, so the
				// state machine can branch on whether time was fetched.
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CANCEL);

				if(SingletonMonoBehaviour<DateTimeManager>.Instance.IsReady)
				{
					Negative();
				}
				else
				{
					GoNext();
				}
			},
			"はい", "いいえ"
		);
	}

	/// <summary>
	/// 写真テクスチャーのロード
	/// </summary>
	/// <returns></returns>
	IEnumerator OnLoadPhotoTexture()
	{
		// Waits one frame and moves on; no texture is loaded here.
		yield return null;
		GoNext();
	}

	/// <summary>
	/// アルバムページに移動
	/// </summary>
	void GoAlbumPage()
	{
		SingletonMonoBehaviour<BlackPanelManager>.Instance.Hide(base.name);

		AlbumSceneManager.Instance.LoadScene(AlbumSceneManager.SceneName.AlbumShowScene, null);
	}

	void GoNext()
	{
		fsm.SendEvent("GO_NEXT");
	}
	
	void Positive()
	{
		fsm.SendEvent("POSITIVE");
	}

	void Negative()
	{
		fsm.SendEvent("NEGATIVE");
	}

	void ConnectOK(string key)
	{
		// The key is ignored; only success or failure reaches the state machine.
		fsm.SendEvent("POSITIVE");
	}

	void ConnectError(string key)
	{
		fsm.SendEvent("NEGATIVE");
	}

	void TutorialSetting()
	{
		if(!SingletonMonoBehaviour<TutorialManager>.Instance.IsTutorial)
		{		
			return;
		}

		// Combined into one multicast delegate; each handler acts and returns true only for its
		// own method name.
		tutorialAction = _OnCheckLogin;
		tutorialAction += _OnCheckUpdate;
		tutorialAction += _MasterDataType;
		tutorialAction += _OnLoadMasterData;
	}

	bool _OnCheckLogin(string methodName)
	{

		if(methodName != "OnCheckLogin")
			return false;

		fsm.SendEvent("POSITIVE");

		return true;

	}

	bool _OnCheckUpdate(string methodName)
	{
		if(methodName != "OnCheckUpdate")
			return false;

		GoNext();

		return true;

	}
	bool _MasterDataType (string methodName)
	{
		if (methodName != "MasterDataType")
			return false;
		// Loads the master data as the normal step does, and moves on once it is loaded.
		StartCoroutine(OnLoadMasterData());
		return true;
	}
	bool _OnLoadMasterData(string methodName)
	{
		if(methodName != "OnLoadMasterData")
			return false;
		
		// Advances without loading, unlike the MasterDataType step.
		GoNext();
		
		return true;
	}
}
