/*
 * Lists five main party slots for a raid, fills any empty index with a blank PartyVO, and passes
 * the chosen party to the caller's callback. If the boss has a barrier attribute above 0 and no
 * unit in the party has an attack skill whose first bonus attribute matches it, the player must
 * confirm before the callback runs. The edit button opens the party edit screen, whose close
 * callback rebuilds this list and reopens it.
 */
using System;
using System.Linq;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.VO;
using UnityEngine;

namespace Scenes.Matching
{
    public class RaidPartySelectScreen : ScreenBase
    {
        [SerializeField]
        private GameObject _partyEditScreenPrefab;
        [SerializeField]
        private GameObject _partyListItemPrefab;
        [SerializeField]
        private Transform _partyListParent;

        private Action<PartyVO> _onClickPartyListCallBack;

        /// <summary>
        /// A value of 0 or below means the boss has no barrier, and the skill check is skipped.
        /// </summary>
        private int _boss_barrier_attribute;

        public void Initialize(Action<PartyVO> onClickPartyListCallBack,int boss_barrier_attribute)
        {
            _boss_barrier_attribute = boss_barrier_attribute;
            _onClickPartyListCallBack = onClickPartyListCallBack;
            SetPartiesData();
        }

        public void SetPartiesData()
        {
            ClearList();

            // パーティの設定数分作成する
            var userParties = App.core.partyVOs.Where(a => a.kind == (int)PartyVO.KINDS.MAIN).OrderBy(vo => vo.index);
            // There are always five slots, indexes 0 to 4. For example, saved main parties at 0
            // and 2 give two filled items and three blank ones at 1, 3 and 4.
            for (int i = 0; i < 5; i++)
            {
                var partyVO = userParties.FirstOrDefault(a => a.index == i) ?? new PartyVO { index = i };
                CreatePartyListItem(partyVO);
            }
        }

        private void CreatePartyListItem(PartyVO partyVO)
        {
            var partyListItem = Instantiate(_partyListItemPrefab).GetComponent<Scenes.WorldMap.PartyListItem>();
            partyListItem.Initialize(partyVO, OnClickPartyListItem, OnClickPartyEditButton);
            partyListItem.transform.SetParent(_partyListParent, false);
        }

        private void OnClickPartyListItem(PartyVO partyVO)
        {
            
            // A party with no units is ignored, with no callback and no window.
            if (partyVO.partyUnitVOs.Count <= 0)
            {
                return;
            }

            if (_boss_barrier_attribute <= 0)
            {
                setParty(partyVO);
                return;
            }
            var hasBarrierBraker = HasBarrierBraker(partyVO);
            if (hasBarrierBraker)
            {
                setParty(partyVO);
                return;
            }

            // No matching breaker was found, so the party is sent only if the player answers yes.
            var title = "妖のバリアに対して有効なスキルを持つ式姫がいません。\n\n※有効な属性の攻撃スキルを使用してバリアを破壊しない限りダメージは通りません" + "\n\n" + "\n" + "本当に出撃しますか？";
            var yesNoWindow = YesNoWindow.Build("注意", title, () => setParty(partyVO));
            WindowManager.OpenWithModal(yesNoWindow, true);
        }

        /// <summary>
        /// バリアブレイカーを持っているか判定
        /// </summary>
        private bool HasBarrierBraker(PartyVO partyVO)
        {
            foreach(var unit in partyVO.unitVOs)
            {
                var skills = unit.active_abilities.Where(checkBarrierBrake);
                if (skills.Any())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only ability_kind 1 (attack) counts, and only the first entry of each of the three bonus
        /// lists is compared. With barrier 3, bonus2_attrs [3, 5] matches but [5, 3] does not.
        /// </summary>
        private bool checkBarrierBrake(ActiveAbilityVO skill){
			var res = false;
			if (skill.ability_kind == 1) {
				// 攻撃スキル
                if (skill.bonus1_attrs.Count > 0 && skill.bonus1_attrs[0] == _boss_barrier_attribute) res = true;
                if (skill.bonus2_attrs.Count > 0 && skill.bonus2_attrs[0] == _boss_barrier_attribute) res = true;
				if (skill.bonus3_attrs.Count > 0 && skill.bonus3_attrs[0] == _boss_barrier_attribute) res = true;
			}
			return res;
		}


        private void setParty(PartyVO partyVO)
        {
            if (_onClickPartyListCallBack != null)
            {
                _onClickPartyListCallBack(partyVO);
            }
        }

        private void OnClickPartyEditButton(PartyVO partyVO)
        {
            var screen = Instantiate(_partyEditScreenPrefab).GetComponent<Scenes.WorldMap.PartyEditScreen>();

            screen.Initialize(
                partyVO.index,
                true,
                null,
                () =>
                {
                    // The screen one step back is expected to be this select screen. Its list is
                    // rebuilt so that edits show, and it is opened again.
                    var preScreen = ScreenManager.GetPreScreen(1) as RaidPartySelectScreen;
                    preScreen.SetPartiesData();
                    ScreenManager.Open(preScreen);
                });

            ScreenManager.Open(screen);
        }

        /// <summary>
        /// Removes every existing row so SetPartiesData can rebuild the five slots without
        /// duplicates.
        /// </summary>
        private void ClearList()
        {
            foreach (Transform item in _partyListParent)
            {
                Destroy(item.gameObject);
            }
        }
    }
}
