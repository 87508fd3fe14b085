/*
 * Two calls keyed by an inherit code. GetInheritUnits reads the job_codes list available under
 * that code, and Inherit posts a chosen list of codes together with the same inherit code.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.Util;

namespace Jalriren.Proxy
{
	public class InheritProxy : BaseProxy // 継承
	{
		public InheritProxy()
		{

		}

		// 移動元となるキャラクターの情報を取得
		public void GetInheritUnits(string inherit_code, System.Action<UtsushiyoInheritorVO> callback)
		{
			var query = new Dictionary<string, string>
			{
				{"inherit_code", inherit_code},
			};

			loader.GetJSON("/api/players/inherit_from_utsushiyo.json", query, (data) => {
				var vo = new UtsushiyoInheritorVO();
				vo.inherit_code = inherit_code;
				vo.job_codes = new List<int>();
				// Each job_codes element is cast to int. The VO's inherit_code is the value the
				// caller passed, not one read from the reply.
				for (int i = 0; i < data["job_codes"].Count; i ++) {
					vo.job_codes.Add((int)data["job_codes"][i]);
				}
				if (callback != null) callback(vo);
			}
			);

		}

		// 継承を行う
		public void Inherit(string inherit_code, List<int> shikihime_codes, System.Action callback)
		{
			JsonData json = new JsonData();
			json["inherit_code"] = inherit_code;
			json["shikihime_codes"] = shikihime_codes.ToJsonData();
			loader.PostJSON("/api/players/inherit_to_hinemosu", json, (data) => {
				if (callback != null) callback();
			});
		}

	}
}
