/*
 * Describes one enemy entry placed at a row and column. It holds its KIND as an int, the enemy
 * unit shown and the AP it requires. For each of five difficulties it gives an enemy group code
 * and a required rank. drop_items starts as an empty list rather than null.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalriren.Core;

namespace Jalriren.VO
{
    public class EnemyPopVO
    {
        public enum KIND
        {
            TODAY = 1,  //高難度クエスト
            NORMAL = 2, //通常エネミーPOP
            EVENT = 3   //イベントエネミーPOP
        };

        public enum Difficulty
        {
            /// <summary>
            /// Numbering starts at 1, so EASY to SUPER_DIFFICULT are 1 to 5, in the same order as
            /// the easy_ to super_hard_ field pairs below.
            /// </summary>
            EASY = 1, //かんたん
            NORMAL, //ふつう
            DIFFICULT, //むずかしい
            VERY_DIFFICULT, //とてもむずかしい
            SUPER_DIFFICULT
        }

        public int kind;
        public int code;
        public int enemy_unit_code;
        public int required_ap;
        public int row;
        public int column;
        public string description;
        public bool playable;
        public int job_kind;
        public int easy_enemy_group_code;
        public int normal_enemy_group_code;
        public int hard_enemy_group_code;
        public int very_hard_enemy_group_code;
        public int super_hard_enemy_group_code;
        public int easy_required_rank;
        public int normal_required_rank;
        public int hard_required_rank;
        public int very_hard_required_rank;
        public int super_hard_required_rank;
        public List<ItemVO> drop_items = new List<ItemVO>();

        public ItemVO require_item;
        public ItemVO require_upper_item;

        public bool is_quest_target;
        public bool is_event;

        public EnemyUnitMasterVO enemyUnitMaster
        {
            get
            {
                // The unit master is looked up again on every read; nothing is cached here.
                return App.core.enemyUnitMasterDic[enemy_unit_code];
            }
        }
    }
}
