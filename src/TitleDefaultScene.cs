/*
 * Runs the title screen as a chain of steps driven by the attached PlayMakerFSM: most private
 * On... handlers do one step and report the result through GoNext, Positive or Negative, which
 * send GO_NEXT, POSITIVE or NEGATIVE so the FSM chooses what runs next. The steps check the device
 * UUID with the server, register a new player under a generated name, log in, sync player data,
 * check master data and asset bundles, and update the push token, then load Top, the tutorial, or
 * the loading scene. The isUpdateOK field links the update steps: OnIdle resets it,
 * OnCheckMasterDataUpdate sets it, OnCheckAssetBundle may clear it, and OnCheckUpdateOK reads it.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RestKit;

/// <summary>
/// タイトルシーンの状態を定義するコンポーネントクラス.
/// </summary>
[RequireComponent(typeof(PlayMakerFSM))]
public class TitleDefaultScene : BaseSceneObject
{
	/// <summary>FSM.</summary>
	private PlayMakerFSM fsm;

	/// <summary>スタートボタン.</summary>
	public CommonButton titleButton;

	/// <summary>パスワード入力ボタン.</summary>
	public GameObject objPassword;

	/// <summary>タイトル.</summary>
	public GameObject objTitle;

	/// <summary>チュートリアルタイトル.</summary>
	public GameObject objTutorialTitle;

	/// <summary>マスターデータ、アセットバンドルのアップデートフラグ.</summary>
	private bool isUpdateOK;

	/// <summary>
	/// 再生するBGM.
	/// </summary>
	/// <value>The scene bgm.</value>
	protected override SoundManager.BGMPath SceneBGM { get { return SoundManager.BGMPath.TITLE; } }

	/// <summary>
	/// BackButton適用
	/// </summary>
	public override bool IsBackEnable { get { return fsm.ActiveStateName == "Idle"; } }

	/// <summary>
	/// Awake.初期化
	/// </summary>
	private void Awake()
	{
		// The fsm must be cached here, because IsBackEnable and the three event helpers read it;
		// RequireComponent ensures the component exists.
		fsm = GetComponent<PlayMakerFSM>();
		// Clicks on the start button arrive as OnClickStartButton; that handler acts only while
		// the FSM is in Idle.
		titleButton.SetMessage(gameObject, "OnClickStartButton");
	}

	/// <summary>
	/// Start.
	/// </summary>
	void Start()
	{
	}

	/// <summary>
	/// OnEnable.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();

		// The tutorial and normal titles each pair a different title object with a different
		// greeting voice.
		string voice;

		// チュートリアルか通常タイトル識別
		if (TutorialManager.Instance.IsTutorial) {
			objTutorialTitle.SetActive(true);
			objTitle.SetActive(false);
			voice = "akane_photosession_start_03";
		} else {
			objTutorialTitle.SetActive(false);
			objTitle.SetActive(true);
			voice = "akane_title_call_01";
		}

		// マスターデータ、テクスチャのメモリのクリア
		MasterDataManager.Instance.Clear();
		// Master data, textures and a forced garbage collection are cleared every time this scene
		// is enabled, so data from earlier play does not stay in memory while the flow reloads it.
		MasterDataManager.Instance.GoIdle();
		TextureManager.Instance.Clear();
		System.GC.Collect();

		// ボイス再生
		SoundManager.Instance.PlayVoice(voice);

		// The data transfer button shows only while no player id is stored (0 or less), that is,
		// before this device has an account.
		objPassword.SetActive(UserDataManager.Instance.User.PlayerId <= 0);
	}

	/// <summary>
	/// スタートをクリックした時のアクション
	/// </summary>
	/// <param name="btn">Button.</param>
	private void OnClickStartButton(CommonButton btn)
	{
		// IsBackEnable also acts as the Idle-state guard, so clicks made during network steps are
		// ignored.
		if (IsBackEnable) {
			GoNext();
		}
	}

	/// <summary>
	/// パスワード入力をクリック時のアクション
	/// </summary>
	private void OnClickPasswordButton()
	{
		if (IsBackEnable) {
			Negative();
		}
	}

	/// <summary>
	/// パスワード入力の表示
	/// </summary>
	private void OnShowPasswordInput()
	{
		// Every path from this dialog sends GO_NEXT: a successful transfer also plays the circle
		// effect and hides the transfer button, while a failed transfer or a cancel just moves on.
		TitleSceneManager.Instance.OpenInputMessageWindow("データ移行", "データ移行用のパスワードを入力してください",
			(password) => {
				SingletonMonoBehaviour<APIManager>.Instance.TransferExecute(password, (success) => {
					TitleSceneManager.Instance.RandomCircle(10, 0.15f, 0, SoundManager.SEPath.GAME_START);
					objPassword.SetActive(false);
					GoNext();
				}, (error) => {
					GoNext();
				});
			},
			() => {
				SoundManager.Instance.PlaySE(SoundManager.SEPath.CANCEL);
				GoNext();
			},
			"OK", "キャンセル");
	}

	/// <summary>
	/// アイドル状態
	/// </summary>
	private void OnIdle()
	{
		// ブラックパネルを非表示
		BlackPanelManager.Instance.Hide();

		// マスターデータ、アセットバンドルのアップデートフラグをOFFに
		isUpdateOK = false;
	}

	/// <summary>
	/// UUIDのチェック
	/// </summary>
	private void OnCheckUUID()
	{
		// ブラックパネルを表示
		BlackPanelManager.Instance.Show("connect");

		// サーバーでUUID確認
		SingletonMonoBehaviour<APIManager>.Instance.CheckUUID((success) => {
			
			// In a reply with status 1, "msg" carries the player id: "0" means a new user and
			// sends GO_NEXT, while "1234" is stored, saved and sends POSITIVE; int.Parse throws if
			// the field is not numeric.
			Dictionary<string, object> json = (Dictionary<string, object>)Serializer.Deserialize(success);
			int resultStatus = int.Parse(json["status"].ToString());
			string resultMessage = json["msg"].ToString();
			if (resultStatus == 1) {
				int playerId = int.Parse(resultMessage);
				Dictionary<string, object> contents = json["contents"] as Dictionary<string, object>;
				int inReview = int.Parse(contents["in_review"].ToString());
				// "in_review" is required in contents, but "reward_cpi" is optional and only
				// written when present.
				if (contents.ContainsKey("reward_cpi")) {
					int rewardCpi = int.Parse(contents["reward_cpi"].ToString());
					SingletonMonoBehaviour<UserDataManager>.Instance.User.RewardCPI = rewardCpi;
				}
				SingletonMonoBehaviour<AnalysisManager>.Instance.inReView = inReview;
				// 解析ログを送る
				SingletonMonoBehaviour<AnalysisManager>.Instance.AnalysisStart();
				if (playerId > 0) {
					// ログイン成功
					SingletonMonoBehaviour<UserDataManager>.Instance.User.PlayerId = playerId;
					SingletonMonoBehaviour<UserDataManager>.Instance.Save();
					Positive();
				} else {
					// 新規ユーザー
					GoNext();
				}
			} else {
				// 接続失敗
				ConnectError(() => {
					SoundManager.Instance.PlaySE(SoundManager.SEPath.CLICK);
					Negative();
				});
			}
		}, (error) => {
			// A transport failure sends NEGATIVE at once, while a status other than 1 first shows
			// the error dialog and waits for OK.
			Negative();
		});
	}

	/// <summary>
	/// ユーザー新規登録
	/// </summary>
	private void OnSignIn()
	{
		// A GUID string is 36 characters; removing the four hyphens leaves 32 hex digits, and the
		// first 4 become the name, e.g. "3f2a9c01-…" gives "3f2a".
		string playerName = Guid.NewGuid().ToString();
		playerName = playerName.Replace("-", string.Empty);
		if (playerName.Length > 4)
			playerName = playerName.Substring(0, 4);
		InputName(playerName);
	}

	/// <summary>
	/// プレイヤー新規登録のリクエスト
	/// </summary>
	/// <param name="value">プレイヤー名</param>
	private void InputName(string value)
	{
		// Only status 1 with a contents object stores the server's player_id and this name, logs
		// account creation and sends POSITIVE; every other reply shows the error dialog and then
		// sends NEGATIVE.
		SingletonMonoBehaviour<APIManager>.Instance.Signin(value, (success) => {
			Dictionary<string, object> json = (Dictionary<string, object>)Serializer.Deserialize(success);
			int resultStatus = int.Parse(json["status"].ToString());
			if (resultStatus == 1) {
				Dictionary<string, object> contents = json["contents"] as Dictionary<string, object>;
				if (contents != null) {
					int playerId = int.Parse(contents["player_id"].ToString());
					UserDataManager.Instance.User.PlayerId = playerId;
					UserDataManager.Instance.User.PlayerName = value;
					UserDataManager.Instance.Save();
					SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(
						AnalysisManager.StringCategory.USER,
						AnalysisManager.StringAction.ACCOUNT,
						AnalysisManager.StringLabel.CREATE,
						AnalysisManager.Number.NON_NUMBER
					);
					Positive();
				} else {
					ConnectError(() => {
						SoundManager.Instance.PlaySE(SoundManager.SEPath.CLICK);
						Negative();
					});
				}
			} else {
				ConnectError(() => {
					SoundManager.Instance.PlaySE(SoundManager.SEPath.CLICK);
					Negative();
				});
			}
		}, (error) => {
			Negative();
		});
	}

	/// <summary>
	/// ログイン
	/// </summary>
	private void OnLogin()
	{
		SingletonMonoBehaviour<APIManager>.Instance.Login((success) => {
			// "login_bonus" is optional and defaults to 0; player_name, login_token, tutorial_flg
			// and banned must all be present, or the lookup throws.
			Dictionary<string, object> json = (Dictionary<string, object>)Serializer.Deserialize(success);
			int resultStatus = int.Parse(json["status"].ToString());
			if (resultStatus == 1) {
				Dictionary<string, object> contents = json["contents"] as Dictionary<string, object>;
				if (contents != null) {
					Dictionary<string, object> player = contents["player"] as Dictionary<string, object>;
					string playerName = player["player_name"].ToString();
					string loginToken = player["login_token"].ToString();
					int tutorialFlg = int.Parse(player["tutorial_flg"].ToString());
					int loginBonus = 0;
					if (player.ContainsKey("login_bonus")) {
						loginBonus = int.Parse(player["login_bonus"].ToString());
					}
					int banned = int.Parse(player["banned"].ToString());
					UserDataManager.Instance.User.PlayerName = playerName;
					UserDataManager.Instance.User.LoginToken = loginToken;
					UserDataManager.Instance.User.TutorialFlg = tutorialFlg;
					UserDataManager.Instance.User.Banned = banned;
					UserDataManager.Instance.User.LoginBonus = loginBonus;
					UserDataManager.Instance.Save();
					Positive();
				} else {
					ConnectError(() => {
						SoundManager.Instance.PlaySE(SoundManager.SEPath.CLICK);
						Negative();
					});
				}
			} else {
				ConnectError(() => {
					SoundManager.Instance.PlaySE(SoundManager.SEPath.CLICK);
					Negative();
				});
			}
		}, (error) => {
			Negative();
		});
	}

	/// <summary>
	/// アプリのバージョンチェック
	/// </summary>
	private void OnCheckAppVersion()
	{
		// The app version check always passes.
		Positive();
	}

	/// <summary>
	/// ユーザーのデータ同期
	/// </summary>
	private void OnSyncronizedUserData()
	{
		// Tutorial players skip the server sync.
		if(TutorialManager.Instance.IsTutorial) {
			Positive();
		} else {
			// The same eight data kinds are used both to request the data and to parse the reply.
			List<APIManager.PlayerDatas> reqType = new List<APIManager.PlayerDatas>();
			reqType.Add(APIManager.PlayerDatas.CHARACTER);
			reqType.Add(APIManager.PlayerDatas.CUT_UNLOCK);
			reqType.Add(APIManager.PlayerDatas.GACHA_POINT);
			reqType.Add(APIManager.PlayerDatas.ITEM);
			reqType.Add(APIManager.PlayerDatas.ITEMS_MEMORY);
			reqType.Add(APIManager.PlayerDatas.MONEY);
			reqType.Add(APIManager.PlayerDatas.PLAYER_PHOTO);
			reqType.Add(APIManager.PlayerDatas.PLAY_POINT);

			BlackPanelManager.Instance.progressSprite.gameObject.SetActive(true);
			PlayerDataSynchronizer.Instance.AddRequest((success) => {
				if (PlayerDataSynchronizer.Instance.ParsePlayerJsonData(success, reqType.ToArray())) {
					BlackPanelManager.Instance.progressSprite.gameObject.SetActive(false);
					Positive();
				} else {
					BlackPanelManager.Instance.progressSprite.gameObject.SetActive(false);
					// Answering yes to the retry prompt sends GO_NEXT, and answering no sends
					// NEGATIVE.
					Common.Instance.CurrentSceneManager.OpenDoubleMessageWindow("接続エラー", "接続に失敗しました\nリトライしますか？", () => {
						SoundManager.Instance.PlaySE(SoundManager.SEPath.CLICK);
						GoNext();
					}, () => {
						SoundManager.Instance.PlaySE(SoundManager.SEPath.CANCEL);
						Negative();
					}, "はい", "いいえ");
				}
			}, (failed) => {
				BlackPanelManager.Instance.progressSprite.gameObject.SetActive(false);
				Negative();
			}, reqType.ToArray());
		}
	}

	/// <summary>
	/// マスターデータのチェック
	/// </summary>
	/// <returns>The master data update.</returns>
	private IEnumerator OnCheckMasterDataUpdate()
	{
		// マスターデータがアプデ準備が終わっていたら再度通信しない
		if (MasterDataUpdater.Instance.IsUpdateReady && MasterDataUpdater.Instance.isUpdateConnectOK) {
			// No request is made when an update is already prepared and connected; isUpdateOK
			// stays false, so the asset check is skipped and OnCheckUpdateOK later sends NEGATIVE.
			isUpdateOK = false;
			Positive();
		} else {
			BlackPanelManager.Instance.progressSprite.gameObject.SetActive(true);
			// マスターデータのアップデートチェック
			MasterDataUpdater.Instance.UpdateCheck();
			// This coroutine polls once per frame until the updater stops loading.
			while (MasterDataUpdater.Instance.IsLoading) {
				yield return null;
			}
			// If the update is finished, isUpdateOK is set to true and POSITIVE is sent. If the
			// update is only ready, isUpdateOK stays false and POSITIVE is sent. Otherwise
			// NEGATIVE is sent.
			if (MasterDataUpdater.Instance.IsUpdateFinished) {
				// アプデが最新版だった
				isUpdateOK = true;
				Positive();
			} else if (MasterDataUpdater.Instance.IsUpdateReady) {
				// 通信エラーが起きている状態でのアプデだった
				isUpdateOK = false;
				Positive();
			} else {
				// 通信エラーが起きていたため、アップデートが行われなかった
				Negative();
			}
			// The progress sprite is hidden after whichever event was sent.
			BlackPanelManager.Instance.progressSprite.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// OnCheckAssetBundle
	/// </summary>
	/// <returns>The check asset bundle.</returns>
	private IEnumerator OnCheckAssetBundle()
	{

		// The step waits 0.1 seconds before showing the progress sprite.
		yield return new WaitForSeconds(0.1f);

		BlackPanelManager.Instance.progressSprite.gameObject.SetActive(true);
		// The bundle cache is checked only after an up-to-date master data update outside the
		// tutorial; if the cache is incomplete, isUpdateOK is cleared so that OnCheckUpdateOK
		// sends NEGATIVE.
		if (isUpdateOK) {
			// チュートリアルの際は、AssetBundleの取得を行わない
			if (!TutorialManager.Instance.IsTutorial) {
				// アセットバンドルのキャッシュチェック
				MasterDataManager.Instance.LoadAll();
				while (!SingletonMonoBehaviour<MasterDataManager>.Instance.IsLoadComplete) {
					yield return null;
				}

				SingletonMonoBehaviour<AssetBundleManager>.Instance.CachCheck();
				while (!SingletonMonoBehaviour<AssetBundleManager>.Instance.IsCachChecked) {
					yield return null;
				}

				if (!SingletonMonoBehaviour<AssetBundleManager>.Instance.IsLoadComplete) {
					isUpdateOK = false;
				}

				BlackPanelManager.Instance.progressSprite.gameObject.SetActive(false);
			}

			Positive();
		} else {
			// アップデート終了していたらファイルのキャッシュはチェックしない
			Positive();
		}
	}

	/// <summary>
	/// デバイストークンのチェック
	/// </summary>
	private void OnCheckDeveiceToken()
	{
		// Tutorial players skip the token update.
		if (TutorialManager.Instance.IsTutorial) {
			Positive();
			return;
		}

		BlackPanelManager.Instance.progressSprite.gameObject.SetActive(true);
		string token = PushNotificationListener.Instance.GetDeveiceToken();
		// The server is called only for a non-empty token that differs from the stored one, and
		// the new token is saved only after the server accepts it.
		if (!string.IsNullOrEmpty(token) && UserDataManager.Instance.User.PushToken != token) {
			// デバイストークンの更新
			SingletonMonoBehaviour<APIManager>.Instance.ChangePushToken(token, (success) => {
				UserDataManager.Instance.User.PushToken = token;
				UserDataManager.Instance.Save();
				Positive();
			}, (error) => {
				// エラー
				Negative();
			});
		} else {
			Positive();
		}
		BlackPanelManager.Instance.progressSprite.gameObject.SetActive(false);
	}

	/// <summary>
	/// アップデートが最新版かどうのチェック
	/// </summary>
	private void OnCheckUpdateOK()
	{
		// The result of the update steps becomes an FSM branch.
		if (isUpdateOK) {
			Positive();
		} else {
			Negative();
		}
	}

	/// <summary>
	/// トップシーンへ遷移する
	/// </summary>
	private void OnGoToNewsScene()
	{
		// This hides the "connect" panel that OnCheckUUID showed.
		BlackPanelManager.Instance.Hide("connect");
		if (TutorialManager.Instance.IsTutorial) {
			TutorialManager.Instance.Load();
		} else {
			Common.Instance.CurrentSceneManager.LoadLevel("Top");
		}
	}

	/// <summary>
	/// ローディングシーンへ遷移する
	/// </summary>
	private void OnGoToLoadScene()
	{
		BlackPanelManager.Instance.progressSprite.gameObject.SetActive(false);
		BlackPanelManager.Instance.Hide("connect");
		// The scene name string comes from the enum value's name.
		TitleSceneManager.Instance.LoadScene(TitleSceneManager.SceneName.TitleLoadingScene.ToString());
	}

	/// <summary>
	/// 通信エラー.
	/// </summary>
	/// <param name="action">Action.</param>
	private void ConnectError(Action action)
	{
		// The dialog has a single OK button, which runs the given action, usually an SE followed
		// by NEGATIVE.
		Common.Instance.CurrentSceneManager.OpenSingleMessageWindow("接続エラー", "サーバーとの接続に失敗しました", action, "OK");
	}

	/// <summary>
	/// 次の状態へ
	/// </summary>
	private void GoNext()
	{
		// These event names must match the transitions defined in the FSM asset.
		fsm.SendEvent("GO_NEXT");
	}

	/// <summary>
	/// 成功状態へ
	/// </summary>
	private void Positive()
	{
		fsm.SendEvent("POSITIVE");
	}

	/// <summary>
	/// 失敗状態へ
	/// </summary>
	private void Negative()
	{
		fsm.SendEvent("NEGATIVE");
	}

}
