// Stand-in for the native device-id binding: a uuid for this install, kept in a file under persistentDataPath.
using System;
using System.IO;
using UnityEngine;

public static class Binding
{
	public static string GetUUID()
	{
		string path = Path.Combine(Application.persistentDataPath, "uuid");
		if (File.Exists(path))
		{
			string kept = File.ReadAllText(path).Trim();
			if (kept.Length > 0)
			{
				return kept;
			}
		}
		string uuid = Guid.NewGuid().ToString().ToUpperInvariant();
		File.WriteAllText(path, uuid);
		return uuid;
	}
}
