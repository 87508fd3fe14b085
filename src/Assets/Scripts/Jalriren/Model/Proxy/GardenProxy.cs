/*
 * Keeps the player's garden layout in sync with the server through App.core.gardenObjectVOs. Load
 * replaces that list from the server and numbers each entry by its position. Save serializes the
 * same list back to the server. ReceiveGardenAp claims garden AP and stores the new value on the
 * player.
 */
using Jalriren.Core;
using Jalriren.Util;
using Jalriren.VO;
using LitJson;
using System;
using System.Collections.Generic;

namespace Jalriren.Proxy
{
    public class GardenProxy : BaseProxy
    {
		public GardenProxy() : base() {
		}

        /// <summary>
        /// 箱庭に配置しているアイテムの情報レイを取得するする
        /// </summary>
        /// <param name="callback">Callback.</param>
        public void Load(Action<List<GardenObjectVO>, int> callback, bool showTips = false)
        {
            // The ap value goes to the callback only and is not stored. Indexes restart at 0 on
            // every load, so right after loading, each entry's index equals its position in the
            // list.
            loader.GetJSON("/api/gardens.json", null, (json) => {

                int ap = (int)json["ap"];
                App.core.gardenObjectVOs = BuildVOs<GardenObjectVO>(json["garden_objects"]);

                // ユーザーが配置しているアイテムにindexを付与する
                for (int i = 0; i < App.core.gardenObjectVOs.Count; i++)
                {
                    App.core.gardenObjectVOs[i].index = i;
                }

                callback(App.core.gardenObjectVOs, ap);
            }, null, null, true, true, showTips);
        }

        /// <summary>
        /// Sends only item_code, inversed and the three position values of each object; index is
        /// not sent. The callback runs once the post returns.
        /// </summary>
        public void Save(Action callback)
        {
            JsonData data = new JsonData();
            data["garden_objects"] = BuildGardenObjectVOsParams().ToJsonData();

            loader.PostJSON("/api/gardens.json", data, (json) => {
                callback();
            });
        }

        public void ReceiveGardenAp(Action callback)
        {
            loader.PostJSON("/api/gardens/receive_garden_ap.json", null, (json) => {
                App.core.playerVO.ap = (int)json["ap"];
                callback();
            });
        }

        ///<summary>
        ///garden_object_vos   [{ gardens[]{} }]
        ///</summary>
        private List<JsonData> BuildGardenObjectVOsParams()
        {
            List<JsonData> gardens = new List<JsonData>();
            foreach (GardenObjectVO vos in App.core.gardenObjectVOs)
            {
                JsonData item = new JsonData();
                item["item_code"] = vos.item_code;
                item["inversed"] = vos.inversed;
                item["position_x"] = vos.position_x;
                item["position_y"] = vos.position_y;
                item["position_z"] = vos.position_z;
                gardens.Add(item);
            }
            return gardens;
        }
    }
}
