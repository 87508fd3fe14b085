/*
 * Listens to Google in-app billing events while the component is enabled and passes each purchase
 * to a PaymentChecker on the same GameObject. When billing is supported, it queries the store
 * inventory for the Android product ids in the list given to SetPowerItemVOList. Purchases from
 * that query, and purchases reported as successful, are packed by toReceiptParam into a JSON
 * receipt and handed to AfterPayment together with that same list. Failure events close the HTTP
 * connection modal and open an error window. Consume and awaiting-verification events only log.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;
using Jalriren.SceneController;
using Jalriren.Core;
using Jalriren.VO;
using UniLinq;
using LitJson;

namespace Prime31
{
	public partial class AppIABEventListener : MonoBehaviour
	{
		/// <summary>
		/// Shared message shown by every failure handler that opens a ConfirmWindow, so all billing
		/// errors look the same to the player.
		/// </summary>
		private const string ERROR_MESSAGE = "現在商品を購入することができません。\n時間をおいて再度お試しください。";
		/// <summary>
		/// Set from outside before billing starts; read when building the inventory query and
		/// passed unchanged to every AfterPayment call.
		/// </summary>
		private List<PaymentShopVO> _powerItemVOList;

		public void SetPowerItemVOList(List<PaymentShopVO> vos)
		{
			this._powerItemVOList = vos;
		}

		/// <summary>
		/// GoogleIABManager events are static, so each handler added here must be removed in
		/// OnDisable; otherwise a disabled component would keep receiving billing callbacks.
		/// </summary>
		void OnEnable()
		{
			// Listen to all events for illustration purposes
			GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
			GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
			GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
			GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
			GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
			GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
			GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
			GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
		}

		void OnDisable()
		{
			// Remove all event handlers
			GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
			GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
			GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
			GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
			GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
			GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
			GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
			GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
		}

		/// <summary>
		/// Takes each android_product_id in list order and asks Google which of them the player
		/// owns; the product list must already be set when this event arrives.
		/// </summary>
		void billingSupportedEvent()
		{
			Debug.logger.Log("billingSupportedEvent");

			// 商品IDリストを取得。Googleからこれの購入情報を取得
			var googleProductIds = this._powerItemVOList.Select(vo => vo.android_product_id);
			GoogleIAB.queryInventory( googleProductIds.ToArray());
		}

		void billingNotSupportedEvent(string error)
		{
			Debug.logger.Log("billingNotSupportedEvent: " + error);

			var modal = ConfirmWindow.Build("エラー", ERROR_MESSAGE, null);
			WindowManager.OpenWithModal(modal);
			SceneLoader.Instance.HideHTTPConnectionModal();
		}

		/// <summary>
		/// Every owned purchase returned is sent through AfterPayment again, so purchases not yet
		/// applied on the server get reported; an empty purchase list does nothing, and unlike the
		/// failure paths the modal is not hidden here.
		/// </summary>
		void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
		{
			Debug.logger.Log("queryInventorySucceededEvent: " + purchases.Count);

			// 過去に購入してまだ反映されていないアイテムをサーバに送る
			var paymentChecker = GetComponent<PaymentChecker>();
			foreach (var purchase in purchases)
			{
				paymentChecker.AfterPayment(this._powerItemVOList, purchase.productId, toReceiptParam(purchase).ToJson(), purchase.purchaseToken);
			}
		}

		void queryInventoryFailedEvent(string error)
		{
			Debug.logger.Log("queryInventoryFailedEvent: " + error);

			SceneLoader.Instance.HideHTTPConnectionModal();
			var modal = ConfirmWindow.Build("エラー", ERROR_MESSAGE, null);
			WindowManager.OpenWithModal(modal);
		}

		// Purchase events
		void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
		{
			Debug.logger.Log("purchaseCompleteAwaitingVerificationEvent");
		}

		/// <summary>
		/// The connection modal is hidden first. Debug builds send the receipt only after the
		/// player confirms in a yes/no window. Release builds reset the PaymentChecker retry count
		/// before sending, so each new purchase starts its retries from scratch.
		/// </summary>
		void purchaseSucceededEvent(GooglePurchase purchase)
		{
			Debug.logger.Log("purchaseSucceededEvent: " + purchase);
			SceneLoader.Instance.HideHTTPConnectionModal();
			var paymentChecker = GetComponent<PaymentChecker>();
			if (Debug.isDebugBuild)  // 購入するたびにサーバにレシート送信するのめんどくさいので、デバックビルドのときはこっち
			{
				var modaled = YesNoWindow.Build("確認", "サーバにレシートを送信しますか？", () =>   // 購入が成功したことを確認した上でサーバにレシートを送る
				{
					paymentChecker.AfterPayment(this._powerItemVOList, purchase.productId, toReceiptParam(purchase).ToJson(), purchase.purchaseToken);
				}, null);

				WindowManager.OpenWithModal(modaled);
			}
			else
			{
				paymentChecker.ResetRetryCount();
				paymentChecker.AfterPayment(this._powerItemVOList, purchase.productId, toReceiptParam(purchase).ToJson(), purchase.purchaseToken);
			}
		}

		/// <summary>
		/// Builds the receipt object that is serialized with ToJson for the server; purchaseState
		/// is cast to int so it is stored as a number rather than an enum value.
		/// </summary>
		JsonData toReceiptParam(GooglePurchase purchase)
		{
			// サーバに送るパラメータ形式
			JsonData jd = new JsonData();
			jd["packageName"] = purchase.packageName;
			jd["orderId"] = purchase.orderId;
			jd["productId"] = purchase.productId;
			jd["developerPayload"] = purchase.developerPayload;
			jd["type"] = purchase.type;
			jd["purchaseTime"] = purchase.purchaseTime;
			jd["purchaseState"] = (int)purchase.purchaseState;
			jd["purchaseToken"] = purchase.purchaseToken;
			jd["originalJson"] = purchase.originalJson;
			return jd;
		}

		/// <summary>
		/// Any failed purchase, whatever the error text or response code, ends with the modal
		/// hidden and the shared error window shown.
		/// </summary>
		void purchaseFailedEvent(string error, int response)
		{
			Debug.logger.Log("purchaseFailedEvent: " + error + ", response: " + response);
			SceneLoader.Instance.HideHTTPConnectionModal();
			var modal = ConfirmWindow.Build("エラー", ERROR_MESSAGE, null);
			WindowManager.OpenWithModal(modal);
		}

		// Consume events
		void consumePurchaseSucceededEvent(GooglePurchase purchase)
		{
			Debug.logger.Log("consumePurchaseSucceededEvent: " + purchase);
		}

		/// <summary>
		/// A failed consume is handled like a failed purchase: the modal is hidden and the shared
		/// error window appears.
		/// </summary>
		void consumePurchaseFailedEvent(string error)
		{
			Debug.logger.Log("consumePurchaseFailedEvent: " + error);
			SceneLoader.Instance.HideHTTPConnectionModal();
			var modal = ConfirmWindow.Build("エラー", ERROR_MESSAGE, null);
			WindowManager.OpenWithModal(modal);
		}
	}
}
