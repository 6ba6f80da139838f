// Stand-in for Prime31's GooglePurchase: a Play purchase record read from its dictionary.
using System.Collections.Generic;

public class GooglePurchase
{
	public string orderId { get; set; }
	public string productId { get; set; }
	/// <summary>The purchase data as the store signed it (JSON with orderId and productId).</summary>
	public string originalJson { get; set; }
	public string signature { get; set; }

	public GooglePurchase(Dictionary<string, object> dict)
	{
		orderId = Get(dict, "orderId");
		productId = Get(dict, "productId");
		originalJson = Get(dict, "originalJson");
		signature = Get(dict, "signature");
	}

	static string Get(Dictionary<string, object> dict, string key)
	{
		return dict != null && dict.TryGetValue(key, out object v) && v != null ? v.ToString() : null;
	}
}
