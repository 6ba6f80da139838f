/*
 * Shows the login-bonus window. SetInfo logs analytics for the bonus and picks either the
 * 1000-point banner or the standard banner with item or point details and an optional streak
 * label, then opens the window. OnClickWindow plays a click sound, runs the stored callback once
 * and closes the window.
 */
using UnityEngine;

public class LoginBonusWindow : BaseMessageWindow
{
	// 一般ログインボーナスの場合に出すバナー
	public UITexture imgBackground;
	
	public UISprite imgItem;
	// 1000ガチャポイントの場合に出すバナー
	public UITexture imgBigBonus;
	public UILabel lblLogin;

	private System.Action onClickedAction;

	/// <summary>
	/// ログインボーナスのマスターIDとガチャポイントの枚数、ログイン回数により表示情報をセットする
	/// </summary>
	public void SetInfo(int itemSetId, int gachaPoint, int count, System.Action onClickedAction)
	{
		// When no set matches, itemset stays null. That skips the set-name analytics event and
		// makes the standard layout show gacha points instead of an item.
		MItemSet itemset = MItemSet.Find(obj => obj.Id == itemSetId);
		
		if (itemset != null)
		{
			SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(
				AnalysisManager.StringCategory.LOGIN,
				AnalysisManager.StringAction.LOGIN_BONUS,
				AnalysisManager.StringLabel.ITEM_SET + ":" + itemset.SetName, AnalysisManager.Number.NON_NUMBER);
		}
		
		// Points and login count are logged every time, even when they are zero.
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(
			AnalysisManager.StringCategory.LOGIN,
			AnalysisManager.StringAction.LOGIN_BONUS,
			AnalysisManager.StringLabel.GACHA_POINT,
			gachaPoint);
		
		SingletonMonoBehaviour<AnalysisManager>.Instance.LogEvent(
			AnalysisManager.StringCategory.LOGIN,
			AnalysisManager.StringAction.LOGIN_BONUS,
			AnalysisManager.StringLabel.COUNT + ":" + count, AnalysisManager.Number.NON_NUMBER);

		if (gachaPoint > 0)
		{
			// Point gain is reported separately only when some points were granted.
			SingletonMonoBehaviour<AnalysisManager>.Instance.GetGachaPoint(
				AnalysisManager.StringAction.LOGIN_BONUS, gachaPoint);
		}

		this.onClickedAction = onClickedAction;
		
		// Exactly 1000 points shows the big bonus banner only, without the title, item or streak
		// label.
		if (gachaPoint == 1000)
		{
			imgBigBonus.gameObject.SetActive(true);
			
			// バナーテクスチャをロードして表示
			SingletonMonoBehaviour<TextureManager>.Instance.LoadBackground(
				"1000gacha_point",
				(Texture2D tex) => { this.imgBigBonus.mainTexture = tex; } );
		}
		else
		{
			imgBackground.gameObject.SetActive(true);
			imgItem.gameObject.SetActive(true);

			// バナーテクスチャをロードして表示
			SingletonMonoBehaviour<TextureManager>.Instance.LoadBackground(
				"login_bonus",
				(Texture2D tex) => { this.imgBackground.mainTexture = tex; } );
			
			if (itemset != null)
			{
				this.title.text = itemset.SetName;
				this.imgItem.spriteName = itemset.ItemImage;
			}
			else
			{
				// For example, 50 points with no item set shows the point icon and a title ending
				// in 50.
				this.imgItem.spriteName = "item_gachapoint";
				this.title.text = "ガチャポイント：" + gachaPoint.ToString();
			}
			
			// ログインカウントが2以上なら、連続ログイン表示をする
			if (count > 1)
			{
				// With a count of 1 or less, the label keeps whatever state the prefab gave it.
				lblLogin.gameObject.SetActive(true);
				lblLogin.text = string.Format("{0}日連続ログイン中", count);
			}
		}
		
		// ウインドウを開く
		Open();
	}

	/// <summary>
	/// ウインドウがクリックされたときの処理
	/// </summary>
	public void OnClickWindow()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);

		// 持たせておいた処理を実行する
		if (onClickedAction != null) onClickedAction();
		// Cleared after running so that a later click cannot run it again.
		onClickedAction = null;
		
		// ウインドウを閉じる
		Close();
	}
}
