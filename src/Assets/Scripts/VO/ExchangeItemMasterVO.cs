/*
 * Master record of one exchange: up to three required item codes with counts, a reward item with
 * its count, a scenario range, a date range and a limit. Its numbered slots line up with the
 * has_require_item_num1 to has_require_item_num3 fields of ExchangeItemVO, which are compared
 * against these counts.
 */
using System;

namespace Jalriren.VO
{
    public class ExchangeItemMasterVO
    {
        public int id;
        public int code;
        public int sort_order;
        public string npc_codes;
        public string title;
        public int require_item_code1;
        public int require_count1;
        public int require_item_code2;
        public int require_count2;
        public int require_item_code3;
        public int require_count3;
        public int reward_item_code;
        public int reward_item_count;
        public string content;
        public int from_scenario_code;
        public int to_scenario_code;
        public int exchenge_limit;
        public DateTime from_exchange_day;
        public DateTime to_exchange_day;
    }
}
