/*
 * Plays the tutorial from a new player and from a saved save point, and checks the scene, the save
 * point and the server requests on the way. The Tap helper retries each tap until it succeeds and
 * then waits half a second so the next window can open. Both routes must reach the tutorial photo
 * session, which ReachTheSession checks.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
	static int Count(string route)
	{
		// The request log is read under the server state's lock, since the server adds to it while
		// the game runs.
		lock (GameServerHost.State) {
			return GameServerHost.Requests.Count(r => r == route);
		}
	}

	static void Tap(string name, string message = "OnClick")
	{
		// The name is the failure message, so a stuck step names the object that never took the
		// tap.
		Assert.True(Player.WaitFor(() => Player.Tap(name, message), 10f), name);
		Player.Wait(0.5f);
	}

	/// <summary>Save point 2 opens the session of the tutorial cut itself, with no tap on a model, a situation or a cut.</summary>
	static void ReachTheSession()
	{
		Assert.True(Player.WaitFor(() => Application.loadedLevelName == "Model", 30f));
		Assert.True(Player.WaitFor(() => Player.Show().Contains("PhotoSessionHelpWindow(Clone)/lblPage"), 20f));
		Assert.Contains("imgBackground  texture cut_11001", Player.Show());
		// The session starts with an empty memory count of 00 out of 24.
		Assert.Contains("lblMemory  label \"00 / 24\"", Player.Show());
		Assert.Equal(2, UserDataManager.Instance.User.SavePoint);
	}

	[Fact]
	public void NewPlayerPlaysTheOpeningAndTheTutorialCutThenTheNextStartGoesToTop()
	{
		StartGame();
		Assert.Equal("Tutorial", Application.loadedLevelName);
		Assert.True(Player.WaitFor(() => Player.Show().Contains("今日はよろしくね"), 20f));
		ReachTheSession();
		for (int i = 0; i < 4; i++) {
			Tap("PhotoSessionHelpWindow(Clone)", "OnClickNext");
		}
		Tap("PhotoSessionHelpWindow(Clone)", "OnClickClose");
		Assert.Contains("チュートリアル開始", Player.Show());
		Tap("SingleMessageWindow(Clone)");
		Tap("ModelPhotoSessionScene", "OnClickBackButton");
		Assert.Contains("チュートリアル終了", Player.Show());
		// Counts the end requests before the confirm tap, so the check below proves that
		// confirming sends exactly one.
		int ends = Count("action/tutorial/end");
		Tap("DoubleMessageWindow(Clone)", "OnClickLeft");
		Assert.True(Player.WaitFor(() => Player.Show().Contains("texture 05"), 10f));
		Tap("TextureWindow(Clone)", "OnClickTexture");
		Assert.True(Player.WaitFor(() => Application.loadedLevelName == "Title", 10f));
		Assert.Equal(ends + 1, Count("action/tutorial/end"));
		Assert.Equal(1, UserDataManager.Instance.User.TutorialFlg);
		Assert.Equal("Finished", TutorialManager.Instance.GetComponent<PlayMakerFSM>().ActiveStateName);

		// With the tutorial flag now set, a fresh start skips the tutorial and goes to Top.
		StartGame();
		Assert.True(Player.WaitFor(() => Application.loadedLevelName == "Top"));
	}

	[Fact]
	public void SavedPointTwoResumesInModelWithoutTheOpening()
	{
		Player.Boot();
		// Setting the save point after boot and before the title tap makes the start resume from
		// save point 2.
		UserDataManager.Instance.User.SavePoint = 2;
		Tap("titleButton");
		Assert.True(Player.WaitFor(() => Application.loadedLevelName != "Title", 30f));
		Assert.Equal("Model", Application.loadedLevelName);
		// Resuming from save point 2 puts the tutorial at step 3, past the opening.
		Assert.Equal(3, TutorialManager.Instance.Step);
		ReachTheSession();
	}
}
