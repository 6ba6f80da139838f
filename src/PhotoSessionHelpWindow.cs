using UnityEngine;
using System;

/// <summary>
/// Pages through the photo session help images "00" to "04", which the cut select scene preloads.
/// The caller sets the fields and calls Open. While isReadOk is false, as in the tutorial, the
/// close button appears only once the last page has been shown.
/// </summary>
public class PhotoSessionHelpWindow : BaseMessageWindow {

	private static readonly int PAGE_NUM = 5;

	public UITexture image;
	public UILabel lblPage;
	public GameObject objPrev;
	public GameObject objNext;
	public GameObject objClose;

	public bool isReadOk = true;
	public Action onfinishedAction;

	private int page;

	public override void Open () {
		ShowPage (0);
		base.Open ();
	}

	public void OnClickPrev () {
		if (page > 0) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (SoundManager.SEPath.CLICK);
			ShowPage (page - 1);
		}
	}

	public void OnClickNext () {
		if (page < PAGE_NUM - 1) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (SoundManager.SEPath.CLICK);
			ShowPage (page + 1);
		}
	}

	/// <summary>
	/// Ignored while the close button is hidden. The action runs before Close.
	/// </summary>
	public void OnClickClose () {
		if (!objClose.activeSelf) {
			return;
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE (SoundManager.SEPath.CLICK);
		if (onfinishedAction != null) {
			onfinishedAction ();
		}
		onfinishedAction = null;
		Close ();
	}

	private void ShowPage (int page) {
		this.page = page;
		if (page == PAGE_NUM - 1) {
			isReadOk = true;
		}
		objPrev.SetActive (page > 0);
		objNext.SetActive (page < PAGE_NUM - 1);
		objClose.SetActive (isReadOk);
		lblPage.text = string.Format ("{0}/{1}", page + 1, PAGE_NUM);

		// A late texture for a page already left is dropped.
		string path = TextureManager.PATH + TextureManager.HELP_PATH + string.Format ("{0:D2}", page);
		SingletonMonoBehaviour<TextureManager>.Instance.Load (path, (Texture2D tex) => {
			if (this.page == page) {
				image.mainTexture = tex;
			}
		});
	}
}
