// Stand-in for Prime31's Google Play billing plugin (GoogleIAB): billing is supported, nothing is owned and every
// purchase fails as cancelled by the user, unless a test calls TestSucceedNextPurchase. Answers come at once.
using System.Collections.Generic;

namespace Prime31
{
	public class GoogleIAB
	{
		const int BILLING_RESPONSE_RESULT_USER_CANCELED = 1;

		static readonly List<GooglePurchase> _owned = new List<GooglePurchase>();
		static GooglePurchase _nextPurchase;

		// Test hook: the next purchaseProduct succeeds with this purchase (productId/developerPayload filled in if null).
		public static void TestSucceedNextPurchase(GooglePurchase purchase)
		{
			_nextPurchase = purchase;
		}

		public static void init(string publicKey)
		{
			GoogleIABManager.billingSupported();
		}

		public static void queryInventory(string[] skus)
		{
			GoogleIABManager.queryInventorySucceeded(_owned.FindAll(p => System.Array.IndexOf(skus, p.productId) >= 0));
		}

		public static void purchaseProduct(string sku, string developerPayload = "")
		{
			var purchase = _nextPurchase;
			_nextPurchase = null;
			if (purchase == null) {
				GoogleIABManager.purchaseFailed("User canceled the purchase.", BILLING_RESPONSE_RESULT_USER_CANCELED);
				return;
			}
			purchase.productId = purchase.productId ?? sku;
			purchase.developerPayload = purchase.developerPayload ?? developerPayload;
			_owned.Add(purchase);
			GoogleIABManager.purchaseSucceeded(purchase);
		}

		public static void consumeProduct(string sku)
		{
			var purchase = _owned.Find(p => p.productId == sku);
			if (purchase == null) {
				GoogleIABManager.consumePurchaseFailed("Item not owned: " + sku);
				return;
			}
			_owned.Remove(purchase);
			GoogleIABManager.consumePurchaseSucceeded(purchase);
		}
	}
}
