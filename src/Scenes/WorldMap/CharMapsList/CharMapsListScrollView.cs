/*
 * Feeds the table view one CharMapListItemVO per region, in the order
 * RegionSortWindow.GetSortedList produces from the saved sort settings. Each row carries
 * AddCharMapItem as its addAction, so the cells built for it can register in _charMapItemList.
 * Every cell uses the same serialized width and height.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalriren.UI;
using Jalriren.VO;
using Jalriren.Core;
using Scenes.Shared;

namespace Scenes.WorldMap.CharMapsList
{
    public class CharMapsListScrollView : TableViewController<CharMapListItemVO>
    {
        [SerializeField] float _cellWidthAtIndex = 128;
        [SerializeField] float _cellHeightAtIndex = 128;

        public List<CharMapListItem> _charMapItemList = new List<CharMapListItem>();

        /// <summary>
        /// charRegionVOs, when given, replaces the player's charRegions as the source, and fixPos
        /// is passed straight to UpdateContents.
        /// </summary>
        public void Init(bool fixPos = true, List<RegionVO> charRegionVOs = null)
        {
            List<RegionVO> regionVOs = new List<RegionVO>();
            if (charRegionVOs != null)
            {
                regionVOs = RegionSortWindow.GetSortedList(charRegionVOs);
            }
            else
            {
                regionVOs = RegionSortWindow.GetSortedList(App.core.playerVO.charRegions);
            }

            var source = new List<CharMapListItemVO>();
            foreach (var regionVO in regionVOs)
            {
                CharMapListItemVO vo = new CharMapListItemVO();
                vo.regionVO = regionVO;
                vo.addAction = AddCharMapItem;

                source.Add(vo);
            }

            // tableData is replaced before UpdateContents so the refresh uses the new rows.
            this.tableData = source;
            UpdateContents(fixPos);
        }

        /// <summary>
        /// CharMapItemリストへ追加
        /// </summary>
        /// <param name="charMapListItem"></param>
        public void AddCharMapItem(CharMapListItem charMapListItem)
        {
            // Reached through each row's addAction, and it appends without checking for
            // duplicates.
            _charMapItemList.Add(charMapListItem);
        }

        /// <summary>
        /// The index is ignored, so every cell has the same size.
        /// </summary>
        protected override float CellWidthAtIndex(int index)
        {
            return _cellWidthAtIndex;
        }

        protected override float CellHeightAtIndex(int index)
        {
            return _cellHeightAtIndex;
        }
    }
}
