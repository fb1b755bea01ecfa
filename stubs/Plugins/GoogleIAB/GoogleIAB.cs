// Stand-in for Prime31's GoogleIAB (Google Play in-app billing on Android). It answers as the store does for
// a player who does not pay: init succeeds, a query lists the products asked for and no purchases, a
// purchase fails as when the player cancels (purchaseFailedEvent, response 1: user canceled), and nothing is
// owned to consume. The events fire during the call.
using System.Collections.Generic;

public class GoogleIAB
{
	const int RESPONSE_USER_CANCELED = 1;

	static bool s_Initialized = false;

	public static void init(string publicKey)
	{
		s_Initialized = true;
		GoogleIABManager.BillingSupported();
	}

	public static void queryInventory(string[] skus)
	{
		if (!s_Initialized)
		{
			GoogleIABManager.QueryInventoryFailed("Billing is not set up");
			return;
		}
		List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
		foreach (string sku in skus)
		{
			GoogleSkuInfo info = new GoogleSkuInfo();
			info.productId = sku;
			info.title = sku;
			info.description = "";
			infos.Add(info);
		}
		GoogleIABManager.QueryInventorySucceeded(new List<GooglePurchase>(), infos);
	}

	public static void purchaseProduct(string sku, string developerPayload)
	{
		GoogleIABManager.PurchaseFailed("User canceled", RESPONSE_USER_CANCELED);
	}

	public static void consumeProduct(string sku)
	{
		GoogleIABManager.ConsumePurchaseFailed("Item not owned");
	}
}
