using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands the store's answers on to the PurchaseManager state machine. A bought item's purchase is
/// kept in EncryptPrefs ("receipt", "signature", "purchaseData") until the game server has
/// verified it, so an interrupted purchase can be sent again.
/// </summary>
public class MyIABEventListener : MonoBehaviour
{
	void OnEnable()
	{
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
	}

	void OnDisable()
	{
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
	}

	void billingSupportedEvent()
	{
		SingletonMonoBehaviour<PurchaseManager>.Instance.Positive();
	}

	void billingNotSupportedEvent(string error)
	{
		Debug.LogError("billingNotSupportedEvent: " + error);
		SingletonMonoBehaviour<PurchaseManager>.Instance.Negative();
	}

	/// <summary>
	/// The store's prices are kept for the products, as the purchase window and the receipt check read them.
	/// </summary>
	void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		foreach (GoogleSkuInfo sku in skus) {
			MPurchaseItems item = MPurchaseItems.Find(i => i.ProductId == sku.productId);
			if (item != null && !string.IsNullOrEmpty(sku.price)) {
				item.Price = int.Parse(System.Text.RegularExpressions.Regex.Replace(sku.price, "[^0-9]", string.Empty));
			}
		}
		SingletonMonoBehaviour<PurchaseManager>.Instance.Positive();
	}

	void queryInventoryFailedEvent(string error)
	{
		Debug.LogError("queryInventoryFailedEvent: " + error);
		SingletonMonoBehaviour<PurchaseManager>.Instance.Negative();
	}

	/// <summary>
	/// The purchase is stored before the game server is asked; PurchaseManager consumes it at the
	/// store once the server has verified it, and the stored receipt stands for it until then.
	/// </summary>
	void purchaseSucceededEvent(GooglePurchase purchase)
	{
		EncryptPrefs.Set("receipt", purchase.originalJson);
		EncryptPrefs.Set("signature", purchase.signature);
		EncryptPrefs.Set("purchaseData", purchase.originalJson);
		SingletonMonoBehaviour<PurchaseManager>.Instance.Positive();
	}

	void purchaseFailedEvent(string error)
	{
		Debug.LogError("purchaseFailedEvent: " + error);
		SingletonMonoBehaviour<PurchaseManager>.Instance.Negative();
	}

	void consumePurchaseSucceededEvent(GooglePurchase purchase)
	{
		SingletonMonoBehaviour<PurchaseManager>.Instance.ConsumeOK();
	}

	void consumePurchaseFailedEvent(string error)
	{
		Debug.LogError("consumePurchaseFailedEvent: " + error);
		SingletonMonoBehaviour<PurchaseManager>.Instance.ConsumeNG();
	}
}
