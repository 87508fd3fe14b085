/*
 * Toggles automatic battle commands: each toggle swaps which of two button objects is visible,
 * passes the setting to the current raid or solo battle and saves it in BattleAuto, and Init
 * restores the saved setting through the same path.
 */
using UnityEngine;
using UnityEngine.UI;
using Scenes.ExpeditionMenu.Battle;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.Battle.UI
{
    public class SetAI : MonoBehaviour
    {
        public GameObject setAI;
        public GameObject unSetAI;

        public void Init()
        {
            bool is_auto = BattleAuto.Instance.is_auto;
            if(is_auto)
            {
                SetAICmd();
            }
            else
            {
                UnsetAICmd();
            }
        }

        public void SetAICmd()
        {
            Debug.Log("pressed SetAI Button");
            var battle = GetBattle();
            // Without a current battle nothing changes, neither the buttons nor the saved flag.
            if (battle == null)
            {
                return;
            }
            this.setAI.SetActive(true);
            this.unSetAI.SetActive(false);
            battle.SetAICmd(true);
            BattleAuto.Instance.is_auto = true;
            BattleAuto.Instance.Save();
        }
        public void UnsetAICmd()
        {
            Debug.Log("pressed UnsetAI Button");
            var battle = GetBattle();
            if (battle == null)
            {
                return;
            }
            this.setAI.SetActive(false);
            this.unSetAI.SetActive(true);
            battle.SetAICmd(false);
            BattleAuto.Instance.is_auto = false;
            BattleAuto.Instance.Save();
        }

        BaseBattle GetBattle()
        {
            // Raid battles use the raid battle object; every other battle type falls back to the
            // solo battle.
            if (App.core.currentBattleVO.battleType == BattleVO.BattleType.RAID)
            {
				return App.core.currentRaidBattle;
            }
            return App.core.currentSoloBattle;
        }
    }
}
