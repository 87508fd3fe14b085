/*
 * Lets the player pick which stat a unit list is sorted by, and reorders unit lists from that
 * choice. The chosen stat index and the ascending flag live in the shared SortStatus singleton.
 * The window writes the index when its decide button is pressed, SortAcsendingChange flips and
 * saves the direction, and the static SetSortText and GetSortedList read both back. TYPE and LABEL
 * run in parallel, so each enum value's integer is also the index of its display label.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.Util;
using Jalriren.Core;

namespace Scenes.Shared
{
	public class UnitSortWindow : SortBase
	{
		/// <summary>
		/// Members keep their default values 0 to 11. GetSortedList casts them to int to match the
		/// stored sort index, so reordering them changes which stat a saved index selects.
		/// </summary>
		public enum TYPE
		{
			LEVEL,
			POWER,
			RARITY,
			SOUL,
			HP,
			MP,
			ATK,
			MAG_ATK,
			DEF,
			MAG_DEF,
			HEAL,
			AGI
		};
		/// <summary>
		/// Holds one label per TYPE member in the same order, twelve in all. An entry out of place
		/// here would show the wrong name for the sort in use.
		/// </summary>
		public static readonly string[] LABEL = {
			"Lv",
			"戦闘力",
			"レアリティ",
			"御霊強化",
			"HP",
			"MP",
			"物理攻撃",
			"魔法攻撃",
			"物理防御",
			"魔法防御",
			"精神力",
			"素早さ"
		};


		/// <summary>
		/// _label is assigned before base.Initialize runs, so it is already set during that call.
		/// After that, the choice matching the saved sort index is selected.
		/// </summary>
		public override void Initialize(Action onDecide)
		{
			_label = UnitSortWindow.LABEL;
			base.Initialize(onDecide);
			SetChoiceButton ((int) SortStatus.Instance.unit_sort_type);
		}

		public void SetCenter()
		{
			// Sets the world-space position, not anchoredPosition, to the origin.
			this.GetComponent<RectTransform> ().position = Vector3.zero;
		}

		public override void OnClickDecideButton()
		{
			// The current choice is stored in the shared status before the base handler runs, so
			// anything that handler triggers already sees the new sort type.
			SortStatus.Instance.unit_sort_type = _sortType;
			base.OnClickDecideButton ();
		}

		/// <summary>
		/// Shows the label for the stored sort index and an up or down triangle for the direction.
		/// An index outside 0 to 11 makes the LABEL lookup throw. When vertical is set, the label
		/// passes through Utils.ConvertVerticalText first.
		/// </summary>
		public static void SetSortText(Text sortText, Text ascendingText, bool vertical = false)
		{
			sortText.text = LABEL[SortStatus.Instance.unit_sort_type];
			if (vertical) {
				sortText.text = Utils.ConvertVerticalText (sortText.text);
			}
			if (SortStatus.Instance.unit_sort_is_ascending) {
				ascendingText.text = "▲";
			} else {
				ascendingText.text = "▼";
			}
		}

		public static void SortAcsendingChange()
		{
			// Flips the stored direction and saves it at once, so the toggle persists on its own.
			bool tmpFlag = !SortStatus.Instance.unit_sort_is_ascending;
			SortStatus.Instance.unit_sort_is_ascending = tmpFlag;
			SortStatus.Instance.Save ();
		}

		/// <summary>
		/// Builds a new list ordered by the stored stat and direction and leaves the input list
		/// unchanged. Ties on the chosen stat fall back to higher power first in both directions.
		/// For example, two level-30 units with power 900 and 1200 come out 1200 then 900 whether
		/// levels ascend or descend. An index that matches no case returns the same list object,
		/// unsorted.
		/// </summary>
		public static List<UnitVO> GetSortedList(List<UnitVO> unitVO)
		{
			List<UnitVO> _unitVO = unitVO;
			bool flag = SortStatus.Instance.unit_sort_is_ascending;
			switch (SortStatus.Instance.unit_sort_type) {
			case (int)TYPE.LEVEL:
				if (flag) {
					_unitVO = unitVO.OrderBy (a => a.job_level).ThenByDescending (a => a.power).ToList ();
				} else {
					_unitVO = unitVO.OrderByDescending (a => a.job_level).ThenByDescending (a => a.power).ToList ();
				}
				break;
			case (int)TYPE.POWER:
				if (flag) {
					// Power is the key itself here, so no tie-breaker is added. LINQ ordering is
					// stable, so equal powers keep their input order.
					_unitVO = unitVO.OrderBy (a => a.power).ToList ();
				} else {
					_unitVO = unitVO.OrderByDescending (a => a.power).ToList ();
				}
				break;
			case (int)TYPE.RARITY:
				if (flag) {
					_unitVO = unitVO.OrderBy (a => a.rarity).ThenByDescending (a => a.power).ToList ();
				} else {
					_unitVO = unitVO.OrderByDescending (a => a.rarity).ThenByDescending (a => a.power).ToList ();
				}
				break;
			case (int)TYPE.SOUL:
				if (flag) {
					_unitVO = unitVO.OrderBy (a => a.enhancement_level).ThenByDescending (a => a.power).ToList ();
				} else {
					_unitVO = unitVO.OrderByDescending (a => a.enhancement_level).ThenByDescending (a => a.power).ToList ();
				}
				break;
			case (int)TYPE.HP:
				if (flag) {
					_unitVO = unitVO.OrderBy (a => a.max_hp).ThenByDescending (a => a.power).ToList ();
				} else {
					_unitVO = unitVO.OrderByDescending (a => a.max_hp).ThenByDescending (a => a.power).ToList ();
				}
				break;
			case (int)TYPE.MP:
				if (flag) {
					_unitVO = unitVO.OrderBy (a => a.max_mp).ThenByDescending (a => a.power).ToList ();
				} else {
					_unitVO = unitVO.OrderByDescending (a => a.max_mp).ThenByDescending (a => a.power).ToList ();
				}
				break;
			case (int)TYPE.ATK:
				if (flag) {
					_unitVO = unitVO.OrderBy (a => a.physical_offence).ThenByDescending (a => a.power).ToList ();
				} else {
					_unitVO = unitVO.OrderByDescending (a => a.physical_offence).ThenByDescending (a => a.power).ToList ();
				}
				break;
			case (int)TYPE.MAG_ATK:
				if (flag) {
					_unitVO = unitVO.OrderBy (a => a.magical_offence).ThenByDescending (a => a.power).ToList ();
				} else {
					_unitVO = unitVO.OrderByDescending (a => a.magical_offence).ThenByDescending (a => a.power).ToList ();
				}
				break;
			case (int)TYPE.DEF:
				if (flag) {
					_unitVO = unitVO.OrderBy (a => a.physical_defence).ThenByDescending (a => a.power).ToList ();
				} else {
					_unitVO = unitVO.OrderByDescending (a => a.physical_defence).ThenByDescending (a => a.power).ToList ();
				}
				break;
			case (int)TYPE.MAG_DEF:
				if (flag) {
					_unitVO = unitVO.OrderBy (a => a.magical_defence).ThenByDescending (a => a.power).ToList ();
				} else {
					_unitVO = unitVO.OrderByDescending (a => a.magical_defence).ThenByDescending (a => a.power).ToList ();
				}
				break;
			case (int)TYPE.HEAL:
				if (flag) {
					_unitVO = unitVO.OrderBy (a => a.total_mind).ThenByDescending (a => a.power).ToList ();
				} else {
					_unitVO = unitVO.OrderByDescending (a => a.total_mind).ThenByDescending (a => a.power).ToList ();
				}
				break;
			case (int)TYPE.AGI:
				if (flag) {
					_unitVO = unitVO.OrderBy (a => a.total_agility).ThenByDescending (a => a.power).ToList ();
				} else {
					_unitVO = unitVO.OrderByDescending (a => a.total_agility).ThenByDescending (a => a.power).ToList ();
				}
				break;
			}
			return _unitVO;
		}
	}
}
