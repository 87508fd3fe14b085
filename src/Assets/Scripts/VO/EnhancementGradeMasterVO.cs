/*
 * Maps an enhancement level to a grade and a maximum key ring count; SOUL_GRADE_COLOR numbers its
 * colours from WHITE = 0 to RAINBOW = 5, with NONE = 6.
 */
using UnityEngine;

namespace Jalriren.VO
{
	[System.Serializable]
    public class EnhancementGradeMasterVO
    {
        public enum SOUL_GRADE_COLOR
        {
            WHITE = 0,
            BRONZE,
            SILVER,
            GOLD,
            PURPLE,
            RAINBOW,
            NONE,
        }

        public int level;
        public int grade;
        public int max_key_ring_count;

    }
}
