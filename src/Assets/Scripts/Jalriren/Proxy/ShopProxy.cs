/*
 * Loads shop items per category and sends purchase and exchange requests. Load and Buy share the
 * /api/shops.json path, using GET for listing and POST for buying. The two exchange calls post
 * with no body. None of the purchase or exchange methods updates local player state, and each
 * calls back only after a successful response, since no error handler is passed.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using Jalriren.VO;
using Jalriren.Core;

namespace Jalriren.Proxy
{
	public class ShopProxy : BaseProxy
	{
		public ShopProxy()
		{
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// ショップのアイテムをロードする
		/// </summary>
		public void Load( int shopCategoryCode, System.Action<List<ShopItemVO>> callback )
		{
			var query = new Dictionary<string, string> ();
			// The category code is passed in the query as text. For example, 3 becomes the string
			// "3" under shop_category_code.
			query ["shop_category_code"] = shopCategoryCode.ToString();

			loader.GetJSON("/api/shops.json", query, delegate(JsonData json) {

				callback ( BuildShopItemVOs(json) );

			}, null);
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// アイテムを購入する
		/// </summary>
		public void Buy( int shopCategoryCode, int itemCode, System.Action callback )
		{
			JsonData jsonData = new JsonData();
			// Buying sends the category and the item code in the body. The response content is
			// ignored and callback takes no arguments.
			jsonData["shop_category_code"] = shopCategoryCode;
			jsonData["item_code"] = itemCode;

			loader.PostJSON("/api/shops.json", jsonData, delegate(JsonData json) {

				callback();

			}, null);
		}

		// ------------------------------------------------------------
		/// <summary>
		/// ソウルを交換する
		/// </summary>
		public void ExchangeSouls(System.Action callback )
		{
			// No body is sent, and the response is discarded before callback.
			loader.PostJSON("/api/shops/exchange_souls.json", null, delegate(JsonData json) {

				callback();

			}, null);
		}

		// ------------------------------------------------------------
		/// <summary>
		/// 金貨を交換する
		/// </summary>
		public void ExchangeGoldCoins(System.Action callback )
		{
			loader.PostJSON("/api/shops/exchange_gold_coins.json", null, delegate(JsonData json) {

				callback();

			}, null);
		}

		//-------------------------------------------------------------------------------------
		// json系
		//-------------------------------------------------------------------------------------
		private List<ShopItemVO> BuildShopItemVOs( JsonData json )
		{
			List<ShopItemVO> list = new List<ShopItemVO>();
			
			// Each array element becomes a ShopItemVO filled only by json2vo, and an empty array
			// gives an empty list.
			for( int i = 0; i < json.Count; i++ )
			{
				ShopItemVO vo = new ShopItemVO();

				json2vo(vo, json[i]);
				list.Add(vo);
			}
			
			return list;
		}
	}
}
