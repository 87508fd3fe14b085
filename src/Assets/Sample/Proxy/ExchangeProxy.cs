/*
 * Lists what an NPC offers in exchange and performs an exchange. Load turns the JSON array into
 * ExchangeItemVOs, each with its master data built from the nested exchanges object. Exchange
 * sends the code and count as query parameters, reloads the inventory, and only then reports the
 * total number of reward items.
 */
using Jalriren.Core;
using Jalriren.VO;
using LitJson;
using System;
using System.Collections.Generic;
namespace Jalriren.Proxy
{
	public class ExchangeProxy : BaseProxy
	{
		public ExchangeProxy()
		{
		}

		public void Load(int npcCode, Action<List<ExchangeItemVO>> callback)
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("npc_code", npcCode.ToString());
			Dictionary<string, string> dictionary2 = dictionary;
			// The reply is expected to be a JSON array, one entry per exchange offer.
			base.loader.GetJSON("/api/item_exchanges/item_exchange_list.json", dictionary2, delegate(JsonData json)
			{
				callback(this.BuildExchangeItemVOs(json));
			}, null, null, true, true, false);
		}

		public void Exchange(int code, int count, Action<int> callback)
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("code", code.ToString());
			dictionary.Add("count", count.ToString());
			Dictionary<string, string> dictionary2 = dictionary;
			// The exchange itself is a GET with the code and count in the query.
			base.loader.GetJSON("/api/item_exchanges/exchange_item.json", dictionary2, delegate(JsonData json)
			{
				App.proxy.inventoryProxy.LoadInventory(delegate
				{
					if (callback != null)
					{
						// The total is the per-exchange reward times the count sent, for example 5
						// × 3 = 15; the reply is read only when a callback exists.
						int obj = (int)json["exchanges"]["reward_item_count"] * count;
						callback(obj);
					}
				});
			}, null, null, true, true, false);
		}

		private List<ExchangeItemVO> BuildExchangeItemVOs(JsonData json)
		{
			List<ExchangeItemVO> list = new List<ExchangeItemVO>();
			for (int i = 0; i < json.Count; i++)
			{
				ExchangeItemVO value = this.BuildExchangeItemVO(json[i]);
				list.Add(value);
			}
			return list;
		}

		private ExchangeItemVO BuildExchangeItemVO(JsonData json)
		{
			ExchangeItemVO exchangeItemVO = new ExchangeItemVO();
			BaseProxy.json2vo(exchangeItemVO, json);
			// The nested exchanges object supplies the master data for each offer.
			exchangeItemVO.exchangeItemMasterVO = this.BuildExchangeItemMasterVO(json["exchanges"]);
			return exchangeItemVO;
		}

		private ExchangeItemMasterVO BuildExchangeItemMasterVO(JsonData json)
		{
			ExchangeItemMasterVO exchangeItemMasterVO = new ExchangeItemMasterVO();
			BaseProxy.json2vo(exchangeItemMasterVO, json);
			return exchangeItemMasterVO;
		}
	}
}
