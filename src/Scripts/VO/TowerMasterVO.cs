/*
 * Master record for a tower, with its name and DateTime start and end.
 */
using System;

namespace Jalriren.VO {
	public class TowerMasterVO {
		public int code;
		public string name;
		public DateTime beginning_at;
		public DateTime end_at;
	}
}
