using System;
using UnityEngine;
using System.Collections;

public class TitleLoadingScene : BaseSceneObject
{
	/// <summary>FSM.</summary>
	private PlayMakerFSM fsm;

	/// <summary>ローディングラベル.</summary>
	public UILabel lblLoding;

	/// <summary>ローディングバーの時の％表示.</summary>
	public UILabel lblPercent;

	/// <summary>ローディングバー.</summary>
	public UISprite imgLoadingBar;

	/// <summary>ローディング.</summary>
	public GameObject objLoading;

	/// <summary>ボイスアンカー.</summary>
	public GameObject objVoiceAnchor;

	/// <summary>ボイスボタン.</summary>
	public CommonButton[] voiceButtons;

	/// <summary>ダウンロード予定のファイルの最大数.</summary>
	private float maxCount;

	/// <summary>ダウンロードしたファイルの数.</summary>
	private float loadedCount;

	/// <summary>
	/// 再生するBGM.
	/// </summary>
	/// <value>The scene bgm.</value>
	protected override SoundManager.BGMPath SceneBGM { get { return SoundManager.BGMPath.TITLE; } }

	/// <summary>
	/// BackButton適用
	/// </summary>
	public override bool IsBackEnable { get { return false; } }

	/// <summary>
	/// マスターデータのロード中かどうか判断するフラグ.
	/// </summary>
	/// <value><c>true</c> if this instance is master data loading; otherwise, <c>false</c>.</value>
	public bool IsMasterDataLoading { get { return fsm.ActiveStateName.Equals("LoadMasterData"); } }

	/// <summary>
	/// アセットバンドルのロード中かどうか判断するフラグ
	/// </summary>
	/// <value><c>true</c> if this instance is asset bundle loading; otherwise, <c>false</c>.</value>
	public bool IsAssetBundleLoading { get { return fsm.ActiveStateName.Equals("LoadAssetBundle"); } }

	/// <summary>
	/// ロード中の文字列.
	/// </summary>
	/// <value>The load string.</value>
	private string LoadString {
		get {
			// ゲームデータ、ゲームファイルで分かりやすくさし変える
			if (IsMasterDataLoading) {
				return "ゲームデータ取得中...";
			} else if (IsAssetBundleLoading) {
				return "ゲームファイル取得中...";
			}
			return "ゲームデータ取得中...";
		}
	}

	/// <summary>
	/// Awake.初期化
	/// </summary>
	private void Awake()
	{
		fsm = GetComponent<PlayMakerFSM>();
		foreach (CommonButton btn in voiceButtons) {
			btn.SetMessage(gameObject, "OnClickVoiceButton");
			// Voice buttons play a voice on click, so their touch sound is silenced.
			btn.touchedSE = SoundManager.SEPath.NONE;
		}
	}

	/// <summary>
	/// OnEnable.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
		
		objLoading.gameObject.SetActive(false);
		maxCount = 0;
		loadedCount = 0;
		// The voice buttons appear only when the user's voice setting is on.
		objVoiceAnchor.SetActive(UserDataManager.Instance.User.Voice);
		// The FSM advances as soon as the scene is enabled. Counters are reset first so a previous
		// run's totals do not carry over.
		GoNext();
	}

	/// <summary>
	/// Update.
	/// </summary>
	void Update()
	{
		SetLoading();
	}

	/// <summary>
	/// ローディング情報の取得
	/// </summary>
	private void SetLoading()
	{
		// Nothing is updated while the loading bar is hidden.
		if (!objLoading.activeSelf) {
			return;
		}

		// マスターデータかアセットバンドルかで処理分け
		if (IsMasterDataLoading) {
			loadedCount = MasterDataUpdater.Instance.LoadingCount;
			imgLoadingBar.fillAmount = loadedCount / Mathf.Max(1f, maxCount);
		} else if (IsAssetBundleLoading) {
			loadedCount = SingletonMonoBehaviour<AssetBundleManager>.Instance.NowLoadingFileSize;
			// During bundle loading, the bar follows the manager's progress, while the percentage
			// uses loaded size over NonCachedFileSize.
			imgLoadingBar.fillAmount = SingletonMonoBehaviour<AssetBundleManager>.Instance.progress;
		}

		// 文字列の設定
		lblLoding.text = LoadString;
		float denominator = maxCount;
		// The divisor is clamped to 1 so the text stays numeric. For example, max 0 and loaded 0
		// gives "000.0%", and max 200 and loaded 50 gives "025.0%".
		if (denominator < 1) {
			denominator = 1;
		}
		float progress = 100 * loadedCount / denominator;
		// "000.0" zero-pads to three integer digits, so 25 shows as "025.0%".
		lblPercent.text = string.Format("{0:000.0}%", progress);
	}

	/// <summary>
	/// マスターデータのバージョンチェック
	/// </summary>
	private void OnCheckMasterDataVersion()
	{
		// マスターデータのバージョンに変更があり、アップデート可能な状態かどうかの確認
		if (MasterDataUpdater.Instance.IsUpdateReady) {
			// 更新が必要
			Negative();
		} else {
			// 更新の必要ナシ
			Positive();
		}
	}

	/// <summary>
	/// ローディングバーの表示
	/// </summary>
	private void OnShowLoadingBar()
	{
		objLoading.gameObject.SetActive(true);
		GoNext();
	}

	/// <summary>
	/// マスターデータのロードをする
	/// </summary>
	/// <returns>The master data loaded.</returns>
	private IEnumerator OnLoadMasterData()
	{
		objLoading.gameObject.SetActive(true);

		// アップデートチェック
		MasterDataUpdater.Instance.UpdateTable();
		// Wait until the updater reports its record count, which is the bar's denominator.
		while (MasterDataUpdater.Instance.MaxRecode < 1) {
			yield return null;
		}

		// ロードカウントのセット.
		maxCount += MasterDataUpdater.Instance.MaxRecode;

		// アップデートが終わるまで待つ
		while (!MasterDataUpdater.Instance.IsUpdateFinished) {
			yield return null;
		}
		GoNext();
	}

	/// <summary>
	/// アセットバンドルのデータ取得
	/// </summary>
	/// <returns>The asset bundle data.</returns>
	private IEnumerator OnGetAssetBundleData()
	{
		// 初期データのキャッシュを確保	チュートリアルの場合は省く
		if (!TutorialManager.Instance.IsTutorial) {
			SingletonMonoBehaviour<MasterDataManager>.Instance.LoadAll();
			while (!SingletonMonoBehaviour<MasterDataManager>.Instance.IsLoadComplete) {
				yield return null;
			}
		}

		GoNext();
	}

	/// <summary>
	/// アセットバンドルのキャッシュチェック
	/// </summary>
	/// <returns>The asset bundle cash.</returns>
	private IEnumerator OnCheckAssetBundleCash()
	{
		// チュートリアルの場合は省く
		if (TutorialManager.Instance.IsTutorial) {
			Positive();
		} else {
			SingletonMonoBehaviour<AssetBundleManager>.Instance.CachCheck();
			while (!SingletonMonoBehaviour<AssetBundleManager>.Instance.IsCachChecked) {
				yield return null;
			}

			if (SingletonMonoBehaviour<AssetBundleManager>.Instance.IsLoadComplete) {
				Positive();
			} else {
				Negative();
			}
		}
	}

	/// <summary>
	/// アセットバンドルのファイルサイズ取得
	/// </summary>
	/// <returns>The asset bundle size.</returns>
	private IEnumerator GetAssetBundleSize()
	{
		// 初期化
		loadedCount = 0;
		// The unit switches from master-data records to the uncached bundle size, and loadedCount
		// is reset to match.
		maxCount = SingletonMonoBehaviour<AssetBundleManager>.Instance.NonCachedFileSize;

		// This yields one frame before advancing.
		yield return null;
		GoNext();
	}

	/// <summary>
	/// アセットバンドルのロード
	/// </summary>
	/// <returns>The asset bundle.</returns>
	private IEnumerator OnLoadAssetBundle()
	{
		SingletonMonoBehaviour<AssetBundleManager>.Instance.GetCach();
		while (!SingletonMonoBehaviour<AssetBundleManager>.Instance.IsLoadComplete) {
			yield return null;
		}
		GoNext();
	}

	/// <summary>
	/// ローディングバーの非表示
	/// </summary>
	private void OnHideLoadingBar()
	{
		objLoading.SetActive(false);
		GoNext();
	}

	/// <summary>
	/// ログインボーナスが存在しているかどうか返す
	/// </summary>
	private void OnCheckLoginBonus()
	{
		// This always sends NEGATIVE, so the login bonus step is skipped.
		Negative();
	}

	/// <summary>
	/// ログインボーナスの表示
	/// </summary>
	private void OnShowLoginBonus()
	{
		GoNext();
	}

	/// <summary>
	/// アップデート終了時の遷移
	/// </summary>
	private void OnUpdateFinish()
	{
		if (!TutorialManager.Instance.IsTutorial) {
			// チュートリアル処理分け
			Common.Instance.Load("Top");
		} else {
			TutorialManager.Instance.Load();
		}
	}

	/// <summary>
	/// ボイスボタンをクリックした時のアクション
	/// </summary>
	/// <param name="btn">Button.</param>
	private void OnClickVoiceButton(CommonButton btn)
	{
		// ボタン判定
		int clickId = int.Parse(btn.name);
		string voice = string.Empty;

		// チュートリアル関係の場合処理を変える（クリア通知のボイスの境目）
		bool isTutorial;
		switch (clickId) {
		case 1:
			isTutorial = TutorialManager.Instance.IsTutorial;
			voice = isTutorial ? "akane_photosession_joy_3_05" : "akane_photosession_angry_3_04";
			break;
		case 2:
			isTutorial = TutorialManager.Instance.IsTutorial;
			voice = isTutorial ? "akane_photosession_joy_1_03" : "akane_photosession_trouble_2_03";
			break;
		case 3:
			isTutorial = TutorialManager.Instance.IsTutorial;
			voice = isTutorial ? "akane_training_good2_01" : "akane_photosession_cry_1_05";
			break;
		}
		SoundManager.Instance.PlayVoice(voice);
	}

	/// <summary>
	/// 次の状態へ
	/// </summary>
	private void GoNext()
	{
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
