/*
 * Table cell for one KeyRingVO: UpdateContent only stores the VO, and the list view then calls
 * SetKeyRingIcon, SetCursor and SetShadow to draw it, so the icon keeps its old content until
 * SetKeyRingIcon runs.
 */
using Jalriren.UI;
using Jalriren.VO;
using Scenes.Shared;
using UnityEngine;

namespace Scenes.UnitMenu.KeyRingsList
{
	/// <summary>
	/// 人形一覧の 1 セル (人形アイコン + 選択カーソル)
	/// </summary>
	public class KeyRingsListItem : TableViewCell<KeyRingVO>
	{
		[SerializeField]
		private KeyRingIcon _keyRingIcon;

		[SerializeField]
		private GameObject _cursor;

		public KeyRingVO _keyRingVO;

		public override void UpdateContent(KeyRingVO keyRingVO)
		{
			_keyRingVO = keyRingVO;
		}

		// equipIconOn: 装備しているユニットの顔を出すか
		public void SetKeyRingIcon(bool equipIconOn)
		{
			_keyRingIcon.Initialize(_keyRingVO, equipIconOn);
		}

		public void SetCursor(bool isActive)
		{
			_cursor.SetActive(isActive);
		}

		public void SetShadow(bool isActive)
		{
			_keyRingIcon.SetShadow(isActive);
		}
	}
}
