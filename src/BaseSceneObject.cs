using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the sub-scenes of a level. The level's manager sets args and then activates the object;
/// the header forwards its buttons to the scene shown.
/// </summary>
public abstract class BaseSceneObject : MonoBehaviour
{
	/// <summary>The arguments the scene was shown with; null when none were given.</summary>
	public Dictionary<string, object> args;

	/// <summary>Tutorial hooks, chained with +=; see TutorialEvent.</summary>
	protected TutorialAction tutorialAction;

	/// <summary>The music of the scene; NOT_CHANGE keeps what plays.</summary>
	protected virtual SoundManager.BGMPath SceneBGM {
		get { return SoundManager.BGMPath.NOT_CHANGE; }
	}

	/// <summary>Whether the header's back button acts now.</summary>
	public virtual bool IsBackEnable {
		get { return true; }
	}

	protected virtual bool IsShowHelpButton {
		get { return false; }
	}

	protected virtual void OnEnable()
	{
		if (SceneBGM != SoundManager.BGMPath.NOT_CHANGE) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(SceneBGM);
		}
	}

	/// <summary>
	/// Goes back to the previous scene.
	/// </summary>
	public virtual void OnClickHeaderBackButton()
	{
		if (!IsBackEnable) {
			return;
		}
		SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.Back(1);
	}

	/// <summary>
	/// Opens the GT purchase window. Product data must be loaded, and an unfinished purchase is
	/// offered for sending first.
	/// </summary>
	public virtual void OnClickChargeButton()
	{
		BaseSceneManager manager = SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager;
		PurchaseManager purchase = SingletonMonoBehaviour<PurchaseManager>.Instance;
		if (!purchase.IsReady) {
			manager.OpenSingleMessageWindow("データ取得エラー", "GTのデータが取得できておりません\n\nTOP画面に戻ってGTのデータを\n再度取得し直してください", () => {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
			}, "OK");
			return;
		}
		if (purchase.HasReceipt) {
			manager.OpenDoubleMessageWindow("中断データ発見", "中断した購入記録を発見しました\n記録を送信して購入処理を完了させてください", () => {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
				purchase.ConnectReady();
				purchase.ConnectGameServer();
			}, () => {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CANCEL);
			}, "はい", "いいえ");
			return;
		}
		PurchaseItemWindow window = manager.SetMessageWindow<PurchaseItemWindow>(SingletonMonoBehaviour<Header>.Instance.purchaseItemPrefab);
		window.SetInfo(gameObject, "OnClickPurchaseItemButton");
	}

	/// <summary>
	/// PurchaseItemWindow's product tap, the message OnClickChargeButton names: the confirm window.
	/// </summary>
	void OnClickPurchaseItemButton(MPurchaseItems item)
	{
		SingletonMonoBehaviour<PurchaseManager>.Instance.ShowConfrimWindow(item);
	}

	public virtual void OnClickHelpButton()
	{
	}

	/// <summary>
	/// Runs the tutorial hooks for a step; true when one of them handled it, and then the caller
	/// skips its own work.
	/// </summary>
	protected bool TutorialEvent(string methodName)
	{
		if (tutorialAction == null) {
			return false;
		}
		foreach (TutorialAction action in tutorialAction.GetInvocationList()) {
			if (action(methodName)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The index-th item of a list of items made from prefab under parent, made when the list is
	/// shorter.
	/// </summary>
	protected T GetUIButton<T>(List<T> list, int index, GameObject parent, GameObject prefab) where T : Component
	{
		while (list.Count <= index) {
			list.Add(NGUITools.AddChild(parent, prefab).GetComponent<T>());
		}
		return list[index];
	}
}
