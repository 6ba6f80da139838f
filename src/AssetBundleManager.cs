/*
 * Checks which asset bundles listed by MAssetBundle.Get are missing from Unity's cache at their
 * version, downloads them, and later hands cached bundles to callers. A PlayMakerFSM on the same
 * object holds the flow's state. Public calls and coroutines reach it only through events such as
 * CHECK_CACH, DOWNLOAD, POSITIVE, NEGATIVE and TIME_OVER, and the readiness properties read back
 * its active state name. The check fills downloadTargets, which the size figures and the download
 * loop then share, while loadedFileSize keeps bytes per bundle id as downloads advance. Awake must
 * run before any call, since every path goes through fsm.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class AssetBundleManager : SingletonMonoBehaviour<AssetBundleManager>
{
	public float progress = 0;

	/// <summary>
	/// 全てのアセットバンドルがロード完了しているか
	/// </summary>
	public bool IsLoadComplete {
		get {
			return fsm.ActiveStateName.Equals ("Ready");
		}
	}

	/// <summary>
	/// キャッシュのチェックが終わっているか
	/// </summary>
	public bool IsCachChecked {
		get {
			// Counts as checked in the Wait state or once loading is complete, so GetCach works in
			// both.
			return fsm.ActiveStateName.Equals ("Wait") || IsLoadComplete;
		}
	}

	/// <summary>
	/// キャッシュされていないアセットバンドルの総容量
	/// </summary>
	public int NonCachedFileSize {
		get {
			int size = 0;
			foreach (MAssetBundle target in downloadTargets) {
				size += target.Size;
			}
			return size;
		}
	}

	/// <summary>
	/// ダウンロード済みの容量
	/// </summary>
	public int NowLoadingFileSize {
		get {
			int size = 0;
			foreach (MAssetBundle target in downloadTargets) {
				// Bundles with no entry yet have not started and add nothing.
				if(loadedFileSize.ContainsKey(target.Id)) {
					size += loadedFileSize[target.Id];
				}
			}
			return size;
		}
	}

	/// <summary>
	/// ダウンロード済みのサイズ比率
	/// </summary>
	float Progress {
		get {
			// Example: 800 of 2000 pending bytes gives 0.4.
			return (float)NowLoadingFileSize / (float)NonCachedFileSize;
		}
	}

	/// <summary>
	/// ダウンロード済みのIDと現在のサイズ
	/// </summary>
	private Dictionary<int, int> loadedFileSize = new Dictionary<int, int>();

	/// <summary>
	/// ダウンロードする対象
	/// </summary>
	private List<MAssetBundle> downloadTargets = new List<MAssetBundle>();

	/// <summary>
	/// ステートマシン
	/// </summary>
	private PlayMakerFSM fsm;

	protected override void Awake ()
	{
		base.Awake ();
		fsm = GetComponent<PlayMakerFSM> ();
	}

	/// <summary>
	/// キャッシュをチェック
	/// </summary>
	public void CachCheck ()
	{
		fsm.SendEvent ("CHECK_CACH");
	}

	/// <summary>
	/// キャッシュの取得
	/// </summary>
	public void GetCach ()
	{
		// Before the check has finished, the request is dropped, not queued.
		if (IsCachChecked) {
			fsm.SendEvent ("DOWNLOAD");
		}
	}

	/// <summary>
	/// キャッシュの存在をチェック
	/// </summary>
	/// <returns>キャッシュされていないデータがあるか</returns>
	IEnumerator OnGetNonCachedFileSize ()
	{
		// Waits a frame at a time until Unity's cache is ready before querying it.
		while (!Caching.ready) {
			yield return null;
		}

		// Both collections restart, so a repeated check reflects only bundles still missing.
		loadedFileSize.Clear ();
		downloadTargets.Clear ();

		foreach (MAssetBundle master in MAssetBundle.Get()) {
			if (!Caching.IsVersionCached (master.Path, master.Version)) {
				downloadTargets.Add (master);
			}
		}

		// POSITIVE means there is something to download; NEGATIVE means every listed bundle is
		// already cached.
		if (downloadTargets.Count > 0) {
			Positive ();
		} else {
			Negative ();
		}
	}

	/// <summary>
	/// マスターデータのファイルを非同期でダウンロード
	/// </summary>
	IEnumerator OnDownloadAssetBundle ()
	{
		while (!Caching.ready) {
			yield return null;
		}

		bool result = true;

		for (int i = 0; i < downloadTargets.Count; i++) {
			MAssetBundle master = downloadTargets [i];
			// Bundles cached by an earlier, interrupted pass are skipped, so a retry resumes
			// rather than starts over.
			if (Caching.IsVersionCached (master.Path, master.Version)) {
				continue;
			} 

			using (var www = WWW.LoadFromCacheOrDownload (master.Path, master.Version)) {
				yield return StartCoroutine (InnerDownloadAssetBundle (www, master));

				// InnerDownloadAssetBundle returns before completion only on a stall, so an
				// unfinished request here means a timeout.
				if (!www.isDone) {
					result = false;
					i = downloadTargets.Count + 1; //強制終了
					fsm.SendEvent ("TIME_OVER");
					break;
				}

				if (!string.IsNullOrEmpty(www.error)) {
					result = false;
					i = downloadTargets.Count + 1; //強制終了
					Negative ();
					break;
				}

				// Records the full size once complete, since the last polled progress may be below
				// 1.
				loadedFileSize[master.Id] = master.Size;
			}
		}

		yield return null;

		if (result == true) {
			Positive ();
		}
	}

	/// <summary>
	/// マスターデータのファイルを非同期でダウンロード [内部処理]
	/// </summary>
	IEnumerator InnerDownloadAssetBundle (WWW www, MAssetBundle master, float limit = 1.0f)
	{
		float start = Time.realtimeSinceStartup;
		float p = 0.0f;

		while (!www.isDone) {
			progress = www.progress;
			// Example: Size 2000 at progress 0.4 records 800.
			loadedFileSize[master.Id] = Mathf.RoundToInt (master.Size * progress);

			// 進行状況が更新されていれば、開始時間をリセット
			if (progress > p || p >= 0.8f) {
				p = progress;
				start = Time.realtimeSinceStartup;
			}

			// 進行状況が0.15以下のまま、limitをオーバーしていれば抜ける
			float t = Time.realtimeSinceStartup - start;
			// Example: with limit 1, progress stuck at 0.1 for over a second ends the loop, but
			// stuck at 0.5 it keeps waiting.
			if (t > limit && p <= 0.15f) {
				break;
			}

			yield return null;
		}

		yield return null;
	}

	/// <summary>
	/// ダウンロードタイムオーバーの表示
	/// </summary>
	void OnTimeOver ()
	{
		// Yes sends POSITIVE and no sends NEGATIVE; the state machine decides what each leads to.
		Common.Instance.CurrentSceneManager.OpenDoubleMessageWindow ("接続失敗",
		                                                             "接続がタイムアウトしました\nリトライしますか？",
		                                                             () => {
						SoundManager.Instance.PlaySE (SoundManager.SEPath.CLICK);
						Positive ();
				},
		                                                             () => {
						SoundManager.Instance.PlaySE (SoundManager.SEPath.CANCEL);
						Negative ();
				}, "はい", "いいえ");
	}

	/// <summary>
	/// ダウンロードでエラーの表示
	/// </summary>
	void OnDownloadError ()
	{
		// Same choice as OnTimeOver, shown for a failed request rather than a stall.
		Common.Instance.CurrentSceneManager.OpenDoubleMessageWindow ("接続失敗",
		                                                             "接続に失敗しました\nリトライしますか？",
		                                                             () => {
						SoundManager.Instance.PlaySE (SoundManager.SEPath.CLICK);
						Positive ();
				},
		                                                             () => {
						SoundManager.Instance.PlaySE (SoundManager.SEPath.CANCEL);
						Negative ();
				}, "はい", "いいえ");
	}

	/// <summary>
	/// タイトルに戻る
	/// </summary>
	void GoTitle ()
	{
		Common.Instance.CurrentSceneManager.LoadLevel (Common.SceneName.Title);
	}

	/// <summary>
	/// アセットを読み込む
	/// </summary>
	public void LoadAssets (string key, Action<AssetBundle> action)
	{
		// Requests made before loading is complete, or for an unknown key, return silently without
		// calling action.
		if (!IsLoadComplete) {
			return;
		}

		MAssetBundle master = MAssetBundle.Get ().Find ((MAssetBundle obj) => {
			return obj.BundleKey == key;
		});

		if (master == null) {
			return;
		}

		StartCoroutine (InnerLoadAssets (master, action));
	}

	/// <summary>
	/// アセットを読み込む [内部処理]
	/// </summary>
	IEnumerator InnerLoadAssets (MAssetBundle master, Action<AssetBundle> action)
	{
		using (var www = WWW.LoadFromCacheOrDownload (master.Path, master.Version)) {
			yield return www;

			if (!string.IsNullOrEmpty(www.error)) {
				yield break;
			}

			AssetBundle bundle = www.assetBundle;

			if (action != null) {
				// The callback must take what it needs from the bundle before returning.
				action (bundle);
			}

			// Unload(false) frees the bundle but keeps objects already loaded from it.
			bundle.Unload (false);
		}
	}

	void Positive ()
	{
		fsm.SendEvent ("POSITIVE");
	}

	void Negative ()
	{
		fsm.SendEvent ("NEGATIVE");
	}
}
