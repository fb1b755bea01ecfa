// Stand-in for Prime31's GoogleSkuInfo: a product's details as the Play store lists them.
public class GoogleSkuInfo
{
	public string title;
	public string description;
	public string productId;
}
