/*
 * Tracks one player's progress in one area. Each mission and the reward carries a completion
 * timestamp, and DateTime.MinValue means not done. The *_finished_now flags record which missions
 * became finished in the latest update. SetMissionFinishedNow derives those flags by comparing a
 * new snapshot with an optional earlier one. master resolves the area's static data through
 * App.core.areaMasterDic.
 */
using UnityEngine;
using System;
using UniLinq;
using RSG;
using Jalriren.Core;

namespace Jalriren.VO
{
	public class AreaVO
	{
		public int area_code;
		public bool first_mission_finished_now { get; set; }
		public bool second_mission_finished_now { get; set; }
		public bool last_mission_finished_now { get; set; }
		public DateTime reward_received_at;
		public DateTime first_mission_finished_at;
		public DateTime second_mission_finished_at;
		public DateTime last_mission_finished_at;
		public int wall_hp;

		/// <summary>
		/// DateTime.MinValue is also default(DateTime), so a timestamp that was never assigned
		/// counts as not done.
		/// </summary>
		public bool is_received_reward {
			get { return reward_received_at != DateTime.MinValue; }
		}
		public bool is_finished_first_mission {
			get { return first_mission_finished_at != DateTime.MinValue; }
		}
		public bool is_finished_second_mission {
			get { return second_mission_finished_at != DateTime.MinValue; }
		}
		public bool is_finished_last_mission {
			get { return last_mission_finished_at != DateTime.MinValue; }
		}
		/// <summary>
		/// Indexes the dictionary directly, so an area_code with no master entry throws.
		/// </summary>
		public AreaMasterVO master {
			get {
				return App.core.areaMasterDic[area_code];
			}
		}

		/// <summary>
		/// The index is 1-based: 1, 2 and 3 map to the three missions, and any other value, such as
		/// 0 or 4, returns false.
		/// </summary>
		public bool IsFinishedMission(int index) {
			switch (index) {
				case 1:
					return is_finished_first_mission;
				case 2:
					return is_finished_second_mission;
				case 3:
					return is_finished_last_mission;
			}
			return false;
		}

		public bool IsFinishedAllMission() {
			return is_finished_first_mission && is_finished_second_mission && is_finished_last_mission;
		}

		public bool HasMissionFinishedNow() {
			return first_mission_finished_now || second_mission_finished_now || last_mission_finished_now;
		}

		/// <summary>
		/// Reads the timestamps of the two arguments, not this instance's own, and writes the
		/// result onto this instance. With an earlier snapshot, a flag is true only when the
		/// mission moved from unfinished to finished; a mission finished in both snapshots gives
		/// false. Without one, every finished mission counts as new. All three flags are
		/// overwritten, so earlier values are cleared.
		/// </summary>
		public void SetMissionFinishedNow(AreaVO newAreaVO, AreaVO beforeAreaVO = null) {
			bool firstMissionNow = false;
			bool secondMissionNow = false;
			bool lastMissionNow = false;
			if (beforeAreaVO != null) {
				if (newAreaVO.is_finished_first_mission && !beforeAreaVO.is_finished_first_mission) {
					firstMissionNow = true;
				}
				if (newAreaVO.is_finished_second_mission && !beforeAreaVO.is_finished_second_mission) {
					secondMissionNow = true;
				}
				if (newAreaVO.is_finished_last_mission && !beforeAreaVO.is_finished_last_mission) {
					lastMissionNow = true;
				}
			} else {
				firstMissionNow = newAreaVO.is_finished_first_mission;
				secondMissionNow = newAreaVO.is_finished_second_mission;
				lastMissionNow = newAreaVO.is_finished_last_mission;
			}
			first_mission_finished_now = firstMissionNow;
			second_mission_finished_now = secondMissionNow;
			last_mission_finished_now = lastMissionNow;
		}
	}
}
