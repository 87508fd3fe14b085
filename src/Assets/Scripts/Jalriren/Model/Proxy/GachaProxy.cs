/*
 * Talks to the gacha API and turns its JSON into value objects, and updates the shared client
 * state in App.core along the way. LoadGachaStepMasters fetches the steps of one gacha. Gacha and
 * GachaTenShot post a pull to different endpoints but share one response path. BuildGachaResultVO
 * parses the rewards and upserts the player's gacha entry. UpdateAppData then records the spend
 * and copies the new balances. After that the caller's callback runs, won units are appended to
 * App.core.unitVOs, and the inventory is reloaded, followed by the player profile.
 * BuildGachaResultVO must run before UpdateAppData, because UpdateAppData reads the afterPower it
 * fills.
 */
using Jalriren.Core;
using Jalriren.Util;
using Jalriren.VO;
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalriren.Proxy
{
    public class GachaProxy : BaseProxy
    {
		public GachaProxy() : base() {
		}

        /// <summary>
        /// Requests the step list of one gacha and returns it keyed by step_count, with each step's
        /// gacha_item_masters array parsed into its own item list in array order. Two steps with
        /// the same step_count make Dictionary.Add throw, so the callback is never reached.
        /// </summary>
        public void LoadGachaStepMasters(int gachaCode, Action<Dictionary<int, GachaStepMasterVO>> callback, AppLoader.ErrorCallback error_callback = null)
        {
            loader.GetJSON("/api/gachas/" + gachaCode + ".json", null, (json) =>
            {
                Dictionary<int, GachaStepMasterVO> stepVOs = new Dictionary<int, GachaStepMasterVO>();

                for (int i = 0; i < json.Count; i++)
                {
                    JsonData jsonData = json[i];
                    GachaStepMasterVO vo = new GachaStepMasterVO();
                    json2vo(vo, jsonData);

                    vo.gacha_item_masters = new List<GachaItemMasterVO>();
                    for (int g = 0; g < jsonData["gacha_item_masters"].Count; g++)
                    {
                        GachaItemMasterVO itemVO = new GachaItemMasterVO();
                        json2vo(itemVO, jsonData["gacha_item_masters"][g]);
                        vo.gacha_item_masters.Add(itemVO);
                    }
                    stepVOs.Add(vo.step_count, vo);
                }
                if (callback != null)
                {
                    callback(stepVOs);
                }
            }, error_callback);
        }

        /// <summary>
        /// Posts a single pull for gachaCode. The callback gets the result after point and money
        /// are updated but before the won units are added to App.core.unitVOs, so code inside it
        /// does not yet see them there.
        /// </summary>
        public void Gacha(int gachaCode, Action<GachaResultVO> callback, AppLoader.ErrorCallback error_callback = null)
        {
            JsonData data = new JsonData();
            data["gacha_code"] = gachaCode;
            loader.PostJSON("/api/gachas.json", data, (json) =>
            {
                GachaResultVO vo = BuildGachaResultVO(json);
                UpdateAppData(vo);
                if (callback != null)
                {
                    callback(vo);
                }

                // Only rewards that carry a unit are appended; item and key ring rewards are not
                // added to any local list here.
                vo.rewardList.Where(a => a.unitVO != null).ForEach(reward =>
                {
                    App.core.unitVOs.Add(reward.unitVO);
                });

                // The stopper reward is held apart from rewardList, so its unit needs its own add.
                if (vo.gachaStopperReward != null && vo.gachaStopperReward.unitVO != null)
                    App.core.unitVOs.Add(vo.gachaStopperReward.unitVO);

                // Chained so the player profile reload starts only after the inventory load has
                // called back.
                App.proxy.inventoryProxy.LoadInventory(new Action(delegate
                {
                    App.proxy.playerProxy.LoadSelf(null);
                }));
            }, error_callback);
        }

        /// <summary>
        /// Same flow as Gacha, posted to the ten_shot endpoint; the response goes through the same
        /// builders.
        /// </summary>
        public void GachaTenShot(int gachaCode, Action<GachaResultVO> callback, AppLoader.ErrorCallback error_callback = null)
        {
            JsonData data = new JsonData();
            data["gacha_code"] = gachaCode;
            loader.PostJSON("/api/gachas/ten_shot.json", data, (json) =>
            {
                GachaResultVO vo = BuildGachaResultVO(json);
                UpdateAppData(vo);
                if (callback != null)
                {
                    callback(vo);
                }

                vo.rewardList.Where(a => a.unitVO != null).ForEach(reward =>
                {
                    App.core.unitVOs.Add(reward.unitVO);
                });

                if (vo.gachaStopperReward != null && vo.gachaStopperReward.unitVO != null)
                    App.core.unitVOs.Add(vo.gachaStopperReward.unitVO);

                App.proxy.inventoryProxy.LoadInventory(new Action(delegate
                {
                    App.proxy.playerProxy.LoadSelf(null);
                }));
            }, error_callback);
        }

        /// <summary>
        /// Reports the power spent as the old point minus afterPower before overwriting it. With
        /// point 300 and afterPower 250, the tracker gets 50. If the response had no power,
        /// afterPower equals the current point and 0 is reported.
        /// </summary>
        public void UpdateAppData(GachaResultVO resultVO)
        {
            int spentPower = App.core.playerVO.point - resultVO.afterPower;

            AppsFlyerManager.Instance.trackSpentingPower(AppsFlyerManager.SpentPowerType.Gacha,
                                                         spentPower);
            App.core.playerVO.point = resultVO.afterPower;
            App.core.playerVO.money = resultVO.afterMoney;
        }

        /// <summary>
        /// Builds one result from the items array in order, and falls back to the current money and
        /// point when money or power is null. As a side effect, a returned gacha object replaces or
        /// adds the entry under its gacha_code in App.core.playerVO.gachas.
        /// </summary>
        public GachaResultVO BuildGachaResultVO(JsonData json)
        {
            GachaResultVO resultVO = new GachaResultVO();

            for (int i = 0; i < json["items"].Count; i++)
            {
                GachaResultRewardVO vo = BuildGachaResultRewardVO(json["items"][i]);
                resultVO.rewardList.Add(vo);
            }

            //ガチャ確定での報酬セット
            if (json.Keys.Contains("stopper_item") && json["stopper_item"] != null)
            {
                resultVO.gachaStopperReward = BuildGachaResultRewardVO(json["stopper_item"]);
            }

            //現在のガチャを更新
            if (json["money"] != null)
                resultVO.afterMoney = (int)json["money"];
            else
                resultVO.afterMoney = App.core.playerVO.money;

            if (json["power"] != null)
                resultVO.afterPower = (int)json["power"];
            else
                resultVO.afterPower = App.core.playerVO.point;

            if (json["gacha"] != null)
            {
                GachaVO vo = BuildGachaVO(json["gacha"]);
                if (App.core.playerVO.gachas.Keys.Contains(vo.gacha_code))
                {
                    App.core.playerVO.gachas[vo.gacha_code] = vo;
                }
                else
                {
                    App.core.playerVO.gachas.Add(vo.gacha_code, vo);
                }
            }

            return resultVO;
        }

        /// <summary>
        /// Checks item, unit and key_ring independently, so one reward record may fill none, one or
        /// several of the three fields. The item count is read from the quantity field on the
        /// reward record itself, not from the item object.
        /// </summary>
        public GachaResultRewardVO BuildGachaResultRewardVO(JsonData json)
        {
            GachaResultRewardVO resultRewardVO = new GachaResultRewardVO();

            if (json.Keys.Contains("item") && json["item"] != null)
            {
                ItemVO vo = new ItemVO();
                json2vo(vo, json["item"]);
                vo.num = (int)json["quantity"];
                resultRewardVO.itemVO = vo;
            }

            if (json.Keys.Contains("unit") && json["unit"] != null) //出たのは戦姫だったら
            {
                UnitVO vo = new UnitVO();
                json2vo(vo, json["unit"]);
                resultRewardVO.unitVO = vo;
            }

            if (json.Keys.Contains("key_ring") && json["key_ring"] != null) //出たのがキーリングだったら
            {
                KeyRingVO vo = new KeyRingVO();
                json2vo(vo, json["key_ring"]);
                resultRewardVO.keyRingVO = vo;
            }

            return resultRewardVO;
        }
    }
}
