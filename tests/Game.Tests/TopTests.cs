/*
 * Drives the game from its Top scene and checks what it shows: the login bonus window, the notice,
 * the event banners and the store. Each test starts the game, dismisses the login bonus window and
 * waits until the Top scene's state graph reports Ready. Tests that change the server clock or the
 * login bonus rule restore them in finally, so the tests that follow see the default clock and the
 * default bonus of 10 gacha points.
 */
using System;
using System.Linq;
using Microsoft.Data.Sqlite;
using UnityEngine;
using Xunit;

public class TopTests : GameTest
{
	/// <summary>
	/// True once the Top scene's object exists and its graph is in Ready; the null check covers the
	/// frames before the scene has loaded.
	/// </summary>
	static bool Ready()
	{
		GameObject top = Player.Find("Top/TopDefaultScene");
		return top != null && top.GetComponent<PlayMakerFSM>().ActiveStateName == "Ready";
	}

	[Fact]
	public void TopShowsTheNoticeAndBannersWithTheStoreReadyAndABannerLoadsItsScene()
	{
		ReachTop();
		// The bonus window must be dismissed before Top reaches Ready, so the test waits for the
		// window first and only then for Ready.
		Assert.True(Player.WaitFor(() => Player.Show().Contains("LoginBonusWindow(Clone)")));
		Player.Tap("LoginBonusWindow(Clone)", "OnClickWindow");
		Assert.True(Player.WaitFor(Ready));
		// Banners load after Ready, so this waits for the first event banner's texture rather than
		// checking at once.
		Assert.True(Player.WaitFor(() => Player.Show().Contains("grid/UIEventButton(Clone)/imgBackground  texture event01")));
		Assert.Contains("info/lblTitle  label \"お知らせ\"", Player.Show());
		Assert.True(PurchaseManager.Instance.IsReady);

		Player.Tap("UIEventButton(Clone)");
		Assert.True(Player.WaitFor(() => Application.loadedLevelName == "Shop"));
	}

	/// <summary>Starts again with the server's clock the given days on; the login bonus window's labels, then Top.</summary>
	static string BonusAfter(int days)
	{
		// The clock is always set relative to the real current time, not to the last value. Two
		// calls with 1 therefore land on the same server day, and a call with 3 leaves a gap after
		// that day.
		GameServerHost.Clock = () => DateTimeOffset.UtcNow.AddDays(days);
		StartGame();
		// On a day already counted no window appears, so Ready alone also ends the wait; the
		// labels are captured before the tap dismisses the window.
		Assert.True(Player.WaitFor(() => Player.Show().Contains("LoginBonusWindow(Clone)") || Ready()));
		string shown = Player.Show();
		Player.Tap("LoginBonusWindow(Clone)", "OnClickWindow");
		Assert.True(Player.WaitFor(Ready));
		return shown;
	}

	[Fact]
	public void LoginBonusCountsDaysInARowOnceADay()
	{
		ReachTop();
		Assert.True(Player.WaitFor(() => Player.Show().Contains("label \"ガチャポイント：10\"")));
		Player.Tap("LoginBonusWindow(Clone)", "OnClickWindow");
		int drinks = TItem.RecoveryItemNum;
		try {
			string next = BonusAfter(1); // the seed's second day: item set 1, a stamina drink
			Assert.Contains("label \"2日連続ログイン中\"", next);
			Assert.Contains("label \"スタミナドリンク\"", next);
			Assert.Equal(drinks + 1, TItem.RecoveryItemNum);
			// A second start on the same shifted day must not grant the bonus again.
			Assert.DoesNotContain("LoginBonusWindow", BonusAfter(1));
			// Going from one day on to three days on skips a day, so the run restarts and the
			// first day's reward of 10 points is shown again.
			string skipped = BonusAfter(3);
			Assert.DoesNotContain("連続ログイン中", skipped); // a first day shows no run
			Assert.Contains("label \"ガチャポイント：10\"", skipped);
		} finally {
			GameServerHost.Clock = () => DateTimeOffset.UtcNow;
		}
	}

	[Fact]
	public void AThousandGachaPointBonusOpensItsBannerWindow()
	{
		try {
			// Raises the first login bonus rule's gacha points before the player is created, so
			// the very first bonus is 1000 and the larger banner image is used.
			ReachTop(p => GameServerHost.State.Master.Rule("login_bonus").First()["gacha_point"] = 1000);
			Assert.True(Player.WaitFor(() => Player.Show().Contains("LoginBonusWindow(Clone)/imgBigBonus  texture 1000gacha_point")));
			Assert.Contains("LoginBonusWindow(Clone)  state Shown", Player.Show());
			Player.Tap("LoginBonusWindow(Clone)", "OnClickWindow");
			Assert.True(Player.WaitFor(Ready));
			Assert.Equal(1000, UserDataManager.Instance.User.GachaPoint);
		} finally {
			// The server reads its master rules under this lock, so the restore takes it too.
			lock (GameServerHost.State) {
				GameServerHost.State.Master.Rule("login_bonus").First()["gacha_point"] = 10;
			}
		}
	}

	[Fact]
	public void NoticeShownIsTheNewestInItsPeriodForThisPlatform()
	{
		ReachTop();
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		using (var db = new SqliteConnection("Data Source=" + Application.persistentDataPath + "/md.db")) {
			db.Open();
			var add = db.CreateCommand();
			// Of these rows only 2 and 4 are current at now; 3 starts later and 5 has already
			// ended. Row 4 began more recently than row 2, yet the test expects row 2's title to
			// be shown.
			add.CommandText = "INSERT INTO info VALUES (2, 'android', '', $n - 100, $n + 1000, 2), (3, 'later', '', $n + 500, $n + 1000, 0),"
				+ " (4, 'ios', '', $n - 50, $n + 1000, 1), (5, 'over', '', $n - 20, $n - 10, 0)";
			add.Parameters.AddWithValue("$n", now);
			add.ExecuteNonQuery();
		}
		// The game is restarted so that it reads the notices again from the local database written
		// above.
		StartGame();
		Assert.True(Player.WaitFor(() => Player.Show().Contains("LoginBonusWindow(Clone)") || Ready()));
		Player.Tap("LoginBonusWindow(Clone)", "OnClickWindow");
		Assert.True(Player.WaitFor(Ready));
		Assert.Contains("info/lblTitle  label \"android\"", Player.Show());
	}
}
