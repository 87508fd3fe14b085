/*
 * Builds and runs a panel of three ability buttons for one unit in battle. Init destroys any
 * earlier buttons and instantiates one button per slot, giving slots without an ability an empty
 * button, and places them in a fixed triangle. Every frame, Update reads the unit's berserker,
 * stun and silence flags and sets the indicator objects and the per-button silence state to match.
 * The public slide-in, shrink and mask methods all walk the same button list that Init fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// readyと表示されるほう
/// </summary>
namespace Jalriren.Battle.UI
{
    public class ActionPanel : MonoBehaviour,
                        IPointerDownHandler,
                        IPointerUpHandler
    {
        [SerializeField] private GameObject buttonGroup;
        [SerializeField] private GameObject berserkerGO; //狂戦士状態の場合に表示させるGO
        [SerializeField] private GameObject stunGO;

        public Jalriren.VO.UnitVO unitVO { get { return _unitVO; } }

        Jalriren.VO.UnitVO _unitVO;
        List<ActionButton> _actionButtonList = new List<ActionButton>();
        /// <summary>
        /// Built once in Awake, reused by every SlideIn call, and its events are cleared in
        /// OnDestroy.
        /// </summary>
        GoTweenConfig _slideInConfig;

        /// <summary>
        /// Number of slots; GetActionButtonAnchoredPos only has positions for indices 0 to 2, so
        /// any higher index lands at the origin.
        /// </summary>
        const int MAX_SLOT_NUM = 3;

        private void Awake()
        {
            _slideInConfig = new GoTweenConfig();
            _slideInConfig.setEaseType(GoEaseType.CubicOut);
            // SlideIn passes this config to Go.from, so the panel starts 200 units to the right of
            // where it sat in Awake (an absolute, not relative, position) and eases back.
            _slideInConfig.localPosition(
                new Vector3(
                    transform.localPosition.x + 200f,
                    transform.localPosition.y,
                    transform.localPosition.z
                ), false);
        }

        public void Init(BattleUIManager a_battleUIManager, Jalriren.VO.UnitVO a_unitVO)
        {
            _unitVO = a_unitVO;

            // With no ability list the method returns before touching the buttons, so buttons from
            // an earlier Init stay even though the unit has been replaced.
            if (_unitVO.active_abilities == null) return;

            // Re-initialising destroys the previous buttons' GameObjects before new ones are
            // built; the capacity is only preset on the first build.
            if (_actionButtonList.Any())
            {
                _actionButtonList.ForEach(
                    button =>
                    {
                        Destroy(button.gameObject);
                    });
                _actionButtonList.Clear();
            }
            else
            {
                _actionButtonList.Capacity = MAX_SLOT_NUM;
            }

            // Exactly three buttons are built each time: for an ability list [A], slot 0 gets A
            // and slots 1 and 2 get empty buttons. Abilities past the third are ignored, and a
            // null entry also yields an empty button.
            for (int i = 0; i < MAX_SLOT_NUM; i++)
            {
                Jalriren.VO.ActiveAbilityVO ab = null;
                if (_unitVO.active_abilities.Count > i)
                {
                    ab = _unitVO.active_abilities[i];
                }

                if (ab != null)
                {
                    _actionButtonList.Add(BuildActionButton(a_battleUIManager, this, _unitVO, ab, i));
                }
                else
                {
                    _actionButtonList.Add(BuildEmptyButton(a_battleUIManager, this, i));
                }
            }
        }

        private void OnDestroy()
        {
            if (_slideInConfig != null)
            {
                _slideInConfig.clearEvents();
                _slideInConfig = null;
            }
        }

        private void Update()
        {
            UpdateStatus(_unitVO);
        }

        private void UpdateStatus(Jalriren.VO.UnitVO a_unitVO)
        {
            if (a_unitVO == null) return;
            // The flags are checked in the order berserker, stun, silence, and only the first flag
            // set decides the display; e.g. a unit that is both stunned and silenced shows the
            // berserker and stun objects and leaves its buttons unsilenced.
            if (a_unitVO.hasBerserker)
            {
                // 行動不能だし、沈黙にすらかからない
                SetActiveGO(berserkerGO, true);
                SetSilenceActive(false);
                SetActiveGO(stunGO, false);
            }
            else if (a_unitVO.hasStun)
            {
                // 沈黙だし、狂戦士表示にする
                SetActiveGO(berserkerGO, true);
                SetSilenceActive(false);
                SetActiveGO(stunGO, true);
            }
            else if (a_unitVO.hasSilence)
            {
                // 沈黙中だけ
                SetActiveGO(berserkerGO, false);
                SetSilenceActive(true);
                SetActiveGO(stunGO, false);
            }
            else
            {
                // どっちも切れていたら
                SetActiveGO(berserkerGO, false);
                SetSilenceActive(false);
                SetActiveGO(stunGO, false);
            }
        }

        /// <summary>
        /// SetActiveは冗長なので、使用のたびにフラグを切り替えていくとしんどい
        /// </summary>
        /// <param name="go"></param>
        /// <param name="flag"></param>
        private void SetActiveGO(GameObject go, bool flag)
        {
            // Checks activeSelf first, so the per-frame calls from UpdateStatus only call
            // SetActive when the state changes.
            if (go.activeSelf != flag)
            {
                go.SetActive(flag);
            }
        }

        private void SetSilenceActive(bool flag)
        {
            // The same state goes to every button, empty slots included.
            foreach (var ab in _actionButtonList)
            {
                ab.SetSilenceActive(flag);
            }
        }

        private ActionButton BuildEmptyButton(BattleUIManager manager, ActionPanel a_actionPanel, int index)
        {
            var go = GameObject.Instantiate(manager.panelManager.prefabActionButton) as GameObject;
            var script = go.GetComponent<ActionButton>();

            script.transform.SetParent(buttonGroup.transform, false);
            // Empty slots get no unit and no ability, and MaskIcons relies on that null ability to
            // skip them.
            script.Init(manager, null, null);
            var anchorPos = GetActionButtonAnchoredPos(index);
            (script.transform as RectTransform).anchoredPosition = anchorPos;

            return script;
        }

        public ActionButton BuildActionButton(BattleUIManager manager, ActionPanel a_actionPanel, Jalriren.VO.UnitVO unitVO, Jalriren.VO.ActiveAbilityVO activeAbilityVO, int index)
        {
            var ab = GameObject.Instantiate(manager.panelManager.prefabActionButton) as GameObject;
            var script = ab.GetComponent<ActionButton>();

            script.Init(manager, unitVO, activeAbilityVO);

            script.transform.SetParent(buttonGroup.transform, false);
            var anchorPos = GetActionButtonAnchoredPos(index);
            (script.transform as RectTransform).anchoredPosition = anchorPos;

            return script;
        }

        public void Action()
        {
        }

        public void SlideIn()
        {
            Go.from(transform, 0.2f, _slideInConfig);
        }

        public void ShurinkIcons()
        {
            _actionButtonList.ForEach(btn => btn.ShurinkBtnSize());
        }

        public void MaskIcons(ActionButton exceptActionButton)
        {
            // Buttons with no ability are left as they are; the rest are masked unless their
            // ability code equals the excepted button's. For codes A, B and an empty slot with A
            // excepted, A stays unmasked, B is masked and the empty slot is skipped; buttons
            // sharing the excepted code all stay unmasked.
            _actionButtonList.ForEach(btn =>
            {
                if (btn.activeAbilityVO == null) return;
                if (btn.activeAbilityVO.code == exceptActionButton.activeAbilityVO.code)
                {
                    btn.maskEnable = false;
                }
                else
                {
                    btn.maskEnable = true;
                }
            });
        }

        private Vector2 GetActionButtonAnchoredPos(int i)
        {
            // Slot 0 sits above centre at (0, 70), and slots 1 and 2 sit below it at (-80, -20)
            // and (80, -20), forming a triangle.
            switch (i)
            {
                case 0:
                    return new Vector2(0, 70f);
                case 1:
                    return new Vector2(-80, -20f);
                case 2:
                    return new Vector2(80, -20f);
                default:
                    return Vector2.zero;
            }
        }

        public void RemoveMaskIcons()
        {
            // Clears the mask on every button, empty slots included, undoing MaskIcons.
            _actionButtonList.ForEach(btn => btn.maskEnable = false);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
        }

        public void OnPointerDown(PointerEventData eventData)
        {
        }
    }
}
