using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the level managers. A level's sub-scenes are BaseSceneObject children of the manager,
/// named after their scene and kept inactive; the manager shows one at a time, keeps the history
/// of the ones it left, opens the shared windows on topPanel and plays the circle effects.
/// </summary>
public abstract class BaseSceneManager : MonoBehaviour
{
	/// <summary>
	/// A sub-scene and the arguments it is shown with.
	/// </summary>
	public class Scene
	{
		public string name;
		public Dictionary<string, object> args;

		public Scene(string name, Dictionary<string, object> args = null)
		{
			this.name = name;
			this.args = args;
		}
	}

	/// <summary>Panel the windows and effects are put on.</summary>
	public UIPanel topPanel;
	/// <summary>Panel of the scene contents.</summary>
	public UIPanel mainPanel;

	public GameObject singleMessageWindowPrefab;
	public GameObject doubleMessageWindowPrefab;
	public GameObject tripleMessageWindowPrefab;
	public GameObject fourMessageWindowPrefab;
	public GameObject inputMessageWindowPrefab;
	public GameObject textureWindowPrefab;
	public GameObject circlePrefab;

	/// <summary>The scene shown now.</summary>
	public Scene currentScene;

	/// <summary>The scenes left for the current one, the latest on top.</summary>
	private Stack<Scene> sceneStack = new Stack<Scene>();

	private Action<string> inputAction;

	public abstract Scene DefaultScene { get; }

	public BaseSceneObject CurrentSceneObject { get; private set; }

	/// <summary>
	/// Subclasses call base.Awake() once they know they are the level's manager.
	/// </summary>
	protected virtual void Awake()
	{
		SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager = this;
	}

	/// <summary>
	/// Shows the default scene once the level is built.
	/// </summary>
	protected virtual void Start()
	{
		Scene scene = DefaultScene;
		LoadScene(scene.name, scene.args);
	}

	/// <summary>
	/// Shows the named scene; the current one goes into the history.
	/// </summary>
	public void LoadScene(string sceneName, Dictionary<string, object> args = null)
	{
		if (currentScene != null) {
			sceneStack.Push(currentScene);
		}
		Show(new Scene(sceneName, args));
	}

	/// <summary>
	/// Goes back to the previous scene, which is shown with the given args. With no history the
	/// previous level is loaded.
	/// </summary>
	public void Return(Dictionary<string, object> args)
	{
		if (sceneStack.Count == 0) {
			SingletonMonoBehaviour<Common>.Instance.Back();
			return;
		}
		Scene scene = sceneStack.Pop();
		scene.args = args;
		Show(scene);
	}

	/// <summary>
	/// Goes back count scenes (at most to the first), each shown with the args it had. With no
	/// history the previous level is loaded.
	/// </summary>
	public void Back(int count)
	{
		if (sceneStack.Count == 0) {
			SingletonMonoBehaviour<Common>.Instance.Back();
			return;
		}
		Scene scene = null;
		for (int i = 0; i < count && sceneStack.Count > 0; i++) {
			scene = sceneStack.Pop();
		}
		Show(scene);
	}

	/// <summary>
	/// Forgets the history; the current scene stays.
	/// </summary>
	public void Clear()
	{
		sceneStack.Clear();
	}

	private void Show(Scene scene)
	{
		if (CurrentSceneObject != null) {
			CurrentSceneObject.gameObject.SetActive(false);
		}
		currentScene = scene;
		CurrentSceneObject = null;
		foreach (BaseSceneObject sceneObject in gameObject.GetComponentsInChildren<BaseSceneObject>(true)) {
			if (sceneObject.name == scene.name) {
				CurrentSceneObject = sceneObject;
			}
		}
		if (CurrentSceneObject == null) {
			Debug.LogError(scene.name + " is noting");
			return;
		}
		// args first: the scene reads them in OnEnable.
		CurrentSceneObject.args = scene.args;
		CurrentSceneObject.gameObject.SetActive(true);
	}

	public void LoadLevel(string levelName)
	{
		SingletonMonoBehaviour<Common>.Instance.Load(levelName);
	}

	public void LoadLevel(Common.SceneName sceneName)
	{
		SingletonMonoBehaviour<Common>.Instance.Load(sceneName);
	}

	/// <summary>
	/// Puts a window made from the prefab on topPanel; the caller fills and opens it.
	/// </summary>
	public T SetMessageWindow<T>(GameObject prefab) where T : Component
	{
		return NGUITools.AddChild(topPanel.gameObject, prefab).GetComponent<T>();
	}

	public SingleMessageWindow OpenSingleMessageWindow(string title, string message, Action action, string buttonText = "OK")
	{
		SingleMessageWindow window = SetMessageWindow<SingleMessageWindow>(singleMessageWindowPrefab);
		window.SetInfo(title, message, action, buttonText);
		return window;
	}

	public DoubleMessageWindow OpenDoubleMessageWindow(string title, string message, Action okAction, Action cancelAction, string okLabel = "はい", string cancelLabel = "いいえ")
	{
		DoubleMessageWindow window = SetMessageWindow<DoubleMessageWindow>(doubleMessageWindowPrefab);
		window.SetInfo(title, message, okAction, cancelAction, okLabel, cancelLabel);
		return window;
	}

	public TripleMessageWindow OpenTripleMessageWindow(string title, string message, string leftText, Action leftAction, string rightText, Action rightAction, string centerText, Action centerAction)
	{
		TripleMessageWindow window = SetMessageWindow<TripleMessageWindow>(tripleMessageWindowPrefab);
		window.SetInfo(title, message, leftText, leftAction, rightText, rightAction, centerText, centerAction);
		return window;
	}

	public FourMessageWindow OpenFourMessageWindow(string title, string message, string text1, Action action1, string text2, Action action2, string text3, Action action3, string text4, Action action4)
	{
		FourMessageWindow window = SetMessageWindow<FourMessageWindow>(fourMessageWindowPrefab);
		window.SetInfo(title, message, text1, action1, text2, action2, text3, action3, text4, action4);
		return window;
	}

	/// <summary>
	/// The window sends the entered text to this object's InputName, which hands it to okAction.
	/// A window closed without a text (its cancel) runs cancelAction. The window has no button
	/// labels, so the labels go unused.
	/// </summary>
	public InputNameWindow OpenInputMessageWindow(string title, string message, Action<string> okAction, Action cancelAction, string okLabel, string cancelLabel)
	{
		InputNameWindow window = SetMessageWindow<InputNameWindow>(inputMessageWindowPrefab);
		window.title.text = title;
		window.message.text = message;
		inputAction = okAction;
		window.SetInfo(gameObject);
		StartCoroutine(WaitInputClosed(window, cancelAction));
		return window;
	}

	private IEnumerator WaitInputClosed(InputNameWindow window, Action cancelAction)
	{
		while (window != null) {
			yield return null;
		}
		if (inputAction != null) {
			inputAction = null;
			if (cancelAction != null) {
				cancelAction();
			}
		}
	}

	private void InputName(string value)
	{
		Action<string> action = inputAction;
		inputAction = null;
		if (action != null) {
			action(value);
		}
	}

	public TextureWindow OpenTextureWindow(string path, Action onClosedAction, Action onOtherTapAction = null)
	{
		TextureWindow window = SetMessageWindow<TextureWindow>(textureWindowPrefab);
		window.SetInfo(path, onClosedAction, onOtherTapAction);
		return window;
	}

	/// <summary>
	/// count rings at (x, y), one every interval seconds, after the sound. x and y are on topPanel,
	/// or world coordinates (a transform.position) when isLocal is false.
	/// </summary>
	public void SetCircle(float x, float y, int count, float interval, int color, SoundManager.SEPath se, bool isLocal = true)
	{
		UICircle.Param[] circles = new UICircle.Param[count];
		for (int i = 0; i < count; i++) {
			circles[i] = new UICircle.Param(x, y);
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(se);
		StartCoroutine(PlayCircles(circles, interval, color, isLocal));
	}

	/// <summary>
	/// One ring of color 0 at each point, one every interval seconds.
	/// </summary>
	public void SetCircle(float interval, UICircle.Param[] circles)
	{
		StartCoroutine(PlayCircles(circles, interval, 0, true));
	}

	/// <summary>
	/// count rings at random points of the screen, one every interval seconds, after the sound.
	/// </summary>
	public void RandomCircle(int count, float interval, int color, SoundManager.SEPath se = SoundManager.SEPath.NONE)
	{
		UICircle.Param[] circles = new UICircle.Param[count];
		for (int i = 0; i < count; i++) {
			circles[i] = new UICircle.Param(UnityEngine.Random.Range(-280f, 280f), UnityEngine.Random.Range(-400f, 400f));
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(se);
		StartCoroutine(PlayCircles(circles, interval, color, true));
	}

	private IEnumerator PlayCircles(UICircle.Param[] circles, float interval, int color, bool isLocal)
	{
		foreach (UICircle.Param param in circles) {
			UICircle circle = NGUITools.AddChild(topPanel.gameObject, circlePrefab).GetComponent<UICircle>();
			circle.SetInfo(param, color);
			if (!isLocal) {
				circle.transform.position = new Vector3(param.x, param.y, circle.transform.position.z);
			}
			yield return new WaitForSeconds(interval);
		}
	}

	/// <summary>
	/// A preloader on topPanel; whoever gets it destroys it when done.
	/// </summary>
	public UIPreloader GetPreloader()
	{
		GameObject go = new GameObject("Preloader");
		go.transform.parent = topPanel.transform;
		return go.AddComponent<UIPreloader>();
	}
}
