/*
 * Attack describes one attack of an enemy unit: its power and range, the name of its battle
 * effect, chance and duration values for poison, stun, stink, silence, knockback, bind and weaken,
 * and its stance settings. EnemyUnitMasterVO.BuildEnemyUnitVO uses effect_name as the key into the
 * battle effect dictionary.
 */
using UnityEngine;
using LitJson;

namespace Jalriren.VO
{
    [System.Serializable]
    public class Attack
    {
        public string name;
        public string kind;
        public int kind_i;
        public int power;
        public int range;
        public string effect_name;
        public int poison_ratio;
        public int poison_damage;
        public int poison_duration_sec;
        public int poison_dot_per_sec;
        public int stun_ratio;
        public int stun_duration_sec;
        public int stink_ratio;
        public int stink_duration_sec;
        public int silence_ratio;
        public int silence_duration_sec;
        public int knockback_ratio;
        public int bind_ratio;
        public int bind_duration_sec;
        public int weaken_ratio;
        public int weaken_duration_sec;

        public bool stance_ai;
        public int stance_sec;
        public bool stance_stunable;
        public string stance_prepare_name;

    }
}
