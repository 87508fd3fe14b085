/*
 * Shows the combined outcome of a speed ticket use: Initialize sums money and experience over all
 * reward entries, merges items by item_code, collects every unit from the chosen parties and
 * passes both to the RewardResult component, whose animation starts after the window opens.
 * Closing reloads the player's units, runs the caller's callback when that load completes, and
 * resets the reward display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.Proxy;
using Jalriren.SceneController;
using Jalriren.VO;
using Scenes.ExpeditionMenu.Result;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.WorldMap
{
    public class TicketRewardWindow : WindowBase
    {
        [SerializeField]
        private Text _areaName;
        [SerializeField]
        private Text _useSpeedTicketNum;
        [SerializeField]
        private GameObject _rewardResultGO;
        private System.Action _callBack;

        public void Initialize(string areaName, int useSpeedTicketNum, List<PartyVO> battlePartyVOs, List<BattleRewardVO> battleRewardVOs, System.Action callBack)
        {
            this._areaName.text = areaName;
            this._useSpeedTicketNum.text = useSpeedTicketNum.ToString();
            int totalMoney = 0;
            int totalExp = 0;
            Dictionary<int, ItemVO> itemVODic = new Dictionary<int, ItemVO>();
            using (List<BattleRewardVO>.Enumerator enumerator = battleRewardVOs.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    BattleRewardVO battleReward = enumerator.Current;
                    totalMoney += battleReward.money;
                    totalExp += battleReward.exp;
                    using (List<ItemVO>.Enumerator enumerator2 = battleReward.itemVOs.GetEnumerator())
                    {
                        while (enumerator2.MoveNext())
                        {
                            ItemVO itemVO = enumerator2.Current;
                            // Merging adds into the first ItemVO seen for a code, which changes
                            // that object: entries of 3 and 2 for one code leave one item with 5.
                            if (itemVODic.ContainsKey(itemVO.item_code))
                                itemVODic[itemVO.item_code].num += itemVO.num;
                            else
                                itemVODic.Add(itemVO.item_code, itemVO);
                        }
                    }
                }
            }
            BattleRewardVO battleRewardVO = new BattleRewardVO();
            battleRewardVO.money = totalMoney;
            battleRewardVO.exp = totalExp;
            battleRewardVO.itemVOs = Enumerable.ToList<ItemVO>( itemVODic.Values);
            RewardResult rewardResult = this._rewardResultGO.GetComponent<RewardResult>();
            List<UnitVO> unitVOs = new List<UnitVO>();
            using (List<PartyVO>.Enumerator enumerator = battlePartyVOs.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    PartyVO partyVO = enumerator.Current;
                    using (List<UnitVO>.Enumerator enumerator2 = partyVO.unitVOs.GetEnumerator())
                    {
                        while (enumerator2.MoveNext())
                        {
                            UnitVO unitVO = enumerator2.Current;
                            unitVOs.Add(unitVO);
                        }
                    }
                }
            }
            // The first argument is null and the completion callback does nothing.
            rewardResult.Initialize(null, battleRewardVO, unitVOs, () => { }, false);
            // The animation waits until the window has finished opening.
            this.onAfterOpen = () => this.StartCoroutine(rewardResult.StartAnimation());
            this._callBack = callBack;
        }

        protected override void Dispose()
        {
            base.Dispose();
            UnityEngine.Object.Destroy(this.gameObject);
        }

        public void OnClickCloseButton()
        {
            // The callback runs only after the unit reload completes, while the reset and close
            // happen at once.
            App.proxy.unitProxy.LoadSelfUnits(() => { this._callBack();});
            RewardResult rewardResult = this._rewardResultGO.GetComponent<RewardResult>();
            rewardResult.Reset();
            this.AnimationClose();
        }
    }
}
