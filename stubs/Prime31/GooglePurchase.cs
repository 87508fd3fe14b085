// Stand-in for Prime31's Google Play billing plugin (GooglePurchase, GooglePurchaseState, GoogleSkuInfo): a purchase as the store reports it.
namespace Prime31
{
	public enum GooglePurchaseState { Purchased, Canceled, Refunded }

	public class GooglePurchase
	{
		public string packageName;
		public string orderId;
		public string productId;
		public string developerPayload;
		public string type;
		public long purchaseTime;
		public GooglePurchaseState purchaseState;
		public string purchaseToken;
		public string originalJson;
	}

	public class GoogleSkuInfo
	{
	}
}
