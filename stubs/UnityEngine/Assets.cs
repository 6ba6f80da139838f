// Stand-in for Unity's assets (engine): Texture, Texture2D, AudioClip, AssetBundle, Resources, blank placeholders named after what was asked for.
using System;
using System.IO;

namespace UnityEngine
{
	public enum TextureFormat { ARGB32, RGBA32, RGB24 }

	public class Texture : Object
	{
		public int width { get; protected set; }

		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height) { }
	}

	public class AudioClip : Object
	{
		/// <summary>Seconds a placeholder clip plays for.</summary>
		internal const float PlaceholderLength = 1f;

		public float length { get; internal set; } = PlaceholderLength;
	}

	public class AssetBundle : Object
	{
		public Object mainAsset { get { return Load(name); } }

		public bool Contains(string name) { return !destroyed; }

		/// <summary>A placeholder texture named after the asset.</summary>
		public Object Load(string name) { return Load(name, typeof(Texture2D)); }

		public Object Load(string name, Type type) { return destroyed ? null : Resources.Placeholder(name, type); }

		public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
	}

	public static class Resources
	{
		/// <summary>A placeholder texture named after the path.</summary>
		public static Object Load(string path) { return Load(path, typeof(Texture2D)); }

		public static Object Load(string path, Type type) { return Placeholder(path, type); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		/// <summary>A blank asset of the type asked for: a 2x2 texture, a clip of PlaceholderLength s, an empty prefab.</summary>
		internal static Object Placeholder(string path, Type type)
		{
			string name = Path.GetFileName(path);
			Object o;
			if (type == typeof(GameObject))
			{
				o = Engine.NewPrefab(name);
			}
			else if (type == typeof(AudioClip))
			{
				o = new AudioClip();
			}
			else if (type.IsAssignableFrom(typeof(Texture2D)))
			{
				o = new Texture2D(2, 2);
			}
			else
			{
				o = (Object)Activator.CreateInstance(type, true);
			}
			o.name = name;
			return o;
		}
	}
}
