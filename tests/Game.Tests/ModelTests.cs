/*
 * Model tab tests reach a character's screens through ReachModel, OpenProfile and OpenCuts, each
 * building on the one before. They change the server record only through the setup action handed
 * to ReachTop. Screens are checked by the active state of the PlayMaker machine under Model/ and
 * by label text. Results are checked in both the client's data and the PlayerState record.
 */
using UnityEngine;
using Xunit;

public class ModelTests : GameTest
{
	static string State(string scene)
	{
		var go = Player.Find("Model/" + scene);
		// An absent scene object reads as an empty state rather than throwing, so WaitFor keeps
		// polling while a scene loads.
		return go == null ? "" : go.GetComponent<PlayMakerFSM>().ActiveStateName;
	}

	static void WaitReady(string scene)
	{
		// Being in Ready is not enough: a TextureWindow still open over the scene also has to be
		// gone.
		Assert.True(Player.WaitFor(() => State(scene) == "Ready" && Player.Find("topPanel/TextureWindow(Clone)") == null));
	}

	static string Label(string path)
	{
		return Player.Find(path).GetComponent<UILabel>().text;
	}

	/// <summary>As ReachTop, with the server's state set before the second start's sync; then the footer's Model tab.</summary>
	static PlayerState ReachModel(System.Action<PlayerState> setup)
	{
		PlayerState player = ReachTop(setup);
		// Waits for either a login bonus window or the footer. The tap that follows is not
		// asserted, so a start with no bonus window goes on.
		Assert.True(Player.WaitFor(() => Player.Find("LoginBonusWindow(Clone)") != null || Footer.Instance.gameObject.activeInHierarchy));
		Player.Tap("LoginBonusWindow(Clone)");
		Assert.True(Player.WaitFor(() => Footer.Instance.gameObject.activeInHierarchy));
		Assert.True(Player.Tap("Footer", "OnClickModel"));
		WaitReady("ModelDefaultScene");
		return player;
	}

	static PlayerState OpenProfile(System.Action<PlayerState> setup)
	{
		var player = ReachModel(setup);
		Assert.Equal("桜井ひより", Label("UIModelSelectButton(Clone)/lblName"));
		Player.Tap("UIModelSelectButton(Clone)");
		WaitReady("ModelActionSelectScene");
		return player;
	}

	/// <summary>The profile's photo session button, then the classroom (special situations come first).</summary>
	static PlayerState OpenCuts(int photoPoint)
	{
		var player = OpenProfile(p => p.Characters[1].PhotoPoint = photoPoint);
		Player.Tap("ModelActionSelectScene", "OnClickPhotoSessionButton");
		WaitReady("ModelSituationSelectScene");
		Assert.Equal("放課後の教室", Label("UISituationPage(Clone)/right/lblName"));
		Player.Tap("UISituationPage(Clone)/right");
		WaitReady("ModelCutSelectScene");
		return player;
	}

	[Fact]
	public void PickingAModelOpensHerProfileWithHerTrustLevel()
	{
		OpenProfile(p => { p.Characters[1].IntimacyLevel = 3; p.Characters[1].PhotoPoint = 300; });
		Assert.Equal("信頼レベル：3", Label("ModelActionSelectScene/lblIntimacyLevel"));
		Assert.Equal("撮影ポイント：300PP", Label("ModelActionSelectScene/lblPhotoPoint"));
		Assert.Equal("桜井 ひより", Label("ModelActionSelectScene/lblName"));
	}

	[Fact]
	public void ExchangeTurnsTenThousandPhotoPointsIntoGachaPoints()
	{
		var player = OpenProfile(p => p.Characters[1].PhotoPoint = 12000);
		// Read from the server record before the exchange. 12000 points lose one block of 10000,
		// leaving 2000, and the client gains 10000 gacha points.
		int gacha = player.GachaPoint;
		Player.Tap("ModelActionSelectScene", "OnClickPhotoPoint");
		Player.Tap("DoubleMessageWindow(Clone)", "OnClickLeft");
		Assert.True(Player.WaitFor(() => Player.Show().Contains("変換完了")));
		Assert.Equal("撮影ポイント：2000PP", Label("ModelActionSelectScene/lblPhotoPoint"));
		Assert.Equal(2000, player.Characters[1].PhotoPoint);
		Assert.Equal(gacha + 10000, UserDataManager.Instance.User.GachaPoint);
	}

	[Fact]
	public void CutUnlockWithPhotoPointsSpendsThemAndUnlocksTheCut()
	{
		var player = OpenCuts(500);
		Assert.True(Player.Find("UICutPage(Clone)/left/objLock").activeSelf);
		Player.Tap("UICutPage(Clone)/left");
		Player.Tap("TripleMessageWindow(Clone)", "OnClickLeft");
		Assert.True(Player.WaitFor(() => player.Cuts.ContainsKey(11001) && State("ModelCutSelectScene") == "Ready"));
		// Cut 11001 cost 100 of the 500 points, taken on the server and the client alike, and its
		// lock icon is removed.
		Assert.Equal(400, player.Characters[1].PhotoPoint);
		Assert.Equal(400, TCharacter.Get(1).PhotoPoint);
		Assert.Null(Player.Find("UICutPage(Clone)/left/objLock"));
		Assert.Equal("400PP", Label("ModelCutSelectScene/statusBar/lblPhotoPoint"));
	}

	[Fact]
	public void UnlockBelowTheCutsTrustLevelIsRefusedWithItsWindow()
	{
		var player = OpenCuts(500);
		Player.Tap("UICutPage(Clone)/right");
		// Cut 11002 on the right wants trust level 2. After the refusal it stays locked on the
		// server and no points are spent.
		Assert.True(Player.WaitFor(() => Player.Show().Contains("信頼レベルが2以上必要です")));
		Player.Tap("SingleMessageWindow(Clone)");
		// The TextureWindow comes after the message window closes, so the tap is retried until it
		// lands.
		Assert.True(Player.WaitFor(() => Player.Tap("TextureWindow(Clone)", "OnClickTexture")));
		WaitReady("ModelCutSelectScene");
		Assert.False(player.Cuts.ContainsKey(11002));
		Assert.Equal(500, TCharacter.Get(1).PhotoPoint);
	}

	[Fact]
	public void RecoveryWithAStaminaDrinkRestoresPlayPointsAndUsesTheDrink()
	{
		// Starts with no play points and one stamina drink on the server. The drink restores play
		// points to 100, and the drink count drops to 0 on both sides.
		var player = OpenProfile(p => { p.PlayPoint = 0; p.Items[1] = 1; });
		Player.Tap("ModelActionSelectScene", "OnClickTrainingButton");
		Assert.True(Player.WaitFor(() => Player.Show().Contains("スタミナドリンク：1本")));
		Player.Tap("DoubleMessageWindow(Clone)", "OnClickLeft");
		Assert.True(Player.WaitFor(() => UserDataManager.Instance.User.PlayPoint == 100));
		WaitReady("ModelActionSelectScene");
		Assert.Equal(0, TItem.RecoveryItemNum);
		Assert.Equal(0, player.Items[1]);
		Assert.Equal("100", Label("Header/lblPlayPoint"));
	}
}
