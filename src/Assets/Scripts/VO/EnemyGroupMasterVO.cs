/*
 * Describes an enemy group from the master data: its level, experience, money, music path, timing
 * values, enemy unit codes and DropItem entries. FindBgmPath looks a group up by code in
 * App.core.enemyGroupMasterVOs. Each DropItem resolves its item master lazily from
 * App.core.itemMasters.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using Jalriren.Core;
using Jalriren.Util;

namespace Jalriren.VO
{
    [System.Serializable]
    public class EnemyGroupMasterVO
    {
        public int id;
        public int code;
        public int level;
        public int exp;
        public int money;
        public string bgm_path;
        public List<DropItem> drop_item_array;
        public int base_speed_msec;
        public int base_agility;
        public int diff_agility_msec;
        public int cap_speed_msec;
        public int init_delay_msec;
        public List<int> enemy_unit_codes;

        /// <summary>
        /// Returns null instead of throwing when the code is unknown and logs the miss at INFO
        /// level, so callers must handle a null path.
        /// </summary>
        public static string FindBgmPath(int enemyGroupCode)
        {
            EnemyGroupMasterVO vo;
            if (App.core.enemyGroupMasterVOs.TryGetValue(enemyGroupCode, out vo))
            {
                return vo.bgm_path;
            }
            Utils.Log("[areaProxy.FindBgmPath] not found EnemyGroupMasterVO, code:" + enemyGroupCode, Utils.LogLevel.INFO);
            return null;
        }
    }

    [System.Serializable]
    public class DropItem
    {
        public int id;
        public int enemy_group_code;
        public int item_code;
        public int drop_type; //作品出現 drop_type:1 / alldrop drop_type:2
        public int drop_index;
        public int drop_num;
        public int drop_ratio;
        public bool first_drop_flg;
        public int wday_type;

        ItemMasterVO _master;
        public ItemMasterVO master
        {
            get
            {
                // The lookup result is kept after the first read, so changing item_code later does
                // not refresh it. A null result is not kept, and the next read looks it up again.
                if (_master == null)
                {
                    _master = App.core.itemMasters[item_code];
                }
                return _master;
            }
        }

    }
}
