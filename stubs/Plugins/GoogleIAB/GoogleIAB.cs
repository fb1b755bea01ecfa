// Stand-in for Prime31's GoogleIAB (Google Play in-app billing on Android). It answers as the store does for
// a player who does not pay: init succeeds, a query lists the products asked for and no purchases, and a
// purchase fails as when the player cancels (purchaseFailedEvent, response 1: user canceled). The events
// fire during the call.
// Test hook: only a test sets AllowPurchasesForTest (default false; nothing in the game or the start sets
// it). Then a purchase succeeds and stays owned until consumed; its signature is not a store signature.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

public class GoogleIAB
{
	public static bool AllowPurchasesForTest = false;

	const int RESPONSE_USER_CANCELED = 1;

	static bool s_Initialized = false;
	static List<GooglePurchase> s_Owned = new List<GooglePurchase>();
	static int s_OrderCount = 0;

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
		List<GooglePurchase> purchases = new List<GooglePurchase>();
		List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
		foreach (string sku in skus)
		{
			GoogleSkuInfo info = new GoogleSkuInfo();
			info.productId = sku;
			info.title = sku;
			info.description = "";
			infos.Add(info);
			foreach (GooglePurchase p in s_Owned)
			{
				if (p.productId == sku)
				{
					purchases.Add(p);
				}
			}
		}
		GoogleIABManager.QueryInventorySucceeded(purchases, infos);
	}

	public static void purchaseProduct(string sku, string developerPayload)
	{
		if (!s_Initialized || !AllowPurchasesForTest)
		{
			GoogleIABManager.PurchaseFailed("User canceled", RESPONSE_USER_CANCELED);
			return;
		}
		s_OrderCount++;
		GooglePurchase p = new GooglePurchase();
		p.packageName = "test";
		p.orderId = "test-order-" + s_OrderCount;
		p.productId = sku;
		p.developerPayload = developerPayload;
		p.type = "inapp";
		p.purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		p.purchaseState = GooglePurchase.GooglePurchaseState.Purchased;
		p.purchaseToken = Guid.NewGuid().ToString("N");
		p.originalJson = System.Text.Json.JsonSerializer.Serialize(new Dictionary<string, object>
		{
			{ "orderId", p.orderId },
			{ "packageName", p.packageName },
			{ "productId", p.productId },
			{ "purchaseTime", p.purchaseTime },
			{ "purchaseState", (int)p.purchaseState },
			{ "developerPayload", p.developerPayload },
			{ "purchaseToken", p.purchaseToken },
		});
		p.signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(p.originalJson)));
		s_Owned.Add(p);
		GoogleIABManager.PurchaseSucceeded(p);
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase owned = s_Owned.Find(p => p.productId == sku);
		if (owned == null)
		{
			GoogleIABManager.ConsumePurchaseFailed("Item not owned");
			return;
		}
		s_Owned.Remove(owned);
		GoogleIABManager.ConsumePurchaseSucceeded(owned);
	}
}
