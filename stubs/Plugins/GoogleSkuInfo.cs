// Stand-in for Prime31's GoogleSkuInfo: the details the store gives for a product id.
public class GoogleSkuInfo
{
	public string productId { get; set; }

	/// <summary>The price as the store formats it, e.g. "¥120".</summary>
	public string price { get; set; }

	public GoogleSkuInfo(string productId, string price)
	{
		this.productId = productId;
		this.price = price;
	}
}
