// Stand-in for Prime31's Google Play billing plugin (GoogleIABManager): the events through which GoogleIAB answers.
using System;
using System.Collections.Generic;

namespace Prime31
{
	/// <summary>
	/// The SKU list is always empty in this stub; the real manager reports the store's product
	/// details in that second list.
	/// </summary>
	public class GoogleIABManager : AbstractManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void billingSupported() { billingSupportedEvent?.Invoke(); }
		internal static void queryInventorySucceeded(List<GooglePurchase> purchases) { queryInventorySucceededEvent?.Invoke(purchases, new List<GoogleSkuInfo>()); }
		internal static void purchaseSucceeded(GooglePurchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }
		internal static void purchaseFailed(string error, int response) { purchaseFailedEvent?.Invoke(error, response); }
		internal static void consumePurchaseSucceeded(GooglePurchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }
		internal static void consumePurchaseFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }
	}
}
