// Stand-in for the GMO MARS ad-tracking plugin: prints each call instead of sending it.
using System;

public static class GMOMarsPlugin
{
	public static void setConfig(string key, bool value)
	{
		Console.WriteLine("GMOMarsPlugin.setConfig " + key + " " + value);
	}

	public static void track(string a, string aaCode, string c)
	{
		Console.WriteLine("GMOMarsPlugin.track " + a + " " + aaCode + " " + c);
	}

	public static void addCourse(string a, string aaCode, string course, string uuid)
	{
		Console.WriteLine("GMOMarsPlugin.addCourse " + a + " " + aaCode + " " + course + " " + uuid);
	}

	public static void doEvent(string a, string aaCode, string sku)
	{
		Console.WriteLine("GMOMarsPlugin.doEvent " + a + " " + aaCode + " " + sku);
	}
}

namespace GMOMars
{
	/// <summary>Keeps the namespace the game imports.</summary>
	internal static class Placeholder
	{
	}
}
