// Stand-in for the Unity player's scene files: the level table, and the default wiring of the objects it creates.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Levels
{
	const int MaxDepth = 5;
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
		{ "PurchaseItemWindow.prefab", "CommonTextButton" },
		{ "LoginBonusManager.windowPref", "LoginBonusWindow" },
		{ "TopDefaultScene.prefab", "UIEventButton" },
		{ "TopDefaultScene.pagerPrefab", "UIPagePoint" },
		{ "AlbumShowScene.pagePrefab", "UIAlbum" },
		{ "AlbumShowScene.gachaResultWindowPrefab", "GachaResultWindow" },
		{ "AlbumShowScene.pagingWindowPrefab", "PagingWindow" },
		{ "AlbumOtherDataScene.btnPrefab", "UIOtherPhotoData" },
		{ "ModelTrainingScene.panelPrefab", "UITrainingPanel" },
		{ "ModelTrainingScene.comboPrefab", "UICombo" },
		{ "ModelTrainingScene.messageWindowPrefab", "UIMessageWindow" },
		{ "ModelPresentScene.messageWindowPrefab", "UIMessageWindow" },
		{ "ModelPresentScene.presentWindowPrefab", "PresentSelectWindow" },
		{ "ModelPresentScene.presentConfirmWindowPrefab", "PresentConfirmWindow" },
		{ "PresentSelectWindow.prefab", "UIPresentButton" },
		{ "ModelSceneManager.facePrefab", "UIFace" },
		{ "ModelDefaultScene.prefab", "UIModelSelectButton" },
		{ "ModelSituationSelectScene.prefab", "UISituationPage" },
		{ "ModelCutSelectScene.prefab", "UICutPage" },
		{ "ShopItemScene.prefab", "UIShopItemPage" },
		{ "ShopItemScene.windowPrefab", "ShopItemBuyWindow" },
		{ "UIShopItemPage.prefab", "UIShopItemButton" },
		{ "ShopGachaListScene.prefab", "UIGachaCategoryButton" },
		{ "ShopGachaDetailScene.prefab", "UIGachaCategorySelectButton" },
		{ "ShopGachaAnimationScene.windowPrefab", "GachaResultWindow" },
		{ "GachaResultWindow.prefab", "UIGachaResultItem" },
		{ "ModelPhotoSessionScene.messageWindowPrefab", "UIMessageWindow" },
		{ "ModelPhotoSessionScene.dkdkEffectPrefab", "HeartBeat" },
		{ "ModelPhotoSessionScene.memoryByWindowPrefab", "MemoryBuyWindow" },
		{ "ModelPhotoSessionScene.shopItemBuyWindowPrefab", "ShopItemBuyWindow" },
		{ "ModelPhotoSessionScene.helpWindowPrefab", "PhotoSessionHelpWindow" },
		{ "ModelPhotoSessionScene.photoSessionTipsPref", "UITexture" },
		{ "ModelPhotoSessionScene.statePrefab", "UIPhotoSessionState" },
		{ "UIMoodManager.prefab", "UIMoodTarget" },
		{ "UICritical.prefab", "UISprite" },
	};

	/// <summary>Fields a prefab left empty, for the code to fill when it runs.</summary>
	static readonly HashSet<string> Empty = new HashSet<string> {
		"TutorialManager.characterWindow", "TutorialManager.messageWindow",
		"ModelPhotoSessionScene.messageWindow", "ModelPhotoSessionScene.dkdkEffect", "UIMoodManager.photoSession", "UIMoodTarget.photoSession",
		"ModelPresentScene.lse",
	};

	/// <summary>What the default cannot know: components a prefab gave an object beside the one its field names
	/// ("Class" for the object itself, "Class.field" for the field's object -> component).</summary>
	static readonly Dictionary<string, string> Extras = new Dictionary<string, string> {
		{ "TouchManager", "BoxCollider" },
		{ "CommonButton.container", "Animation" },
		{ "TopDefaultScene.grid", "UIScrollView,UIWrapContent,UICenterOnChild" },
		{ "UIPagePoint", "UISprite" },
		{ "CommonButton.button", "UISprite,BoxCollider" },
		{ "ShopItemScene.grid", "UIScrollView" },
		{ "ShopGachaAnimationScene", "Animation" },
		{ "AlbumShowScene.grid", "UIScrollView" },
		{ "AlbumOtherDataScene.grid", "UIScrollView" },
		{ "ModelSituationSelectScene.grid", "UIScrollView" },
		{ "ModelCutSelectScene.grid", "UIScrollView" },
		{ "ModelPhotoSessionScene.imgShot", "UIButton" },
		{ "ModelTrainingScene.frame", "UISprite" },
		{ "ModelTrainingScene.bar", "UIWidget" },
	};

	/// <summary>What the default cannot know: values a prefab set on a field's component ("Class.field" -> "member=value";
	/// the value @ is the object of the component that holds the field).</summary>
	static readonly Dictionary<string, string> Values = new Dictionary<string, string> {
		{ "AlbumShowScene.grid", "cellWidth=640" },
		{ "UIPhotoSession.imgBackground", "width=4096,height=4096" },
		{ "ModelPhotoSessionScene.shotButton", "controller=@,message=OnClickShotButton" },
	};

	/// <summary>What the default cannot know: a tween whose end calls a method of the component that holds it ("Class.field" -> method).</summary>
	static readonly Dictionary<string, string> Ends = new Dictionary<string, string> {
		{ "UIPhotoSessionState.tweenPosition", "AnimationFinish" },
	};

	/// <summary>What the default cannot know: where the scene put a field's object ("Class.field" -> the field, or "" for the
	/// component's own object, it sits under; a dotted field reaches into the field's component).</summary>
	static readonly Dictionary<string, string> Parents = new Dictionary<string, string> {
		{ "ModelPhotoSessionScene.moodManager", "photoSession" },
		{ "ModelPhotoSessionScene.moodManager.center", "" },
		{ "UICut.lblUnlock", "objLock" },
		{ "AlbumShowScene.lblPage", "objPager" },
		{ "AlbumShowScene.btnRight", "objPager" },
		{ "AlbumShowScene.btnLeft", "objPager" },
		{ "UIAlbum.above.uiPhoto", "above.obj" },
		{ "UIAlbum.above.lblNo", "above.obj" },
		{ "UIAlbum.above.lblDate", "above.obj" },
		{ "UIAlbum.above.lblPoint", "above.obj" },
		{ "UIAlbum.above.objFavorite", "above.obj" },
		{ "UIAlbum.above.btnDelete", "above.obj" },
		{ "UIAlbum.above.btnShare", "above.obj" },
		{ "UIAlbum.above.btnReward", "above.obj" },
		{ "UIAlbum.above.btnFavorite", "above.obj" },
		{ "UIAlbum.below.uiPhoto", "below.obj" },
		{ "UIAlbum.below.lblNo", "below.obj" },
		{ "UIAlbum.below.lblDate", "below.obj" },
		{ "UIAlbum.below.lblPoint", "below.obj" },
		{ "UIAlbum.below.objFavorite", "below.obj" },
		{ "UIAlbum.below.btnDelete", "below.obj" },
		{ "UIAlbum.below.btnShare", "below.obj" },
		{ "UIAlbum.below.btnReward", "below.obj" },
		{ "UIAlbum.below.btnFavorite", "below.obj" },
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
			foreach (var e in extra.Split(',')) {
				Add(go, Type.GetType("UnityEngine." + e + ", Stubs") ?? Type.GetType(e + ", Stubs"), MaxDepth);
			}
		}
		if (depth < MaxDepth) {
			Wire(c, c.GetType(), c.transform, depth);
		}
		foreach (var p in Parents.Where(p => p.Key.StartsWith(type.Name + "."))) {
			Of(c, p.Key.Substring(type.Name.Length + 1)).parent = Of(c, p.Value);
		}
		return c;
	}

	static Transform Of(object o, string path)
	{
		foreach (var name in path.Split('.', StringSplitOptions.RemoveEmptyEntries)) {
			o = o.GetType().GetField(name).GetValue(o);
		}
		return o is GameObject go ? go.transform : ((Component)o).transform;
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
					var pc = Add(prefab, Game.GetType(prefabType) ?? Type.GetType(prefabType + ", Stubs"), depth + 1);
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
					if (Ends.TryGetValue(key, out var end)) {
						((UITweener)v).onFinished.Add(new EventDelegate((MonoBehaviour)target, end));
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
				Add(go, Type.GetType("UnityEngine." + extra + ", Stubs") ?? Type.GetType(extra + ", Stubs"), MaxDepth);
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
		var c = Add(NewObject(name, parent), type, depth + 1);
		if (c != null && Extras.TryGetValue(key, out var more)) {
			foreach (var e in more.Split(',')) {
				Add(c.gameObject, Type.GetType("UnityEngine." + e + ", Stubs") ?? Type.GetType(e + ", Stubs"), MaxDepth);
			}
		}
		if (c != null && Values.TryGetValue(key, out var set)) {
			foreach (var pair in set.Split(',')) {
				var member = type.GetField(pair.Split('=')[0]);
				var value = pair.Split('=')[1];
				member.SetValue(c, value == "@" ? parent.gameObject : Convert.ChangeType(value, member.FieldType));
			}
		}
		return c;
	}
}
