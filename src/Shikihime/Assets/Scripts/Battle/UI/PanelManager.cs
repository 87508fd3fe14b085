/*
 * Manages the per-unit action panels of the battle HUD and the overlay shown while the player is
 * out of battle. Init shows a panel for each unit with party index 0. Actions chosen on those
 * panels come back through CastAction, which forwards them to BattleUIManager and then raises
 * OnCastAction. Update keeps the out-of-battle overlay in step with BattleUIManager for raid
 * battles.
 */
using Jalriren.Battle.BattleInfo;
using Jalriren.Battle.Unit;
using Jalriren.Core;
using Jalriren.VO;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Jalriren.Battle.UI
{
	public class PanelManager : MonoBehaviour
	{
		public GameObject notInBattlePanel;
		public GameObject panelListGO;
		public GameObject prefabActionButton;
		public List<ActionPanel> actionPanelList;
		public TargetSelector targetSelector;

		/// <summary>
		/// Nothing here changes this index, so currentActionPanel always refers to the first panel.
		/// </summary>
		private int _panelIndex = 0;
		public event Action OnCastAction;

		public ActionPanel currentActionPanel
		{
			get
			{
				// Throws rather than returning null when that panel is hidden, so callers must
				// only ask while it is active.
				var actionPanel = actionPanelList[_panelIndex];
				if(actionPanel.gameObject.activeSelf)
				{
					return actionPanel;
				}
				throw new Exception ("currentActionPanel == null");
			}
		}

		public void ClearOnCastAction()
		{
			// Removes every subscriber at once, not just one.
			this.OnCastAction = null;
		}

        private BattleUIManager _battleUIManager = null;

        public BattleUIManager GetUIMnaager()
        {
            return _battleUIManager;
        }


		public void Init(List<OwnBattleUnit> a_ownBattleUnitList, BattleUIManager a_battleUIManager)
		{
            _battleUIManager = a_battleUIManager;
			targetSelector.Init(a_battleUIManager.skillInfo);

			for(int i=0;i<actionPanelList.Count;i++)
			{
				actionPanelList[i].gameObject.SetActive (false);
			}
			// Players are sorted by party_index and the i-th panel takes the i-th sorted player;
			// only players with party_index 0 get a shown panel. For indexes 1,0,0 the sorted
			// order is 0,0,1, so panels 0 and 1 are shown and panel 2 stays hidden. Any panel
			// beyond the player count also stays hidden.
			List<OwnBattleUnit> players = a_ownBattleUnitList.OrderBy(a => a.party_index).ToList();
			for(int i=0;i<actionPanelList.Count;i++)
			{
				ActionPanel panel = actionPanelList[i];
				if(i >= players.Count) continue;
				OwnBattleUnit player = players[i];
				if(player.party_index != 0) continue;
				panel.gameObject.SetActive (true);
                panel.Init(_battleUIManager, player.unitVO);
			}
		}

		public void Dispose()
		{
			this.OnCastAction = null;
            _battleUIManager = null;
		}

		private void Update()
		{
            if (_battleUIManager != null)
            {
                // Work is done only when the overlay's visibility disagrees with the battle state,
                // and only in raid battles. In any other battle type the mismatch is left as it
                // is, every frame.
                if (notInBattlePanel.activeSelf != (!_battleUIManager.inBattle))
                {

                    if (App.core.currentBattleVO == null || (App.core.currentBattleVO != null && App.core.currentBattleVO.battleType != BattleVO.BattleType.RAID))
                    {
                        return;
                    }
                    notInBattlePanel.SetActive(!_battleUIManager.inBattle);
                    if (!_battleUIManager.inBattle)
                    {
                        // On leaving battle, the "Escape" child shows if the party was not
                        // destroyed, and the "Dead" child shows otherwise. Both are hidden when
                        // the player returns to battle.
                        if (!_battleUIManager.isDestruction)
                        {
                            notInBattlePanel.transform.FindChild("Escape").gameObject.SetActive(true);
                        }
                        else
                        {
                            notInBattlePanel.transform.FindChild("Dead").gameObject.SetActive(true);
                        }

                    }
                    else
                    {
                        notInBattlePanel.transform.FindChild("Escape").gameObject.SetActive(false);
                        notInBattlePanel.transform.FindChild("Dead").gameObject.SetActive(false);
                    }
                }
            }
		}

        public void CastAction(BattleTargetLow a_targetLow,UnitVO selectedUnitVO)
		{
            _battleUIManager.CastAction(a_targetLow, selectedUnitVO);

			// Listeners run only after BattleUIManager has handled the action.
			if(OnCastAction != null)
			{
				this.OnCastAction();
			}
		}

		public void ShowSKillInfo(UnitVO invokerUnitVO,ActiveAbilityVO vo, Texture2D iconTex)
        {
            _battleUIManager.skillInfo.SetIconTexture(iconTex);
            _battleUIManager.skillInfo.Show(invokerUnitVO, vo);
				
        }
        public void HideSkillInfo()
        {
            _battleUIManager.skillInfo.Hide();
        }

		public void Action(UnitVO unitVO)
		{
			// Panels are matched to the unit with ==; with no match nothing happens.
			ActionPanel actionPanel = actionPanelList.FirstOrDefault (panel => panel.unitVO == unitVO);
			if(actionPanel == null) return;
			actionPanel.Action();
		}

        public void SetTargetMark(BattleTargetLow a_targetLow)
        {
            _battleUIManager.targetManager.SetTarget(a_targetLow);
        }
	}
}
