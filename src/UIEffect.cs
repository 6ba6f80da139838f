using UnityEngine;

/// <summary>
/// The layer the photo session's effects are drawn on, with a camera of its own that the scene
/// switches on for the session. Off until then.
/// </summary>
public class UIEffect : SingletonMonoBehaviour<UIEffect>
{
	public Camera cam;

	protected override void Awake()
	{
		base.Awake();
		cam.gameObject.SetActive(false);
	}

	/// <summary>
	/// Puts a copy of the effect prefab on the layer; the caller removes it.
	/// </summary>
	public GameObject PlayEffect(GameObject prefab)
	{
		return NGUITools.AddChild(cam.gameObject, prefab);
	}
}
