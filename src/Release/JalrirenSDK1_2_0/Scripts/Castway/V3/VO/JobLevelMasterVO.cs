/*
 * Holds one job level row: experience group, level and experience to next level.
 */
using System;

namespace Jalriren.VO {

    [Serializable]
    public class JobLevelMasterVO {
        public int code;
        public int exp_group;
        public int level;
        public int next_exp;
    }
}
