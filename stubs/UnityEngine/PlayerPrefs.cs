// Stand-in for Unity's PlayerPrefs (engine): typed key/values kept in a JSON file under persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values = new Dictionary<string, string>();
		static bool loaded;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		/// <summary>Reads the file of the current persistentDataPath.</summary>
		internal static void Load()
		{
			values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
			loaded = true;
		}

		static string Get(string key, string type)
		{
			if (!loaded)
			{
				Load();
			}
			return values.TryGetValue(key, out string v) && v.StartsWith(type) ? v.Substring(type.Length) : null;
		}

		static void Set(string key, string type, string value)
		{
			Get(key, type);
			values[key] = type + value;
			// Each change is written to the file at once, whereas Unity keeps changes in memory
			// until Save is called or the application quits.
			Save();
		}

		public static void SetString(string key, string value) { Set(key, "s:", value); }

		public static string GetString(string key, string defaultValue = "") { return Get(key, "s:") ?? defaultValue; }

		public static void SetInt(string key, int value) { Set(key, "i:", value.ToString()); }

		public static int GetInt(string key, int defaultValue = 0) { return int.TryParse(Get(key, "i:"), out int v) ? v : defaultValue; }

		public static void SetFloat(string key, float value) { Set(key, "f:", value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return float.TryParse(Get(key, "f:"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float v) ? v : defaultValue;
		}

		public static bool HasKey(string key)
		{
			Get(key, "");
			return values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Get(key, "");
			values.Remove(key);
			Save();
		}

		public static void DeleteAll()
		{
			values = new Dictionary<string, string>();
			loaded = true;
			Save();
		}

		public static void Save()
		{
			if (loaded)
			{
				File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
			}
		}
	}
}
