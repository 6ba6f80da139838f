using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The burst mode effect: a back layer behind the model and a front layer above it. Frames of a
/// type are numbered type * 10 + 1 to + 6; frame n shows image n in front and n + 1 behind, the
/// pairing TPhoto uses to redraw a saved shot from status.current and status.alpha.
/// </summary>
public class UIBurst : MonoBehaviour
{
	public enum BurstType
	{
		TYPE_1 = 1,
		TYPE_2 = 2,
		TYPE_3 = 3,
	}

	/// <summary>
	/// What a shot records: the frame shown and the layers' opacity.
	/// </summary>
	[Serializable]
	public class Status
	{
		public int current;
		public float alpha;
	}

	private static readonly int FRAME_NUM = 5;
	private static readonly float FRAME_TIME = 0.1f;
	private static readonly float FADE_TIME = 0.5f;
	private static readonly int FRONT_DEPTH = 10;

	public UITexture imgFront;
	public UITexture imgBack;
	public BurstType type;
	public Status status = new Status();

	private Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
	private bool isEnd;
	private float time;

	/// <summary>
	/// The back layer takes the depth and the front layer lies FRONT_DEPTH above it, over the model.
	/// </summary>
	public int BaseDepth
	{
		get { return imgBack.depth; }
		set
		{
			imgBack.depth = value;
			imgFront.depth = value + FRONT_DEPTH;
		}
	}

	public static BurstType GetRandomBurstType()
	{
		Array values = Enum.GetValues(typeof(BurstType));
		return (BurstType)values.GetValue(UnityEngine.Random.Range(0, values.Length));
	}

	/// <summary>
	/// Image name under the photo session folder, e.g. 23 gives "burst_23".
	/// </summary>
	public static string GetPath(int n)
	{
		return string.Format("burst_{0:D2}", n);
	}

	/// <summary>
	/// Every image a type uses, for preloading.
	/// </summary>
	public static List<string> GetPath(BurstType type)
	{
		List<string> paths = new List<string>();
		for (int i = 1; i <= FRAME_NUM + 1; i++)
		{
			paths.Add(GetPath((int)type * 10 + i));
		}
		return paths;
	}

	public void LoadTexture()
	{
		textures.Clear();
		foreach (string path in GetPath(type))
		{
			string key = path;
			TextureManager.Instance.LoadPhotoSession(key, (Texture2D tex) => { textures[key] = tex; });
		}
	}

	public void Release()
	{
		imgFront.mainTexture = null;
		imgBack.mainTexture = null;
		textures.Clear();
		TextureManager.Instance.RemovePhotoSession(GetPath(type).ToArray());
	}

	/// <summary>
	/// Shows the effect from the type's first frame, fading in.
	/// </summary>
	public void StartAnimation()
	{
		isEnd = false;
		time = 0f;
		status.current = (int)type * 10 + 1;
		status.alpha = 0f;
		gameObject.SetActive(true);
		Refresh();
	}

	/// <summary>
	/// Fades the effect out; the object deactivates once it is invisible.
	/// </summary>
	public void EndAnimation()
	{
		isEnd = true;
	}

	void Update()
	{
		time += Time.deltaTime;
		if (time >= FRAME_TIME)
		{
			time -= FRAME_TIME;
			// Frames 1 to FRAME_NUM loop, so the back image never passes FRAME_NUM + 1.
			int frame = status.current % 10;
			status.current += (frame % FRAME_NUM) + 1 - frame;
		}
		float step = Time.deltaTime / FADE_TIME;
		status.alpha = Mathf.Clamp01(status.alpha + (isEnd ? -step : step));
		Refresh();
		if (isEnd && status.alpha <= 0f)
		{
			gameObject.SetActive(false);
		}
	}

	private void Refresh()
	{
		Texture2D tex;
		imgFront.mainTexture = textures.TryGetValue(GetPath(status.current), out tex) ? tex : null;
		imgBack.mainTexture = textures.TryGetValue(GetPath(status.current + 1), out tex) ? tex : null;
		imgFront.alpha = status.alpha;
		imgBack.alpha = status.alpha;
	}
}
