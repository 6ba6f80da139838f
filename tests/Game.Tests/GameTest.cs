using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test plays on a fresh install: its own data folder, then the player's boot.</summary>
public abstract class GameTest
{
	protected GameTest()
	{
		NewInstall();
	}

	protected static void NewInstall()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
	}
}
