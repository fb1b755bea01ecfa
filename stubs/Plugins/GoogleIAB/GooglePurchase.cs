// Stand-in for Prime31's GooglePurchase: one purchase as the Play store reports it. The members keep the
// plug-in's order, since the game cuts the purchase's JSON at "signature".
public class GooglePurchase
{
	public enum GooglePurchaseState
	{
		Purchased,
	}

	public string packageName;
	public string orderId;
	public string productId;
	public string developerPayload;
	public string type;
	public long purchaseTime;
	public GooglePurchaseState purchaseState;
	public string purchaseToken;
	public string signature;
	public string originalJson;
}
