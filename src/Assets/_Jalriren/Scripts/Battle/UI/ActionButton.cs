/*
 * Drives one ability button in the battle UI, covering its look, its recast countdown and its tap
 * and swipe input. Init binds a unit and an ability; with no ability, the button stays an empty
 * shell and Update skips it. Each frame, Update finds one NoUseReason and uses it to colour the MP
 * text, advance the tap state machine, tick the recast timer and pick which overlays show. The
 * pointer handlers only record input in _state and moveVec, and Update acts on it on the next
 * frame. This keeps the auto-target cast and the slide-back inside Update. Whether a tap counts
 * depends on which overlays UpdateMaskImg left visible.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Jalriren.Core;
using Jalriren.VO;
using Jalriren.Util;
using Jalriren.SceneController;
using Jalriren.Battle.Unit;

namespace Jalriren.Battle.UI
{
    public class ActionButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IEndDragHandler, IDragHandler, IBeginDragHandler
    {
        public RawImage icon;
        public RawImage waveIcon;
        public RawImage maskImg;
        public Text mp;
        public Image flushImage;
        public GameObject silenceGO;

        private const float SWIPE_DISTANCE_THRESHOLD = 150; // ドラッグ開始と判定する距離
        private const float TARGET_TIME_THRESHOLD = 0.20f;

        private BattleUIManager _battleUIManager;
        private PanelManager _panelManager;
        private UnitVO _unitVO;
        private ActiveAbilityVO _activeAbilityVO;
        private BattleTarget _battleTarget;
        private Texture2D _iconTexture;

        /// <summary>
        /// True in a SOLO battle for abilities with charge_type 2. Such a button is masked whatever
        /// its other state.
        /// </summary>
        protected bool invalidSkill;
        /// <summary>
        /// When set, the button is forced to the masked, flushed look each frame, which also blocks
        /// taps.
        /// </summary>
        public bool maskEnable;

        protected enum NoUseReason
        {
            Enable,
            AlreadySelected,
            TargetStatus,
            HasSilence,
            HasStun,
            HasBerserker,
            NotEnoughMp,
            WaitRecast,
            Dead,
            InvalidSkill,

            Disable
        }

        public enum TapState
        {
            None,
            AutoTarget,
            Swiping,
            SelectTarget,
            Selecting,
            WaitToShowExp,
            ShowExp,
            TurnBack,
        }

        /// <summary>
        /// Pending input step. Pointer handlers set it, and UpdateTapState consumes it on the next
        /// Update.
        /// </summary>
        private TapState _state;
        private bool _dragStart;
        /// <summary>
        /// Accumulates only horizontal drag distance. The y part is always written as 0.
        /// </summary>
        private Vector2 moveVec = new Vector2();
        private float _startTime;

        /// <summary>
        /// When this is true, Update does nothing and the pointer handlers ignore input.
        /// </summary>
        private bool isEmpty { get { return _unitVO == null || _activeAbilityVO == null; } }
        public UnitVO unitVO { get { return _unitVO; } }
        public ActiveAbilityVO activeAbilityVO { get { return _activeAbilityVO; } }

        public void Init(BattleUIManager manager, UnitVO a_unitVO, ActiveAbilityVO a_activeAbilityVO)
        {
            _battleUIManager = manager;
            _panelManager = manager.panelManager;
            _unitVO = a_unitVO;
            _activeAbilityVO = a_activeAbilityVO;

            // An empty slot returns before any target is built, so _battleTarget stays null.
            if (_activeAbilityVO == null)
            {
                InitEmptyButton();
                return;
            }
            Debug.Log("a_activeAbilityVO.name: " + a_activeAbilityVO.name + "kind:"+a_activeAbilityVO.kind);
            _activeAbilityVO.Reset();
            flushImage.gameObject.SetActive(false);
            waveIcon.gameObject.SetActive(true);

            // Built before CheckInvalidSkill and InitActiveButton, so Update has a target once the
            // button is active.
            _battleTarget = new BattleTarget(_battleUIManager, _activeAbilityVO, _unitVO);

            InitButtonParts();
            CheckInvalidSkill();
            InitActiveButton();
        }

        private void InitActiveButton()
        {
            var tempasset = BattleAssets.Instance.GetAsset<Texture2D>(_activeAbilityVO.icon_image_path);
            // The button is shown only when the icon texture is found in the loaded battle assets.
            // Otherwise only an error is logged, though the MP text is still set.
            if (tempasset)
            {
                _iconTexture = tempasset;
                icon.texture = _iconTexture;
                waveIcon.texture = _iconTexture;
                maskImg.texture = _iconTexture;
                var sp = Sprite.Create(_iconTexture, new Rect(0, 0, 128, 128), Vector2.zero);
                flushImage.sprite = sp;
                this.gameObject.SetActive(true);
            }
            else
            {
                Debug.logger.LogError("Error", "[ActionButton.Init] not found skill icon:" + _activeAbilityVO.icon_image_path);
            }
            mp.text = _activeAbilityVO.mp.ToString();
        }

        private void InitEmptyButton()
        {
            mp.gameObject.SetActive(false);
            flushImage.gameObject.SetActive(false);
            waveIcon.gameObject.SetActive(false);
            flushImage.fillAmount = 0;
            maskImg.gameObject.SetActive(false);
        }
        
        private void InitButtonParts()
        {
            mp.gameObject.SetActive(true);
        }

        public void SetSilenceActive(bool flag)
        {
            // The silence marker can only show for magic abilities, so a physical skill never
            // displays it.
            silenceGO.SetActive(activeAbilityVO.magic_flg ? flag : false);
        }

        private void CheckInvalidSkill()
        {
            invalidSkill =
                App.core.currentBattleVO.battleType == BattleTypeEnum.SOLO && _activeAbilityVO.charge_type == 2;
        }

        /// <summary>
        /// Nulling the unit and the ability makes isEmpty true, which stops Update and blocks the
        /// pointer handlers.
        /// </summary>
        public void Dispose()
        {
            _iconTexture = null;
            _activeAbilityVO = null;
            _unitVO = null;
            _battleTarget = null;
            _panelManager = null;
            _battleUIManager = null;
        }

        private void Update()
        {
            if (isEmpty) return;

            // The single reason found here drives all four updates below in the same frame.
            NoUseReason reason = ConfirmInteractable(_battleTarget, _unitVO, _activeAbilityVO);

            UpdateMpStatus(reason);
            UpdateTapState(reason);
            UpdateRecastTime(reason, _activeAbilityVO);
            UpdateMaskImg(reason);
        }

        private void UpdateMpStatus(NoUseReason reason)
        {
            // The text turns red when current MP is below the cost, for example 20 MP against a
            // cost of 30. The same check gives NotEnoughMp in ConfirmInteractable.
            if (_unitVO.real_mp < _activeAbilityVO.mp)
            {
                mp.color = Color.red;
            }
            else
            {
                mp.color = Color.white;
            }
        }

        private void UpdateTapState(NoUseReason reason)
        {
            switch (_state)
            {
                case TapState.None:
                    break;
                case TapState.AutoTarget:
                    //単体選択から自動選択に移行

                    AutoTarget();
                    //単体選択から自動選択に移行
                    _state = TapState.None;
                    break;
                case TapState.Swiping:
                    break;
                case TapState.SelectTarget:
                    // A horizontal drag of more than 50 units turns target selection into a swipe.
                    if (_dragStart && moveVec.magnitude > 50)
                    {
                        _state = TapState.Swiping;
                    }
                    break;
                case TapState.Selecting:
                    break;
                case TapState.WaitToShowExp:
                    if (_dragStart && moveVec.magnitude > 50)
                    {
                        _state = TapState.Swiping;
                    }
                    break;
                case TapState.ShowExp:
                    break;
                case TapState.TurnBack:
                    // Slides the parent card back to x = 0 after a drag ends, keeping its y
                    // position.
                    var cardItemTransform = transform.parent.GetComponent<RectTransform>();
                    cardItemTransform.anchoredPosition = new Vector2(0, cardItemTransform.anchoredPosition.y);
                    _state = TapState.None;

                    break;
                default:
                    Debug.logger.LogError("Error", "[ActionButton.UpdateTapState] _state is unknown");
                    break;
            }
        }

        /// <summary>
        /// Ticks the recast timer only for some charge types, depending on whether the party is in
        /// battle, and never ticks while the unit is dead. In battle, types 0 and 1 tick and type 2
        /// is frozen. Out of battle, types 0 and 2 tick and type 1 is frozen. For any other type,
        /// recast_sec keeps its full value, so the fill stays at 1.
        /// </summary>
        protected virtual void UpdateRecastTime(NoUseReason reason, ActiveAbilityVO a_activeAbilityVO)
        {
            var battleParty = App.core.playerBattlePartyVO;
            if (battleParty == null) return;

            float recast_sec = a_activeAbilityVO.recast_sec;
            if (battleParty.InBattle())
            {
                switch (a_activeAbilityVO.charge_type)
                {
                    case 0:
                        recast_sec = UpdateRecastTimeMSec(a_activeAbilityVO, reason != NoUseReason.Dead);
                        break;
                    case 1:
                        recast_sec = UpdateRecastTimeMSec(a_activeAbilityVO, reason != NoUseReason.Dead);
                        break;
                    case 2:
                        recast_sec = UpdateRecastTimeMSec(a_activeAbilityVO, false);
                        break;
                }
            }
            else
            {
                switch (a_activeAbilityVO.charge_type)
                {
                    case 0:
                    case 2:
                        recast_sec = UpdateRecastTimeMSec(a_activeAbilityVO, reason != NoUseReason.Dead);
                        break;
                    case 1:
                        recast_sec = UpdateRecastTimeMSec(a_activeAbilityVO, false);
                        break;
                }
            }
            // The flush fill shows the share of recast still left. For example, 1500 ms left of a
            // 3 s recast gives 1.5 / 3 = 0.5.
            flushImage.fillAmount = recast_sec / a_activeAbilityVO.recast_sec;
        }

        private float UpdateRecastTimeMSec(ActiveAbilityVO a_activeAbilityVO, bool a_update)
        {
            if (a_update)
            {
                // One frame of 0.0167 s removes floor(16.7) = 16 ms. The value is then clamped so
                // it cannot go below zero.
                a_activeAbilityVO.left_msec -= Mathf.FloorToInt(Time.deltaTime * 1000f);
                if (a_activeAbilityVO.left_msec < 0)
                {
                    a_activeAbilityVO.left_msec = 0;
                }
            }
            return a_activeAbilityVO.left_msec / 1000.0f;
        }

        /// <summary>
        /// The checks run in priority order and the first match wins. A dead unit reports Dead even
        /// when it is also silenced or short of MP, and WaitRecast is reported only when every
        /// other condition passes.
        /// </summary>
        private NoUseReason ConfirmInteractable(BattleTarget a_battleTarget, UnitVO a_unitVO, ActiveAbilityVO a_activeAbilityVO)
        {
            if (a_battleTarget == null) return NoUseReason.Disable;
            if (a_unitVO == null) return NoUseReason.Disable;
            if (a_activeAbilityVO == null) return NoUseReason.Disable;
            if (a_unitVO.real_hp <= 0) return NoUseReason.Dead;

            if (!a_battleTarget.IsEnable()) return NoUseReason.TargetStatus; //攻撃対象と使用者の状態確認
            if (a_unitVO.action_inquiry) return NoUseReason.AlreadySelected; //選択済み
            if (a_unitVO.hasSilence && a_activeAbilityVO.magic_flg) return NoUseReason.HasSilence;//暗黒(魔法)
            if (a_unitVO.hasStun) return NoUseReason.HasStun; //行動不能
            if (a_unitVO.hasBerserker) return NoUseReason.HasBerserker;
            if (a_unitVO.real_mp < a_activeAbilityVO.mp) return NoUseReason.NotEnoughMp; //MP不足(SPは現状対象外)
            if (a_activeAbilityVO.left_msec > 0) return NoUseReason.WaitRecast; //再使用可能待機中

            return NoUseReason.Enable;
        }

        /// <summary>
        /// Enable shows only the wave icon. Blocking states show the flush and the mask. WaitRecast
        /// shows only the flush, so the recast fill is visible. NotEnoughMp, InvalidSkill and
        /// Disable fall to the default and show only the mask.
        /// </summary>
        private void UpdateMaskImg(NoUseReason reason)
        {
            switch (reason)
            {
                case NoUseReason.Enable:
                    flushImage.gameObject.SetActive(false);
                    waveIcon.gameObject.SetActive(true);
                    maskImg.gameObject.SetActive(false);
                    break;
                case NoUseReason.AlreadySelected:
                case NoUseReason.TargetStatus:
                case NoUseReason.HasSilence:
                case NoUseReason.HasStun:
                case NoUseReason.HasBerserker:
                case NoUseReason.Dead:
                    flushImage.gameObject.SetActive(true);
                    waveIcon.gameObject.SetActive(false);
                    maskImg.gameObject.SetActive(true);
                    break;
                case NoUseReason.WaitRecast:
                    flushImage.gameObject.SetActive(true);
                    waveIcon.gameObject.SetActive(false);
                    maskImg.gameObject.SetActive(false);
                    break;
                default:
                    flushImage.gameObject.SetActive(false);
                    waveIcon.gameObject.SetActive(false);
                    maskImg.gameObject.SetActive(true);
                    break;
            }

            // 無効化モード
            if (maskEnable)
            {
                flushImage.gameObject.SetActive(true);
                waveIcon.gameObject.SetActive(false);
                maskImg.gameObject.SetActive(true);
            }

            // ソロ 復活魔法は無効
            if (invalidSkill)
            {
                flushImage.gameObject.SetActive(false);
                waveIcon.gameObject.SetActive(false);
                maskImg.gameObject.SetActive(true);
            }
        }

        public void ShurinkBtnSize()
        {
            transform.localScale = new Vector3(0.9f, 0.9f, 1);
        }

        public void ExpandBtnSize()
        {
            transform.localScale = new Vector3(1.0f, 1.0f, 1);
        }

        private void AutoTarget()
        {
            // Casts with the ability's target rules on the unit's behalf, skipping manual target
            // selection.
            if (_panelManager == null) return;

            _panelManager.targetSelector.CastActionToAutoTarget(_battleTarget, _unitVO);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // A visible silence, flush or mask overlay makes the button ignore presses. Because of
            // this, UpdateMaskImg decides whether the button can be used.
            if (isEmpty || silenceGO.activeSelf
                || flushImage.gameObject.activeSelf || maskImg.gameObject.activeSelf)
                return;

            ShurinkBtnSize();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (isEmpty || silenceGO.activeSelf
                || flushImage.gameObject.activeSelf || maskImg.gameObject.activeSelf)
                return;

            ExpandBtnSize();

            // Unity's input module sends pointer-up before end-drag, so moveVec still holds the
            // drag distance here. A drag of more than 50 units is treated as a swipe, not a tap.
            if (moveVec.magnitude > 50)
            {
                return;
            }
            else
            {
                _state = TapState.AutoTarget;
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _dragStart = false;
            moveVec.Set(0, 0);
            // Resetting moveVec here also clears the swipe distance for the next tap. TurnBack
            // slides the card home on the next Update.
            _state = TapState.TurnBack;
        }

        public void OnDrag(PointerEventData eventData)
        {
            moveVec.Set(moveVec.x + eventData.delta.x, 0);
            // The parent card follows the finger only once the state machine has switched to
            // Swiping. Setting it to moveVec also sets its y to 0.
            if (_state == TapState.Swiping)
            {
                var cardItemTransform = transform.parent.GetComponent<RectTransform>();
                cardItemTransform.anchoredPosition = moveVec;
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _dragStart = true;
            moveVec.Set(0, 0);
        }
    }
}
