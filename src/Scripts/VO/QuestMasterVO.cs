/*
 * Master record for a quest, with category constants. The string start and end times are converted
 * to DateTime each time they are read.
 */
using System;

namespace Jalriren.VO {
	[Serializable]
	public class QuestMasterVO {
		public const int DAILY_CATEGORY = 0;
		public const int WEEKIL_CATEGORY = 1;
		public const int TOTAL_CATEGORY = 2;
		public const int EVENT_CATEGORY = 3;

		public int code;
		public string name;
		public int category;
		public int position;
		public int kind;
		public int kind_code;
		public int kind_amount;
		public int reward_item_code;
		public int reward_item_amount;
		public string beginning_at;
		public string end_at;

        /// <summary>
        /// 開始日時
        /// </summary>
        /// <value>Beginning at date time.</value>
        public DateTime beginning_at_dateTime {
			get {
				// A null or empty start becomes DateTime.MinValue, so the quest counts as already
				// begun; parsing follows the current culture.
				return !String.IsNullOrEmpty(beginning_at) ? DateTime.Parse(beginning_at) : DateTime.MinValue; 
			}
		}

		/// <summary>
		/// クエスト終了日時
		/// </summary>
		/// <value>The end at date time.</value>
		public DateTime end_at_dateTime {
			get {
				// A null or empty end becomes DateTime.MaxValue, so the quest never expires by
				// time.
				return !String.IsNullOrEmpty(end_at) ? DateTime.Parse(end_at) : DateTime.MaxValue; 
			}
		}
	}
}
