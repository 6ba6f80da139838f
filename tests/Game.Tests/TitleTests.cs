/*
 * Title tests check start-up traffic by counting routes in GameServerHost.Requests, read under the
 * State lock, before and after StartGame or Player.Boot. The counts show which requests a first
 * start, a later start and a retried request send. Other tests break one input, such as the master
 * database, the UUID or the token, and check the message shown.
 */
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using UnityEngine;
using Xunit;

public class TitleTests : GameTest
{
	static int Count(string route)
	{
		lock (GameServerHost.State) {
			return GameServerHost.Requests.Count(r => r == route);
		}
	}

	[Fact]
	public void NewPlayerStartSignsUpAndLoadsTheMasterData()
	{
		int signins = Count("signin");
		StartGame();

		int id = UserDataManager.Instance.User.PlayerId;
		Assert.True(id > 0);
		Assert.Equal(signins + 1, Count("signin"));
		lock (GameServerHost.State) {
			Assert.Equal(UserDataManager.Instance.User.Uuid, GameServerHost.State.Players[id].Uuid);
		}
		using (var db = new SqliteConnection("Data Source=" + Application.persistentDataPath + "/md.db")) {
			db.Open();
			var rows = db.CreateCommand();
			rows.CommandText = "SELECT count(*) FROM character";
			Assert.True((long)rows.ExecuteScalar() > 0);
		}
	}

	[Fact]
	public void SecondStartLogsInWithoutSigningUpOrReadingTables()
	{
		StartGame();
		int id = UserDataManager.Instance.User.PlayerId;
		int signins = Count("signin"), logins = Count("login"), reads = Count("master/read");

		StartGame();
		Assert.Equal(id, UserDataManager.Instance.User.PlayerId);
		Assert.Equal(signins, Count("signin"));
		Assert.Equal(logins + 1, Count("login"));
		Assert.Equal(reads, Count("master/read"));
	}

	[Fact]
	public void AnUpdateWhoseDatabaseWontOpenGivesUpAndAsksToGoBackToTheTitle()
	{
		StartGame();
		string md = Application.persistentDataPath + "/md.db";
		File.Delete(md);
		File.CreateSymbolicLink(md, Application.persistentDataPath + "/gone/md.db"); // there, but it can't be opened
		lock (GameServerHost.State) {
			// Bumping UpdatedAt sends this start down the update path. It is undone in finally so
			// later tests see the master data unchanged.
			GameServerHost.State.Master.UpdatedAt++;
		}
		try {
			Player.Boot();
			Player.Tap("titleButton");
			Assert.True(Player.WaitFor(() => Player.Show().Contains("タイトルに戻ります")));
		} finally {
			lock (GameServerHost.State) {
				GameServerHost.State.Master.UpdatedAt--;
			}
		}
	}

	[Fact]
	public void RefusedUuidCheckShowsTheErrorAndReturnsToIdle()
	{
		Player.Boot();
		// An empty UUID gets the connection error, and closing it returns the title machine to
		// Idle.
		UserDataManager.Instance.User.Uuid = "";
		Player.Tap("titleButton");
		Assert.True(Player.WaitFor(() => Player.Show().Contains("接続エラー")));
		Player.Tap("SingleMessageWindow(Clone)");
		Player.Wait(0.5f);
		Assert.Contains("Title/TitleDefaultScene  state Idle", Player.Show());
		Assert.DoesNotContain("接続エラー", Player.Show());
	}

	[Fact]
	public void UnauthorizedRequestLogsInAgainAndIsSentAgain()
	{
		StartGame();
		UserDataManager.Instance.User.LoginToken = "stale";
		int logins = Count("login");
		string money = null;
		// The failure callback also sets money, so the wait ends on failure too, and the status
		// assert then fails.
		APIManager.Instance.RequestPlayerMoney(ok => money = ok, ng => money = "failed");

		Assert.True(Player.WaitFor(() => money != null));
		Assert.Contains("\"status\":1", money);
		// The rejected token costs one extra login, after which the client holds the server's
		// current token.
		Assert.Equal(logins + 1, Count("login"));
		lock (GameServerHost.State) {
			Assert.Equal(GameServerHost.State.Players[UserDataManager.Instance.User.PlayerId].Token, UserDataManager.Instance.User.LoginToken);
		}
	}
}
