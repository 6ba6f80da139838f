// Stand-in for Unity's Object.Instantiate (engine): deep clone of a hierarchy with references inside it remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	static class Cloner
	{
		static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Clone(Object original)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object copy = (Object)memberwise.Invoke(original, null);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = Shell(source, map);
			foreach (var pair in map.ToList())
			{
				if (pair.Key is Component c && !(c is Transform))
				{
					CopyFields(c, pair.Value, c.GetType(), map, true);
				}
			}
			root.name = source.name + "(Clone)";
			root.transform.localPosition = source.transform.position;
			root.transform.localRotation = source.transform.rotation;
			Engine.SetInScene(root, true);
			Engine.RefreshActive(root);
			return (Object)map[original];
		}

		/// <summary>The clone's objects and components, out of the scene, fields not yet copied.</summary>
		static GameObject Shell(GameObject source, Dictionary<object, object> map)
		{
			var go = new GameObject(source.name, false) { layer = source.layer };
			go.SetActive(source.activeSelf);
			map[source] = go;
			Transform st = source.transform, t = go.transform;
			map[st] = t;
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			foreach (Component c in source.components.Skip(1))
			{
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.gameObject = go;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in st.children)
			{
				GameObject cc = Shell(child.gameObject, map);
				cc.transform.SetParent(t, false);
			}
			return go;
		}

		/// <summary>keepOwn: a field holding an object of no known kind (a dictionary, say) keeps the clone's own initial value when it has one.</summary>
		static void CopyFields(object from, object to, Type type, Dictionary<object, object> map, bool keepOwn)
		{
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				// Every instance field is copied here, private ones and plain delegates included.
				// Unity's Instantiate copies only serialized fields and leaves the rest at their
				// initial values.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object own = keepOwn ? f.GetValue(to) : null;
					f.SetValue(to, Copy(f.GetValue(from), map, own));
				}
			}
		}

		/// <summary>A field's value in the clone: references into the hierarchy remapped, arrays, lists and serializable data copied.</summary>
		static object Copy(object value, Dictionary<object, object> map, object own = null)
		{
			if (value == null || value is string || value.GetType().IsValueType)
			{
				return value;
			}
			if (value is Delegate d)
			{
				return d.Target != null && map.TryGetValue(d.Target, out object target) ? Delegate.CreateDelegate(d.GetType(), target, d.Method) : d;
			}
			if (map.TryGetValue(value, out object mapped))
			{
				return mapped;
			}
			if (value is Object)
			{
				return value;
			}
			Type type = value.GetType();
			if (value is Array array)
			{
				var copy = (Array)array.Clone();
				map[value] = copy;
				for (int i = 0; i < copy.Length; i++)
				{
					copy.SetValue(Copy(array.GetValue(i), map), i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(type);
				map[value] = copy;
				foreach (object item in (IList)value)
				{
					copy.Add(Copy(item, map));
				}
				return copy;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly)
			{
				object copy = memberwise.Invoke(value, null);
				map[value] = copy;
				CopyFields(value, copy, type, map, false);
				return copy;
			}
			return own ?? value;
		}
	}
}
