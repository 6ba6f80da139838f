/*
 * Scene manager for the shop. It exposes the sub-scene names as an enum and converts them to
 * strings for the base loader. It holds the gacha-point display and keeps one instance in the
 * scene, located lazily and shared through Instance.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * ショップシーンの管理
 */
public class ShopSceneManager : BaseSceneManager {

	/// <summary>
	/// Each value's name is the string passed to the base LoadScene.
	/// </summary>
	public enum SceneName {
		ShopDefaultScene,
		ShopItemScene,
		ShopGachaListScene,
		ShopGachaDetailScene,
		ShopGachaAnimationScene,
		ShopGachaResultScene,
		ShopTweetScene,
		ShopGachaValueScene,
	}

	[System.Serializable]
	public class GachaPoint {

		public GameObject objGachaPoint;
		public UILabel lblGachaPoint;
		
		private int point;
		public int Point {
			get { return point; }
			set { 
				point = value; 
				lblGachaPoint.text = value.ToString();
			}
		}
		
		public void Show () {
			objGachaPoint.gameObject.SetActive (true);
		}
		
		public void Hide () {
			objGachaPoint.gameObject.SetActive (false);
		}

		/// <summary>
		/// Pulls the current value from user data, which also updates the label.
		/// </summary>
		public void Refresh () {
			Point = SingletonMonoBehaviour<UserDataManager>.Instance.User.GachaPoint;
		}
	}

	public override BaseSceneManager.Scene DefaultScene { 
		get { 
			// The default entry is ShopDefaultScene with no arguments.
			return new BaseSceneManager.Scene (SceneName.ShopDefaultScene.ToString (), null); 
		} 
	}

	private static ShopSceneManager instance;
	public static ShopSceneManager Instance {
		get { 
			if (instance == null) { 
				// Searches the scene only while no instance is cached; if none is found, an error
				// is logged and null is returned.
				instance = FindObjectOfType (typeof(ShopSceneManager)) as ShopSceneManager; 
			} 

			if (instance == null) {
				Debug.LogError (typeof(ShopSceneManager).Name + " is noting");
			}

			return instance;
		}
	}

	public GachaPoint gachaPoint;

	public static ShopSceneManager Get(GameObject parent = null) {
		if (Instance == null && parent != null) {
			// Adds the component to the given object only when no instance exists and a parent is
			// supplied.
			instance = parent.AddComponent<ShopSceneManager>();
			return instance;
		} else {
			return Instance;
		}
	}
	
	protected override void Awake () {
		// A second manager removes only its own component and skips base setup.
		if (Instance != this) {
			Destroy (this);
			return;
		}
		base.Awake ();
	}

	void OnEnable () {
		// The footer marks the shop tab whenever this manager is enabled.
		SingletonMonoBehaviour<Footer>.Instance.SetCurrentScene (Footer.Scene.Shop);
	}
	
	public void LoadScene (SceneName scene, Dictionary<string, object> args) {
		LoadScene (scene.ToString (), args);
	}	
}
