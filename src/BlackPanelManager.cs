using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The dark panel over the screen that blocks touches while anything waits: a window, a request,
/// a load. It stays while any caller id is registered; each caller hides only its own id. It fades
/// in and out, and the callers switch the progress spinner on it themselves.
/// </summary>
public class BlackPanelManager : SingletonMonoBehaviour<BlackPanelManager>
{
	public UISprite imgBlack;

	public UISprite progressSprite;

	/// <summary>
	/// False leaves the panel clear (it still blocks), so a window already under it is not darkened
	/// twice.
	/// </summary>
	public bool isBlack = true;

	private static readonly float BLACK_ALPHA = 0.5f;

	private static readonly float FADE_TIME = 0.2f;

	private List<string> ids = new List<string>();

	protected override void Awake()
	{
		base.Awake();
		imgBlack.alpha = 0f;
		imgBlack.gameObject.SetActive(false);
		progressSprite.gameObject.SetActive(false);
	}

	/// <summary>
	/// Showing the same id twice registers it once, so one Hide(id) clears it.
	/// </summary>
	public void Show(string id)
	{
		if (!ids.Contains(id)) {
			ids.Add(id);
		}
		imgBlack.gameObject.SetActive(true);
	}

	public void Hide(string id)
	{
		ids.Remove(id);
	}

	/// <summary>
	/// Drops every caller's id at once.
	/// </summary>
	public void Hide()
	{
		ids.Clear();
	}

	private void Update()
	{
		float target = (ids.Count > 0 && isBlack) ? BLACK_ALPHA : 0f;
		float step = BLACK_ALPHA * Time.deltaTime / FADE_TIME;
		imgBlack.alpha = imgBlack.alpha < target ? Mathf.Min(target, imgBlack.alpha + step) : Mathf.Max(target, imgBlack.alpha - step);
		// Gone once no one holds it and it has faded out.
		imgBlack.gameObject.SetActive(ids.Count > 0 || imgBlack.alpha > 0f);
	}
}
