/*
 * Screen listing character-map regions in a scroll view, with an optional unit filter and a sort
 * window whose setting is shown in two labels. Initialize builds the list, then wires each listed
 * item's button to the caller's callback, and starts tutorial 104 if it is still locked. Sorting,
 * the ascending toggle and filter changes all rebuild through UpdateCharMapList, which passes the
 * filtered regions when a filter exists.
 */
using Scenes.WorldMap;
using UnityEngine;
using Jalriren.SceneController;
using Scenes.WorldMap.CharMapsList;
using Jalriren.Core;
using Jalriren.VO;
using System.Collections.Generic;
using Scenes.Shared;
using UnityEngine.UI;

namespace Scenes.WorldMap {
    public class CharMapSelectScreen : ScreenBase {
        [SerializeField]
        CharMapsListScrollView _charMapsListScrollView;

        [SerializeField]
        GameObject _regionSortWindowPrefab;

        [SerializeField]
        UnitFilterList _unitFilter;

        MapModule _worldMapModule;

        [SerializeField]
        Text _sortText;

        [SerializeField]
        Text _ascendingText;
    
        public void Initialize (System.Action<RegionVO> onClickCharMapList, MapModule mapModule = null) {

            _worldMapModule = mapModule;
            // The filter is optional; without it, every rebuild shows the full list.
            if (_unitFilter != null) _unitFilter.Initialize(UpdateCharMapList);

            CreateCharMapList ();
            // Reads the scroll view's _charMapItemList, so it follows CreateCharMapList.
            SetOnclickCharMapListItem (onClickCharMapList);

            if (!App.core.playerVO.IsUnlockTutorial (104)) {
                
                // Touches stay blocked from before the tutorial is shown until its completion
                // callback clears the block.
                TutorialPlayer.Instance.SetNotTouchModal (true);
                AppProxy.Instance.tutorialProxy.Show (
                    104,
                    (tutorialVO) => {
                        TutorialPlayer.Instance.Init (tutorialVO);
                    },
                    () => {
                        TutorialPlayer.Instance.SetNotTouchModal (false);
                    }
                );
            }

        }

        public void CreateCharMapList () {
            RegionSortWindow.SetSortText(_sortText, _ascendingText);
            _charMapsListScrollView.Init (true);
       }

        public void UpdateCharMapList () {

            RegionSortWindow.SetSortText(_sortText, _ascendingText);

            if (_unitFilter == null) {
                _charMapsListScrollView.Init (true);
                return;
            }

            // Filters the player's char regions and hands the result to the scroll view in place
            // of its default list.
            List<RegionVO> filterList = _unitFilter.GetFilteredList(App.core.playerVO.charRegions);   

            _charMapsListScrollView.Init (true, filterList);
        }

        public void OnClickSortAcsendingButton()
        {
            // Flips the shared ascending flag on RegionSortWindow, then rebuilds so the labels and
            // the order match.
            RegionSortWindow.SortAcsendingChange();
            UpdateCharMapList ();

        }

        public void OnClickSortButton () {
            var regionSortWindow = GameObject.Instantiate(_regionSortWindowPrefab).GetComponent<RegionSortWindow>();
            // Gets UpdateCharMapList so the window can trigger a rebuild.
            regionSortWindow.Initialize(UpdateCharMapList);
            WindowManager.OpenWithModal(regionSortWindow);
        }

        void SetOnclickCharMapListItem (System.Action<RegionVO> onClickCharMapList) {
            foreach (var item in _charMapsListScrollView._charMapItemList) {
                item.GetComponent<Button> ().onClick.AddListener (() => {
                    if (_worldMapModule != null) {
                        // The flag is set before the callback, and again after onReturnClick when
                        // the scene is WorldMap, so in that scene it ends true whatever those two
                        // calls do to it.
                        _worldMapModule._charMapScreenOn = true;
                    }
                    onClickCharMapList (item._charMapUnit._regionVO);
                    onReturnClick ();
                    if (App.sceneLoader.currentSceneName.Equals ("WorldMap") && _worldMapModule != null) {
                        _worldMapModule._charMapScreenOn = true;
                    }
                });
            }
        }

        protected override void Dispose () {
            base.Dispose ();
            // Removes the screen's own object after the base cleanup.
            GameObject.Destroy (gameObject);
        }

    }
}
