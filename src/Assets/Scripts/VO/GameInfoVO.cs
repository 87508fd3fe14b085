/*
 * Holds game-wide setting values and shared constants: attribute, job, tribe and target kind codes
 * with their label tables, special key ring codes and the screen size. The battle effect
 * dictionary is not stored here; it is read from MasterVO.Instance on every access.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace Jalriren.VO
{
    [System.Serializable]
    public class GameInfoVO
    {
        public GameInfoVO()
        {

        }

		/// <summary>
		/// The non-zero attribute kinds 1, 2, 3, 10, 11, 12, 20 and 21 are the same numbers that
		/// end the resistance_attr field names in EnemyUnitMasterVO.
		/// </summary>
		public const int ATTRIBUTE_KIND_0 = 0;
		public const int ATTRIBUTE_KIND_1 = 1;
		public const int ATTRIBUTE_KIND_2 = 2;
		public const int ATTRIBUTE_KIND_3 = 3;
		public const int ATTRIBUTE_KIND_10 = 10;
		public const int ATTRIBUTE_KIND_11 = 11;
		public const int ATTRIBUTE_KIND_12 = 12;
		public const int ATTRIBUTE_KIND_20 = 20;
		public const int ATTRIBUTE_KIND_21 = 21;

		public const int JOB_KIND_SWORD = 1;
		public const int JOB_KIND_SPEAR = 2;
		public const int JOB_KIND_AXE = 3;
		public const int JOB_KIND_BOW = 4;
		public const int JOB_KIND_MAGIC = 5;
		public const int JOB_KIND_HEAL = 6;
		/// <summary>
		/// Indexed by job kind. Position 0 holds the label for no job, and positions 1 to 6 match
		/// JOB_KIND_SWORD to JOB_KIND_HEAL, so indexing with a kind outside 0 to 6 throws.
		/// </summary>
		public static readonly string[] JOB_KIND_LABEL = new string[] { "無", "刀", "槍", "斧", "弓", "術", "癒" };

		public const int MATERIAL_ONLY_KEY_RING_CODE = 999;
		public const int SELL_ONLY_KEY_RING_CODE = 1000;
  
  		public const int TRIBE_KIND_TUKUMOGAMI = 1;
		public const int TRIBE_KIND_KEMONO = 2;
		public const int TRIBE_KIND_YOUJIN = 3;
		public const int TRIBE_KIND_ONI = 4;
		public const int TRIBE_KIND_SEIREI = 5;
		public const int TRIBE_KIND_JAMUSHI = 6;
		public const int TRIBE_KIND_TORI = 7;
		/// <summary>
		/// Keyed by the seven TRIBE_KIND constants; any other kind is not a key.
		/// </summary>
		public static readonly Dictionary<int, string> TRIBE_KIND_LABEL = new Dictionary<int, string> { { TRIBE_KIND_TUKUMOGAMI, "付喪神" }, { TRIBE_KIND_KEMONO, "獣" }, { TRIBE_KIND_YOUJIN, "妖人" }, { TRIBE_KIND_ONI, "鬼" }, { TRIBE_KIND_SEIREI, "精霊" }, { TRIBE_KIND_JAMUSHI, "蛇虫" }, { TRIBE_KIND_TORI, "鳥" } };

		/// <summary>
		/// Ally target kinds stay below 10 and enemy ones start at 10; the values 5, 8 and 9 are
		/// not defined.
		/// </summary>
		public const int TARGET_KIND_INVALID = 0;
		public const int TARGET_KIND_ALLY_ONE = 1;
		public const int TARGET_KIND_ALLY_PARTY = 2;
		public const int TARGET_KIND_ALLY_ALL = 3;
		public const int TARGET_KIND_ALLY_SELF = 4;
		public const int TARGET_KIND_ALLY_DEAD = 6;
		public const int TARGET_KIND_ALLY_ALL_DEAD = 7;
		public const int TARGET_KIND_ENEMY_ONE = 10;
		public const int TARGET_KIND_ENEMY_ALL = 11;

		public int game_start_area_code;
        public bool battle_restart;
        public int max_garden_shikihime_count;
        public int max_shikihime_area_enterable_count;
        public int unit_max_num;
        public int limit_money;
        public int max_ap;
        public int increase_unit_max_num_by_item;
        public int increase_unit_max_num_shop_code;
        public int increase_friend_max_num_item_code;
        public int increase_friend_max_num_by_item;
        /// <summary>
        /// GachaVO.remainingTime reads GachaMasterDic's constant GachaMasterVO.FREE_GACHA_INTERVAL,
        /// not this field.
        /// </summary>
        public int free_gacha_interval_minutes;
        public int recover_ap_sec;
        public int matching_poll_interval;
        public int point_to_expand_key_ring_count;
        public int key_ring_count_to_be_expanded;
		public int paid_ap_power;
		public int paid_ap;
        public int need_hours_to_revive_tower_unit;
        [System.NonSerialized]
        public const int SCREEN_WIDTH = 1136;
        [System.NonSerialized]
        public const int SCREEN_HEIGHT = 640;

        /// <summary>
        /// Has no backing field. Each read returns whatever MasterVO.Instance.BattleEffectDic
        /// returns, and EnemyUnitMasterVO.BuildEnemyUnitVO indexes that result by effect name.
        /// </summary>
        public Dictionary<string, BattleEffectVO> battle_effect_vos
        {
            get
            {
                return MasterVO.Instance.BattleEffectDic;
            }
        }
	}
}
