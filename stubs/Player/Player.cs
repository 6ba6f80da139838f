// Stand-in for the Unity player: boots the game, runs its frames, shows the screen and takes taps and touches.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Player
{
	const float Frame = 1f / 60f;
	static string serverUrl;

	/// <summary>Starts the game afresh: the server stand-in (once), the boot objects, then the Title level.</summary>
	public static void Boot()
	{
		Engine.Reset();
		if (Environment.GetEnvironmentVariable("GAME_SERVER_URL") == null) {
			serverUrl = GameServerHost.Start();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", serverUrl);
		}
		Engine.LevelBuilder = Levels.Build;
		Levels.Boot();
		Wait(0.1f);
	}

	/// <summary>Runs frames for that much game time.</summary>
	public static void Wait(float seconds)
	{
		for (float t = 0; t < seconds; t += Frame) {
			Engine.Frame();
		}
	}

	/// <summary>Runs frames until the condition holds or the game time runs out; tells whether it held.</summary>
	public static bool WaitFor(Func<bool> condition, float seconds = 30f)
	{
		for (float t = 0; t < seconds; t += Frame) {
			if (condition()) {
				return true;
			}
			Engine.Frame();
		}
		return condition();
	}

	public static string PathOf(GameObject go)
	{
		var path = go.name;
		for (var t = go.transform.parent; t != null; t = t.parent) {
			path = t.gameObject.name + "/" + path;
		}
		return path;
	}

	/// <summary>The active object with that path, or whose path ends with it; "path#n" takes the n-th of objects named
	/// alike (in the order `show` lists them).</summary>
	public static GameObject Find(string nameOrPath)
	{
		var active = Engine.Objects.Where(go => go.activeInHierarchy).ToList();
		int hash = nameOrPath.LastIndexOf('#'), n;
		if (hash < 1 || !int.TryParse(nameOrPath.Substring(hash + 1), out n)) {
			n = 1;
			hash = nameOrPath.Length;
		}
		var path = nameOrPath.Substring(0, hash);
		return active.Where(go => PathOf(go) == path).Skip(n - 1).FirstOrDefault()
			?? active.Where(go => ("/" + PathOf(go)).EndsWith("/" + path)).Skip(n - 1).FirstOrDefault();
	}

	/// <summary>What the screen holds: each active object that shows something or carries the game's components
	/// (with the taps they take).</summary>
	public static string Show()
	{
		var sb = new StringBuilder();
		foreach (var go in Engine.Objects.Where(o => o.activeInHierarchy)) {
			var parts = new List<string>();
			foreach (var c in go.GetComponents<Component>()) {
				var b = c as Behaviour;
				if (b != null && !b.enabled) {
					continue;
				}
				if (c is UILabel label && !string.IsNullOrEmpty(label.text)) {
					parts.Add("label \"" + label.text.Replace("\n", "\\n") + "\"");
				} else if (c is UISprite sprite && !string.IsNullOrEmpty(sprite.spriteName)) {
					parts.Add("sprite " + sprite.spriteName);
				} else if (c is UITexture texture && texture.mainTexture != null) {
					parts.Add("texture " + texture.mainTexture.name);
				} else if (c is PlayMakerFSM fsm && fsm.ActiveStateName != "") {
					parts.Add("state " + fsm.ActiveStateName);
				}
				if (c is MonoBehaviour && c.GetType().Assembly != typeof(Engine).Assembly) {
					var taps = new List<string>();
					for (var t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType) {
						taps.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
							.Where(m => m.Name.StartsWith("OnClick") && m.GetParameters().Length <= 1 && !taps.Contains(m.Name))
							.Select(m => m.Name));
					}
					parts.Add(c.GetType().Name + (taps.Any() ? "[" + string.Join(" ", taps) + "]" : ""));
				}
			}
			if (parts.Count > 0) {
				sb.AppendLine(PathOf(go) + "  " + string.Join("  ", parts));
			}
		}
		return sb.ToString();
	}

	/// <summary>Sends NGUI's click (or the message named) to the active object; false when there is none.</summary>
	public static bool Tap(string nameOrPath, string message = "OnClick")
	{
		var go = Find(nameOrPath);
		if (go == null) {
			return false;
		}
		go.SendMessage(message, SendMessageOptions.DontRequireReceiver);
		Engine.Frame();
		return true;
	}

	/// <summary>Types into the label of an input field, as the device's keyboard did; false when there is none.</summary>
	public static bool Type(string nameOrPath, string text)
	{
		var label = Find(nameOrPath)?.GetComponent<UILabel>();
		if (label == null) {
			return false;
		}
		label.text = text;
		return true;
	}

	/// <summary>One finger down and up at a screen point.</summary>
	public static void Touch(float x, float y)
	{
		Drag(x, y, x, y, 1);
	}

	/// <summary>One finger from one point to another over some frames.</summary>
	public static void Drag(float x1, float y1, float x2, float y2, int steps = 10)
	{
		var last = new Vector2(x1, y1);
		Feed(new Touch(0, last, Vector2.zero, TouchPhase.Began));
		for (int i = 1; i <= steps; i++) {
			var p = Vector2.Lerp(new Vector2(x1, y1), new Vector2(x2, y2), (float)i / steps);
			Feed(new Touch(0, p, p - last, TouchPhase.Moved));
			last = p;
		}
		Feed(new Touch(0, last, Vector2.zero, TouchPhase.Ended));
		Input.SetTouches();
	}

	/// <summary>Two fingers about a centre, their distance going from one value to another.</summary>
	public static void Pinch(float x, float y, float from, float to, int steps = 10)
	{
		TwoFingers(new Vector2(x, y), t => new Vector2(Mathf.Lerp(from, to, t) / 2, 0), steps);
	}

	/// <summary>Two fingers on a circle about a centre, opposite each other, turning from one angle to another (degrees).</summary>
	public static void Twist(float x, float y, float radius, float from, float to, int steps = 10)
	{
		TwoFingers(new Vector2(x, y), t => {
			var degrees = Mathf.Lerp(from, to, t) * Mathf.Deg2Rad;
			return radius * new Vector2(Mathf.Cos(degrees), Mathf.Sin(degrees));
		}, steps);
	}

	/// <summary>Two fingers at the centre minus and plus an offset that changes with the gesture's progress (0 to 1).</summary>
	static void TwoFingers(Vector2 c, Func<float, Vector2> offset, int steps)
	{
		Vector2 a = c - offset(0), b = c + offset(0);
		Feed(new Touch(0, a, Vector2.zero, TouchPhase.Began), new Touch(1, b, Vector2.zero, TouchPhase.Began));
		for (int i = 1; i <= steps; i++) {
			var d = offset((float)i / steps);
			Vector2 na = c - d, nb = c + d;
			Feed(new Touch(0, na, na - a, TouchPhase.Moved), new Touch(1, nb, nb - b, TouchPhase.Moved));
			a = na;
			b = nb;
		}
		Feed(new Touch(0, a, Vector2.zero, TouchPhase.Ended), new Touch(1, b, Vector2.zero, TouchPhase.Ended));
		Input.SetTouches();
	}

	static void Feed(params Touch[] touches)
	{
		Input.SetTouches(touches);
		Engine.Frame();
	}
}
