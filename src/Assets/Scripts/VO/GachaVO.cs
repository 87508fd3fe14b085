/*
 * The player's state for one gacha: its counts, the time of the last free draw and the stopper
 * counters. The master is fetched from MasterVO.Instance.GachaMasterDic by gacha_code and then
 * cached.
 */
using System;
using UnityEngine;
using LitJson;

namespace Jalriren.VO
{
    public class GachaVO
    {
        public int gacha_code;
        public int count;
        public int step_count;
        public int free_count;
        public DateTime last_free_at;
        public int stopper_step_count;
        public int stopper_repeat_count;

        private GachaMasterVO _master;

        public TimeSpan remainingTime
        {
            get
            {
                TimeSpan diff = DateTime.Now - last_free_at;
                // The wait is 600 seconds minus the whole seconds elapsed since last_free_at; for
                // example, 125.7 s elapsed leaves 475 s. Any negative result is clamped to zero.
                TimeSpan waitTime = TimeSpan.FromSeconds(GachaMasterVO.FREE_GACHA_INTERVAL * 60 - Math.Floor(diff.TotalSeconds));
                return waitTime.TotalSeconds > 0.0 ? waitTime : TimeSpan.Zero;
            }
        }

        public GachaMasterVO master
        {
            get
            {
                // Cached after the first read, so changing gacha_code later keeps the old master.
                return _master ?? (_master = MasterVO.Instance.GachaMasterDic[gacha_code]);
            }
        }

        public bool isOpen
        {
            get
            {
                // A max_count of 0 means no count limit. A step gacha closes only once step_count
                // exceeds max_step_count: with 5 steps, a step_count of 5 is still open and 6 is
                // not. The master's dates are not checked here.
                if (master.max_count != 0 && count >= master.max_count)
                {
                    return false;
                }
                if (master.stepable && step_count > master.max_step_count)
                {
                    return false;
                }
                return true;
            }
        }
    }
}
