/*
 * Keeps one object alive across scene loads that tracks the current scene name and a stack of
 * earlier ones, so Load pushes and Back pops. It also fixes the frame rate at 60, starts tracking
 * outside staging builds, and reports whether the startup checks have finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GMOMars;

public class Common : SingletonMonoBehaviour<Common> 
{
	public int SelectedCharaId {
		get;
		set;
	}

	/// <summary>
	/// Earlier scene names, newest on top; created lazily through SceneStack.
	/// </summary>
	private Stack<string> sceneStack;

	private string currentSceneName;

	public BaseSceneManager CurrentSceneManager {
		get;
		set;
	}

	public Stack<string> SceneStack {
		get {
			if(sceneStack == null) {
				sceneStack = new Stack<string>();
			}
			return sceneStack;
		}
	}

	public enum SceneName
	{
		Title,
		Model,
		Album,
		Shop,
		Other,
		Tutorial,
		Top,
	}

	protected override void Awake()
	{
		base.Awake();

		DontDestroyOnLoad(gameObject);

		Application.targetFrameRate = 60;
	}

	private void Start() {
		if(!App.IS_STAGING) {
			GMOMarsPlugin.setConfig("UUID", true);
			GMOMarsPlugin.track(string.Empty, App.AACode, string.Empty);
		}
	}
	
	/// <summary>
	/// シーンをロードします。
	/// </summary>
	/// <param name="sceneName">Scene name.</param>
	public void Load(SceneName sceneName)
	{
		Load(sceneName.ToString());
	}

	public void Load(string sceneName)
	{
		// 新しくロードするシーンがスタックの一番最新の項目
		// と同じシーンの場合はスタックに積まない。
		// (リトライの場合などにスタックに残してしまうと
		//  スタックが増えて行ってしまうのを防ぐ)
		if(!String.IsNullOrEmpty(currentSceneName) &&
				currentSceneName != sceneName) {
			SceneStack.Push(currentSceneName);
		}

		// Reset on every load, including a reload of the same scene.
		MasterDataUpdater.Instance.isCheckOK = false;

		// Example: with current "Top", Load("Album") pushes "Top"; calling Load("Album") again
		// pushes nothing.
		currentSceneName = sceneName;
		Application.LoadLevelAsync(sceneName);
	}

	public void Back()
	{
		if(SceneStack.Count > 0) {
			// The scene being left is not pushed, so Top, Album, Shop then Back returns to Album
			// with only Top left; on an empty stack Back does nothing.
			currentSceneName = SceneStack.Pop();
			Application.LoadLevel(currentSceneName);
		}
	}

	/// <summary>
	/// デフォルトのシーンチェックが完了しているかどうかを取得します
	/// </summary>
	/// <value><c>true</c> if the default scene check is OK; otherwise, <c>false</c>.</value>
	public bool IsDefaultSceneCheckOK {
		get {
			// True only when the cache is checked, the login check passed and the master data
			// manager is not idle.
			if(!AssetBundleManager.Instance.IsCachChecked) {
				return false;
			}
			if(!DateTimeManager.Instance.IsLoginCheckOK) {
				return false;
			}
			if(MasterDataManager.Instance.IsIdle) {
				return false;
			}
			return true;
		}
	}
}
