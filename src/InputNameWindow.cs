using RestKit;
using UnityEngine;

/// <summary>
/// InputNameWindow.
/// ユーザー名登録用のウインドウ
/// </summary>
public class InputNameWindow : BaseMessageWindow
{
	/// <summary>プレイヤー名.</summary>
	public UILabel lblName;

	/// <summary>バリデーションラベル.</summary>
	public UILabel lblVal;

	/// <summary>メッセージを飛ばす先.</summary>
	private GameObject controller;

	/// <summary>
	/// メッセージ先を設定してウインドウを開く.
	/// </summary>
	public void SetInfo(GameObject controller)
	{
		this.controller = controller;
		Open();
	}

	/// <summary>
	/// OKボタンを押した時のアクション
	/// </summary>
	public void OnClickButton()
	{
		// バリデーションの処理
		if (string.IsNullOrEmpty(lblName.text)) {
			// An empty name shows the validation label and keeps the window open.
			lblVal.gameObject.SetActive(true);
			return;
		}
		// The controller must have an InputName(string) method, such as the one in
		// TitleDefaultScene.
		controller.SendMessage("InputName", lblName.text);
		Close();
	}
}
