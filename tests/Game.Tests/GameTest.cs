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

	/// <summary>A player who has done the tutorial (and whatever setUp gives the server's state before the second start's
	/// sync), started again: on Top. Returns the player's server state.</summary>
	protected static PlayerState ReachTop(Action<PlayerState> setUp = null)
	{
		StartGame();
		PlayerState player;
		lock (GameServerHost.State) {
			player = GameServerHost.State.Players[UserDataManager.Instance.User.PlayerId];
			player.TutorialFlg = 1;
			setUp?.Invoke(player);
		}
		StartGame();
		Assert.True(Player.WaitFor(() => Application.loadedLevelName == "Top"));
		return player;
	}
}
