/*
 * Wraps the payment shop endpoints: loading the shop list into PaymentShopVO objects, preparing a
 * payment, reporting a finished payment, spending diamonds on AP, and fetching the purchase
 * information page. Every method sends its request through the inherited loader and hands its
 * result only to a callback, never as a return value. PreparePayment sends the shop code and age
 * type, and AfterPayment sends the receipt, transaction id and product id. BuyAP does not call
 * back straight away: it first reloads the shared self player through PlayerProxy.LoadSelf.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using Jalriren.VO;
using Jalriren.Core;

namespace Jalriren.Proxy
{
	public class PaymentShopProxy : BaseProxy
	{
		/// <summary>
		/// Fixed value sent unchanged as os_type by both PreparePayment and AfterPayment.
		/// </summary>
		const int os_type = 2;

		public PaymentShopProxy()
		{
		}

		// ------------------------------------------------------------
		/// <summary>
		/// ペイメントショップマスター全ロード（AJAX）
		/// </summary>
		public void Load(System.Action<List<PaymentShopVO>> callback)
		{
			// Null is passed as the error handler, so callback runs only when the request
			// succeeds.
			loader.GetJSON("/api/payment_shops.json", null, delegate(JsonData json) {

				callback( BuildPaymentShopVOs( json ) );

			}, null);
		}


		// ------------------------------------------------------------
		/// <summary>
		/// お支払いの準備
		/// </summary>
		public void PreparePayment( int shop_code, int age_type, System.Action<JsonData> callback)
		{
			// The body carries the shop code, the age type and the fixed os_type. The raw response
			// goes to callback with no local state changed.
			JsonData jsonData = new JsonData();
			jsonData["shop_code"] = shop_code;
			jsonData["age_type"] = age_type;
			jsonData["os_type"] = os_type;
			
			loader.PostJSON("/api/payment_shops/prepare_payment.json", jsonData, delegate(JsonData json) {
				callback( json );
			}, null);
		}

		// ------------------------------------------------------------
		/// <summary>
		/// お支払い後のクリーンアップ
		/// </summary>
		public void AfterPayment( string productID, string receipt, string transactionID, string clientVersion, System.Action<JsonData> callback, AppLoader.ErrorCallback error_callback )
		{
			JsonData jsonData = new JsonData();
			// The store's transaction id reaches the server under the name purchase_token.
			jsonData["purchase_token"] = transactionID;// textのため長さ制限がない
			jsonData["receipt_data"] = receipt;// textのため長さ制限がない
			jsonData["product_id"] = productID;// 50文字以内
			jsonData["os_type"] = os_type;// 生値
			jsonData["client_version"] = clientVersion;
			
			// Unlike PreparePayment, this call forwards error_callback to the loader, so the
			// caller hears about failures.
			loader.PostJSON("/api/payment_shops/after_payment.json", jsonData, delegate(JsonData json) {
				callback( json );
			}, error_callback);
		}

		// ------------------------------------------------------------
		/// <summary>
		/// ダイヤを使用してAPを購入する
		/// </summary>
		public void BuyAP( System.Action callback, AppLoader.ErrorCallback error_callback = null )
		{
			loader.PostJSON("/api/payment_shops/buy_ap.json", null, delegate(JsonData json) {
				// paid_ap_power is read from the shared game info once the purchase succeeds. It
				// is then reported to AppsFlyer as the amount of AP power spent.
				int tempAP = Core.App.core.gameInfoVO.paid_ap_power;

				AppsFlyerManager.Instance.trackSpentingPower(AppsFlyerManager.SpentPowerType.Ap, tempAP);

				// callback waits until the self player has been reloaded, so the caller sees
				// player state from after the purchase.
				Core.App.proxy.playerProxy.LoadSelf(delegate {
					callback();
				});
			}, error_callback);
		}

		// ------------------------------------------------------------
		/// <summary>
		/// ダイヤ購入の説明ページをロードする
		/// </summary>
		public void BuyInformation( System.Action<BuyInformationVO> callback )
		{
			loader.GetJSON("/api/payment_shops/buy_information.json", null, delegate(JsonData json) {
				BuyInformationVO paymentShopVO = new BuyInformationVO();
				json2vo(paymentShopVO, json);

				callback( paymentShopVO );
			}, null);
		}

		//-------------------------------------------------------------------------------------
		private List<PaymentShopVO> BuildPaymentShopVOs(JsonData json)
		{
			List<PaymentShopVO> list = new List<PaymentShopVO>();

			// The response is read as a JSON array, and an empty array yields an empty list.
			for ( int i = 0; i < json.Count; i++ ) {
				PaymentShopVO vo = BuildPaymentShopVO(json[i]);
				list.Add(vo);
			}

			return list;
		}

		//-------------------------------------------------------------------------------------
		private PaymentShopVO BuildPaymentShopVO( JsonData json )
		{
			PaymentShopVO vo = new PaymentShopVO();

			//basic
			json2vo(vo, json);

			//json2voだと解決できない
			JsonData jsonData = json["pack_items"];
			// Each pack_items entry becomes an ItemVO through BuildItemVO, with num copied from
			// that entry's quantity. For example, an entry with quantity 3 gives an ItemVO whose
			// num is 3.
			List<ItemVO> pack_items = new List<ItemVO>();
			for ( int i = 0; i < jsonData.Count; i++ ) {
				ItemVO vo2 = this.BuildItemVO(jsonData[i]);
				vo2.num = (int)jsonData[i]["quantity"];

				JsonData jj = json["end_at"];
				if (jj != null) {
					vo.end_at = System.DateTime.Parse(jj.ToString());
				}

				pack_items.Add(vo2);
			}
			// The vo's list is replaced, so an empty pack_items array leaves it empty.
			vo.pack_items = pack_items;

			return vo;
		}
	}
}
