using UnityEngine;

/// <summary>
/// Loads the pictures the next screen needs ahead of it and draws each once, unseen, on a texture
/// of its own, so they are ready when the screen comes. The screen destroys it when it starts.
/// </summary>
public class UIPreloader : MonoBehaviour
{
	/// <summary>
	/// Whole paths, as TextureManager.Load takes them.
	/// </summary>
	public void Add(string[] paths)
	{
		foreach (string path in paths) {
			GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			go.transform.parent = transform;
			UITexture texture = go.AddComponent<UITexture>();
			texture.alpha = 0f;
			SingletonMonoBehaviour<TextureManager>.Instance.Load(path, (Texture2D tex) => {
				// The preloader may be gone before the picture comes.
				if (texture != null) {
					texture.mainTexture = tex;
				}
			});
		}
	}
}
