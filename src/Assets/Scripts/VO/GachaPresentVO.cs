/*
 * Tracks a gacha present campaign: its reward tiers, the current summon count, the period text,
 * which tier was received and a mail flag.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalriren.VO
{
    public class GachaPresentVO
    {
        public List<GachaPresentItemVO> rewardItemVOs;
        public int current_summon_count;
        public string period_time;
        public int receive_item_num;
        public bool mail_flg;

        public int remainingTargetCount
        {
            get
            {
                // Returns the gap to the first reward, in list order, whose required count is
                // still above current_summon_count. For example, requirements 10, 30 and 50 with
                // 12 summons give 18. Once all requirements are reached, it returns 0.
                for (var i = 0; i < rewardItemVOs.Count; ++i)
                {
                    var remaining = rewardItemVOs[i].require_count - current_summon_count;
                    if (remaining > 0)
                    {
                        return remaining;
                    }
                }
                return 0;
            }
        }

        public GachaPresentItemVO receive_presentVO
        {
            get
            {
                // receive_item_num is 1-based, and only 1 to 3 map to an entry (indexes 0 to 2); 0
                // or any other value gives null.
                if (receive_item_num > 0 && receive_item_num <= 3)
                {
                    return rewardItemVOs[receive_item_num - 1];
                }
                return null;
            }
        }


    }
}
