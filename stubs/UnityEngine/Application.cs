// Stand-in for Unity's Application (engine): data folders, level loading at the end of the frame, OpenURL printed.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { IPhonePlayer, Android }

	public static class Application
	{
		/// <summary>GAME_DATA_PATH, or ~/.photogame/data; created if missing.</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(path))
				{
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".photogame", "data");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static int targetFrameRate { get; set; } = -1;

		public static string loadedLevelName { get; internal set; } = "";

		/// <summary>At the end of the frame: destroys every root object not kept by DontDestroyOnLoad, then builds the level.</summary>
		public static void LoadLevel(string name) { Engine.RequestLoad(name); }

		public static AsyncOperation LoadLevelAsync(string levelName) { return Engine.RequestLoad(levelName); }

		public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL " + url); }
	}
}
