/*
 * Album tests seed photo rows into the player's server record, holding the lock on
 * GameServerHost.State for every edit. They then drive the album with taps and check labels, slot
 * objects and the server record. ReachAlbum seeds before its StartGame call, so that start reads
 * the photos. Each test waits for the AlbumShowScene machine to return to Ready before it reads
 * results. Slots are page_NNNN/above and below, two photos a page, newest first: with five photos,
 * page 0 holds 5 and 4 and page 2 holds only 1.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class AlbumTests : GameTest
{
	/// <summary>
	/// Builds one server photo row. The id is 100 plus the slot, and created_at grows with the
	/// slot, so higher slots are newer photos. ReachAlbum passes favorite 1 to lock slot 1.
	/// </summary>
	static JsonObject Photo(int slot, int favorite = 0)
	{
		return new JsonObject { ["id"] = 100 + slot, ["photo_id"] = slot, ["character_id"] = 1, ["cut_id"] = 11001, ["zoom_value"] = 1.0,
			["eye"] = 1, ["mouth"] = 1, ["dkdk_effect"] = 11, ["effect_alpha"] = 0.5, ["created_at"] = 1700000000 + slot,
			["favorite"] = favorite, ["posted_at"] = 0, ["point"] = 0, ["latest_reword_point"] = 0 };
	}

	/// <summary>A player past the tutorial with photos 1..count on the server (slot 1 locked when asked), from Top to the album.</summary>
	static PlayerState ReachAlbum(int count, bool lockFirst = false, int publicItems = 0)
	{
		PlayerState p = ReachTop();
		lock (GameServerHost.State) {
			for (int i = 1; i <= count; i++) {
				p.Photos[i] = Photo(i, lockFirst && i == 1 ? 1 : 0);
			}
			p.Items[3] = publicItems;
			// Stores the server clock's local date as a count of whole days. This path then goes
			// from Top to the album without the LoginBonusWindow step the other suites take.
			p.BonusDay = (int)(GameServerHost.Clock().ToLocalTime().Date.Ticks / TimeSpan.TicksPerDay);
		}
		StartGame();
		Assert.True(Player.WaitFor(() => In("Top/TopDefaultScene", "Ready")));
		Assert.True(Player.Tap("Footer", "OnClickAlbum"));
		Assert.True(Player.WaitFor(() => In("Album/AlbumShowScene", "Ready")));
		return p;
	}

	static bool In(string path, string state)
	{
		GameObject go = Player.Find(path);
		return go != null && go.GetComponent<PlayMakerFSM>().ActiveStateName == state;
	}

	static bool Ready() { return In("Album/AlbumShowScene", "Ready"); }

	static string Label(string path) { return Player.Find(path).GetComponent<UILabel>().text; }

	static void Answer(string window, string message = "OnClick")
	{
		// The tap itself is the wait condition, so it is retried until a clone of the window
		// exists and accepts the message.
		Assert.True(Player.WaitFor(() => Player.Tap(window + "(Clone)", message)));
	}

	static void Yes() { Answer("DoubleMessageWindow", "OnClickLeft"); }

	[Fact]
	public void AlbumPagesTwoPhotosAPageOpensOneAndJumpsToAPage()
	{
		ReachAlbum(5);
		// Five photos against a limit of eight, and five photos at two a page make three pages.
		Assert.Equal("05/08", Label("AlbumShowScene/lblMemory"));
		Assert.Equal("01/03", Label("objPager/lblPage"));
		Assert.Equal("01", Label("page_0000/above/obj/lblNo"));
		Assert.NotNull(Player.Find("page_0000/above/obj/5"));
		Assert.NotNull(Player.Find("page_0002/above/obj/1"));
		Assert.Null(Player.Find("page_0002/below/obj"));

		// The below slot of page 0 is photo 4. Its cut_id 11001 shows as the background texture,
		// and no fan button appears for the player's own photo.
		Player.Tap("page_0000/below/obj/uiPhoto");
		Assert.True(Player.WaitFor(() => Player.Show().Contains("AlbumPhotoScene/uiPhoto/background  texture cut_11001\n")));
		Assert.Null(Player.Find("AlbumPhotoScene/fanButton"));
		Player.Tap("AlbumPhotoScene/uiPhoto");
		Assert.True(Player.WaitFor(Ready));

		// The memory menu's above-left choice opens a PagingWindow. Next steps from page 1 to page
		// 2, and Positive jumps there.
		Player.Tap("AlbumShowScene", "OnClickMemoryButton");
		Answer("FourMessageWindow", "OnClickAboveLeft");
		Answer("PagingWindow", "OnClickNext");
		Answer("PagingWindow", "OnClickPositive");
		Assert.True(Player.WaitFor(() => Ready() && Label("objPager/lblPage") == "02/03"));
	}

	[Fact]
	public void ReloadingAnEmptyAlbumPagesThePhotoTakenSince()
	{
		PlayerState p = ReachAlbum(0);
		lock (GameServerHost.State) {
			p.Photos[1] = Photo(1);
		}
		// The photo was added after the album was shown, so only the reload through the memory
		// menu and Yes can bring it in.
		Player.Tap("AlbumShowScene", "OnClickMemoryButton");
		Yes();
		Assert.True(Player.WaitFor(() => Ready() && Player.Find("page_0000/above/obj/1") != null));
		Assert.Equal("01/01", Label("objPager/lblPage"));
	}

	[Fact]
	public void DeletingAPhotoRemovesItOnTheServerAndFromThePage()
	{
		PlayerState p = ReachAlbum(3);
		// Photo 3 sits in page 0's above slot. After the first #3 action, the delete tried next
		// (#1) is refused; doing #3 again lets the later delete through.
		Player.Tap("page_0000/above/obj/3#3");
		Yes();
		Answer("SingleMessageWindow");
		Player.Tap("page_0000/above/obj/3#1");
		Assert.True(Player.WaitFor(() => Player.Show().Contains("削除不可")));
		Answer("SingleMessageWindow");
		Player.Tap("page_0000/above/obj/3#3");
		Yes();
		Answer("SingleMessageWindow");

		Player.Tap("page_0000/above/obj/3#1");
		Yes();
		Assert.True(Player.WaitFor(() => Ready() && Label("AlbumShowScene/lblMemory") == "02/08"));
		lock (GameServerHost.State) {
			Assert.Equal(new[] { 1, 2 }, p.Photos.Keys);
		}
		Assert.NotNull(Player.Find("page_0000/above/obj/2"));
		Assert.NotNull(Player.Find("page_0000/below/obj/1"));
		Assert.Null(Player.Find("page_0001/above/obj"));
		Assert.Equal("01/01", Label("objPager/lblPage"));
	}

	[Fact]
	public void ALockedPhotoSurvivesDeleteAll()
	{
		PlayerState p = ReachAlbum(3, lockFirst: true);
		// The menu's above-right choice deletes every photo. Photo 1, seeded with favorite 1, is
		// the only one left on the server and on the client.
		Player.Tap("AlbumShowScene", "OnClickMemoryButton");
		Answer("FourMessageWindow", "OnClickAboveRight");
		Yes();
		Assert.True(Player.WaitFor(() => Ready() && Label("AlbumShowScene/lblMemory") == "01/08"));
		lock (GameServerHost.State) {
			Assert.Equal(new[] { 1 }, p.Photos.Keys);
		}
		Assert.Single(UserDataManager.Instance.Photo, x => !x.IsEmpty);
		Assert.NotNull(Player.Find("page_0000/above/obj/1"));
	}

	[Fact]
	public void PublishingSpendsAPublicItemAndItsFansPayGachaPoints()
	{
		PlayerState p = ReachAlbum(2, publicItems: 1);
		Player.Tap("page_0000/above/obj/2#2");
		Answer("TextureWindow", "OnClickTexture");
		Yes();
		Assert.True(Player.WaitFor(() => Ready() && Label("page_0000/above/obj/lblPoint") == "0"));
		Assert.Equal(0, TItem.PublicItemNum);
		lock (GameServerHost.State) {
			Assert.Equal(0, p.Items[3]);
			// Gives the published post 2 points on the server. Collecting them with #3 ends at a
			// client total of 20 gacha points.
			GameServerHost.State.Posts.Single(x => x.OwnerId == p.Id).Photo["point"] = 2;
		}
		Player.Tap("page_0000/above/obj/2#3");
		Yes();
		Assert.True(Player.WaitFor(() => Player.Show().Contains("ガチャポイント：20")));
		Assert.Equal(20, UserDataManager.Instance.User.GachaPoint);

		// A second publish, now of photo 1, is refused with the item-shortage message because the
		// one public item is spent.
		Player.Tap("page_0000/below/obj/1#2");
		Answer("TextureWindow", "OnClickTexture");
		Assert.True(Player.WaitFor(() => Player.Show().Contains("アイテム不足")));
	}

	[Fact]
	public void LikingOtherPlayersPhotosCountsTowardTheDailyTen()
	{
		PlayerState p = ReachAlbum(1);
		lock (GameServerHost.State) {
			for (int i = 1; i <= 2; i++) {
				// Both posts belong to owner -1. Post 9002 has the larger PostedAt and is the
				// first entry tapped (#1), as the fan and point asserts below show.
				GameServerHost.State.Posts.Add(new Post { Id = 9000 + i, OwnerId = -1, Photo = Photo(i), PostedAt = 1000 + i + DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
			}
			// With eight likes today the first like goes through. Raising the count to 10 makes
			// the second like get the ten-times limit message instead.
			p.Likes = 8;
		}
		Player.Tap("AlbumShowScene", "OnClickCloudButton");
		Assert.True(Player.WaitFor(() => In("Album/AlbumOtherDataScene", "Ready")));
		for (int i = 1; i <= 2; i++) {
			Player.Tap("UIOtherPhotoData(Clone)#" + i);
			Assert.True(Player.WaitFor(() => Player.Find("AlbumPhotoScene/fanButton") != null));
			Player.Tap("AlbumPhotoScene/fanButton");
			Assert.True(Player.WaitFor(() => Player.Show().Contains(i == 1 ? "ファンになりました" : "10回まで")));
			Answer("SingleMessageWindow");
			Player.Tap("AlbumPhotoScene/uiPhoto");
			Assert.True(Player.WaitFor(() => In("Album/AlbumOtherDataScene", "Ready")));
			if (i == 1) {
				lock (GameServerHost.State) {
					p.Likes = 10;
				}
			}
		}
		Assert.Equal(new object[] { 9002 }, UserDataManager.Instance.User.FanPhotoId);
		lock (GameServerHost.State) {
			Assert.Equal(1, GameServerHost.State.Posts.Single(x => x.Id == 9002).Point);
			Assert.Equal(0, GameServerHost.State.Posts.Single(x => x.Id == 9001).Point);
		}

		// With the server gone, a list that fails and is not retried goes back to the album.
		GameServerHost.Stop();
		try {
			Player.Tap("AlbumOtherDataScene/btnPopular");
			Assert.True(Player.WaitFor(() => Player.Show().Contains("接続失敗")));
			Answer("DoubleMessageWindow", "OnClickRight");
			Assert.True(Player.WaitFor(Ready));
		} finally {
			// Restarts the server on GAME_SERVER_URL's port even when an assert fails, so the
			// tests that follow can reach it.
			GameServerHost.Start(new Uri(Environment.GetEnvironmentVariable("GAME_SERVER_URL")).Port);
		}
	}
}
