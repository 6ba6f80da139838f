/*
 * Purchase tests go through the header's charge button and the first product, 100GT. Without a
 * GoogleIAB.ReportPurchaseForTest call first, the store's answer ends in the cancel message; with
 * one, the reported order id is credited. Results are checked on the client, in the server record
 * and in the stored receipt.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PurchaseTests : GameTest
{
	/// <summary>On Top, past the login bonus, with the store ready.</summary>
	static PlayerState ReadyOnTop()
	{
		PlayerState player = ReachTop();
		Assert.True(Player.WaitFor(() => Player.Show().Contains("LoginBonusWindow(Clone)")));
		Player.Tap("LoginBonusWindow(Clone)", "OnClickWindow");
		Assert.True(Player.WaitFor(() => PurchaseManager.Instance.IsReady && TopReady()));
		return player;
	}

	/// <summary>The charge button, the first product (100GT), OK.</summary>
	static void Buy()
	{
		Assert.True(Player.Tap("Common/Header", "OnClickChargeButton"));
		Assert.True(Player.Tap("PurchaseItemWindow(Clone)/grid/CommonTextButton(Clone)"));
		Assert.Contains("PurchaseConfirmWindow(Clone)/title  label \"100GT\"", Player.Show());
		Assert.True(Player.Tap("PurchaseConfirmWindow(Clone)", "OnClickPositive"));
	}

	static bool Shows(string text) { return Player.Show().Contains(text); }

	static bool TopReady()
	{
		GameObject top = Player.Find("Top/TopDefaultScene");
		return top != null && top.GetComponent<PlayMakerFSM>().ActiveStateName == "Ready";
	}

	[Fact]
	public void UnpaidAnswerShowsTheCancelAndLeavesGtAndTheReceiptUnchanged()
	{
		PlayerState player = ReadyOnTop();
		Buy();
		Assert.True(Player.WaitFor(() => Shows("購入キャンセル")));
		Player.Tap("SingleMessageWindow(Clone)");
		Assert.True(Player.WaitFor(() => PurchaseManager.Instance.IsReady));
		Assert.Equal(0, UserDataManager.Instance.User.Money);
		Assert.Equal(0, player.Money);
		// A cancel leaves no stored receipt and no money on either side.
		Assert.Equal("", EncryptPrefs.GetString("receipt"));
		Assert.False(PurchaseManager.Instance.HasReceipt);
	}

	[Fact]
	public void ReportedPurchaseIsVerifiedCreditedOnceConsumedAndItsReceiptCleared()
	{
		PlayerState player = ReadyOnTop();
		var consumed = new List<string>();
		System.Action<GooglePurchase> onConsumed = p => consumed.Add(p.orderId);
		// The event is static, so the handler is removed in finally to keep it from firing in
		// later tests.
		GoogleIABManager.consumePurchaseSucceededEvent += onConsumed;
		try {
			GoogleIAB.ReportPurchaseForTest("GPA.test-paid", "signed");
			Buy();
			Assert.True(Player.WaitFor(() => UserDataManager.Instance.User.Money == 100 && PurchaseManager.Instance.IsReady));
		} finally {
			GoogleIABManager.consumePurchaseSucceededEvent -= onConsumed;
		}
		// The order was consumed exactly once, and the server lists it among its receipts.
		Assert.Equal(new[] { "GPA.test-paid" }, consumed);
		Assert.Contains("Common/Header/lblMoney  label \"100\"", Player.Show());
		lock (GameServerHost.State) {
			Assert.Equal(100, player.Money);
			Assert.Contains("GPA.test-paid", GameServerHost.State.Receipts);
		}
		Assert.False(PurchaseManager.Instance.HasReceipt);
		Assert.Equal("", EncryptPrefs.GetString("signature"));
	}

	[Fact]
	public void StoredReceiptFoundAtStartUpIsResumed()
	{
		PlayerState player = ReadyOnTop();
		GoogleIAB.ReportPurchaseForTest("GPA.test-resumed", "signed");
		Buy();
		// Waits only until the receipt is held. The next StartGame leaves it stored, and the
		// charge button then offers to resume it.
		Assert.True(Player.WaitFor(() => PurchaseManager.Instance.HasReceipt));

		StartGame(); // the game stopped before the server answered
		Assert.True(Player.WaitFor(() => PurchaseManager.Instance.IsReady && TopReady()));
		Player.Tap("Common/Header", "OnClickChargeButton");
		Assert.Contains("中断データ発見", Player.Show());
		Player.Tap("DoubleMessageWindow(Clone)", "OnClickLeft");
		// Resuming credits the 100GT once and clears the receipt.
		Assert.True(Player.WaitFor(() => UserDataManager.Instance.User.Money == 100 && PurchaseManager.Instance.IsReady));
		Assert.False(PurchaseManager.Instance.HasReceipt);
		lock (GameServerHost.State) {
			Assert.Equal(100, player.Money);
		}
	}
}
