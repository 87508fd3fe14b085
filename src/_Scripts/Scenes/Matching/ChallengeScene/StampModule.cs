/*
 * Stamp palette for chat, matching and battle, plus the balloons that show stamps players send.
 * OnClickOpenStampButton opens or closes a balloon window whose list is rebuilt from the masters
 * given to Initialize, filtered by the chosen category. The scaling button tweens the window
 * between a short and a tall layout. _mode and _scaleState gate these actions, so clicks during an
 * open, close or resize animation are ignored, though the open button still records its category.
 * Picking a stamp closes the window and hands the master to the send callback, and
 * ShowStampBalloon places an incoming stamp on the sender's side of the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.UI;
using Jalriren.VO;
using Scenes.Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Matching
{
    public class StampModule : MonoBehaviour
    {
        /// <summary>
        /// Values match the integers in each stamp master's categoris list, which UpdateStampList
        /// checks against.
        /// </summary>
        public enum CATEGORY
        {
            CHAT = 1,
            MATCHING = 2,
            BATTLE = 3
        }

        /// <summary>
        /// EXPANDING and SHRINKING last only while the tween runs; OnClickScalingWindowButton
        /// ignores clicks in them.
        /// </summary>
        private enum SCALE
        {
            EXPANDING = 1,
            EXPANDED = 2,
            SHRINKING = 3,
            SHRINKED = 4
        }

        [SerializeField] private Transform _stampListParent;
        [SerializeField] private RectTransform _stampScrollViewBgRT;
        [SerializeField] private ScrollRect _stampScrollView;
        [SerializeField] private GameObject _stampIconPrefab;
        [SerializeField] private BalloonMove _balloonMove;
        [SerializeField] private Transform _speakStampArea;
        [SerializeField] private GameObject _stampBalloonPrefab;
        [SerializeField] private Transform _scalingButtonImageTransform;
        [SerializeField] private Material _stampListMaterial;
        private List<StampMasterVO> _stampMasterVOs;

        /// <summary>
        /// Background heights for the two layouts; when expanded, the scroll view itself is set 10
        /// taller than the background.
        /// </summary>
        private const float SHRINK_SCROLL_HEIGHT = 187f;
        private const float EXPAND_SCROLL_HEIGHT = 452f;

        private CATEGORY _category = CATEGORY.CHAT;
        private WindowBase.Mode _mode = WindowBase.Mode.Closed;
        private SCALE _scaleState = SCALE.SHRINKED;

        private Action<StampMasterVO> _sendStampMethod;
        private GoTween _scalingTween;

        /// <summary>
        /// Must run before the window is first opened, because UpdateStampList reads the masters
        /// list.
        /// </summary>
        public void Initialize(List<StampMasterVO> stampMasterVOs, Action<StampMasterVO> sendStampMethod)
        {
            _stampMasterVOs = stampMasterVOs;
            _sendStampMethod = sendStampMethod;
        }

        void UpdateStampList()
        {
            ClearStampList();
            // Only stamps whose categoris list contains the current category are shown.
            var params_ = _stampMasterVOs.Where (delegate(StampMasterVO a) {
					return a.categoris.Contains ((int) _category);
				});
            foreach (StampMasterVO vo in params_)
            {
                var go = Instantiate(_stampIconPrefab);
                var stampIcon = go.GetComponent<StampIcon>();
                stampIcon.Initialize(vo, OnClickStampListIcon);
                stampIcon.SetMaterial(_stampListMaterial);
                stampIcon.transform.SetParent(_stampListParent, false);
            }

            _stampScrollView.gameObject.SetActive(true);
        }

        void ClearStampList()
        {
            // The scroll view is hidden while its icons are destroyed; UpdateStampList shows it
            // again after refilling.
            _stampScrollView.gameObject.SetActive(false);
            foreach (Transform trans in _stampListParent)
            {
                Destroy(trans.gameObject);
            }
        }

        public void OnClickOpenStampButton(int category)
        {
            // The category is stored on every click, even during an animation, so a click while
            // opening changes which stamps the list shows once opening finishes. While the window
            // is open, any category button closes it instead of switching.
            _category = (CATEGORY)category;
            if (_mode == WindowBase.Mode.Closed)
            {
                OpenStampWindow();
            }
            else if (_mode == WindowBase.Mode.Opened)
            {
                CloseStampWindown();
            }
        }

        public void OnClickScalingWindowButton()
        {
            if (_scaleState == SCALE.EXPANDED){
                ShrinkStampWindow();
            }
            else if (_scaleState == SCALE.SHRINKED){
                ExpandStampWindow();
            }
        }

        private void OpenStampWindow()
        {
            _mode = WindowBase.Mode.Opening;
            // The list is built only after the 0.15 s open animation, once the mode is Opened.
            _balloonMove.Open(0.15f, () => {
                _mode = WindowBase.Mode.Opened;
                UpdateStampList();
            });
        }

        private void ExpandStampWindow()
        {
            // Resizing is allowed only while the window is fully open.
            if (_mode != WindowBase.Mode.Opened) return;
            _scaleState = SCALE.EXPANDING;
            DisposeTween();
            ClearStampList();
            // Flips the button image vertically; ShrinkStampWindow sets it back to (1, 1, 1).
            _scalingButtonImageTransform.localScale = new Vector3(1,-1,1);
            var scrollGrid = _stampListParent.GetComponent<GridLayoutGroup>();
            (_stampScrollView.transform as RectTransform).sizeDelta = new Vector2((_stampScrollView.transform as RectTransform).sizeDelta.x, EXPAND_SCROLL_HEIGHT+10);
            // The grid constraint count is 3 when expanded and 1 when shrunk; the scroll view
            // height changes at once, and only the background is tweened.
            scrollGrid.constraintCount = 3;
            _scalingTween = _stampScrollViewBgRT.sizeDeltaTo (0.15f, new Vector2 (_stampScrollViewBgRT.sizeDelta.x, EXPAND_SCROLL_HEIGHT),GoEaseType.Linear);
            // On completion the list is rebuilt for the new layout and the tween reference is
            // released.
            _scalingTween.setOnCompleteHandler ((t) => {
                _scaleState = SCALE.EXPANDED;
                UpdateStampList();
                DisposeTween();
            });
        }

        private void ShrinkStampWindow()
        {
            if (_mode != WindowBase.Mode.Opened) return;
            _scaleState = SCALE.SHRINKING;
            _scalingButtonImageTransform.localScale = new Vector3(1,1,1);
            DisposeTween();
            ClearStampList();
            var scrollGrid = _stampListParent.GetComponent<GridLayoutGroup>();
            (_stampScrollView.transform as RectTransform).sizeDelta = new Vector2((_stampScrollView.transform as RectTransform).sizeDelta.x, SHRINK_SCROLL_HEIGHT);
            scrollGrid.constraintCount = 1;
            _scalingTween = _stampScrollViewBgRT.sizeDeltaTo (0.15f, new Vector2 (_stampScrollViewBgRT.sizeDelta.x, SHRINK_SCROLL_HEIGHT),GoEaseType.Linear);
            _scalingTween.setOnCompleteHandler ((t) => {
                _scaleState = SCALE.SHRINKED;
                UpdateStampList();
                DisposeTween();
            });
        }
        /// <summary>
        /// Also reached from a category button while open; the window takes 0.2 s to close.
        /// </summary>
        public void CloseStampWindown()
        {
            ClearStampList();
            _mode = WindowBase.Mode.Closing;
            _balloonMove.Close(0.2f, () => {
                _mode = WindowBase.Mode.Closed;
            });
        }

        private void OnClickStampListIcon(StampMasterVO master)
        {
            // Closing starts before the send callback runs, with a shorter 0.1 s animation; the
            // scale state is left unchanged.
            _mode = WindowBase.Mode.Closing;
            ClearStampList();
            _balloonMove.Close(0.1f, () => {_mode = WindowBase.Mode.Closed;});
            // The send callback is optional; with none set, picking a stamp only closes the
            // window.
            if (_sendStampMethod != null)
            {
                _sendStampMethod(master);
            }
        }

        public void ShowStampBalloon(int player_id,string stamp_name, int party_order)
        {
            // The stamp master is looked up by name in App.core.stampMasters.
            var stamp = App.core.stampMasters[stamp_name];
            CreateStampBalloon(stamp, player_id, party_order);
        }

        private void CreateStampBalloon(StampMasterVO vo, int player_id, int party_order)
        {
            var balloon = Instantiate(_stampBalloonPrefab).GetComponent<StampBalloon>();
            balloon.transform.SetParent(_speakStampArea, false);
            // Own stamps appear on the right at x 600, other players' stamps on the left at x
            // -600.
            bool isMine = player_id == App.core.playerVO.id;

            var rect = balloon.transform as RectTransform;

            if (isMine)
            {
                rect.anchoredPosition = new Vector2(600, UnityEngine.Random.Range(-150f, 200f));
            }
            else
            {
                // In a raid battle other players' balloons use a y range of -100 to 200 instead of
                // -200 to 200; own balloons always use -150 to 200.
                if (App.core.currentRaidBattle != null)
                {
                    rect.anchoredPosition = new Vector2(-600, UnityEngine.Random.Range(-100f, 200f));
                }else {
                    rect.anchoredPosition = new Vector2(-600, UnityEngine.Random.Range(-200f, 200f));
                }
            }

            balloon.Initialize(vo, party_order, isMine);
        }

        private void DisposeTween()
        {
            // Destroys any running resize tween and clears the reference, so each resize starts
            // with no tween attached.
            if (_scalingTween != null)
            {
                _scalingTween.destroy ();
                _scalingTween = null;
            }
        }
    }
}
