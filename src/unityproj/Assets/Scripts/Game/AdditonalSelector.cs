/*
 * Shows a set of target-choice buttons for an extra target selection and pauses the normal target
 * manager while it is open. Show orders the candidate targets by their position in their party and
 * fills the buttons with them. Hide resumes the target manager, restores the battle UI and
 * disposes the buttons, so the two are used as a pair.
 */
using System.Linq;
using Jalriren.Battle.Unit;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.Battle.UI
{
    public class AdditonalSelector : MonoBehaviour
    {
        public BattleUIManager battleUIManager;

        /// <summary>
        /// [キャンセル]ボタンのアタッチ
        /// </summary>
        public Button cancelButton;
        public TargetSelectButton[] buttonList;

        /// <summary>
        /// バトルターゲット
        /// </summary>
        private BattleTarget _battleTarget;

        public void Show(BattleTarget a_battletarget, Jalriren.VO.UnitVO a_invokeUnitVO)
        {
            // Paired with the Resume call in Hide.
            battleUIManager.targetManager.Suspend();
            Debug.logger.Log("[AddtionalSelector.Show] called");

            gameObject.SetActive(true);

            _battleTarget = a_battletarget;

            var targetingList = _battleTarget.GetTargetList();
            // targetingListはいつもの順番ではないので、partyIndex基準でsortする
            var list = targetingList
                .Select(low =>
                {
                    // A target whose party is found by neither player id nor battle index keeps 99
                    // and sorts after the rest; OrderBy is stable, so ties keep the incoming
                    // order.
                    int index = 99;

                    Jalriren.VO.UnitVO unitVO = low.allyUnitVO;
                    Jalriren.VO.BattlePartyVO partyVO = Jalriren.VO.BattlePartyVO.FindByPlayerId(unitVO.player_id);
                    if (partyVO == null)
                    {
                        partyVO = Jalriren.VO.BattlePartyVO.FindByBattleIndex(unitVO.battle_index);
                        if (partyVO == null)
                        {
                            return new { low, index };
                        }
                    }
                    index = partyVO.GetIndexFor(unitVO);
                    return new { low, index };
                })
                .OrderBy(i => i.index)
                .Select(i => i.low).ToList();

            // Buttons past the number of targets are hidden, and targets past the number of
            // buttons get no button.
            for (int i = 0; i < buttonList.Length; i++)
            {
                var btn = buttonList[i];
                if (i < list.Count)
                {
                    btn.gameObject.SetActive(true);
                    btn.Init(battleUIManager.panelManager, battleUIManager.faceIcons, list[i], a_invokeUnitVO);
                }
                else
                {
                    btn.gameObject.SetActive(false);
                }
            }
        }

        public void Hide()
        {
            battleUIManager.targetManager.Resume();
            gameObject.SetActive(false);
            _battleTarget = null;

            battleUIManager.ShowTabMenus();
            battleUIManager.HideTargetMask();
            battleUIManager.skillInfo.Hide();

            // Disposes every button, including the ones Show hid.
            foreach (var s in buttonList)
            {
                s.Dispose();
            }
        }
    }
}
