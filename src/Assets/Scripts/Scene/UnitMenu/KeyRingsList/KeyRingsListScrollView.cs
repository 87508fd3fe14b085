/*
 * Scrollable KeyRingVO list that lays out cells through TableViewController and then decorates
 * them: every active cell gets its icon, and the selection is kept as ids in _selectedList and
 * shown by cursors and optional shadows.
 */
using System.Collections.Generic;
using System.Linq;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.UnitMenu.KeyRingsList
{
	/// <summary>
	/// 人形一覧 (KeyRingsListItem を並べるスクロールリスト)。選ばれた人形の id を _selectedList に持つ
	/// </summary>
	public class KeyRingsListScrollView : TableViewController<KeyRingVO, KeyRingsListItem>
	{
		/// <summary>
		/// SetCursors で選ばれていない人形の影をどうするか (none: そのまま / remove: 消す / set: 付ける)
		/// </summary>
		public enum ShadowState
		{
			none,
			remove,
			set,
		}

		[SerializeField] float _cellWidthAtIndex = 128;
		[SerializeField] float _cellHeightAtIndex = 128;

		public List<int> _selectedList = new List<int>();
		public List<KeyRingsListItem> _keyRingsItemList = new List<KeyRingsListItem>();

		private UnitVO _unitVO;

		// 人形を装備させるユニット (このユニットが装備中の人形には顔を出さない)
		public void SetUnitVO(UnitVO unitVO)
		{
			_unitVO = unitVO;
		}

		// selectedList が null なら今の選択を残す
		public void Init(List<KeyRingVO> keyRingVOs, bool fixPos = true, List<int> selectedList = null, ShadowState shadowState = ShadowState.none)
		{
			if (selectedList != null)
			{
				// Stores the caller's list itself, so later changes to that list show up in
				// SetCursors and FindAllSelectedKeyRings.
				_selectedList = selectedList;
			}
			tableData = keyRingVOs;
			UpdateContents(fixPos);

			// GetComponentsInChildren skips inactive objects, so the hidden template and unused
			// pooled cells are left out and only cells showing data are collected.
			_keyRingsItemList = GetComponent<ScrollRect>().content.GetComponentsInChildren<KeyRingsListItem>().ToList();
			foreach (var item in _keyRingsItemList)
			{
				// Shows the equipping unit's face unless this entry's unit_id is the current
				// unit's id; with no unit set, every icon shows it.
				item.SetKeyRingIcon(_unitVO == null || item._keyRingVO.unit_id != _unitVO.id);
			}
			SetCursors(shadowState);
		}

		// 選ばれた人形にカーソルを付ける
		public void SetCursors(ShadowState shadowState = ShadowState.none)
		{
			foreach (var item in _keyRingsItemList)
			{
				bool isSelected = _selectedList.Contains(item._keyRingVO.id);
				item.SetCursor(isSelected);
				if (shadowState != ShadowState.none)
				{
					// set shadows only the unselected rows, and remove clears every shadow.
					item.SetShadow(shadowState == ShadowState.set && !isSelected);
				}
			}
		}

		public KeyRingVO FindSelectedKeyRing()
		{
			return FindAllSelectedKeyRings().FirstOrDefault();
		}

		// 選んだ順に返す
		public List<KeyRingVO> FindAllSelectedKeyRings()
		{
			// Ids with no matching VO in tableData are dropped; for example _selectedList [5, 2,
			// 9] with VOs for 2 and 5 gives the VOs for 5 and 2.
			return _selectedList.Select(id => tableData.FirstOrDefault(vo => vo.id == id)).Where(vo => vo != null).ToList();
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
