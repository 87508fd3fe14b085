/*
 * Master record of a gacha: display names, currency kind and prices, free count, schedule strings,
 * and step and stopper limits. The schedule strings are parsed on every read into open_at and
 * closed_at, which isOpen and remaining_days compare with the local clock. The constants name the
 * currency kinds and give the free-gacha interval in minutes, which GachaVO uses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Jalriren.VO
{
    [System.Serializable]
    public class GachaMasterVO
    {
        public int id;
        public int code;
        public string name;
        public string image_name;
        public string recommend_image_name;
        public string information_path;
        public int currency_kind;
        public int price;
        public int ten_shot_price;
        public int free_count;
        public string description;
        public string open_at_str;
        public string closed_at_str;
        public int max_count;
        public int max_step_count;
        public int stopper_step_count;
        public int stopper_repeat_count;
        public List<int> recommended_item_codes;

        public DateTime open_at {
            get {
                // A null or empty string means open since DateTime.MinValue. Any other string goes
                // through DateTime.Parse with the current culture and throws FormatException if it
                // cannot be read.
                if (string.IsNullOrEmpty(open_at_str))
                {
                    return System.DateTime.MinValue;
                }
                return DateTime.Parse(open_at_str);
        
            }
        }

        public DateTime closed_at {
            get {
                // A null or empty string means no end, reported as DateTime.MaxValue, which
                // remaining_days checks for.
                if (string.IsNullOrEmpty(closed_at_str))
                {
                    return System.DateTime.MaxValue;
                }
                return DateTime.Parse(closed_at_str);
            }
        }

        public bool stepable
        {
            get
            {
                // Only more than one step makes a step gacha; values of 0 and 1 do not.
                return max_step_count > 1;
            }
        }

        public bool isOpen
        {
            get
            {
                var now = DateTime.Now;
                // Both ends of the range are inclusive, and the comparison uses DateTime.Now,
                // which is local time.
                return open_at <= now && now <= closed_at;
            }
        }

        public int remaining_days
        {
            get
            {
                if (closed_at == DateTime.MaxValue)
                {
                    // -1 means there is no closing time. Otherwise the days left are rounded up:
                    // 1.2 days gives 2. After closing, -0.5 days gives 0 and -1.5 gives -1.
                    return -1;
                }
                return (int)Math.Ceiling((closed_at - DateTime.Now).TotalDays);
            }
        }

        public bool isFree
        {
            get
            {
                return free_count > 0;
            }
        }

        public string bannerURL
        {
            get
            {
                // The address is built from image_name with ".png" appended; pickupURL does the
                // same with recommend_image_name.
                return "https://cdn.example/gacha/" + image_name + ".png";
            }
        }

        public string pickupURL
        {
            get
            {
                return "https://cdn.example/pickup/" + recommend_image_name + ".png";
            }
        }

        public const int CURRENCY_MONEY = 1; //御魂石ガチャ
        public const int CURRENCY_POWER = 2; //気位ガチャ
        public const int CURRENCY_SOUL = 3; //御魂ガチャ
        /// <summary>
        /// FREE_GACHA_INTERVAL is in minutes; GachaVO.remainingTime multiplies it by 60.
        /// </summary>
        public const int FREE_GACHA_INTERVAL = 10;
        public const int GARDEN_OBJECT_GACHA_CODE = 6;
        public const int TUTORIAL_GACHA_CODE = 7;
    }
}
