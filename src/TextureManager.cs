using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Loads the game's pictures and keeps them until they are removed. A picture is named by its path
/// (PATH + a folder below + its name); the folder methods take the name alone. It is taken from
/// Resources, or else from the downloaded asset bundle whose key is that path. Loading takes a
/// frame; the callback then gets the texture (null when it is nowhere).
/// </summary>
public class TextureManager : SingletonMonoBehaviour<TextureManager>
{
	public static readonly string PATH = "Textures/";
	public static readonly string CHARACTER_PATH = "Character/";
	public static readonly string CUT_PATH = "Cut/";
	public static readonly string PHOTO_SESSION_PATH = "PhotoSession/";
	public static readonly string PRESENT_PATH = "Present/";
	private static readonly string SITUATION_PATH = "Situation/";
	public static readonly string THUMBNAIL_PATH = "Thumbnail/";
	private static readonly string TRAINING_PATH = "Training/";
	public static readonly string GACHA_PATH = "Gacha/";
	private static readonly string SHOP_PATH = "Shop/";
	private static readonly string BACKGROUND_PATH = "Background/";
	public static readonly string HELP_PATH = "Help/";

	/// <summary>
	/// Loaded pictures by path; a picture found nowhere is kept as null, so waits on it end.
	/// </summary>
	private Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

	/// <summary>
	/// Paths being loaded, with the callbacks waiting for them.
	/// </summary>
	private Dictionary<string, Action<Texture2D>> loading = new Dictionary<string, Action<Texture2D>>();

	public bool IsLoading {
		get { return loading.Count > 0; }
	}

	/// <summary>
	/// Loads a picture by its whole path. One already loaded is handed over at once.
	/// </summary>
	public void Load(string path, Action<Texture2D> callback)
	{
		Texture2D tex;
		if (textures.TryGetValue(path, out tex)) {
			if (callback != null) {
				callback(tex);
			}
			return;
		}
		if (loading.ContainsKey(path)) {
			loading[path] += callback;
			return;
		}
		loading[path] = callback;
		StartCoroutine(InnerLoad(path));
	}

	private IEnumerator InnerLoad(string path)
	{
		yield return null;
		Texture2D tex = Resources.Load(path, typeof(Texture2D)) as Texture2D;
		if (tex == null && SingletonMonoBehaviour<AssetBundleManager>.Instance.IsLoadComplete && MAssetBundle.Get().Exists(obj => obj.BundleKey == path)) {
			// A bundle that fails to load never calls back, hence the time limit.
			bool isDone = false;
			float time = Time.realtimeSinceStartup;
			SingletonMonoBehaviour<AssetBundleManager>.Instance.LoadAssets(path, bundle => {
				tex = bundle.mainAsset as Texture2D;
				isDone = true;
			});
			while (!isDone && Time.realtimeSinceStartup - time < APIManager.SHORT_REQUEST_TIME) {
				yield return null;
			}
		}
		Action<Texture2D> callback;
		if (!loading.TryGetValue(path, out callback)) {
			yield break;
		}
		loading.Remove(path);
		textures[path] = tex;
		if (callback != null) {
			callback(tex);
		}
	}

	/// <summary>
	/// An empty name is nothing to load: it counts as loaded and gets null.
	/// </summary>
	private void LoadIn(string folder, string name, Action<Texture2D> callback)
	{
		if (string.IsNullOrEmpty(name)) {
			if (callback != null) {
				callback(null);
			}
			return;
		}
		Load(PATH + folder + name, callback);
	}

	private bool IsLoadIn(string folder, string name)
	{
		return string.IsNullOrEmpty(name) || textures.ContainsKey(PATH + folder + name);
	}

	private void RemoveIn(string folder, string[] names)
	{
		foreach (string name in names) {
			textures.Remove(PATH + folder + name);
		}
	}

	public void LoadCharacter(string path, Action<Texture2D> callback = null)
	{
		LoadIn(CHARACTER_PATH, path, callback);
	}

	public void LoadCut(string path, Action<Texture2D> callback = null)
	{
		LoadIn(CUT_PATH, path, callback);
	}

	public void LoadPhotoSession(string path, Action<Texture2D> callback = null)
	{
		LoadIn(PHOTO_SESSION_PATH, path, callback);
	}

	public void LoadPresent(string path, Action<Texture2D> callback)
	{
		LoadIn(PRESENT_PATH, path, callback);
	}

	public void LoadSituation(string path, Action<Texture2D> callback)
	{
		LoadIn(SITUATION_PATH, path, callback);
	}

	public void LoadThumbnail(string path, Action<Texture2D> callback)
	{
		LoadIn(THUMBNAIL_PATH, path, callback);
	}

	public void LoadTraining(string path, Action<Texture2D> callback)
	{
		LoadIn(TRAINING_PATH, path, callback);
	}

	public void LoadGacha(string path, Action<Texture2D> callback)
	{
		LoadIn(GACHA_PATH, path, callback);
	}

	public void LoadShop(string path, Action<Texture2D> callback)
	{
		LoadIn(SHOP_PATH, path, callback);
	}

	public void LoadBackground(string path, Action<Texture2D> callback)
	{
		LoadIn(BACKGROUND_PATH, path, callback);
	}

	public bool IsLoadCharacter(string path)
	{
		return IsLoadIn(CHARACTER_PATH, path);
	}

	public bool IsLoadCut(string path)
	{
		return IsLoadIn(CUT_PATH, path);
	}

	public bool IsLoadPhotoSession(string path)
	{
		return IsLoadIn(PHOTO_SESSION_PATH, path);
	}

	public bool IsLoadPresent(string path)
	{
		return IsLoadIn(PRESENT_PATH, path);
	}

	public bool IsLoadSituation(string path)
	{
		return IsLoadIn(SITUATION_PATH, path);
	}

	public string GetPathCharacter(string path)
	{
		return PATH + CHARACTER_PATH + path;
	}

	public string GetPathCut(string path)
	{
		return PATH + CUT_PATH + path;
	}

	public string GetPathPhotoSession(string path)
	{
		return PATH + PHOTO_SESSION_PATH + path;
	}

	public void RemoveCharacter(params string[] paths)
	{
		RemoveIn(CHARACTER_PATH, paths);
	}

	public void RemoveCut(params string[] paths)
	{
		RemoveIn(CUT_PATH, paths);
	}

	public void RemovePhotoSession(params string[] paths)
	{
		RemoveIn(PHOTO_SESSION_PATH, paths);
	}

	/// <summary>
	/// Drops every picture whose path contains the given part, e.g. a whole folder.
	/// </summary>
	public void Remove(string path)
	{
		foreach (string key in new List<string>(textures.Keys)) {
			if (key.Contains(path)) {
				textures.Remove(key);
			}
		}
	}

	/// <summary>
	/// Drops every picture; loads under way still finish.
	/// </summary>
	public void Clear()
	{
		textures.Clear();
	}
}
