// Stand-in for the native clipboard plugin: keeps the exported text and prints it.
using System;

public static class ClipBoardManager
{
	/// <summary>What the clipboard holds.</summary>
	public static string text { get; private set; }

	public static void ExportString(string text)
	{
		ClipBoardManager.text = text;
		Console.WriteLine("ClipBoardManager.ExportString " + text);
	}
}
