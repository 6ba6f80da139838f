using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test plays on a fresh install: its own data folder, then the player's boot.</summary>
public abstract class GameTest
{
	protected GameTest()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
	}

	/// <summary>Boots and taps start on the title, until the next level is loaded.</summary>
	protected static void StartGame()
	{
		Player.Boot();
		Assert.True(Player.Tap("titleButton"));
		Assert.True(Player.WaitFor(() => Application.loadedLevelName != "Title"));
	}

	/// <summary>A player who has done the tutorial, started again: on Top. Returns the player's server state.</summary>
	protected static PlayerState ReachTop()
	{
		StartGame();
		PlayerState player;
		lock (GameServerHost.State) {
			player = GameServerHost.State.Players[UserDataManager.Instance.User.PlayerId];
			player.TutorialFlg = 1;
		}
		StartGame();
		Assert.True(Player.WaitFor(() => Application.loadedLevelName == "Top"));
		return player;
	}
}
