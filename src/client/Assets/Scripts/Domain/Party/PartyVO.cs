/*
 * Models a party of up to PARTY_UNIT_NUM units as PartyUnitVO entries, each holding a unit id and
 * a slot index. Add and remove keep the slot indexes in step. Static helpers find a unit's party,
 * searching only App.core.partyVOs of the currently selected kind.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalriren.Core;
using System.Linq;

namespace Jalriren.VO
{
	public class PartyVO
	{
		
		#region public members
		public const int PARTY_NUM = 5;
		public const int PARTY_UNIT_NUM = 3;
		public enum KINDS
		{
			MAIN = 0,
			TOWER = 1,
		}
		public int kind;
		public int index;
		public List<PartyUnitVO> partyUnitVOs = new List<PartyUnitVO>();

		public List<UnitVO> unitVOs {
			get {
				return partyUnitVOs.Select(a => a.unitVO).ToList();
			}
		}

		public List<int> unitIds {
			get {
				return partyUnitVOs.Select(a => a.unit_id).ToList();
			}
		}

		/// <summary>
		/// Returns the lowest slot from 0 to 2 that has no unit. For example, filled slots {0, 2}
		/// give 1. When every slot is taken it returns 0, which is already in use.
		/// </summary>
		public int emptyUnitIndex {
			get {
				for(var i = 0; i < PARTY_UNIT_NUM; i++) {
				
					if(!partyUnitVOs.Exists(a => a.unit_index == i)) {
						return i;
					}
				}
				return 0;
			}
		}

		/// <summary>
		/// For example, kind 1 and index 2 give "1-2".
		/// </summary>
		public string id {
			get {
				return kind + "-" + index;
			}
		}

		/// <summary>
		/// Returns null when no party of the selected kind contains the unit.
		/// </summary>
		public static PartyVO GetPartyVOFor(UnitVO unitVO)
		{
			return App.core.partyVOs.Find(a => a.kind == (int)App.core.selectedPartyKind && a.unitIds.Contains(unitVO.id));
		}

		/// <summary>
		/// The position in selectedPartyVOs, or -1 from IndexOf when the party is not in that list.
		/// </summary>
		public static int GetPartyIndexFor(UnitVO unitVO)
		{
			var partyVO = GetPartyVOFor(unitVO);
			return App.core.selectedPartyVOs.IndexOf(partyVO);
		}

		public static int GetPartyUnitIndexFor(UnitVO unitVO)
		{
			var partyVO = GetPartyVOFor(unitVO);
			if(partyVO == null) return -1;
			var partyUnitVO = partyVO.partyUnitVOs.Find(a => a.unit_id == unitVO.id);
			if(partyUnitVO == null) return -1;

			return partyUnitVO.unit_index;
		}

		/// <summary>
		/// Copies only ids and slot indexes. Each new PartyUnitVO resolves its unit again on first
		/// access.
		/// </summary>
		public PartyVO Clone()
		{
			PartyVO partyVO = new PartyVO();
			partyVO.kind = this.kind;
			partyVO.index = this.index;

			foreach(var partyUnitVO in this.partyUnitVOs) {
				PartyUnitVO cloned = new PartyUnitVO();
				cloned.unit_id = partyUnitVO.unit_id;
				cloned.unit_index = partyUnitVO.unit_index;
				partyVO.partyUnitVOs.Add(cloned);
			}

			return partyVO;
		}

		/// <summary>
		/// For a unit already in the party, emptyUnitIndex is read while the entry still holds its
		/// old slot, so the unit moves to the lowest other free slot. A new unit gets the lowest
		/// free slot.
		/// </summary>
		public void AddUnitVO(UnitVO unitVO)
		{
			var partyUnitVO = partyUnitVOs.Find(a => a.unit_id == unitVO.id);
			if(partyUnitVO != null) {
				partyUnitVO.unit_index = emptyUnitIndex;
			} else {
				partyUnitVO = new PartyUnitVO() { unit_id = unitVO.id, unit_index = emptyUnitIndex};
				partyUnitVOs.Add(partyUnitVO);
			}
		}

		/// <summary>
		/// After removing the unit, every later slot shifts down by one to close the gap. For
		/// example, slots 0, 1 and 2 with slot 1 removed leave 0 and 1.
		/// </summary>
		public void RemoveUnitVO(UnitVO unitVO)
		{
			var partyUnitVO = partyUnitVOs.Find(a => a.unit_id == unitVO.id);
			if(partyUnitVO == null) return;
			
			partyUnitVOs.Remove(partyUnitVO);
			foreach(var otherPartyUnitVO in partyUnitVOs) {
				if(otherPartyUnitVO.unit_index > partyUnitVO.unit_index) {
					otherPartyUnitVO.unit_index--;
				}
			}
		}
		#endregion
	}

}
