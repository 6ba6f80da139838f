// Stand-in for the iTween tweening library: MoveTo/ScaleTo/AudioTo change the value evenly over game time, then send oncomplete.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	string kind;
	Hashtable args;
	float duration;
	float elapsed;
	Vector3 from;
	Vector3 to;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	/// <summary>Moves to "x"/"y" (missing: stays), in local space when "islocal".</summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, "move", args);
	}

	/// <summary>Scales to "x"/"y" (missing: stays).</summary>
	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, "scale", args);
	}

	/// <summary>Brings the AudioSource's pitch to "pitch".</summary>
	public static void AudioTo(GameObject target, Hashtable args)
	{
		Launch(target, "audio", args);
	}

	/// <summary>A new tween of a kind takes over from one still running on the target.</summary>
	static void Launch(GameObject target, string kind, Hashtable args)
	{
		foreach (iTween old in target.GetComponents<iTween>())
		{
			if (old.kind == kind)
			{
				old.kind = null;
				Destroy(old);
			}
		}
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = args;
		tween.duration = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
		tween.from = tween.Value;
		float pitch = tween.Arg("pitch", tween.from.x);
		tween.to = kind == "audio" ? new Vector3(pitch, pitch, 0f) : new Vector3(tween.Arg("x", tween.from.x), tween.Arg("y", tween.from.y), tween.from.z);
	}

	float Arg(string key, float current)
	{
		return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : current;
	}

	bool IsLocal
	{
		get { return args.ContainsKey("islocal") && (bool)args["islocal"]; }
	}

	/// <summary>The tweened value; for audio the pitch stands in x (and y).</summary>
	Vector3 Value
	{
		get
		{
			switch (kind)
			{
				case "move":
					return IsLocal ? transform.localPosition : transform.position;
				case "scale":
					return transform.localScale;
				default:
					float pitch = GetComponent<AudioSource>().pitch;
					return new Vector3(pitch, pitch, 0f);
			}
		}
		set
		{
			switch (kind)
			{
				case "move":
					if (IsLocal)
					{
						transform.localPosition = value;
					}
					else
					{
						transform.position = value;
					}
					break;
				case "scale":
					transform.localScale = value;
					break;
				default:
					GetComponent<AudioSource>().pitch = value.y;
					break;
			}
		}
	}

	void Update()
	{
		if (kind == null)
		{
			return;
		}
		elapsed += Time.deltaTime;
		float p = duration > 0f ? Math.Min(1f, elapsed / duration) : 1f;
		Value = new Vector3(from.x + (to.x - from.x) * p, from.y + (to.y - from.y) * p, from.z + (to.z - from.z) * p);
		if (p < 1f)
		{
			return;
		}
		kind = null;
		Destroy(this);
		string method = args["oncomplete"] as string;
		GameObject receiver = args.ContainsKey("oncompletetarget") ? args["oncompletetarget"] as GameObject : gameObject;
		if (!string.IsNullOrEmpty(method) && receiver != null)
		{
			receiver.SendMessage(method, null, SendMessageOptions.DontRequireReceiver);
		}
	}
}
