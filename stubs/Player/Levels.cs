// Stand-in for the Unity player's scene files: the level table, and the default wiring of the objects it creates.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Levels
{
	const int MaxDepth = 4;
	static readonly Assembly Game = Assembly.Load("Game");

	/// <summary>The persistent objects of the Title scene, under Common (which keeps itself across loads).</summary>
	static readonly string[] BootObjects = {
		"APIManager", "UserDataManager", "MasterDataManager", "MasterDataUpdater", "AssetBundleManager",
		"PlayerDataSynchronizer", "SoundManager", "TextureManager", "BlackPanelManager", "DateTimeManager",
		"Header", "Footer", "TutorialManager", "TouchManager", "AnalysisManager", "LoginBonusManager",
		"PurchaseManager", "PushNotificationListener", "SceneCover", "UIEffect", "TwitterAPIManager",
	};

	/// <summary>What the default cannot know: prefab fields ("Class.field" -> the component the prefab carries).</summary>
	static readonly Dictionary<string, string> Prefabs = new Dictionary<string, string> {
		{ "BaseSceneManager.singleMessageWindowPrefab", "SingleMessageWindow" },
		{ "BaseSceneManager.doubleMessageWindowPrefab", "DoubleMessageWindow" },
		{ "BaseSceneManager.tripleMessageWindowPrefab", "TripleMessageWindow" },
		{ "BaseSceneManager.fourMessageWindowPrefab", "FourMessageWindow" },
		{ "BaseSceneManager.inputMessageWindowPrefab", "InputNameWindow" },
		{ "BaseSceneManager.textureWindowPrefab", "TextureWindow" },
		{ "BaseSceneManager.circlePrefab", "UICircle" },
		{ "Header.purchaseItemPrefab", "PurchaseItemWindow" },
		{ "TutorialManager.arrowPrefab", "UIArrow" },
		{ "TutorialManager.characterMessageWindowPrefab", "CharacterMessageWindow" },
		{ "TutorialManager.messageWindowPrefab", "UIMessageWindow" },
		{ "PurchaseManager.windowPrefab", "PurchaseConfirmWindow" },
		{ "ModelTrainingScene.panelPrefab", "UITrainingPanel" },
		{ "ModelTrainingScene.comboPrefab", "UICombo" },
		{ "ModelTrainingScene.messageWindowPrefab", "UIMessageWindow" },
		{ "ModelPresentScene.messageWindowPrefab", "UIMessageWindow" },
		{ "ModelPresentScene.presentWindowPrefab", "PresentSelectWindow" },
		{ "ModelPresentScene.presentConfirmWindowPrefab", "PresentConfirmWindow" },
		{ "PresentSelectWindow.prefab", "UIPresentButton" },
	};

	/// <summary>Fields a prefab left empty, for the code to fill when it runs.</summary>
	static readonly HashSet<string> Empty = new HashSet<string> {
		"TutorialManager.characterWindow", "TutorialManager.messageWindow",
	};

	/// <summary>What the default cannot know: components a prefab gave an object beside the one its field names
	/// ("Class" for the object itself, "Class.field" for the field's object -> component).</summary>
	static readonly Dictionary<string, string> Extras = new Dictionary<string, string> {
		{ "TouchManager", "BoxCollider" },
		{ "CommonButton.container", "Animation" },
	};

	/// <summary>What the default cannot know: sizes of component arrays ("Class.field" -> size); items are named 1, 2, ...</summary>
	static readonly Dictionary<string, int> ArraySizes = new Dictionary<string, int> {
		{ "TitleLoadingScene.voiceButtons", 3 },
	};

	public static void Boot()
	{
		var common = NewObject("Common", null);
		Add(common, Game.GetType("Common"), 0);
		foreach (var name in BootObjects) {
			var type = Game.GetType(name);
			if (type != null) {
				Add(NewObject(name, common.transform), type, 0);
			}
		}
		common.SetActive(true);
		Application.LoadLevel("Title");
	}

	/// <summary>A level: its scene manager, with one inactive child per sub-scene of its SceneName enum.</summary>
	public static void Build(string level)
	{
		var manager = Game.GetType(level + "SceneManager");
		if (manager == null) {
			Console.WriteLine("level " + level + " is not in the table");
			return;
		}
		var root = NewObject(level, null);
		Add(root, manager, 0);
		var names = manager.GetNestedType("SceneName");
		var scenes = names == null ? new List<string>() : Enum.GetNames(names).ToList();
		var first = ((BaseSceneManager)root.GetComponent(manager)).DefaultScene.name;
		foreach (var name in scenes.Contains(first) ? scenes : scenes.Append(first)) {
			var type = Game.GetType(name);
			if (type != null) {
				var child = NewObject(name, root.transform);
				child.SetActive(false);
				Add(child, type, 0);
			}
		}
		root.SetActive(true);
	}

	static GameObject NewObject(string name, Transform parent)
	{
		var go = new GameObject(name);
		if (parent == null) {
			go.SetActive(false);
		} else {
			go.transform.parent = parent;
		}
		return go;
	}

	/// <summary>Adds the component (and its state graph's PlayMakerFSM), then wires its empty fields.</summary>
	static Component Add(GameObject go, Type type, int depth)
	{
		if (type == null || type.IsAbstract) {
			return null;
		}
		var c = go.GetComponent(type) ?? go.AddComponent(type);
		if (go.GetComponent<PlayMakerFSM>() == null && HasGraph(type)) {
			go.AddComponent<PlayMakerFSM>();
		}
		if (Extras.TryGetValue(type.Name, out var extra)) {
			Add(go, Type.GetType("UnityEngine." + extra + ", Stubs"), MaxDepth);
		}
		if (depth < MaxDepth) {
			Wire(c, c.GetType(), c.transform, depth);
		}
		return c;
	}

	static bool HasGraph(Type type)
	{
		for (; type != null; type = type.BaseType) {
			if (File.Exists(Path.Combine(AppContext.BaseDirectory, "Fsm", type.Name + ".fsm"))) {
				return true;
			}
		}
		return false;
	}

	/// <summary>Each serialized field of a Component or GameObject type that is still empty gets a child named
	/// after the field, carrying that component; a serializable class of the game's is made and wired likewise.</summary>
	static void Wire(object target, Type type, Transform parent, int depth)
	{
		for (var t = type; t != null && t.Assembly == Game; t = t.BaseType) {
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) {
					continue;
				}
				var key = t.Name + "." + f.Name;
				var current = f.GetValue(target);
				if (Empty.Contains(key) || (current is UnityEngine.Object o ? o != null : current != null && !(current is Array a && a.Length == 0))) {
					continue;
				}
				if (Prefabs.TryGetValue(key, out var prefabType)) {
					var prefab = Engine.NewPrefab(prefabType);
					var pc = Add(prefab, Game.GetType(prefabType), depth + 1);
					f.SetValue(target, f.FieldType == typeof(GameObject) ? prefab : (object)pc);
				} else if (f.FieldType.IsArray && ArraySizes.TryGetValue(key, out var size)) {
					var items = Array.CreateInstance(f.FieldType.GetElementType(), size);
					for (int i = 0; i < size; i++) {
						items.SetValue(Child(parent, (i + 1).ToString(), f.FieldType.GetElementType(), key, depth), i);
					}
					f.SetValue(target, items);
				} else if (!f.FieldType.IsArray) {
					var v = Child(parent, f.Name, f.FieldType, key, depth);
					if (v != null) {
						f.SetValue(target, v);
					}
				}
			}
		}
	}

	static object Child(Transform parent, string name, Type type, string key, int depth)
	{
		if (type == typeof(GameObject) || type == typeof(Transform)) {
			var go = NewObject(name, parent);
			if (Extras.TryGetValue(key, out var extra)) {
				Add(go, Type.GetType("UnityEngine." + extra + ", Stubs"), MaxDepth);
			}
			return type == typeof(GameObject) ? go : (object)go.transform;
		}
		if (type.Assembly == Game && type.IsClass && type.IsDefined(typeof(SerializableAttribute)) && !typeof(Delegate).IsAssignableFrom(type)
				&& type.GetConstructor(Type.EmptyTypes) != null && depth < MaxDepth) {
			var value = Activator.CreateInstance(type);
			Wire(value, type, NewObject(name, parent).transform, depth + 1);
			return value;
		}
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
			return Activator.CreateInstance(type); // a serialized list starts empty
		}
		if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) {
			return null;
		}
		return Add(NewObject(name, parent), type, depth + 1);
	}
}
