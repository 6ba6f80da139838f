/*
 * Loads the Model scene by its enum name when GoToModelScene is called.
 */
using UnityEngine;

public class TitleNewsScene : BaseSceneObject
{
	/// <summary>
	/// モデルシーンへ遷移する
	/// </summary>
	private void GoToModelScene()
	{
		Common.Instance.CurrentSceneManager.LoadLevel(Common.SceneName.Model.ToString());
	}
}
