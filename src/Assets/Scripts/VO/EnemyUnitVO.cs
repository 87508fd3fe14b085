/*
 * Turns an enemy unit's master record into a battle-time EnemyUnitVO. EnemyUnitMasterVO holds the
 * fixed data and derives asset paths from graphic and size. BuildEnemyUnitVO copies the name,
 * code, size and chip path, fills current and maximum HP and barrier HP, sets MP to zero and
 * resolves one battle effect per attack. The resulting EnemyUnitVO keeps the values that change,
 * such as real_hp, and reaches its master through App.core.enemyUnitMasterDic by code.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Jalriren.Util;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;

namespace Jalriren.VO
{
	[System.Serializable]
    public class EnemyUnitMasterVO
    {
        public int code;
        public string graphic;
        public string size;
        public string name;
        public string description;
        public int resistance_attr1;
        public int resistance_attr2;
        public int resistance_attr3;
        public int resistance_attr10;
        public int resistance_attr11;
        public int resistance_attr12;
        public int resistance_attr20;
        public int resistance_attr21;
        public int max_hp;
        public List<Attack> attacks;
        public int attribute_barrier_kind;
        public int attribute_barrier_hp;
		public int tribe_kind;

        public string icon_path
        {
            get
            {
                // Joins the small-icon folder from AssetBundlePaths with graphic on every read.
                return AssetBundlePaths.monster_small_icon_path + graphic;
            }
        }

        public string chip_path
        {
            get
            {
                // Only the exact size string "l" selects the boss chip folder; any other value,
                // null included, falls through to the enemy chip folder.
                if (size == "l")
                {
                    return AssetBundlePaths.boss_chip_path + graphic;
                }
                else
                {
                    return AssetBundlePaths.enemy_chip_path + graphic;
                }
            }
            // The setter discards whatever is assigned, so this property always reflects size and
            // graphic.
            set{}
        }

        public EnemyUnitVO BuildEnemyUnitVO()
        {
            var enemyUnitVO = new EnemyUnitVO();
            enemyUnitVO.name = name;
            // code must be set before master is read on the barrier line below, because
            // EnemyUnitVO.master resolves by code; the barrier HP therefore comes from the
            // dictionary entry for that code, not directly from this instance.
            enemyUnitVO.code = code;
            enemyUnitVO.chip_path = chip_path;
            enemyUnitVO.size = size;
            enemyUnitVO.max_hp = enemyUnitVO.real_hp = max_hp;
            enemyUnitVO.real_barrier_hp = enemyUnitVO.max_barrier_hp = enemyUnitVO.master.attribute_barrier_hp;
            enemyUnitVO.max_mp = enemyUnitVO.real_mp = 0;
            // Builds one effect per attack, in attack order, by using each effect_name as a key
            // into the battle effect dictionary, so every effect name must be a key there.
            enemyUnitVO.battle_effects = attacks.Select(attack => App.core.gameInfoVO.battle_effect_vos[attack.effect_name]).ToList();
            return enemyUnitVO;
        }
    }

    public class EnemyUnitVO : UnitVOBase
    {
        private EnemyUnitMasterVO _master;
        public EnemyUnitMasterVO master
        {
            get
            {
                // The master is fetched on first read and kept; changing code afterwards leaves
                // the old master in place. A null lookup result is not kept.
                return _master ?? (_master = App.core.enemyUnitMasterDic[code]);
            }
        }

		
		public int code;
		/// <summary>
		/// pos starts at 1 on every new instance.
		/// </summary>
		public int pos=1;
        public string chip_path;
        public string thumb_small_path;
        public string thumb_large_path;
        public string graphic;
        public string size;
        public int real_hp;
        public int real_mp;
        public int max_hp;
        public int max_mp;
        public int real_barrier_hp;
        public int max_barrier_hp;
        public int hate_unit_id;

        public bool hasBarrier
        {
            get
            {
                // A barrier counts only when the master gives both a positive barrier HP and a
                // non-zero barrier kind; real_barrier_hp is not consulted.
                if (master.attribute_barrier_hp > 0 && master.attribute_barrier_kind != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
