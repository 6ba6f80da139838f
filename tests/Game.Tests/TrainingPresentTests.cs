/*
 * Takes the first model through its training game and its present scene and checks the labels, the
 * client data and the server state after each action. StartAction is the shared route from Top
 * through the footer and the model list to one action, and it ends when that action's scene graph
 * is Ready. Server-side values are read under the GameServerHost.State lock, and the matching
 * client values are then compared with them. GivePresent changes the server's item stock and
 * restarts the game before the present is given, so that the client loads the new stock.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TrainingPresentTests : GameTest
{
	/// <summary>The state of an active object's graph, or null.</summary>
	static string State(string path) { return Player.Find(path)?.GetComponent<PlayMakerFSM>().ActiveStateName; }

	/// <summary>
	/// Throws if the object isn't active, unlike State, which returns null.
	/// </summary>
	static string Text(string path) { return Player.Find(path).GetComponent<UILabel>().text; }

	/// <summary>From Top through the model list to the first model's profile, then one of its actions (help window, scene).</summary>
	static void StartAction(string button, string scene)
	{
		Assert.True(Player.WaitFor(() => Player.Find("LoginBonusWindow(Clone)") != null));
		Player.Tap("LoginBonusWindow(Clone)", "OnClickWindow");
		Assert.True(Player.WaitFor(() => Footer.Instance.gameObject.activeInHierarchy));
		Assert.True(Player.Tap("Footer", "OnClickModel"));
		Assert.True(Player.WaitFor(() => Player.Find("UIModelSelectButton(Clone)") != null));
		Player.Tap("UIModelSelectButton(Clone)");
		Assert.True(Player.WaitFor(() => State("ModelActionSelectScene") == "Ready"));
		Player.Tap("ModelActionSelectScene", button);
		// Retries the tap until the help texture window exists and takes it; the action's scene
		// only becomes Ready after that window is closed.
		Assert.True(Player.WaitFor(() => Player.Tap("TextureWindow(Clone)", "OnClickTexture")));
		Assert.True(Player.WaitFor(() => State(scene) == "Ready"));
	}

	/// <summary>Taps a panel showing the target (or one that does not).</summary>
	static void TapPanel(bool right)
	{
		// The target shape is the number after the last underscore of the target sprite's name, so
		// a sprite named x_3 gives 3.
		int target = int.Parse(Player.Find("ModelTrainingScene/imgTarget").GetComponent<UISprite>().spriteName.Split('_').Last());
		var panels = Engine.Objects.Where(o => o.activeInHierarchy && o.name == "UITrainingPanel(Clone)").ToList();
		// Picks the first active panel whose shape either matches the target or does not,
		// depending on right. The tap path adds 1 to that index, so the path suffix counts from
		// one.
		int i = panels.FindIndex(o => ((int)o.GetComponent<UITrainingPanel>().shape == target) == right);
		Assert.True(Player.Tap("grid/UITrainingPanel(Clone)#" + (i + 1)));
	}

	[Fact]
	public void TrainingScoreAndComboFollowTheTapsAndReachTrainingEnd()
	{
		PlayerState p = ReachTop();
		StartAction("OnClickTrainingButton", "ModelTrainingScene");
		// Starting training costs play points on entry, so the balance is checked before any tap.
		Assert.Equal(90, UserDataManager.Instance.User.PlayPoint);
		for (int i = 0; i < 3; i++) {
			TapPanel(true);
		}
		Assert.Equal("03", Text("ModelTrainingScene/lblCombo"));
		Assert.Equal("060%", Text("ModelTrainingScene/lblPercent"));
		TapPanel(false);
		// A wrong tap resets the combo to zero, so the maximum combo reported at the end is the
		// later run of 4, not the total of 7 right taps.
		Assert.Equal("00", Text("ModelTrainingScene/lblCombo"));
		for (int i = 0; i < 4; i++) {
			TapPanel(true);
		}
		Assert.Equal("04", Text("ModelTrainingScene/lblCombo"));
		Assert.Equal("GET!", Text("ModelTrainingScene/lblPercent"));

		// The result window only appears when the training time runs out, hence the longer wait
		// limit of 35.
		Assert.True(Player.WaitFor(() => Player.Find("SingleMessageWindow(Clone)") != null, 35));
		Assert.Contains("label \"最大コンボ：4\\nスコア：160\"", Player.Show());
		Player.Tap("SingleMessageWindow(Clone)");
		Assert.True(Player.WaitFor(() => Player.Show().Contains("ボーナス!")));
		// The server's record and the client's copy must both hold the new photo points and memory
		// limit.
		lock (GameServerHost.State) {
			Assert.Equal(160, p.Characters[1].PhotoPoint);
			Assert.Equal(9, p.MemoryLimit);
		}
		Assert.Equal(160, TCharacter.Get(1).PhotoPoint);
		Assert.Equal(9, UserDataManager.Instance.User.MemoryLimit);
		Player.Tap("SingleMessageWindow(Clone)");
		Assert.True(Player.WaitFor(() => State("ModelActionSelectScene") == "Ready"));
		Assert.Equal("撮影ポイント：160PP", Text("ModelActionSelectScene/lblPhotoPoint"));
	}

	/// <summary>A player past the tutorial who holds one of the item, in the present scene of the first model.</summary>
	static PlayerState GivePresent(int itemId)
	{
		PlayerState p = ReachTop();
		lock (GameServerHost.State) {
			// Sets the server's item count to one before the restart below, so the client loads an
			// item to give.
			p.Items[itemId] = 1;
		}
		StartGame();
		Assert.True(Player.WaitFor(() => Application.loadedLevelName == "Top"));
		StartAction("OnClickPresentButton", "ModelPresentScene");
		Player.Tap("ModelPresentScene", "OnClickPresentButton");
		Assert.True(Player.Tap("UIPresentButton(Clone)"));
		Assert.True(Player.Tap("PresentConfirmWindow(Clone)", "OnClickPositive"));
		return p;
	}

	[Fact]
	public void PresentRaisesTrustByTheServersAnswer()
	{
		PlayerState p = GivePresent(5);
		Assert.True(Player.WaitFor(() => State("ModelPresentScene") == "Ready"));
		lock (GameServerHost.State) {
			// The server's answer sets the trust value, and the given item is used up.
			Assert.Equal(40, p.Characters[1].IntimacyPoint);
			Assert.Equal(0, p.Items[5]);
		}
		Assert.Equal(40, TCharacter.Get(1).IntimacyPoint);
		Assert.Equal("01", Text("ModelPresentScene/lblLevel"));
		Assert.Equal("040%", Text("ModelPresentScene/lblPercent"));

		// With its only item given, the present list is empty.
		Player.Tap("ModelPresentScene", "OnClickPresentButton");
		Assert.Contains("プレゼントなし", Player.Show());
	}

	[Fact]
	public void PresentCrossingTheNextLevelShowsTheLevelUp()
	{
		GivePresent(4);
		// This item's trust gain crosses the next level, so the scene enters the level-up wait
		// state instead of Ready.
		Assert.True(Player.WaitFor(() => State("ModelPresentScene") == "LevelUpWait"));
		Assert.True(Player.WaitFor(() => Player.Show().Contains("slideTexture  texture alert_levelup")));
		Assert.Equal("02", Text("ModelPresentScene/lblLevel"));
		// The level-up holds for 2 s of real time (Time.realtimeSinceStartup), however fast the frames run.
		var end = System.DateTime.UtcNow.AddSeconds(20);
		// Polls in one-second waits so that real time passes, up to a limit of 20 seconds; the
		// assert below fails if the window never appears.
		while (!Player.WaitFor(() => Player.Find("SingleMessageWindow(Clone)") != null, 1) && System.DateTime.UtcNow < end) {
		}
		Assert.NotNull(Player.Find("SingleMessageWindow(Clone)"));
		Assert.Contains("・水野あおい", Player.Show());
		// The level-up unlocks the second character, whose name the message window shows.
		Assert.Contains(2, TCharacter.UnlockedCharacterIds);
		Player.Tap("SingleMessageWindow(Clone)");
		Assert.True(Player.WaitFor(() => State("ModelPresentScene") == "Ready"));
		Assert.Equal(150, TCharacter.Get(1).IntimacyPoint);
		// After the level-up the trust is 150 and the percent label is lower than before, now for
		// level 2.
		Assert.Equal("025%", Text("ModelPresentScene/lblPercent"));
	}
}
