using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The tab bar at the bottom: Top, Model, Album and Shop, each loading its level through Common.
/// The tutorial can allow only some tabs (AddEnableScene) and hang an action on a tab
/// (AddPushedAction), run when it is pressed. Hidden (inactive, so it takes no taps) until a scene
/// shows it.
/// </summary>
public class Footer : SingletonMonoBehaviour<Footer>
{
	/// <summary>
	/// The names are the level names.
	/// </summary>
	public enum Scene
	{
		Top,
		Model,
		Album,
		Shop,
	}

	/// <summary>The tabs; sprite "footer_" + scene + "_on" or "_off".</summary>
	public UISprite imgTop;
	public UISprite imgModel;
	public UISprite imgAlbum;
	public UISprite imgShop;

	/// <summary>How far below its place the bar slides from.</summary>
	private static readonly float SLIDE_Y = -150f;

	private static readonly float SLIDE_TIME = 0.3f;

	private bool isHide;

	/// <summary>
	/// When not empty, only these tabs work.
	/// </summary>
	private List<Scene> enableScenes = new List<Scene>();

	private Dictionary<Scene, Action> pushedActions = new Dictionary<Scene, Action>();

	protected override void Awake()
	{
		base.Awake();
		Hide(false);
	}

	/// <summary>
	/// Lights the tab of the level shown.
	/// </summary>
	public void SetCurrentScene(Scene scene)
	{
		SetTab(imgTop, Scene.Top, scene);
		SetTab(imgModel, Scene.Model, scene);
		SetTab(imgAlbum, Scene.Album, scene);
		SetTab(imgShop, Scene.Shop, scene);
	}

	private void SetTab(UISprite tab, Scene scene, Scene current)
	{
		tab.spriteName = "footer_" + scene.ToString().ToLower() + (scene == current ? "_on" : "_off");
	}

	public void AddEnableScene(Scene scene)
	{
		if (!enableScenes.Contains(scene)) {
			enableScenes.Add(scene);
		}
	}

	public void ClearEnableScene()
	{
		enableScenes.Clear();
	}

	public void AddPushedAction(Scene scene, Action action)
	{
		if (pushedActions.ContainsKey(scene)) {
			pushedActions[scene] += action;
		} else {
			pushedActions[scene] = action;
		}
	}

	public void ClearPushedAction()
	{
		pushedActions.Clear();
	}

	/// <summary>
	/// With isAnimation the bar slides up into place.
	/// </summary>
	public void Show(bool isAnimation)
	{
		isHide = false;
		gameObject.SetActive(true);
		if (isAnimation) {
			transform.localPosition = new Vector3(0f, SLIDE_Y, 0f);
			iTween.MoveTo(gameObject, iTween.Hash("y", 0f, "islocal", true, "time", SLIDE_TIME));
		} else {
			transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// With isAnimation the bar slides down and goes when it is out.
	/// </summary>
	public void Hide(bool isAnimation)
	{
		isHide = true;
		if (isAnimation && gameObject.activeInHierarchy) {
			iTween.MoveTo(gameObject, iTween.Hash("y", SLIDE_Y, "islocal", true, "time", SLIDE_TIME));
			StartCoroutine(InnerHide());
		} else {
			gameObject.SetActive(false);
		}
	}

	private IEnumerator InnerHide()
	{
		yield return new WaitForSeconds(SLIDE_TIME);
		// A Show during the slide keeps it.
		if (isHide) {
			gameObject.SetActive(false);
		}
	}

	public void OnClickTop()
	{
		Push(Scene.Top);
	}

	public void OnClickModel()
	{
		Push(Scene.Model);
	}

	public void OnClickAlbum()
	{
		Push(Scene.Album);
	}

	public void OnClickShop()
	{
		Push(Scene.Shop);
	}

	/// <summary>
	/// The tab of the level shown does nothing; a tab not allowed only sounds.
	/// </summary>
	private void Push(Scene scene)
	{
		if (isHide || Application.loadedLevelName == scene.ToString()) {
			return;
		}
		if (enableScenes.Count > 0 && !enableScenes.Contains(scene)) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.DISABLE_PUSH);
			return;
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
		Action action;
		if (pushedActions.TryGetValue(scene, out action) && action != null) {
			action();
		}
		SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
		SingletonMonoBehaviour<Common>.Instance.Load(scene.ToString());
	}
}
