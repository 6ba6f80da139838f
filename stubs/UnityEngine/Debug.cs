// Stand-in for Unity's Debug (engine): log lines go to the console, one line each.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Write("", message); }

		public static void LogWarning(object message) { Write("Warning: ", message); }

		public static void LogError(object message) { Write("Error: ", message); }

		public static void LogException(Exception e) { Write("Exception: ", e); }

		static void Write(string kind, object message)
		{
			Console.Out.WriteLine(kind + (message ?? "Null").ToString().Replace("\r", "").Replace("\n", " | "));
		}
	}
}
