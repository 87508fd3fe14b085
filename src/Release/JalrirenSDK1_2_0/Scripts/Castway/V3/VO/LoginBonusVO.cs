/*
 * Holds a list of daily login bonus entries, the current day and a settable flag telling whether
 * the bonus can be received now.
 */
using System;
using System.Collections.Generic;
using Jalriren.Core;

namespace Jalriren.VO {
    [Serializable]
    public class LoginBonusVO {
        public const int MAX_DAYS = 7;
        public List<LoginBonusItemVO> bonus_list = new List<LoginBonusItemVO>();
        public int day;

        private bool _canReceive;
        public bool canReceive {
            get;set;
        }
    }
}
