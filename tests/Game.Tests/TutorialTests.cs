using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
	static int Count(string route)
	{
		lock (GameServerHost.State) {
			return GameServerHost.Requests.Count(r => r == route);
		}
	}

	static void Tap(string name, string message = "OnClick")
	{
		Assert.True(Player.WaitFor(() => Player.Tap(name, message), 10f), name);
		Player.Wait(0.5f);
	}

	/// <summary>From the Model scene of save point 2 through the cut select into the photo session of cut 11001,
	/// then its end: help 05 opens.</summary>
	static void PlayTheSession()
	{
		Tap("UIModelSelectButton(Clone)");
		Tap("ModelActionSelectScene", "OnClickPhotoSessionButton");
		Assert.True(Player.WaitFor(() => Object.FindObjectOfType<ModelSituationSelectScene>()?.GetComponent<PlayMakerFSM>().ActiveStateName == "Ready", 10f));
		Tap("UISituationPage(Clone)/left"); // only the tutorial's situation 2 can be chosen
		Assert.Contains("ModelSituationSelectScene", Player.Show());
		Tap("UISituationPage(Clone)/right");
		// Nothing in the short tutorial unlocks cut 11001 (the player has no funds either): the test unlocks it.
		UserDataManager.Instance.UnlockedCut.Add(new TUnlockedCut { CutId = TutorialManager.CUT_ID });
		Tap("UICutPage(Clone)/left");
		Tap("DoubleMessageWindow(Clone)", "OnClickLeft");
		for (int i = 0; i < 4; i++) {
			Tap("PhotoSessionHelpWindow(Clone)", "OnClickNext");
		}
		Tap("PhotoSessionHelpWindow(Clone)", "OnClickClose");
		Tap("SingleMessageWindow(Clone)");
		Tap("ModelPhotoSessionScene", "OnClickBackButton");
		Tap("DoubleMessageWindow(Clone)", "OnClickLeft");
		Assert.True(Player.WaitFor(() => Player.Show().Contains("texture 05"), 10f));
	}

	[Fact]
	public void NewPlayerStartPlaysTheOpeningThenSavePointTwoLoadsModel()
	{
		StartGame();
		Assert.Equal("Tutorial", Application.loadedLevelName);
		Assert.True(Player.WaitFor(() => Player.Show().Contains("今日はよろしくね"), 20f));
		Assert.True(Player.WaitFor(() => Application.loadedLevelName == "Model", 20f));
		Assert.Equal(2, UserDataManager.Instance.User.SavePoint);
		Assert.Equal(3, TutorialManager.Instance.Step);
	}

	[Fact]
	public void FinishingSendsTutorialEndAndTheNextStartGoesToTop()
	{
		StartGame();
		Assert.True(Player.WaitFor(() => Application.loadedLevelName == "Model", 30f));
		PlayTheSession();
		int ends = Count("action/tutorial/end");
		Tap("TextureWindow(Clone)", "OnClickTexture");
		Assert.True(Player.WaitFor(() => Application.loadedLevelName == "Title", 10f));
		Assert.Equal(ends + 1, Count("action/tutorial/end"));
		Assert.Equal(1, UserDataManager.Instance.User.TutorialFlg);
		Assert.Equal("Finished", TutorialManager.Instance.GetComponent<PlayMakerFSM>().ActiveStateName);

		StartGame();
		Assert.True(Player.WaitFor(() => Application.loadedLevelName == "Top"));
	}

	[Fact]
	public void SavedPointTwoResumesInModelWithoutTheOpening()
	{
		Player.Boot();
		UserDataManager.Instance.User.SavePoint = 2;
		Tap("titleButton");
		Assert.True(Player.WaitFor(() => Application.loadedLevelName != "Title", 30f));
		Assert.Equal("Model", Application.loadedLevelName);
		Assert.Equal(3, TutorialManager.Instance.Step);
		Assert.True(Player.WaitFor(() => Player.Show().Contains("UIModelSelectButton(Clone)/lblName  label \"桜井ひより\""), 10f));
	}
}
