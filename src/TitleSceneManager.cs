using UnityEngine;

/// <summary>
/// Title scene manager.
///　TitleシーンのManagerClass
/// </summary>
public class TitleSceneManager : BaseSceneManager
{
	/// <summary>
	/// シーン名を定義した列挙型.
	/// </summary>
	public enum SceneName
	{
		/// <summary>タイトルのデフォルト状態.</summary>
		TitleDefaultScene,

		/// <summary>アセットバンドルのロード.</summary>
		TitleLoadingScene,
	}

	/// <summary>インスタンス.</summary>
	private static TitleSceneManager instance;

	/// <summary>
	/// Gets the instance.
	/// インスタンスのゲッター
	/// </summary>
	/// <value>The instance.</value>
	public static TitleSceneManager Instance
	{
		get {
			if (instance == null) {
				// The scene is searched only while nothing is cached, and the first match is kept.
				instance = FindObjectOfType<TitleSceneManager>();
			}
			if (instance == null) {
				// When no manager exists, this logs and returns null.
				Debug.LogError(typeof(TitleSceneManager).Name + " is noting");
			}
			return instance;
		}
	}

	/// <summary>
	/// Get the specified parent.
	/// instanceに何も入ってなかったら、データの型を足す
	/// </summary>
	/// <param name="parent">Parent.</param>
	public static TitleSceneManager Get(GameObject parent = null)
	{
		// A component is added only when none exists and a parent is given.
		if (Instance == null && parent != null) {
			instance = parent.AddComponent<TitleSceneManager>();
			return instance;
		}
		return Instance;
	}

	/// <summary>
	/// Gets the default scene.
	/// </summary>
	/// <value>The default scene.</value>
	public override BaseSceneManager.Scene DefaultScene {
		get { return new BaseSceneManager.Scene(SceneName.TitleDefaultScene.ToString()); }
	}

	/// <summary>
	/// Awake.
	/// </summary>
	protected override void Awake()
	{
		// Duplicate managers remove only their component and skip base.Awake, so Instance stays
		// the first one found.
		if (Instance != this) {
			Destroy(this);
			return;
		}
		base.Awake();
	}
}
