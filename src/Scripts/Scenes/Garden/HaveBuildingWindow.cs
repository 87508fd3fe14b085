/*
 * A slide-in window listing the player's owned garden items, filtered by tab. Initialize stores
 * the items and click callback, then opens the All tab. OnClickTab refilters, rebuilds the cell
 * data and highlights the matching tab. Each cell's placed count is built by matching item codes
 * against App.core.gardenObjectVOs. Clicking a cell slides the window shut before forwarding the
 * item to the caller's callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Jalriren.VO;
using UnityEngine.EventSystems;
using System.Linq;
using Jalriren.Core;
using UnityEngine.UI;

namespace Scenes.Garden {
    public class HaveBuildingWindow : MonoBehaviour
    {
        [SerializeField] private HaveBuildingScrollView _scrollView;
        [SerializeField] private GameObject _tabGroupGO;
        private bool _isOpen;
        private List<ItemVO> _itemVOs;
        private Action<ItemVO, PointerEventData> _onclickIcon;
        [SerializeField] private Texture2D _selectedTabBg;
        [SerializeField] private Texture2D _notSelectedTabBg;
        [SerializeField] private Text _notHaveObjectText;
        /// <summary>
        /// Holds a TAB value as an int. It is also the index of the highlighted child under
        /// _tabGroupGO.
        /// </summary>
        private int _currentTab;

        public void Initialize(List<ItemVO> itemVOs, Action<ItemVO, PointerEventData> onclickIcon){
            _onclickIcon = onclickIcon;
            _itemVOs = itemVOs;

            OnClickTab((int)TAB.ALL);
        }

        /// <summary>
        /// A value of -1 keeps the current tab and only rebuilds the list.
        /// </summary>
        public void UpdateScrollView(int tabType = -1){
            if(tabType != -1){
                _currentTab = tabType;
            }

            // Each filter builds a GardenObjectVO from the item's master just to read its type.
            Func<ItemVO, GardenObjectVO> gardenObjectVOBuilder = (itemVO) => new GardenObjectVO(itemVO.master);

            var itemVOs = _itemVOs;

            switch((TAB)_currentTab){
                case TAB.ALL:
                    break;
                case TAB.ITEM:
                    itemVOs = itemVOs.Where(a => gardenObjectVOBuilder(a).type == GardenObjectVO.TYPE.ITEM).ToList();
                    break;
                case TAB.OBJECT:
                    itemVOs = itemVOs.Where(a => gardenObjectVOBuilder(a).type == GardenObjectVO.TYPE.OBJECT).ToList();
                    break;
                case TAB.CARPET:
                    itemVOs = itemVOs.Where(a => gardenObjectVOBuilder(a).type == GardenObjectVO.TYPE.CARPET).ToList();
                    break;
            }

            var haveBuildingIconVOs = ConvertVOListToIconVOList(itemVOs);
            _scrollView.Init(haveBuildingIconVOs, true);
            SetNotHaveObjectText(haveBuildingIconVOs.Count == 0, (TAB)_currentTab);
        }

        private enum TAB{
            ALL = 0,
            ITEM = 1,
            OBJECT = 2,
            CARPET = 3
        }

        private void OnClickBuildingIcon(ItemVO itemVO, PointerEventData pointerEventData){
            CloseTween();
            _onclickIcon(itemVO, pointerEventData);
        }

        private List<HaveBuildingIconVO> ConvertVOListToIconVOList(List<ItemVO> itemVOs){
            var ret = new List<HaveBuildingIconVO>();

            foreach (var itemVO in itemVOs)
            {
                var haveBuildingIconVO = new HaveBuildingIconVO();
                haveBuildingIconVO.haveObjectCode = itemVO.item_code;
                haveBuildingIconVO.itemVO = itemVO;
                haveBuildingIconVO.totalHaveNum = itemVO.num;
                ret.Add(haveBuildingIconVO);
                haveBuildingIconVO.onClick = OnClickBuildingIcon;
            }

            // Counts each placed garden object against the first list entry with the same item
            // code. For example, two placed objects with code 7 give that entry setNum 2.
            foreach (var gardenVO in App.core.gardenObjectVOs)
            {
                var item = ret.FirstOrDefault(_ => _.haveObjectCode == gardenVO.item_code);
                if(item == null) continue;
                item.setNum += 1;
            }

            return ret;
        }

        private void OpenTween(){
            var tween = (base.transform as RectTransform).anchoredPositionTo(0.2f, new Vector2(0, 0), GoEaseType.CubicIn, false);
            tween.setOnCompleteHandler(t => 
            {
                t.destroy();
                // The open state only flips when the 0.2-second slide finishes, so a click during
                // a slide still acts on the old state.
                _isOpen = true;
            });
        }

        public void CloseTween(){
            // Slides the window to x 820 to hide it.
            var tween = (base.transform as RectTransform).anchoredPositionTo(0.2f, new Vector2(820, 0), GoEaseType.CubicIn, false);
            tween.setOnCompleteHandler(t => 
            {
                t.destroy();
                _isOpen = false;
            });
        }

        public void OnClickTab(int tabType){
            UpdateScrollView(tabType);

            var index = 0;
            // Tab order must match the TAB values, because child position is compared with
            // tabType.
            foreach (Transform childGO in _tabGroupGO.transform)
            {
                if(index == tabType){
                    childGO.GetComponent<RawImage>().texture = _selectedTabBg;
                }else{
                    childGO.GetComponent<RawImage>().texture = _notSelectedTabBg;
                }

                index += 1;
            }
        }

        private void SetNotHaveObjectText(bool active, TAB tabType){
            _notHaveObjectText.gameObject.SetActive(active);
            if(!active) return;

            switch (tabType)
            {
                case TAB.ALL:
                    _notHaveObjectText.text = "置物を所持していません";
                    break;
                case TAB.ITEM:
                    _notHaveObjectText.text = "置物小を所持していません";
                    break;
                case TAB.OBJECT:
                    _notHaveObjectText.text = "置物大を所持していません";
                    break;
                case TAB.CARPET:
                    _notHaveObjectText.text = "敷物を所持していません";
                    break;
            }
        }

        public void OnClickOpenButton(){
            if(_isOpen){
                CloseTween();
            }else{
                OpenTween();
            }
        }
    }
}
