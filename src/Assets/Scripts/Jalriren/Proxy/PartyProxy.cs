/*
 * Saves one party's unit lineup to the server. The party index appears in both the URL and the
 * body, alongside kind and the unit_ids list. The local PartyVO is not changed here.
 */
using UnityEngine;
using LitJson;
using Jalriren.VO;
using Jalriren.Util;
using Jalriren.Core;

namespace Jalriren.Proxy {
    public class PartyProxy : BaseProxy // パーティー
    {
        public PartyProxy()
        {

        }

        public void UpdateParty(PartyVO partyVO, System.Action callback, AppLoader.ErrorCallback errorCallBack = null)
        {
            JsonData json = new JsonData();
            json["kind"] = partyVO.kind;
            json["index"] = partyVO.index;
            json["unit_ids"] = partyVO.unitIds.ToJsonData();
            loader.PostJSON("/api/parties/" + partyVO.index + ".json", json, (data) => {
                if (callback != null) {
                    callback();
                }
            }, errorCallBack);
        }
    }
}
