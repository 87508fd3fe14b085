/*
 * Chooses and applies the sort order for region lists, keeping the choice in the SortStatus
 * singleton. Initialize gives the LABEL strings to SortBase and preselects the saved
 * region_sort_type. OnClickDecideButton writes the chosen _sortType back before the base handling
 * runs. The static helpers read the same SortStatus fields, so SetSortText, SortAcsendingChange
 * and GetSortedList all follow whatever was last stored, and a list sorted after the direction is
 * toggled comes out in the new order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;
using System.Linq;

namespace Scenes.Shared
{
    public class RegionSortWindow : SortBase
    {
        public enum TYPE
        {
            /// <summary>
            /// JOBレベル
            /// </summary>
            LEVEL,

            /// <summary>
            /// レアリティ
            /// </summary>
            RARITY,

            /// <summary>
            /// 取得型紙枚数
            /// </summary>
            KATAGAMI_NUM,
        }

        /// <summary>
        /// Indexed by the int value of TYPE, so the order must match the enum: region_sort_type 2
        /// (KATAGAMI_NUM) shows the third label.
        /// </summary>
        public static readonly string[] LABEL = {
            "レベル",
            "レアリティ",
            "所持型紙数"
        };


        public override void Initialize(System.Action onDecide)
        {
            // Assigned ahead of base.Initialize so the labels are in place for the base setup.
            this._label = LABEL;

            base.Initialize(onDecide);

            SetChoiceButton(SavableSingleton<SortStatus>.Instance.region_sort_type);
        }

        public override void OnClickDecideButton()
        {
            // Stored before base.OnClickDecideButton so anything run from there sees the newly
            // chosen type.
            SavableSingleton<SortStatus>.Instance.region_sort_type = this._sortType;
            base.OnClickDecideButton();
        }



        public static void SetSortText(Text sortText, Text ascendingText)
        {
            // region_sort_type indexes LABEL directly, so a value outside 0 to 2 throws
            // IndexOutOfRangeException.
            sortText.text = LABEL[SavableSingleton<SortStatus>.Instance.region_sort_type];
            if (SavableSingleton<SortStatus>.Instance.region_sort_is_ascending)
            {
                ascendingText.text = "▲";
            }
            else
            {
                ascendingText.text = "▼";
            }
        }

        public static void SortAcsendingChange()
        {
            // Flips the direction and saves right away through Save.
            bool isAscending = !SavableSingleton<SortStatus>.Instance.region_sort_is_ascending;
            SavableSingleton<SortStatus>.Instance.region_sort_is_ascending = isAscending;
            SavableSingleton<SortStatus>.Instance.Save();
        }



        /// <summary>
        /// 領域リストをソート
        /// </summary>
        /// <returns>The sorted list.</returns>
        /// <param name="regionVOs">Items.</param>
        public static List<RegionVO> GetSortedList(List<RegionVO> regionVOs)
        {
            // ソートする型とソート方法でソート
            List<RegionVO> result = regionVOs;
            bool isAscending = SavableSingleton<SortStatus>.Instance.region_sort_is_ascending;
            // A region_sort_type that matches no case leaves result as the input list itself,
            // unsorted and not copied.
            switch (SavableSingleton<SortStatus>.Instance.region_sort_type)
            {
                case (int)TYPE.LEVEL:
                    // Level and rarity sorts break ties by katagami_num, always descending
                    // whatever the direction. For example, two level-5 regions with 3 and 7
                    // katagami come out 7 then 3 in both modes.
                    if (isAscending)
                    {
                        result = regionVOs.OrderBy(a => a.unitVO.job_level)
                                          .ThenByDescending(a2 => a2.katagami_num).ToList();
                    }
                    else
                    {
                        result = regionVOs.OrderByDescending(a => a.unitVO.job_level)
                                          .ThenByDescending(a2 => a2.katagami_num).ToList();
                    }

                    break;

                case (int)TYPE.RARITY:
                    if (isAscending)
                    {
                        result = regionVOs.OrderBy(a => a.unitVO.rarity)
                                          .ThenByDescending(a2 => a2.katagami_num).ToList();
                    }
                    else
                    {
                        result = regionVOs.OrderByDescending(a => a.unitVO.rarity)
                                          .ThenByDescending(a => a.katagami_num).ToList();
                    }

                    break;

                // There is no tie-breaker here, and OrderBy is stable, so regions with equal
                // counts keep their input order.
                case (int)TYPE.KATAGAMI_NUM:
                    if (isAscending)
                    {
                        result = regionVOs.OrderBy(a => a.katagami_num).ToList();
                    }
                    else
                    {
                        result = regionVOs.OrderByDescending(a => a.katagami_num).ToList();
                    }
                    break;
            }

            return result;
        }
    }
}
