/*
 * Loads evolution requirements for a unit and performs the evolution. Show refreshes the inventory
 * before building the EvolveVO from the required items, so callers see current counts. Evolve
 * subtracts the unit's soul items locally, builds the evolved unit, and swaps it into
 * App.core.unitVOs by id.
 */
using Jalriren.Core;
using Jalriren.VO;
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Jalriren.Proxy
{
	public class EvoloveProxy : BaseProxy
	{
		public EvoloveProxy()
		{
		}

		public void Show(UnitVO unitVO, Action<EvolveVO> callback, AppLoader.ErrorCallback error_callback, bool hyper)
		{
			// The hyper flag is sent as true.ToString(), which is "True"; without it the query is
			// empty.
			Dictionary<string, string> parameters = hyper ? new Dictionary<string, string>
			{

				{
					"hyper",
					true.ToString()
				}
			} : new Dictionary<string, string>();
			base.loader.GetJSON("/api/evolves/" + unitVO.id + ".json", parameters, delegate(JsonData json)
			{
				// The callback runs only after the inventory reload completes.
				App.proxy.inventoryProxy.LoadInventory(delegate
				{
					callback(this.BuildJobEvolveVO(json));
				});
			}, error_callback, null, true, true, false);
		}

		public void Evolve(UnitVO unitVO, Action<UnitVO> callback)
		{
			JsonData jsonData = new JsonData();
			jsonData["id"] = unitVO.id;
			base.loader.PostJSON("/api/evolves.json", jsonData, delegate(JsonData json)
			{
				// The soul item is found by its master's kind_code matching the unit's
				// shikihime_code, and it is reduced by the number the unit requires.
				App.core.items.FirstOrDefault((ItemVO vo) => vo.master.kind_code == unitVO.shikihime_code).num -= unitVO.required_soul_num_to_evolve;
				UnitVO unitVO2 = App.proxy.unitProxy.BuildOrUpdateUnitVO(json, null);
				// Every unit with the evolved unit's id is replaced in the core list.
				for (int i = 0; i < App.core.unitVOs.Count; i++)
				{
					UnitVO unitVO3 = App.core.unitVOs[i];
					if (unitVO3.id == unitVO2.id)
					{
						App.core.unitVOs[i] = unitVO2;
					}
				}
				callback(unitVO2);
			}, null, false, null, true, true, false);
		}

		private EvolveVO BuildJobEvolveVO(JsonData json)
		{
			EvolveVO evolveVO = new EvolveVO();
			evolveVO.itemVOs = new List<ItemVO>();
			BaseProxy.json2vo(evolveVO, json);
			JsonData jsonData = json["require_items"];
			for (int i = 0; i < jsonData.Count; i++)
			{
				// Each require_items entry pairs a count with an item, and the count overrides
				// whatever num json2vo set on the item.
				int num = (int)jsonData[i]["num"];
				JsonData json2 = jsonData[i]["item"];
				ItemVO itemVO = new ItemVO();
				BaseProxy.json2vo(itemVO, json2);
				itemVO.num = num;
				evolveVO.itemVOs.Add(itemVO);
			}
			return evolveVO;
		}
	}
}
