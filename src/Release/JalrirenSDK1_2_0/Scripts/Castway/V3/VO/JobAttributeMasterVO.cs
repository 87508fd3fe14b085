/*
 * Holds one job attribute master row and derives a base code by integer division, e.g.
 * GetBaseCode(1230045) is 1230045 / 10000 = 123.
 */
using System;

namespace Jalriren.VO {

    [Serializable]
    public class JobAttributeMasterVO {
        public int id;
        public int code;
        public int job_code;
        public int level;
        public int power;

        public StatusVO statusVO = new StatusVO();

        public static int GetBaseCode( int job_attribute_code ) {
            return job_attribute_code / 10000;
        }
    }
}
