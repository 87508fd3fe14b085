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
				foreach (EnhancementMasterVO current in getEnhancementVOs)
				{
					foreach (EnhanceItemVO current2 in current.requireItemVOs)
					{
						App.core.items.First((ItemVO vo) => vo.item_code == current2.itemVO.item_code).num -= current2.itemVO.num;
					}
				}
				for (int i = 0; i < App.core.unitVOs.Count; i++)
				{
					UnitVO unitVO2 = App.core.unitVOs[i];
					if (unitVO2.id == resultUnitVO.id)
					{
						App.core.unitVOs[i] = resultUnitVO;
					}
				}
				callback(resultUnitVO);
			}, null, false, null, true, true, false);
		}
	}
}
