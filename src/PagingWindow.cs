using UnityEngine;
using System;

/// <summary>
/// Picks an album page with the arrows. SetInfo does not open the window; the caller sets the
/// actions and calls Open. onClickAction receives the 1-based page, or 0 when there is no page.
/// </summary>
public class PagingWindow : BaseMessageWindow {

	public UILabel lblPage;

	public Action<int> onClickAction;
	public Action onCancelAction;

	private int min;
	private int max;
	private int page;

	private int Page {
		get { return page; }
		set {
			page = value;
			lblPage.text = string.Format ("{0:D2}/{1:D2}", value, max);
		}
	}

	/// <summary>
	/// Pages below 1 are never offered, so min 0 with max 5 steps through 1 to 5, starting at 1.
	/// </summary>
	public void SetInfo (int min, int max) {
		this.max = max;
		this.min = Mathf.Min (Mathf.Max (min, 1), max);
		Page = this.min;
	}

	/// <summary>
	/// The arrows wrap around at both ends.
	/// </summary>
	public void OnClickPrev () {
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (SoundManager.SEPath.CLICK);
		Page = page > min ? page - 1 : max;
	}

	public void OnClickNext () {
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (SoundManager.SEPath.CLICK);
		Page = page < max ? page + 1 : min;
	}

	public void OnClickPositive () {
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (SoundManager.SEPath.CLICK);
		if (onClickAction != null) {
			onClickAction (page);
		}
		Close ();
	}

	public void OnClickNegative () {
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (SoundManager.SEPath.CANCEL);
		if (onCancelAction != null) {
			onCancelAction ();
		}
		Close ();
	}
}
