/*
 * Defines integer ability-kind codes and charge-type codes, four arrays that sort kind codes into
 * groups, and two lookup tables that map codes to display text. Callers classify a kind by
 * checking which array contains it. They turn a code into text through ability_kind_label, which
 * returns a generic label for any code that has no entry. The class has no instance members, so it
 * holds no per-object state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalriren.VO
{
	public class ActiveAbilityDef
	{
		/// <summary>
		/// The kind codes are plain ints and have gaps: 32, 34 and 35 have no constant. The
		/// 1001–1003 and 2001–2003 codes get their meaning only from the tables and lists below.
		/// </summary>
		public const int ABILITY_KIND_NONE = 0;
		public const int ABILITY_KIND_ATTACK = 1;
		public const int ABILITY_KIND_TOLERANCE = 2;
		public const int ABILITY_KIND_HEAL = 3;
		public const int ABILITY_KIND_DRAIN = 4;
		public const int ABILITY_KIND_COVER = 5;
		public const int ABILITY_KIND_PROVOKE = 6;
		public const int ABILITY_KIND_REGEN = 7;
		public const int ABILITY_KIND_HASTE = 8;
		public const int ABILITY_KIND_COUNTER = 9;
		public const int ABILITY_KIND_OFFENSE = 10;
		public const int ABILITY_KIND_RAISE = 11;
		public const int ABILITY_KIND_POISON = 12;
		public const int ABILITY_KIND_DETOXIFY = 13;
		public const int ABILITY_KIND_STUN = 14;
		public const int ABILITY_KIND_STINK = 15;
		public const int ABILITY_KIND_CURE_STINK = 16;
		public const int ABILITY_KIND_BERSERKER = 17;
		public const int ABILITY_KIND_SILENCE = 18;
		public const int ABILITY_KIND_TAUNT = 19;
		public const int ABILITY_KIND_SKIN = 20;
		public const int ABILITY_KIND_REVIVE = 21;
		public const int ABILITY_KIND_REFRESH = 22;
		public const int ABILITY_KIND_BIND = 23;
		public const int ABILITY_KIND_ANTI_REGENE = 24;
		public const int ABILITY_KIND_BLOODBUS = 25;
		public const int ABILITY_KIND_PROTECT = 26;
		public const int ABILITY_KIND_WEAKEN = 27;
		public const int ABILITY_KIND_CRITICAL_UP = 28;
		public const int ABILITY_KIND_HP_BURST = 29;
		public const int ABILITY_KIND_TAMASHI_MAMORI = 30;
		public const int ABILITY_KIND_RENYUMI = 31;
		public const int ABILITY_KIND_TEISHIN = 33;
		public const int ABILITY_KIND_JUMP_MODE = 36;
		public const int ABILITY_KIND_INVISIBLE = 37;
		public const int ABILITY_KIND_RESIST_AND_TAUNT = 1001;
		public const int ABILITY_KIND_RESIST_AND_PROTECT = 1002;
		public const int ABILITY_KIND_SPEED_AND_ATTACK = 1003;
		public const int ABILITY_KIND_DRAIN_AND_CURE = 2001;
		public const int ABILITY_KIND_ATTACK_AND_MAGICAL_UP = 2002;
		public const int ABILITY_KIND_ATTACK_AND_HEAL = 2003;
		/// <summary>
		/// Charge-type codes; nothing in this class reads them.
		/// </summary>
		public const int CHARGE_TYPE_NORMAL = 0;
		public const int CHARGE_TYPE_IN_BATTLE = 1;
		public const int CHARGE_TYPE_WAITING = 2;

		/// <summary>
		/// Each kind code appears in at most one of the four lists. Some codes appear in none: NONE
		/// (0), CURE_STINK (16), TAMASHI_MAMORI (30), RENYUMI (31) and TEISHIN (33). A membership
		/// test alone therefore cannot tell an unlisted kind from an unknown one.
		/// </summary>
		public readonly static int[] ATTACK_ABILITY_KIND_LIST = {
			ABILITY_KIND_ATTACK,
			ABILITY_KIND_SPEED_AND_ATTACK,
			ABILITY_KIND_DRAIN,
			ABILITY_KIND_JUMP_MODE,
			ABILITY_KIND_INVISIBLE,
			ABILITY_KIND_ATTACK_AND_MAGICAL_UP
		};

		public readonly static int[] BUFF_ABILITY_KIND_LIST = {
			ABILITY_KIND_TOLERANCE,
			ABILITY_KIND_COVER,
			ABILITY_KIND_PROVOKE,
			ABILITY_KIND_HASTE,
			ABILITY_KIND_COUNTER,
			ABILITY_KIND_OFFENSE,
			ABILITY_KIND_TAUNT,
			ABILITY_KIND_SKIN,
			ABILITY_KIND_PROTECT,
			ABILITY_KIND_CRITICAL_UP,
			ABILITY_KIND_HP_BURST,
			ABILITY_KIND_RESIST_AND_TAUNT,
			ABILITY_KIND_RESIST_AND_PROTECT,
			ABILITY_KIND_BERSERKER,
			ABILITY_KIND_BLOODBUS
		};

		public readonly static int[] DEBUFF_ABILITY_KIND_LIST = {
			ABILITY_KIND_POISON,
			ABILITY_KIND_STUN,
			ABILITY_KIND_STINK,
			ABILITY_KIND_STUN,
			ABILITY_KIND_SILENCE,
			ABILITY_KIND_BIND,
			ABILITY_KIND_ANTI_REGENE,
			ABILITY_KIND_WEAKEN,
		};

		/// <summary>
		/// Besides pure healing codes, this group also holds the combined DRAIN_AND_CURE and
		/// ATTACK_AND_HEAL codes.
		/// </summary>
		public readonly static int[] HEAL_ABILITY_KIND_LIST = {
			ABILITY_KIND_HEAL,
			ABILITY_KIND_REGEN,
			ABILITY_KIND_RAISE,
			ABILITY_KIND_DETOXIFY,
			ABILITY_KIND_REVIVE,
			ABILITY_KIND_REFRESH,
			ABILITY_KIND_DRAIN_AND_CURE,
			ABILITY_KIND_ATTACK_AND_HEAL
		};

		/// <summary>
		/// Every ABILITY_KIND constant has an entry here. The first ten keys are written as
		/// literals that equal constants 0–9. The collection initializer rejects a repeated key,
		/// which makes the class's static initialization fail, so a new code must use a fresh key.
		/// </summary>
		private static Dictionary<int, string> kind_label = new Dictionary<int, string>{
			{0, "無"},
			{1, "攻撃"},
			{2, "耐性変化"},
			{3, "体力回復"},
			{4, "吸収"},
			{5, "保護"},
			{6, "敵視変化"},
			{7, "再生"},
			{8, "速度変化"},
			{9, "反撃"},
			{ABILITY_KIND_OFFENSE, "攻撃力変化"},
			{ABILITY_KIND_RAISE, "復活"},
			{ABILITY_KIND_POISON, "毒"},
			{ABILITY_KIND_DETOXIFY, "解毒"},
			{ABILITY_KIND_STUN, "行動停止"},
			{ABILITY_KIND_STINK, "悪臭"},
			{ABILITY_KIND_CURE_STINK, "浄化"},
			{ABILITY_KIND_BERSERKER, "我忘"},
			{ABILITY_KIND_SILENCE, "沈黙"},
			{ABILITY_KIND_TAUNT, "敵視最大"},
			{ABILITY_KIND_SKIN, "護法壁"},
			{ABILITY_KIND_REVIVE, "双魂"},
			{ABILITY_KIND_REFRESH, "黙想"},
			{ABILITY_KIND_BIND, "呪縛"},
			{ABILITY_KIND_ANTI_REGENE, "生断"},
			{ABILITY_KIND_BLOODBUS, "吸収撃"},
			{ABILITY_KIND_PROTECT, "抗体"},
			{ABILITY_KIND_WEAKEN, "衰退"},
			{ABILITY_KIND_CRITICAL_UP, "大打撃率変化"},
			{ABILITY_KIND_HP_BURST, "最大HP上昇"},
			{ABILITY_KIND_TAMASHI_MAMORI, "魂護"},
			{ABILITY_KIND_RENYUMI, "連弓神輿"},
			{ABILITY_KIND_TEISHIN, "挺身の構え"},
			{ABILITY_KIND_JUMP_MODE, "飛翔槍"},
			{ABILITY_KIND_INVISIBLE, "飛翔"},
			{ABILITY_KIND_RESIST_AND_TAUNT, "耐性上昇・敵視上昇"},
			{ABILITY_KIND_RESIST_AND_PROTECT, "耐性上昇・抗体"},
			{ABILITY_KIND_SPEED_AND_ATTACK, "速度上昇・攻撃"},
			{ABILITY_KIND_DRAIN_AND_CURE, "吸収・治療"},
			{ABILITY_KIND_ATTACK_AND_MAGICAL_UP, "攻撃・魔法攻撃力上昇"},
			{ABILITY_KIND_ATTACK_AND_HEAL, "攻撃・回復"}
		};

		/// <summary>
		/// Keys are 0–4, 6, 7, 10 and 11, because OFFENSE and RAISE evaluate to 10 and 11. Codes 5,
		/// 8 and 9 have no entry, so indexing them directly throws KeyNotFoundException. No helper
		/// with a fallback exists for this table.
		/// </summary>
		public static Dictionary<int, string> kind_target = new Dictionary<int, string> {
			{0, "なし"},
			{1, "味方単体"},
			{2, "自パーティ"},
			{3, "味方全体"},
			{4, "自分"},
			{6, "味方単体"},
			{7, "味方全体"},
			{ABILITY_KIND_OFFENSE, "敵単体"},
			{ABILITY_KIND_RAISE, "敵全体"}
		};

		/// <summary>
		/// Checks for the key before indexing, so an unknown code such as 32 or -1 returns the
		/// fallback label instead of throwing.
		/// </summary>
		public static string ability_kind_label(int a_ability_kind)
		{
			if (kind_label.Keys.Contains(a_ability_kind)) {
				return kind_label[a_ability_kind];
			} else {
				return "その他";
			}
		}

	}
}
