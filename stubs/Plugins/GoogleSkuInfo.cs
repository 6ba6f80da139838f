// Stand-in for Prime31's GoogleSkuInfo: the details the store gives for a product id.
public class GoogleSkuInfo
{
	public string productId { get; set; }

	public GoogleSkuInfo(string productId)
	{
		this.productId = productId;
	}
}
