using UnityEngine;

/// <summary>
/// Base of the game's one-of-a-kind components. Instance is the one in the scene, found on first
/// use and kept while it lives, like the scene managers' own Instance. A second copy removes
/// itself in Awake. Keeping an object across level loads is up to the subclass (Common calls
/// DontDestroyOnLoad, which keeps its whole root object).
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	/// <summary>
	/// Logs an error and returns null when none exists.
	/// </summary>
	public static T Instance
	{
		get {
			if (instance == null) {
				instance = FindObjectOfType<T>();
			}
			if (instance == null) {
				Debug.LogError(typeof(T).Name + " is noting");
			}
			return instance;
		}
	}

	/// <summary>
	/// Subclasses call base.Awake() first.
	/// </summary>
	protected virtual void Awake()
	{
		if (instance == null) {
			instance = this as T;
		} else if (instance != this) {
			Debug.Log(typeof(T).Name + " already exists");
			Destroy(this);
		}
	}
}
