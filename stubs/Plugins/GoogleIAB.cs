// Stand-in for Prime31's Google IAB plugin (Play billing): a store that answers every purchase as not paid, unless a test reports one.
using System;
using System.Collections.Generic;

public static class GoogleIAB
{
	/// <summary>The store's price list for the game's products.</summary>
	static readonly Dictionary<string, string> prices = new Dictionary<string, string> { ["gt_100"] = "¥120", ["gt_550"] = "¥600" };
	static readonly List<GooglePurchase> owned = new List<GooglePurchase>();
	static GooglePurchase reported;
	static bool setUp;

	/// <summary>Billing is supported here; GoogleIABManager.billingSupportedEvent follows on the next frame.</summary>
	public static void init(string publicKey)
	{
		setUp = true;
		CallbackQueue.Post(GoogleIABManager.BillingSupported);
	}

	/// <summary>Answers with the purchases not yet consumed and a detail record per asked sku (fails before init).</summary>
	public static void queryInventory(string[] skus)
	{
		if (!setUp)
		{
			CallbackQueue.Post(() => GoogleIABManager.QueryInventoryFailed("Billing is not set up"));
			return;
		}
		List<GooglePurchase> purchases = new List<GooglePurchase>(owned);
		List<GoogleSkuInfo> details = new List<GoogleSkuInfo>();
		foreach (string sku in skus)
		{
			details.Add(new GoogleSkuInfo(sku, prices.GetValueOrDefault(sku)));
		}
		CallbackQueue.Post(() => GoogleIABManager.QueryInventorySucceeded(purchases, details));
	}

	/// <summary>Nothing is paid: purchaseFailedEvent with a cancel message, unless ReportPurchaseForTest armed this purchase.</summary>
	public static void purchaseProduct(string sku, string developerPayload)
	{
		GooglePurchase purchase = null;
		if (reported != null)
		{
			Dictionary<string, object> data = new Dictionary<string, object>
			{
				{ "orderId", reported.orderId },
				{ "productId", sku },
				{ "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
				{ "purchaseState", 0 },
				{ "developerPayload", developerPayload },
				{ "purchaseToken", Guid.NewGuid().ToString("N") },
			};
			Dictionary<string, object> record = new Dictionary<string, object>(data);
			record["originalJson"] = Serializer.Serialize(data);
			record["signature"] = reported.signature;
			purchase = new GooglePurchase(record);
			reported = null;
			owned.Add(purchase);
		}
		Console.WriteLine("GoogleIAB.purchaseProduct " + sku + (purchase == null ? ": not paid" : ": paid, order " + purchase.orderId));
		if (purchase == null)
		{
			CallbackQueue.Post(() => GoogleIABManager.PurchaseFailed("User canceled"));
		}
		else
		{
			CallbackQueue.Post(() => GoogleIABManager.PurchaseSucceeded(purchase));
		}
	}

	/// <summary>Consumes the owned purchase of that sku; with none, consumePurchaseFailedEvent.</summary>
	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase = owned.Find(p => p.productId == sku);
		if (purchase == null)
		{
			CallbackQueue.Post(() => GoogleIABManager.ConsumePurchaseFailed("Item not owned: " + sku));
		}
		else
		{
			owned.Remove(purchase);
			CallbackQueue.Post(() => GoogleIABManager.ConsumePurchaseSucceeded(purchase));
		}
	}

	/// <summary>
	/// For tests only: the next purchaseProduct succeeds with a purchase of the asked sku carrying this
	/// order id and signature (it stays owned until consumed). Nothing else makes a purchase succeed.
	/// </summary>
	public static void ReportPurchaseForTest(string orderId, string signature)
	{
		reported = new GooglePurchase(new Dictionary<string, object> { { "orderId", orderId }, { "signature", signature } });
	}
}
