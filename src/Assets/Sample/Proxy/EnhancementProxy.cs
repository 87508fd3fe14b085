/*
 * Applies a unit enhancement: the server returns the updated unit, and the client then subtracts
 * every required item of the given enhancement masters from its own item list and swaps the new
 * unit into App.core.unitVOs in place of the old one with the same id.
 */
using Jalriren.Core;
using Jalriren.VO;
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Jalriren.Proxy
{
	public class EnhancementProxy : BaseProxy
	{
		public EnhancementProxy()
		{
		}

		public void Update(UnitVO unitVO, int afterEnhancementCode, List<EnhancementMasterVO> getEnhancementVOs, Action<UnitVO> callback)
		{
			JsonData jsonData = new JsonData();
			jsonData["id"] = unitVO.enhancement_id;
			jsonData["enhancement_code"] = afterEnhancementCode;
			base.loader.PostJSON("/api/enhancements/" + unitVO.enhancement_id + ".json", jsonData, delegate(JsonData json)
			{
				UnitVO resultUnitVO = this.BuildOrUpdateUnitVO(json, null);
				foreach (EnhancementMasterVO enhancementMaster in getEnhancementVOs)
				{
					foreach (EnhanceItemVO requireItem in enhancementMaster.requireItemVOs)
					{
						// First throws if the player has no item with that code. Example: holding
						// 5 of an item that needs 3 leaves 2.
						App.core.items.First((ItemVO vo) => vo.item_code == requireItem.itemVO.item_code).num -= requireItem.itemVO.num;
					}
				}
				// Every unit with a matching id is replaced, not just the first one.
				for (int i = 0; i < App.core.unitVOs.Count; i++)
				{
					UnitVO ownUnitVO = App.core.unitVOs[i];
					if (ownUnitVO.id == resultUnitVO.id)
					{
						App.core.unitVOs[i] = resultUnitVO;
					}
				}
				callback(resultUnitVO);
			}, null, false, null, true, true, false);
		}
	}
}
