/*
 * A screen for choosing a favourite unit from a filtered and sorted unit list. The chosen unit's
 * face image is shown in a cut-in. Filter and sort changes rebuild _unitVOs and the scroll view,
 * and clicking an item makes it the selected unit. Deciding sends the choice to the server.
 * Closing the screen reopens a new ProfileWindow and shows the main overlay again, which
 * Initialize had hidden.
 */
using Jalriren.Core;
using Scenes.Shared;
using Scenes.UnitMenu.UnitsList;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class FavoriteUnitSelectScreen : ScreenBase
    {
        [SerializeField] GameObject _sortWindowPrefab;

        [SerializeField] UnitsListScrollView _unitsListScrollView;
        [SerializeField] UnitFilterList _filterList;
        [SerializeField] Text _nameText;
        [SerializeField] Text _sortKindText;
        [SerializeField] Text _sortAcsendingText;
		[SerializeField] Jalriren.UI.CutInOut _faceCutIn;
        List<VO.UnitVO> _unitVOs;

        VO.UnitVO _unitVO;
        [SerializeField] GameObject _profileWindowPreafab;

        /// <summary>
        /// The return action goes through OnClickClose, so the overlay and the profile window come
        /// back the same way as with the close button.
        /// </summary>
        public override System.Action onReturnClick
        {
            get
            {
                return delegate()
                {
                    OnClickClose ();
                };
            }
        }

        public void Initialize()
        {
            App.sceneLoader.mainOverlayGO.SetActive (false);
            // The filter callback rebuilds the list each time a filter changes.
            _filterList.Initialize(() =>
            {
                UpdateUnitScrollView();
            });
            UpdateUnitScrollView(true);

            // The player's current favourite is selected if it passes the filter. Otherwise the
            // first unit in the sorted list is selected.
            var currentVO = _unitVOs.FirstOrDefault (a =>
                a.appearance_code == App.core.playerVO.favorite_appearance_code
            );
            if (currentVO != null)
            {
                OnClickUnitsListItem(currentVO);
            }
            else
            {
                OnClickUnitsListItem(_unitVOs[0]);
            }
        }

        /// <summary>
        /// Filters first and then sorts, and wraps each unit in an item whose click selects it.
        /// fixPos defaults to true, so every call here passes true.
        /// </summary>
        void UpdateUnitScrollView(bool fixPos = true)
        {
            UnitSortWindow.SetSortText(_sortKindText, _sortAcsendingText, true);
            _unitVOs = _filterList.GetFilteredList(App.core.unitVOs);
            _unitVOs = UnitSortWindow.GetSortedList(_unitVOs);

            List<UnitsListItemVO> itemVOs = new List<UnitsListItemVO>();
            foreach (var vo in _unitVOs)
            {
                UnitsListItemVO itemVO = new UnitsListItemVO();
                itemVO.unitVO = vo;
                itemVO.onClick = new Action<VO.UnitVO>(OnClickUnitsListItem);
                itemVOs.Add(itemVO);
            }
            _unitsListScrollView.Init(itemVOs, fixPos);
        }

        public void OnClickSortAcsendingButton()
        {
            UnitSortWindow.SortAcsendingChange();
            UpdateUnitScrollView();
        }

        void OnClickUnitsListItem(VO.UnitVO unitVO)
        {
            _unitVO = unitVO;

			// 既に表示されていたら消す
			if (_faceCutIn.transform.childCount> 0)
			{
				Destroy(_faceCutIn.transform.GetChild(0).gameObject);
			}

			// The face loads asynchronously, but the name text below is set at once.
			SceneLoader.Instance.LoadAssetBundleAsync(unitVO.face_scene_image_path, (asset) =>
			{
				GameObject go = (GameObject)GameObject.Instantiate(asset);
				go.transform.SetParent(_faceCutIn.transform, false);
                // The cut-in starts at anchored position (-700, -82) and then fades in over 0.3
                // seconds to a point 700 units to its right, so it slides in from the left.
                _faceCutIn.transform.GetRectTransform ().anchoredPosition = Vector2.up * -82f + Vector2.left * 700f;
				_faceCutIn.StartFadeIn (0.3f, _faceCutIn.transform.localPosition + Vector3.right * 700f, true);
			});
            _nameText.text = unitVO.job_name;
        }

        public void OnClickSortButton()
        {
            UnitSortWindow window = Instantiate(_sortWindowPrefab).GetComponent<UnitSortWindow>();
            window.Initialize(() =>
            {
                UpdateUnitScrollView();
            });
            window.SetCenter();
            WindowManager.OpenWithModal(window);
        }

        /// <summary>
        /// The screen closes only after the server accepts the update, and the overlay face icon is
        /// refreshed first.
        /// </summary>
        public void OnClickDecide()
        {
            App.proxy.playerProxy.UpdateFavoriteUnit(_unitVO.appearance_code, () =>
            {
                SceneLoader.Instance.SetSupportUnitFaceIconInOverlay();
                OnClickClose();
            });
        }

        public void OnClickClose()
        {
            App.sceneLoader.mainOverlayGO.SetActive (true);
            ProfileWindow window = Instantiate(_profileWindowPreafab).GetComponent<ProfileWindow>();
            window.Initialize();
            WindowManager.OpenWithModal(window);
            ScreenManager.Return();
        }
    }
}
