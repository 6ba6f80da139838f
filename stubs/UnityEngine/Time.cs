// Stand-in for Unity's Time and Screen (engine): game time advanced by Engine.Frame, the real clock, a fixed screen.
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		internal static readonly Stopwatch clock = Stopwatch.StartNew();

		public static float time { get; internal set; }

		public static float deltaTime { get; internal set; }

		public static int frameCount { get; internal set; }

		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
	}

	public static class Screen
	{
		public static int width { get { return 640; } }

		public static int height { get { return 1136; } }
	}
}
