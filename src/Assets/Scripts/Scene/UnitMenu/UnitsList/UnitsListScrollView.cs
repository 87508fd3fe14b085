/*
 * Unit list that lays out UnitsListItemVO rows through TableViewController and edits the row data
 * in place.
 */
using System.Collections.Generic;
using System.Linq;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.UnitMenu.UnitsList
{
	/// <summary>
	/// ユニット一覧 (UnitsListItem を並べるスクロールリスト)
	/// </summary>
	public class UnitsListScrollView : TableViewController<UnitsListItemVO, UnitsListItem>
	{
		[SerializeField] float _cellWidthAtIndex = 128;
		[SerializeField] float _cellHeightAtIndex = 128;

		// 表示中のセル (データの順)
		public List<UnitsListItem> _unitsItemList = new List<UnitsListItem>();

		public void Init(List<UnitsListItemVO> vos, bool fixPos = true)
		{
			tableData = vos;
			UpdateContents(fixPos);
			// Collects only active cells, since GetComponentsInChildren skips the hidden template
			// and unused pooled cells.
			_unitsItemList = GetComponent<ScrollRect>().content.GetComponentsInChildren<UnitsListItem>().ToList();
		}

		// 同じユニットのデータを新しい UnitVO に差し替える
		public void UpdateTableData(UnitVO unitVO)
		{
			foreach (var vo in tableData)
			{
				// Replaces unitVO on every row with the same id; only the data changes, and no
				// layout refresh runs here.
				if (vo.unitVO.id == unitVO.id)
				{
					vo.unitVO = unitVO;
				}
			}
		}

		// unitVO のセルだけを選択中にする
		public void UpdateTableDataIsSelected(UnitVO unitVO)
		{
			foreach (var vo in tableData)
			{
				// Matches with == on the UnitVO objects rather than by id, and sets false on every
				// other row.
				vo.isSelected = vo.unitVO == unitVO;
			}
		}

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
