/*
 * Pairs a solo battle point with a list of reachable point codes.
 */
using System.Collections.Generic;

namespace Jalriren.VO {
	public class SoloBattlePointResultVO {
		public SoloBattlePointVO soloBattlePointVO = new SoloBattlePointVO();
		public List<int> reachableCodes = new List<int> ();
	}
}
