/*
 * Lets the player pick a ring for one slot from all owned key rings. Rings are sorted by the sort
 * window's settings, one is selected, and detail and status panels show the selection. Equipping
 * into an occupied slot unequips the current ring first and equips the chosen one only in that
 * callback; an empty slot equips directly. Either way, the screen then returns and rebuilds the
 * equip screen with the chosen id so its slot animates. The screen also re-sorts the list, expands
 * ring capacity for points, and clears the main overlay's flag while it exists.
 */
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.VO;
using Scenes.Shared;
using Scenes.UnitMenu;
using Scenes.UnitMenu.KeyRingsList;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class KeyRingScreen : ScreenBase
    {
        [SerializeField] KeyRingDetailModule _keyRingDetailModule;
        [SerializeField] KeyRingStatusModule _statusModule;
        [SerializeField] GameObject _keyRingSortWindowPrefab;
        /// <summary>
        /// Set only when opened on an occupied slot; non-null makes the equip button unequip this
        /// ring first.
        /// </summary>
        private KeyRingVO _keyRingVO;
        private KeyRingEquipScreen _keyRingEquipScreen;
        [SerializeField] private List<GameObject> _whenNothingInActiveList;
        [SerializeField] private List<GameObject> _whenNothingActiveList;
        [SerializeField] KeyRingsListScrollView _keyRingsListScrollView;
        [SerializeField] Text _sortText;
        [SerializeField] Text _ascendingText;
        [SerializeField] Text _haveNumText;
        private int _position;
        private UnitVO _unitVO;
        MainOverlayController _mainOverlayController;

        void Awake()
        {
            var computedUI = GameObject.Find("MainOverlay");
            if (computedUI != null)
            {
                _mainOverlayController = computedUI.GetComponent<MainOverlayController>();
                // Paired with OnDestroy, which passes true back to the overlay.
                _mainOverlayController.InKeyRingScreen(false);
            }
        }

        public void Initialize(UnitVO unitVO, int position, KeyRingEquipScreen keyRingEquipScreen, KeyRingVO keyRingVO = null)
        {
            KeyRingSortWindow.SetSortText(_sortText, _ascendingText);
            var keyRings = App.core.playerVO.keyRings;
            _unitVO = unitVO;
            _keyRingsListScrollView.SetUnitVO(unitVO);
            _position = position;
            _keyRingEquipScreen = keyRingEquipScreen;
            keyRings = KeyRingSortWindow.GetSortedList(keyRings);
            // Shows the owned count over the capacity, for example "35／50".
            _haveNumText.text = keyRings.Count + "／" + App.core.playerVO.max_key_ring_count;

            // With no rings, only the empty-state objects are shown; the list, selection and
            // listeners are skipped.
            if (keyRings.Count == 0)
            {
                Nothing(unitVO);
                return;
            }
            // Holds one id: the slot's current ring, or the first sorted ring when the slot is
            // empty.
            List<int> _selectedList = new List<int>();

            if (keyRingVO != null)
            {
                _keyRingVO = keyRingVO;
                _selectedList.Add(keyRingVO.id);
            }
            else
            {
                _selectedList.Add(keyRings[0].id);
            }
            _keyRingsListScrollView.Init(keyRings, true, _selectedList, KeyRingsListScrollView.ShadowState.set);
            // Adds a click listener to each item the scroll view holds after Init.
            foreach (var obj in _keyRingsListScrollView._keyRingsItemList)
            {
                AddOnClick(obj.gameObject);
            }
            // Flips whichever of the two panels is active.
            OnClickSwitchButton();
            // Uses the same fallback as the selection, so the panels match the highlighted ring.
            _keyRingDetailModule.SetData(keyRingVO == null ? keyRings[0] : keyRingVO);
            _statusModule.SetData(unitVO, keyRingVO == null ? keyRings[0] : keyRingVO);
        }
        void AddOnClick(GameObject go)
        {
            go.GetComponent<Button>().onClick.AddListener(() => OnClickKeyRingsItemList(go.GetComponent<KeyRingsListItem>()));
        }

        public void OnClickKeyRingsItemList(KeyRingsListItem keyRingsListItem)
        {
            // Single selection: the list is cleared before the clicked id is added.
            _keyRingsListScrollView._selectedList.Clear();
            _keyRingsListScrollView._selectedList.Add(keyRingsListItem._keyRingVO.id);
            _keyRingsListScrollView.SetCursors(KeyRingsListScrollView.ShadowState.set);
            _keyRingDetailModule.SetData(_keyRingsListScrollView.FindSelectedKeyRing());
            // Both panels read the selection back from the scroll view, not from the clicked item.
            _statusModule.SetData(_unitVO, _keyRingsListScrollView.FindSelectedKeyRing());
        }

        public void OnClickSwitchButton()
        {
            if (_statusModule.gameObject.activeSelf)
            {
                _statusModule.gameObject.SetActive(false);
                _keyRingDetailModule.gameObject.SetActive(true);
            }
            else
            {
                _statusModule.gameObject.SetActive(true);
                _keyRingDetailModule.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Destroying the GameObject also runs OnDestroy, which restores the overlay flag.
        /// </summary>
        protected override void Dispose()
        {
            base.Dispose();
            Destroy(this.gameObject);
        }

        public void OnClickSortButton()
        {
            GameObject sortWindow_go = Instantiate(_keyRingSortWindowPrefab) as GameObject;
            KeyRingSortWindow _sortWindow = sortWindow_go.GetComponent<KeyRingSortWindow>();
            // The list is rebuilt once the sort window reports back.
            _sortWindow.Initialize(() =>
            {
                UpdateKeyRingList();
            });
            WindowManager.OpenWithModal(_sortWindow);
        }
        public void OnClickEquipButton()
        {
            // The selection is read before any proxy call, and the callbacks use this captured id.
            var selectedKeyRingID = _keyRingsListScrollView.FindSelectedKeyRing().id;

            if (_keyRingVO != null)
            {
                App.proxy.keyRingProxy.UnEquipKeyRing(_unitVO.id, _keyRingVO.id, delegate ()
                 {
                     // Nested so the equip request is sent only after the unequip completes.
                     App.proxy.keyRingProxy.EquipKeyRing(_position, _unitVO.id, selectedKeyRingID, () =>
                     {
                         onReturnClick();
                         // Passing the chosen id makes that ring's slot play the drop animation.
                         _keyRingEquipScreen.Initialize(_unitVO, App.core.playerVO.keyRings, selectedKeyRingID);
                     });

                 });
            }
            else
            {
                App.proxy.keyRingProxy.EquipKeyRing(_position, _unitVO.id, selectedKeyRingID, () =>
                {
                    onReturnClick();
                    _keyRingEquipScreen.Initialize(_unitVO, App.core.playerVO.keyRings, selectedKeyRingID);
                });
            }
        }

        void UpdateKeyRingList()
        {
            KeyRingSortWindow.SetSortText(_sortText, _ascendingText);
            var keyRings = App.core.playerVO.keyRings;
            keyRings = KeyRingSortWindow.GetSortedList(keyRings);
            _haveNumText.text = keyRings.Count + "／" + App.core.playerVO.max_key_ring_count;
            // A null selection is passed, so the rebuilt list starts with no chosen id.
            _keyRingsListScrollView.Init(keyRings, true, null, KeyRingsListScrollView.ShadowState.set);
        }

        public void OnClickSortAcsendingButton()
        {
            // Flips the sort direction and then rebuilds the list.
            KeyRingSortWindow.SortAcsendingChange();
            UpdateKeyRingList();
        }

        void Nothing(UnitVO unitVO)
        {
            // The status panel gets a new KeyRingVO so it has a ring object to compare against.
            _statusModule.SetData(unitVO, new KeyRingVO());
            foreach (var whenNothingInActive in _whenNothingInActiveList)
            {
                whenNothingInActive.SetActive(false);
            }
            foreach (var whenNothingActive in _whenNothingActiveList)
            {
                whenNothingActive.SetActive(true);
            }
        }

        public void OnClickExtensionButton()
        {
            // If points are below the expansion cost, only an informational window opens and
            // nothing is spent.
            if (App.core.playerVO.point < MasterVO.Instance.GameInfoVO.point_to_expand_key_ring_count)
            {
                var confirmWindow = ConfirmWindow.Build("確認", "神霊石が不足しています。\n人形の所持数上限拡張には" + MasterVO.Instance.GameInfoVO.point_to_expand_key_ring_count + "個の神霊石が必要です。");
                WindowManager.OpenWithModal(confirmWindow);
            }
            else
            {
                // The message shows the current cap and the cap plus
                // key_ring_count_to_be_expanded, for example 50 to 55. Both are computed before
                // Expand runs.
                var yesNoWindow = YesNoWindow.Build("確認", "神霊石" + MasterVO.Instance.GameInfoVO.point_to_expand_key_ring_count + "個を使用して\n人形の所持数上限を" + App.core.playerVO.max_key_ring_count + "から" + (App.core.playerVO.max_key_ring_count + MasterVO.Instance.GameInfoVO.key_ring_count_to_be_expanded) + "に拡張します。", () =>
                {

                    App.proxy.keyRingProxy.Expand(() =>
                    {
                        // max_key_ring_count is read again after Expand completes.
                        var commonWindow = ConfirmWindow.Build("確認", "人形の所持数上限が" + App.core.playerVO.max_key_ring_count + "になりました。", () =>
                        {
                            var keyRings = App.core.playerVO.keyRings;
                            // Only the count text is refreshed; the list is not rebuilt here.
                            _haveNumText.text = keyRings.Count + "／" + App.core.playerVO.max_key_ring_count;
                        });
                        WindowManager.OpenWithModal(commonWindow);
                    });
                });
                WindowManager.OpenWithModal(yesNoWindow);
            }
        }

        void OnDestroy()
        {
            if (_mainOverlayController != null)
                _mainOverlayController.InKeyRingScreen(true);
        }
    }
}
