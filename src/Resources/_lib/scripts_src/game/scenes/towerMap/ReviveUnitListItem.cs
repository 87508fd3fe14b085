/*
 * One row of the revive list: the face icon's click is wrapped so onClick receives this row's
 * TowerUnitVO along with the clicked unit.
 */
using Jalriren.VO;
using Scenes.Shared;
using UnityEngine;

namespace Scenes.WorldMap
{
	/// <summary>
	/// 復活させる式姫の一覧の 1 体 (塔での HP/MP バー付き顔アイコン)
	/// </summary>
	public class ReviveUnitListItem : MonoBehaviour
	{
		[SerializeField]
		private UnitFaceIcon _unitFaceIcon = null;

		public void Initialize(UnitVO unitVO, TowerUnitVO towerUnitVO, System.Action<UnitVO, TowerUnitVO> onClick)
		{
			_unitFaceIcon.Initialize(unitVO, 0, unit => onClick(unit, towerUnitVO), towerUnitVO);
		}
	}
}
