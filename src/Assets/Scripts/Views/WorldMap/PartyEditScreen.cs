/*
 * Edits one party of either the main or the tower kind by picking units from a paged, filtered and
 * sorted list of the player's units. Initialize loads the saved party with the same kind and
 * index, or starts an empty one, and keeps a working copy in _partyVO; the click handlers change
 * this copy and UpdateData redraws it. CreateUnitFaceIcons rebuilds the unit list and page count,
 * and UpdateUnitFaceIconsPage draws one page of icons marked by party membership. App.core's party
 * list changes only after the decide button's server update succeeds.
 */
using System;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.VO;
using Scenes.Shared;
using UniLinq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.WorldMap
{
    public class PartyEditScreen : ScreenBase
    {
        /// <summary>
        /// Icons per page. Also serves as the divisor for the page count and the step for Skip.
        /// </summary>
        private const int UNIT_NUM_PER_PAGE = 18;

        private PartyVO _partyVO;
        private TowerVO _towerVO;

        /// <summary>
        /// The current page is 1-based and the page count never drops below 1. The arrow buttons
        /// compare these two values.
        /// </summary>
        private ReactiveProperty<int> _page = new ReactiveProperty<int>(1);
        private ReactiveProperty<int> _totalPage = new ReactiveProperty<int>(1);
        private System.Action _onDecideCallBack;

        [SerializeField]
        private PartyListItem _selectPartyListItem;
        [SerializeField]
        private GameObject _sortWindowPrefab;
        [SerializeField]
        private UnitFilterList _filterList;
        [SerializeField]
        private GameObject _unitFaceIconPrefab;
        [SerializeField]
        private GameObject _partyStatePrefab;
        [SerializeField]
        private Transform _unitFaceIconParent;
        [SerializeField]
        private RawImage _modalImage;
        [SerializeField]
        private Button _rightPageButton;
        [SerializeField]
        private Button _leftPageButton;
        [SerializeField]
        private Text _sortText;
        [SerializeField]
        private Text _ascendingText;

        /// <summary>
        /// The kind is tower exactly when Initialize received a non-null towerVO. It decides which
        /// saved parties count as the same type in every membership check.
        /// </summary>
        private PartyVO.KINDS partyKind
        {
            get
            {
                return _towerVO == null ? PartyVO.KINDS.MAIN : PartyVO.KINDS.TOWER;
            }
        }

        private List<UnitVO> _unitVOList = new List<UnitVO>();

        /// <summary>
        /// The filter callback rebuilds the list from page 1. A saved party is cloned here and
        /// cloned again when passed to UpdateData, so edits never touch the object in
        /// App.core.partyVOs until the decide button replaces it.
        /// </summary>
        public void Initialize(int partyIndex, bool isRaid, TowerVO towerVO, System.Action onDecideCallBack)
        {
            _onDecideCallBack = onDecideCallBack;
            _towerVO = towerVO;
            _filterList.Initialize(() =>
            {
                CreateUnitFaceIcons();
            });
            
            var partyVO = 
                App.core.partyVOs.
                FirstOrDefault(a => a.kind == (int)partyKind && a.index == partyIndex) == null ?
                //パーティが登録されていない場合
                new PartyVO()
                {
                    kind = (int)partyKind,
                    index = partyIndex,
                }
                :
                //保存分から作る場合
                App.core.partyVOs.FirstOrDefault(a => a.kind == (int)partyKind && a.index == partyIndex).Clone();
            
            UpdateData(partyVO.Clone());

            if (isRaid)
            {
                //襲撃の場合モーダルを設定
                _modalImage.texture = SceneLoader.Instance.uiAssets._raidMenuModal;
                _modalImage.color = Color.white;
            }
        }

        private void UpdateData(PartyVO partyVO, int page = 1)
        {
            _partyVO = partyVO;
            _selectPartyListItem.SetPartyData(partyVO, OnClickFaceIconInParty, _towerVO);
            CreateUnitFaceIcons(page);
        }

        /// <summary>
        /// The page count rounds up: 18 units give 17 / 18 + 1 = 1 page, and 19 give 18 / 18 + 1 =
        /// 2. An empty list is forced to 1 page, which keeps both arrows hidden.
        /// </summary>
        private void CreateUnitFaceIcons(int page = 1)
        {
            //一旦全て消去
            ClearUnitFaceIcons();

            _unitVOList = GetUnitList();

            //総ページ数を決める
            if (_unitVOList.Count > 0)
            {
                _totalPage.Value = (_unitVOList.Count - 1) / UNIT_NUM_PER_PAGE + 1;
            }
            else
            {
                _totalPage.Value = 1;
            }
            UpdateUnitFaceIconsPage(page);
        }

        
        public void OnClickSortAcsendingButton()
        {
            // The whole list is reordered, so the view restarts at page 1.
            UnitSortWindow.SortAcsendingChange();
            CreateUnitFaceIcons(1);
        }

        private void UpdateUnitFaceIconsPage(int page)
        {
            //一旦全て消去
            ClearUnitFaceIcons();

            //現在のページ数
            _page.Value = page;

            _leftPageButton.gameObject.SetActive(AbleToLeftButton());
            _rightPageButton.gameObject.SetActive(AbleToRightButton());

            //NUM_PER_PAGE*(page-1)番目から表示
            var subUnitVOList = _unitVOList.Skip((page - 1) * UNIT_NUM_PER_PAGE).Take(UNIT_NUM_PER_PAGE);
            foreach (var unitVO in subUnitVOList)
            {

                // In a tower, every shown unit gets a tower record. It comes from the tower's
                // units, or is converted from the unit when the tower has no record for it.
                TowerUnitVO towerUnitVO = null;
                if (_towerVO != null)
                {
                    towerUnitVO = _towerVO.units.FirstOrDefault(a => a.unit_id == unitVO.id);
                    towerUnitVO = towerUnitVO ?? TowerUnitVO.ConvertFromUnitVO(unitVO);
                }

                var unitFaceIcon = Instantiate(_unitFaceIconPrefab).GetComponent<UnitFaceIcon>();
                unitFaceIcon.Initialize(unitVO, SavableSingleton<SortStatus>.Instance.unit_sort_type, OnClickFaceIconInPage, towerUnitVO);
                unitFaceIcon.transform.SetParent(_unitFaceIconParent, false);

                // Dead tower units are grayed and get no party badge, whatever party they are in.
                if (_towerVO != null && _towerVO.isDeadUnit(unitVO.id) == true)
                {
                    unitFaceIcon.SetIconColor(Color.gray);
                    continue;
                }

                //保存されている自分と違うパーティのリスト
                var otherPartyVOs = App.core.partyVOs.
                    Where(a => a.id != _partyVO.id &&
                          //合うタイプのみ
                          a.kind == (int)partyKind
                    );

                //ユニットの所属パーティを調べる場合使用する
                var checkPartyVOs = otherPartyVOs.ToList();
                // The working copy is appended last, so other saved parties of the same kind are
                // matched first. The saved copy of this party is excluded by id, so the unsaved
                // edits decide who belongs to the current party.
                checkPartyVOs.Add(_partyVO);
                var partyVO = checkPartyVOs.Find
                (
                    a => a.partyUnitVOs.Exists(partyUnitVO => partyUnitVO.unit_id == unitVO.id)
                );

                //所属パーティがない場合
                if (partyVO == null)
                {
                    unitFaceIcon.SetIconColor(Color.white);
                    //存在しないので番号表示不要
                    continue;
                }

                // Badge showing the party index. The party being edited gets a white icon and a
                // highlighted badge; a unit in another party gets a gray icon and that party's
                // index.
                var partyState = Instantiate(_partyStatePrefab).GetComponent<PartyState>();
                partyState.transform.SetParent(unitFaceIcon.transform, false);

                var isCurrentParty = partyVO.id == _partyVO.id;
                if (isCurrentParty)
                {
                    unitFaceIcon.SetIconColor(Color.white);
                    //1つめのシブリングに配置（シヴリングは0スタート）
                    partyState.transform.SetSiblingIndex(1);
                    partyState.SetPartyState(_partyVO.index, true);
                }
                else
                {
                    unitFaceIcon.SetIconColor(Color.gray);
                    partyState.SetPartyState(partyVO.index, false);
                }
            }
        }

        /// <summary>
        /// Checks run in this order. A unit already in the working party is removed instead of
        /// added. A unit in another saved party of the same kind, a fourth unit once three are set,
        /// and a dead tower unit are all ignored. Anything else is added, and the same page is
        /// redrawn.
        /// </summary>
        private void OnClickFaceIconInPage(UnitVO unitVO)
        {
            //一致するユニットがいる場合（パーティから外す）
            var unitVO2 = _partyVO.unitVOs.FirstOrDefault(a => a.id == unitVO.id);
            if (unitVO2 != null)
            {
                OnClickFaceIconInParty(unitVO2);
                return;
            }

            //他のパーティにいるかどうか
            //保存されている自分と違うパーティのリスト
            //一致するパーティがある
            var partyVOExists = App.core.partyVOs.
            Any(a =>
                a.id != _partyVO.id &&
                //合うタイプのみ
                a.kind == (int)partyKind &&
                a.unitIds.Contains(unitVO.id));

            if (partyVOExists)
            {
                return;
            }

            if (_partyVO.partyUnitVOs.Count >= 3)
            {
                return;
            }

            if (_towerVO != null && _towerVO.isDeadUnit(unitVO.id) == true)
            {
                return;
            }

            _partyVO.AddUnitVO(unitVO);
            UpdateData(_partyVO, _page.Value);
        }

        //パーティにユニットがいる
        private void OnClickFaceIconInParty(UnitVO unitVO)
        {
            // Also serves as the party list item's click handler and as the removal path of
            // OnClickFaceIconInPage. The current page is kept.
            _partyVO.RemoveUnitVO(unitVO);
            UpdateData(_partyVO, _page.Value);
        }

        private void ClearUnitFaceIcons()
        {
            foreach (Transform tr in _unitFaceIconParent)
            {
                Destroy(tr.gameObject);
            }
        }

        private List<UnitVO> GetUnitList()
        {
            // Refreshes the sort labels, then filters all of the player's units and sorts the
            // result with the current sort settings.
            UnitSortWindow.SetSortText(_sortText, _ascendingText, false);
            //フィルタリングする
            var filterList = _filterList.GetFilteredList(App.core.unitVOs);
            //ソート
            var sortedList = UnitSortWindow.GetSortedList(filterList);

            return sortedList;
        }

        public void OnClickDecideButton()
        {
            // On success, any saved party with the same kind and index is removed and _partyVO
            // itself is added, so afterwards the working copy and the stored entry are the same
            // object.
            App.proxy.partyProxy.UpdateParty(_partyVO,() =>
            {
                var oldPartyVO = App.core.partyVOs.FirstOrDefault(a => a.kind == (int)partyKind && a.index == _partyVO.index);
                if (oldPartyVO != null)
                {
                    App.core.partyVOs.Remove(oldPartyVO);
                }
                App.core.partyVOs.Add(_partyVO);

                if (_onDecideCallBack != null)
                {
                    _onDecideCallBack();
                }
            }, null);

        }

        public void OnClickCnacelButton()
        {
            // The working copy was never put into App.core.partyVOs, so leaving here saves
            // nothing.
            ScreenManager.Return();
        }

        public void OnClickRightButton()
        {
            // The guard repeats the arrow visibility check, so a click cannot move past the last
            // page or below page 1.
            if (AbleToRightButton() == false) return;

            _page.Value++;
            UpdateUnitFaceIconsPage(_page.Value);
        }
        public void OnClickLeftButton()
        {
            if (AbleToLeftButton() == false) return;

            _page.Value--;
            UpdateUnitFaceIconsPage(_page.Value);
        }

        private bool AbleToRightButton()
        {
            return _totalPage.Value > _page.Value;
        }
        private bool AbleToLeftButton()
        {
            return _page.Value > 1;
        }

        public void OnClickSortButton()
        {
            var window = Instantiate(_sortWindowPrefab).GetComponent<UnitSortWindow>();
            // Any sort change made in the window rebuilds the list from page 1.
            window.Initialize(() =>
            {
                CreateUnitFaceIcons();
            });
            window.SetCenter();
            WindowManager.OpenWithModal(window);
        }
    }
}
