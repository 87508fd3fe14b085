/*
 * Area requests for the battle flow. Entering an area posts the selected party kind and indexes to
 * the server, while starting a solo battle only sets up client state. BuildOpenAreas turns the
 * server's open-area list into string dictionaries.
 */
using UnityEngine;
using Jalriren.Battle;
using System.Collections.Generic;
using LitJson;
using Jalriren.Core;
using Jalriren.VO;
using System.Linq;
using Jalriren.Util;

namespace Jalriren.Proxy
{
public class AreaProxy : BattleProxy
{
    //***************************
    // Functions
    //***************************
    public void EnterArea(int areaCode, int[] partyIndexes, System.Action callback)
    {
        JsonData data = new JsonData();

        data["party_kind"] = (int)App.core.selectedPartyKind;
        data["party_indexes"] = partyIndexes.ToJsonData();

        // The response JSON is not read; the callback gets nothing from it.
        loader.PostJSON("/api/areas/" + areaCode + "/enter.json", data, (json) => {
            callback();
        }, null, false, null, true);
    }

    /// <summary>
    /// Runs synchronously with no network call. It marks the current battle as solo, replaces the
    /// current solo battle with one holding the given enemy groups, and passes it straight to the
    /// callback.
    /// </summary>
    public void SoloBattleStart(int areaCode, List<int> enemyGroupCodes, System.Action<SoloBattle> callback)
    {
        App.core.currentBattleVO.battleType = BattleVO.BattleType.SOLO;
        App.core.currentSoloBattle = new SoloBattle() {
            enemy_group_codes = enemyGroupCodes
        };
        callback(App.core.currentSoloBattle);
    }

    public List<Dictionary<string, string>> BuildOpenAreas(JsonData jsonData) {
        // A non-array input returns null rather than an empty list.
        if(jsonData.IsArray)
        {
	        List<int> areaCodeList = new List<int>();

            Debug.logger.Log("areaProxy.BuildOpenAreas");

            List<Dictionary<string, string>> openAreas = new List<Dictionary<string, string>>();

            for (int i = 0; i < jsonData.Count; i++) {
                JsonData json = jsonData[i];

                Dictionary<string, string> openArea = new Dictionary<string, string>();
                bool isWeekly = (bool)json["is_weekly"];
                int regionCode = (int)json["region_code"];
                // Weekly entries are kept only once per region. Example: weekly region 3, weekly
                // region 3, normal region 3 yields two dictionaries, because only weekly entries
                // are recorded in the list and a normal entry never blocks a later weekly one.
                if (isWeekly) {
                    if (areaCodeList.Contains(regionCode)) continue;
                }
                openArea.Add("region_name", (string)json["region_name"]);
                openArea.Add("region_code", ((int)json["region_code"]).ToString());
                if (isWeekly) {
                    openArea.Add("area_name", string.Empty);
                    areaCodeList.Add(regionCode);
                } else {
                    openArea.Add("area_name", (string)json["area_name"]);
                }
                // Stored as the text true or false.
                openArea.Add("story", (bool)json["story"] == false ? "false" : "true");

                Debug.logger.Log("open area exists region_name:" + (string)json["region_name"] + " area_name:" + (string)json["area_name"]);

                openAreas.Add(openArea);
            }

            return openAreas;
        }
        return null;
    }
}
}
