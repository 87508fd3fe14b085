/*
 * Builds a per-party report of damage and healing: for each battle party it turns every unit into
 * a row holding that unit's dealt, taken and healed totals plus per-count averages from the
 * achievement data, then instantiates one party list item per party. The window's width grows with
 * the party count, and its height shrinks for non-raid battles. The close callback given to
 * Initialize runs before the close animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalriren.SceneController;
using Jalriren.VO;
using UnityEngine;

namespace Scenes.ExpeditionMenu.Result
{
    public class BattleReportWindow : WindowBase
    {
        [SerializeField]
        private GameObject _reportPartyListItemPrefab;
        [SerializeField]
        private Transform _partyListParent;
        [SerializeField]
        private RectTransform _mainWindowRT;
        private System.Action _onClickClose;

        public void Initialize(List<BattlePartyVO> battlePartyVOs, AchievementVO achievementVO, bool isRaid, System.Action onClickClose)
        {
            this._onClickClose = onClickClose;
            // One inner list per party, in the same order as battlePartyVOs, so index lines up
            // with both lists below.
            List<List<ReportUnitListItem.ReportUnitListItemVO>> reportUnitListItemVoLists = this.BuildReportUnitListItemLists(battlePartyVOs, achievementVO);
            int index = 0;
            float y = this._mainWindowRT.sizeDelta.y;
            if (!isRaid)
                y = this._mainWindowRT.sizeDelta.y - 70f;
            // Width is 300 per party plus 200: 3 parties give 3 * 300 + 200 = 1100. A non-raid
            // height is 70 less than the current height.
            this._mainWindowRT.sizeDelta = new Vector2(battlePartyVOs.Count * 300 + 200, y);
            foreach (List<ReportUnitListItem.ReportUnitListItemVO> itemVos in reportUnitListItemVoLists)
            {
                ReportPartyListItem partyListItem = UnityEngine.Object.Instantiate<GameObject>(this._reportPartyListItemPrefab).GetComponent<ReportPartyListItem>();
                partyListItem.transform.SetParent(this._partyListParent, false);
                // Non-raid parties take their index from the core's selected party at the same
                // position; raid parties use their position in the list.
                if (!isRaid)
                    partyListItem.Initialize(itemVos, Jalriren.Core.App.core.selectedPartyVOs[index].index, battlePartyVOs[index], isRaid);
                else
                    partyListItem.Initialize(itemVos, index, battlePartyVOs[index], isRaid);
                ++index;
            }
        }

        private List<List<ReportUnitListItem.ReportUnitListItemVO>> BuildReportUnitListItemLists(List<BattlePartyVO> battlePartyVOs, AchievementVO achievementVO)
        {
            List<List<ReportUnitListItem.ReportUnitListItemVO>> unitListItemVoLists = new List<List<ReportUnitListItem.ReportUnitListItemVO>>();
            // Rows keep the order of units within each party.
            using (List<BattlePartyVO>.Enumerator enumerator = battlePartyVOs.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    BattlePartyVO battlePartyVO = enumerator.Current;
                    List<ReportUnitListItem.ReportUnitListItemVO> reportUnitListItemVoList = new List<ReportUnitListItem.ReportUnitListItemVO>();
                    using (List<UnitVO>.Enumerator enumerator2 = battlePartyVO.unitVOs.GetEnumerator())
                    {
                        while (enumerator2.MoveNext())
                        {
                            UnitVO unitVO = enumerator2.Current;
                            ReportUnitListItem.ReportUnitListItemVO itemVo = this.BuildReportUnitListItemVO(achievementVO, unitVO);
                            reportUnitListItemVoList.Add(itemVo);
                        }
                    }
                    unitListItemVoLists.Add(reportUnitListItemVoList);
                }
            }
            return unitListItemVoLists;
        }

        private ReportUnitListItem.ReportUnitListItemVO BuildReportUnitListItemVO(AchievementVO achievementVO, UnitVO unitVO)
        {
            ReportUnitListItem.ReportUnitListItemVO itemVo = new ReportUnitListItem.ReportUnitListItemVO();
            itemVo.unitVO = unitVO;
            // Each stat is filled only when its dictionary exists and holds the unit's id;
            // otherwise that field keeps its default. An average is the total over its count, so
            // 900 over 3 gives 300.
            if (achievementVO.giveDamages != null && Enumerable.Contains<int>(achievementVO.giveDamages.Keys, unitVO.id))
            {
                itemVo.giveDamage = achievementVO.giveDamages[unitVO.id];
                itemVo.averageGiveDamage = achievementVO.giveDamages[unitVO.id] / achievementVO.giveDamagesCount[unitVO.id];
            }
            if (achievementVO.takeDamages != null && Enumerable.Contains<int>(achievementVO.takeDamages.Keys, unitVO.id))
            {
                itemVo.takeDamage = achievementVO.takeDamages[unitVO.id];
                itemVo.averageTakeDamage = achievementVO.takeDamages[unitVO.id] / achievementVO.takeDamagesCount[unitVO.id];
            }
            if (achievementVO.heal != null && Enumerable.Contains<int>(achievementVO.heal.Keys, unitVO.id))
            {
                itemVo.heal = achievementVO.heal[unitVO.id];
                itemVo.averageHeal = achievementVO.heal[unitVO.id] / achievementVO.healCount[unitVO.id];
            }
            return itemVo;
        }

        public void OnClickClose()
        {
            // The callback runs before the close animation starts.
            if (this._onClickClose != null)
                this._onClickClose();
            this.AnimationClose();
        }
    }
}
