/*
 * Mutable per-row data for the unit list; the scroll view edits unitVO and isSelected in place.
 */
using System;
using Jalriren.VO;
using UnityEngine;

namespace Scenes.UnitMenu.UnitsList
{
	/// <summary>
	/// ユニット一覧の 1 セル分のデータ
	/// </summary>
	public class UnitsListItemVO
	{
		public UnitVO unitVO;
		public Action<UnitVO> onClick;
		public Color color = Color.white;				// アイコンの色
		public bool isSelected;
		public Action<GameObject> onSelected;			// 選択中のセルを表示した時に呼ぶ
		public string overlayText = string.Empty;
		public Color overlayTextColor = Color.white;
	}
}
