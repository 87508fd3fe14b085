/*
 * Holds one job master row; base_job_attribute_code passes job_attribute_code through
 * JobAttributeMasterVO.GetBaseCode, so 20010 gives 20010 / 10000 = 2.
 */
using System;
using System.Collections.Generic;
using Jalriren.Core;

namespace Jalriren.VO {

    [Serializable]
    public class JobMasterVO {
        public int code;
        public int exp_group;
        public int job_attribute_code;
        public int attribute_kind;
        public int kind;
        public int rarity;
        public int shikihime_code;
        public List<int> active_ability_codes;

        public int base_job_attribute_code {
            get {
                return JobAttributeMasterVO.GetBaseCode( job_attribute_code );
            }
        }
    }
}
