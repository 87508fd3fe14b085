/*
 * Pairs a raid participant's player data with the units in their party.
 */
using System.Collections.Generic;

namespace Jalriren.VO {
	public class RaidPlayerVO {
		public PlayerVO playerVO;
		public List<UnitVO> partyUnitVOs = new List<UnitVO>();
	}
}
