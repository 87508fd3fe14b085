/*
 * Combines display data for an exchange with how many of each required item the player holds. From
 * these and its ExchangeItemMasterVO it derives whether an exchange is possible and how many times
 * it can be made. Both derived properties read exchangeItemMasterVO, so it must be set before
 * either is used.
 */
using System;

namespace Jalriren.VO
{
    public class ExchangeItemVO
    {
        public string exchange_require_item_name1;
        public string exchange_require_item_icon_path1;
        public int exchange_require_item_rarity1;
        public string exchange_require_item_name2;
        public string exchange_require_item_icon_path2;
        public int exchange_require_item_rarity2;
        public string exchange_require_item_name3;
        public string exchange_require_item_icon_path3;
        public string exchange_reward_item_name;
        public string exchange_reward_item_icon_path;
        public int exchange_require_item_rarity;
        public int exchange_reward_item_rarity;
        public int has_require_item_num1;
        public int has_require_item_num2;
        public int has_require_item_num3;
        public int has_reward_item_num;
        public int reward_item_limit_quantity;
        public int exchenge_limit_num;
        public ExchangeItemMasterVO exchangeItemMasterVO;

        public bool achived
        {
            get
            {
                // A slot whose required count is 0 is always met, since any held count of 0 or
                // more satisfies it.
                return has_require_item_num1 >= exchangeItemMasterVO.require_count1
                    && has_require_item_num2 >= exchangeItemMasterVO.require_count2
                    && has_require_item_num3 >= exchangeItemMasterVO.require_count3;
            }
        }

        public int tradeAvailableNum
        {
            get
            {
                // Holding none of any of the three items gives 0 at once.
                if (has_require_item_num1 <= 0 && has_require_item_num2 <= 0 && has_require_item_num3 <= 0)
                {
                    return 0;
                }
                // int.MaxValue means no bound has been found yet. Each slot with a positive
                // requirement lowers it to the held count divided by the required count, rounded
                // down. For example, requirements 2, 5 and 0 with 7, 12 and 4 held give min(3, 2)
                // = 2.
                var available = int.MaxValue;
                if (exchangeItemMasterVO.require_count1 > 0)
                {
                    available = Math.Min(available, has_require_item_num1 / exchangeItemMasterVO.require_count1);
                }
                if (exchangeItemMasterVO.require_count2 > 0)
                {
                    available = Math.Min(available, has_require_item_num2 / exchangeItemMasterVO.require_count2);
                }
                if (exchangeItemMasterVO.require_count3 > 0)
                {
                    available = Math.Min(available, has_require_item_num3 / exchangeItemMasterVO.require_count3);
                }
                // If no slot has a positive requirement, the starting value remains and the result
                // becomes 0.
                if (available == int.MaxValue)
                {
                    available = 0;
                }
                // A positive master exchenge_limit caps the result at exchenge_limit_num; in the
                // example above, exchenge_limit_num 1 turns 2 into 1.
                if (exchangeItemMasterVO.exchenge_limit > 0 && exchenge_limit_num < available)
                {
                    available = exchenge_limit_num;
                }
                return available;
            }
        }
    }
}
