/*
 * Ties a unit id to a slot index within a party and resolves the unit lazily.
 */
using UnityEngine;

namespace Jalriren.VO
{
	public class PartyUnitVO {

		#region public members
		public int unit_id;
		public int unit_index;

		private UnitVO _unitVO;
		public UnitVO unitVO {
			get {
				// Searches App.core.unitVOs only while nothing is cached. A null result is not
				// cached, so the next read searches again. Once a unit is found, it stays cached
				// even if unit_id later changes.
				var unitVO = _unitVO ?? Core.App.core.unitVOs.Find(a => a.id == unit_id);
				_unitVO = unitVO;
				return unitVO;
			}
		}
		#endregion
	}
}
