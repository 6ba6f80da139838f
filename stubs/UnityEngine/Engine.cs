// Stand-in for the Unity player loop (engine): the driver that runs frames, the life cycle, destruction and level loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
		static readonly List<(MonoBehaviour target, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static readonly Stopwatch frameClock = Stopwatch.StartNew();
		static string pendingLevel;
		static AsyncOperation pendingLoad;

		/// <summary>Builds the named level's objects; set by the player.</summary>
		public static Action<string> LevelBuilder;

		/// <summary>The live scene objects, in creation order.</summary>
		public static IEnumerable<GameObject> Objects { get { return objects.ToList(); } }

		/// <summary>A prefab asset: not in the scene, no life cycle; Instantiate clones it into the scene.</summary>
		public static GameObject NewPrefab(string name) { return new GameObject(name, false); }

		/// <summary>Runs one frame of 1/60 s game time.</summary>
		public static void Frame()
		{
			if (WWW.inFlight > 0)
			{
				int wait = 1000 / 60 - (int)frameClock.ElapsedMilliseconds;
				if (wait > 0)
				{
					Thread.Sleep(wait);
				}
			}
			frameClock.Restart();
			Time.frameCount++;
			// Game time always advances by exactly 1/60 s per frame, however long the frame really
			// took, whereas Unity's deltaTime is the measured length of the last frame.
			Time.deltaTime = 1f / 60f;
			Time.time += Time.deltaTime;
			List<MonoBehaviour> scripts = objects.SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
			foreach (MonoBehaviour b in scripts)
			{
				if (Running(b) && !b.started)
				{
					b.started = true;
					Call(b, "Start");
				}
			}
			// Each frame calls only Start and Update, whereas Unity also calls FixedUpdate,
			// LateUpdate and OnGUI every frame. Frame never calls those.
			foreach (MonoBehaviour b in scripts)
			{
				if (Running(b) && b.started)
				{
					Call(b, "Update");
				}
			}
			foreach (var inv in invokes.Where(i => i.at <= Time.time).ToList())
			{
				invokes.Remove(inv);
				if (!inv.target.destroyed)
				{
					Call(inv.target, inv.method);
				}
			}
			Coroutine.StepAll(false);
			Coroutine.StepAll(true);
			foreach (var d in doomed.Where(d => d.at <= Time.time).ToList())
			{
				doomed.Remove(d);
				DestroyNow(d.obj);
			}
			if (pendingLevel != null)
			{
				LoadNow();
			}
		}

		/// <summary>A fresh boot: every object destroyed, coroutines, invokes and loads dropped, time 0, PlayerPrefs reloaded.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.Where(o => o.transform.parent == null).ToList())
			{
				DestroyNow(go);
			}
			objects.Clear();
			doomed.Clear();
			invokes.Clear();
			Coroutine.all.Clear();
			pendingLevel = null;
			pendingLoad = null;
			Time.time = Time.deltaTime = 0;
			Time.frameCount = 0;
			Application.loadedLevelName = "";
			Input.SetTouches();
			PlayerPrefs.Load();
		}

		static bool Running(MonoBehaviour b) { return !b.destroyed && b.enabled && b.gameObject.lifeActive; }

		internal static AsyncOperation RequestLoad(string name)
		{
			pendingLevel = name;
			return pendingLoad = new AsyncOperation();
		}

		static void LoadNow()
		{
			string name = pendingLevel;
			AsyncOperation op = pendingLoad;
			pendingLevel = null;
			foreach (GameObject go in objects.Where(o => o.transform.parent == null && !o.keep).ToList())
			{
				DestroyNow(go);
			}
			Application.loadedLevelName = name;
			LevelBuilder?.Invoke(name);
			op.isDone = true;
		}

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static void ScheduleDestroy(Object obj, float at) { doomed.Add((obj, at)); }

		internal static void DestroyNow(Object obj)
		{
			// Destroying a Transform returns here without a message, whereas Unity refuses it and
			// logs an error asking for the game object to be destroyed instead.
			if (obj.destroyed || obj is Transform)
			{
				return;
			}
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToList())
				{
					DestroyNow(child.gameObject);
				}
				foreach (Component c in go.components.ToList())
				{
					Retire(c);
				}
				go.destroyed = true;
				go.lifeActive = false;
				go.transform.parent?.children.Remove(go.transform);
				objects.Remove(go);
			}
			else if (obj is Component c)
			{
				Retire(c);
				c.gameObject.components.Remove(c);
			}
			obj.destroyed = true;
		}

		static void Retire(Component c)
		{
			Deactivate(c);
			if (c.awoken)
			{
				Call(c, "OnDestroy");
			}
			c.destroyed = true;
		}

		/// <summary>Runs the life cycle for a change of activeSelf or parent in go's subtree.</summary>
		internal static void RefreshActive(GameObject go)
		{
			bool now = go.inScene && go.activeInHierarchy;
			if (now != go.lifeActive)
			{
				go.lifeActive = now;
				foreach (Component c in go.components.ToList())
				{
					if (now)
					{
						Activate(c);
					}
					else
					{
						Deactivate(c);
					}
				}
			}
			foreach (Transform child in go.transform.children.ToList())
			{
				RefreshActive(child.gameObject);
			}
		}

		internal static void Reparented(GameObject go)
		{
			Transform parent = go.transform.parent;
			SetInScene(go, parent == null ? go.inScene : parent.gameObject.inScene);
			RefreshActive(go);
		}

		internal static void SetInScene(GameObject go, bool inScene)
		{
			if (go.inScene != inScene)
			{
				go.inScene = inScene;
				if (inScene)
				{
					objects.Add(go);
				}
				else
				{
					objects.Remove(go);
				}
			}
			foreach (Transform child in go.transform.children)
			{
				SetInScene(child.gameObject, inScene);
			}
		}

		/// <summary>Awake (once), then OnEnable for an enabled behaviour.</summary>
		internal static void Activate(Component c)
		{
			if (!c.awoken)
			{
				c.awoken = true;
				Call(c, "Awake");
			}
			RefreshEnabled(c);
		}

		static void Deactivate(Component c)
		{
			if (c.enabledCalled)
			{
				c.enabledCalled = false;
				Call(c, "OnDisable");
			}
			if (c is MonoBehaviour mb)
			{
				mb.StopAllCoroutines();
			}
		}

		internal static void RefreshEnabled(Component c)
		{
			bool on = c is Behaviour b && b.enabled && c.awoken && !c.destroyed && c.gameObject.lifeActive;
			if (on != c.enabledCalled)
			{
				c.enabledCalled = on;
				Call(c, on ? "OnEnable" : "OnDisable");
			}
		}

		internal static void AddInvoke(MonoBehaviour target, string method, float at) { invokes.Add((target, method, at)); }

		internal static void CancelInvoke(MonoBehaviour target, string method)
		{
			invokes.RemoveAll(i => i.target == (object)target && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour target, string method)
		{
			return invokes.Any(i => i.target == (object)target && i.method == method);
		}

		/// <summary>Calls a parameterless method by name (any access, base types too); a returned IEnumerator runs as a coroutine.</summary>
		static void Call(Component c, string name)
		{
			MethodInfo m = FindMethod(c.GetType(), name, 0);
			if (m != null && Invoke(c, m, null) is IEnumerator routine && c is MonoBehaviour mb)
			{
				mb.StartCoroutine(routine);
			}
		}

		internal static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			var key = (type, name, parameters);
			if (!methods.TryGetValue(key, out MethodInfo found))
			{
				for (Type t = type; t != null && found == null; t = t.BaseType)
				{
					found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameters);
				}
				methods[key] = found;
			}
			return found;
		}

		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}
	}
}
