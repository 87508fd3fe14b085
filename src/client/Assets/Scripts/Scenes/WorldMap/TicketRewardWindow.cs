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
            int num1 = 0;
            int num2 = 0;
            Dictionary<int, ItemVO> dictionary = new Dictionary<int, ItemVO>();
            using (List<BattleRewardVO>.Enumerator enumerator = battleRewardVOs.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    BattleRewardVO current = enumerator.Current;
                    num1 += current.money;
                    num2 += current.exp;
                    using (List<ItemVO>.Enumerator enumerator2 = current.itemVOs.GetEnumerator())
                    {
                        while (enumerator2.MoveNext())
                        {
                            ItemVO current2 = enumerator2.Current;
                            if (dictionary.ContainsKey(current2.item_code))
                                dictionary[current2.item_code].num += current2.num;
                            else
                                dictionary.Add(current2.item_code, current2);
                        }
                    }
                }
            }
            BattleRewardVO battleRewardVO = new BattleRewardVO();
            battleRewardVO.money = num1;
            battleRewardVO.exp = num2;
            battleRewardVO.itemVOs = Enumerable.ToList<ItemVO>( dictionary.Values);
            RewardResult rewardResult = this._rewardResultGO.GetComponent<RewardResult>();
            List<UnitVO> unitVOs = new List<UnitVO>();
            using (List<PartyVO>.Enumerator enumerator = battlePartyVOs.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    PartyVO current = enumerator.Current;
                    using (List<UnitVO>.Enumerator enumerator2 = current.unitVOs.GetEnumerator())
                    {
                        while (enumerator2.MoveNext())
                        {
                            UnitVO current2 = enumerator2.Current;
                            unitVOs.Add(current2);
                        }
                    }
                }
            }
            rewardResult.Initialize((BattleResultVO)null, battleRewardVO, unitVOs, (System.Action)(() => { }), false);
            this.onAfterOpen = (System.Action)(() => this.StartCoroutine(rewardResult.StartAnimation()));
            this._callBack = callBack;
        }

        protected override void Dispose()
        {
            base.Dispose();
            UnityEngine.Object.Destroy((UnityEngine.Object)this.gameObject);
        }

        public void OnClickCloseButton()
        {
            App.proxy.unitProxy.LoadSelfUnits((System.Action)(() => { this._callBack();}));
            RewardResult component = this._rewardResultGO.GetComponent<RewardResult>();
            component.Reset();
            this.AnimationClose();
        }
    }
}
