/*
 * Shop tests set money and gacha points in the server record right after ReachTop, dismiss the
 * login bonus and open the shop hub from the footer. Scenes are awaited through their PlayMaker
 * state, and Shows waits for a text to appear in Player.Show(). Each test checks the client's data
 * and the server record after a purchase, a refusal, a gacha draw or a tweet.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
	const string FirstSet = "ShopItemScene/grid/UIShopItemPage(Clone)/grid/UIShopItemButton(Clone)";

	/// <summary>A player past the tutorial with this GT and these gacha points on the server, on the shop hub.</summary>
	static PlayerState ReachShop(int money, int gachaPoint)
	{
		PlayerState player = ReachTop();
		lock (GameServerHost.State) {
			player.Money = money;
			player.GachaPoint = gachaPoint;
		}
		Assert.True(Player.WaitFor(() => Player.Find("LoginBonusWindow(Clone)") != null));
		Player.Tap("LoginBonusWindow(Clone)", "OnClickWindow");
		Assert.True(Player.WaitFor(() => State("TopDefaultScene") == "Ready"));
		Assert.True(Player.Tap("Footer", "OnClickShop"));
		Assert.True(Player.WaitFor(() => State("ShopDefaultScene") == "Ready"));
		return player;
	}

	static string State(string path)
	{
		// Gives null when the object is absent, so a scene that is not loaded yet only fails the
		// comparison.
		return Player.Find(path)?.GetComponent<PlayMakerFSM>().ActiveStateName;
	}

	static bool Shows(string text)
	{
		return Player.WaitFor(() => Player.Show().Contains(text), 5f);
	}

	[Fact]
	public void BuyingSpendsGtAndAddsTheSetsItemsThenTooLittleGtIsRefused()
	{
		// The first set costs 100GT. 150 leaves 50 and one drink; then 50 is too little, and the
		// buy window never opens.
		PlayerState player = ReachShop(150, 0);
		Player.Tap("ShopDefaultScene", "OnClickShopButton");
		Assert.True(Shows("スタミナドリンク (100GT)"));

		Player.Tap(FirstSet);
		Player.Tap("ShopItemBuyWindow(Clone)", "OnClickPositive");
		Assert.True(Shows("アイテムを購入しました"));
		Assert.Equal(50, UserDataManager.Instance.User.Money);
		Assert.Equal(1, TItem.RecoveryItemNum);
		lock (GameServerHost.State) {
			Assert.Equal(50, player.Money);
			Assert.Equal(1, player.Items[1]);
		}

		Player.Tap("SingleMessageWindow(Clone)");
		Assert.True(Player.WaitFor(() => State("ShopItemScene") == "Ready"));
		Player.Tap(FirstSet);
		Assert.True(Shows("GT不足"));
		Assert.Null(Player.Find("ShopItemBuyWindow(Clone)"));
	}

	[Fact]
	public void SetPastItsItemLimitIsRefused()
	{
		PlayerState player = ReachShop(1000, 0);
		// The 99 drinks are added only on the client, and that is enough for the refusal. The
		// server's 1000GT is untouched.
		UserDataManager.Instance.Items.Add(new TItem { ItemId = 1, ItemNum = 99 });
		Player.Tap("ShopDefaultScene", "OnClickShopButton");
		Player.Wait(0.5f);

		Player.Tap(FirstSet);
		Assert.True(Shows("所持数超過"));
		Assert.Null(Player.Find("ShopItemBuyWindow(Clone)"));
		lock (GameServerHost.State) {
			Assert.Equal(1000, player.Money);
		}
	}

	[Fact]
	public void GachaDrawWithPointsUnlocksTheCutItReturns()
	{
		PlayerState player = ReachShop(0, 3000);
		Player.Tap("ShopDefaultScene", "OnClickGachaButton");
		Assert.True(Shows("1回 300GT or 100ガチャポイント"));
		Player.Tap("UIGachaCategoryButton(Clone)");
		Assert.True(Player.WaitFor(() => State("ShopGachaDetailScene") == "Ready"));

		// A draw gives a new cut four times in ten: draw until one does.
		MCut cut = null;
		// At four in ten, thirty draws all miss with a chance of 0.6^30, about 2 in 10 million.
		// The 3000 points pay for all thirty draws at 100 each.
		for (int i = 0; i < 30 && cut == null; i++) {
			int points = UserDataManager.Instance.User.GachaPoint;
			Player.Tap("ShopGachaDetailScene/btnPoint");
			Assert.True(Player.WaitFor(() => State("ShopGachaAnimationScene") == "Capsule"));
			var args = Object.FindObjectOfType<ShopGachaAnimationScene>().args;
			cut = args.ContainsKey("cut") ? (MCut)args["cut"] : null;
			// Each draw costs 100 points and may give some back as args["gacha_point"]. For
			// example, the first draw with nothing returned leaves 3000 - 100 + 0 = 2900.
			Assert.Equal(points - 100 + (int)args["gacha_point"], UserDataManager.Instance.User.GachaPoint);

			Player.Tap("TouchManager");
			Assert.True(Player.WaitFor(() => Player.Find("GachaResultWindow(Clone)") != null));
			if (cut != null) {
				Assert.Contains("カット「" + cut.CutName + "」", Player.Show());
			}
			Player.Tap("GachaResultWindow(Clone)", "OnClickButton");
			Assert.True(Player.WaitFor(() => State("ShopGachaDetailScene") == "Ready"));
		}

		Assert.NotNull(cut);
		Assert.True(TUnlockedCut.IsUnlocked(cut.Id));
		lock (GameServerHost.State) {
			Assert.True(player.Cuts.ContainsKey(cut.Id));
		}
	}

	[Fact]
	public void TweetAddsGachaPointsAndCountsTowardTheDailyLimit()
	{
		PlayerState player = ReachShop(0, 0);
		int points = UserDataManager.Instance.User.GachaPoint;
		Player.Tap("ShopDefaultScene", "OnClickGachaButton");
		Player.Wait(0.5f);
		Player.Tap("ShopGachaListScene/btnTweet");
		Assert.True(Player.WaitFor(() => State("ShopTweetScene") == "Ready"));

		Player.Tap("ShopTweetScene/tweetButton");
		// One tweet adds 10 gacha points, shown as the old and new totals.
		Assert.True(Shows(string.Format("{0} → {1}", points, points + 10)));
		Assert.Single(UserDataManager.Instance.User.TweetId);
		lock (GameServerHost.State) {
			Assert.Equal(1, player.Tweets);
			Assert.Equal(points + 10, player.GachaPoint);
		}

		// Today's text is used up; with ten tweets the day is over whatever is left.
		Player.Tap("SingleMessageWindow(Clone)");
		Assert.True(Shows("今日はもうTweetできません"));
		// Nine more ids, 100 to 108, make ten with the real one, so the tweet is refused and the
		// server's count stays at 1.
		UserDataManager.Instance.User.TweetId.AddRange(Enumerable.Range(100, 9).Cast<object>());
		Player.Tap("ShopTweetScene/tweetButton");
		Assert.True(Shows("Tweet回数超過"));
		lock (GameServerHost.State) {
			Assert.Equal(1, player.Tweets);
		}
	}
}
