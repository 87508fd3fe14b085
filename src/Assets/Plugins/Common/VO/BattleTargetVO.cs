/*
 * Records how one effect landed on one battle unit. It copies the unit's identity, value lists,
 * value types and hit flags from a server unit record, and adds the source names passed in. The
 * int lists are new lists filled element by element, so later changes to the server record's lists
 * do not reach this object.
 */
using System.Collections.Generic;
using Jalriren.Core;
using UniRx;
using UniLinq;
using Jalriren.Util;
using Jalriren.Battle;

namespace Jalriren.VO
{
	public class BattleTargetVO
	{
		public int unit_type;
		public int battle_index;
		public List<int> hp_value = new List<int>();
		public List<int> mp_value = new List<int>();
		public List<int> barrier_hp_value = new List<int>();
		public int hp_type;
		public int mp_type;
		public string fromName;
		public string fromPlayerName;
		public string effectName;
		public int ability_kind;
		public bool miss;
		public bool critical;
		public bool double_flag;
		public bool counter_flag;
		public bool after_battle_recover;

		/// <summary>
		/// Reads a_target.effect_info and its three value lists without checks, so they must be
		/// non-null. The server's double_flg and counter_flg land in double_flag and counter_flag.
		/// </summary>
		public BattleTargetVO(BattleInfo.Unit a_target, string a_fromName, string a_fromPlayerName, bool a_after_battle_recover)
		{
			this.unit_type = a_target.unit_type;
			this.battle_index = a_target.battle_index;
			foreach (int hv in a_target.effect_info.hp_value) {
				hp_value.Add(hv);
			}
			foreach (int mv in a_target.effect_info.mp_value) {
				mp_value.Add(mv);
			}
			foreach (int bhv in a_target.effect_info.barrier_hp_value) {
				barrier_hp_value.Add(bhv);
			}
			this.hp_type = a_target.effect_info.hp_type;
			this.mp_type = a_target.effect_info.mp_type;
			this.critical = a_target.effect_info.critical;
			this.double_flag = a_target.effect_info.double_flg;
			this.counter_flag = a_target.effect_info.counter_flg;
			this.miss = a_target.effect_info.miss;
			this.fromName = a_fromName;
			this.fromPlayerName = a_fromPlayerName;
			this.effectName = a_target.effect_info.effect_name;
			this.ability_kind = a_target.effect_info.ability_kind;
			this.after_battle_recover = a_after_battle_recover;
		}
	}
}
