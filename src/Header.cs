using UnityEngine;
using System.Collections;

/// <summary>
/// The bar at the top of every screen after the title: the screen's title, the back button, and in
/// the normal form the play points, the GT (money) and the charge button. Its buttons are handed to
/// the scene shown (Common.CurrentSceneManager.CurrentSceneObject). Hidden (inactive, so it takes no
/// taps) until a scene shows it.
/// </summary>
public class Header : SingletonMonoBehaviour<Header>
{
	/// <summary>
	/// The title shown; its sprite is "header_" and the member name in lower case.
	/// </summary>
	public enum HeaderText
	{
		TOP,
		MODEL,
		ALBUM,
		SHOP,
		PHOTOSESSION,
		PRESENT,
		TRAINING,
	}

	public UISprite imgTitle;
	public GameObject btnBack;
	/// <summary>The normal form's parts: play points, GT and the charge button.</summary>
	public UILabel lblPlayPoint;
	public UISprite imgPlayPoint;
	public UILabel lblMoney;
	public GameObject btnCharge;
	/// <summary>The GT purchase window the charge button opens.</summary>
	public GameObject purchaseItemPrefab;

	/// <summary>Play points when full.</summary>
	private static readonly float MAX_PLAY_POINT = 100f;

	/// <summary>How far above its place the bar slides from.</summary>
	private static readonly float SLIDE_Y = 150f;

	private static readonly float SLIDE_TIME = 0.3f;

	private bool isHide;

	private bool isNormal;

	public bool IsBackEnable {
		get { return btnBack.activeSelf; }
		set { btnBack.SetActive(value); }
	}

	public bool IsNormal {
		get { return isNormal; }
		set {
			isNormal = value;
			lblPlayPoint.gameObject.SetActive(value);
			imgPlayPoint.gameObject.SetActive(value);
			lblMoney.gameObject.SetActive(value);
			btnCharge.SetActive(value);
		}
	}

	public bool IsHide {
		get { return isHide; }
	}

	protected override void Awake()
	{
		base.Awake();
		IsNormal = true;
		Hide(false);
	}

	public void SetHeader(HeaderText text)
	{
		imgTitle.spriteName = "header_" + text.ToString().ToLower();
	}

	/// <summary>
	/// Shows the user's current play points and GT.
	/// </summary>
	public void Refresh()
	{
		TUser user = SingletonMonoBehaviour<UserDataManager>.Instance.User;
		lblMoney.text = user.Money.ToString();
		lblPlayPoint.text = user.PlayPoint.ToString();
		imgPlayPoint.fillAmount = user.PlayPoint / MAX_PLAY_POINT;
	}

	/// <summary>
	/// With isAnimation the bar slides down into place.
	/// </summary>
	public void Show(bool isAnimation = false)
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
	/// With isAnimation the bar slides up and goes when it is out.
	/// </summary>
	public void Hide(bool isAnimation = false)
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

	private BaseSceneObject CurrentSceneObject {
		get {
			BaseSceneManager manager = SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager;
			return manager != null ? manager.CurrentSceneObject : null;
		}
	}

	public void OnClickBackButton()
	{
		if (isHide || !IsBackEnable || CurrentSceneObject == null) {
			return;
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CANCEL);
		CurrentSceneObject.OnClickHeaderBackButton();
	}

	public void OnClickHelpButton()
	{
		if (isHide || CurrentSceneObject == null) {
			return;
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
		CurrentSceneObject.OnClickHelpButton();
	}

	/// <summary>
	/// Also called by scenes that open the GT purchase themselves (the photo session).
	/// </summary>
	public void OnClickChargeButton()
	{
		if (CurrentSceneObject != null) {
			CurrentSceneObject.OnClickChargeButton();
		}
	}
}
