/*
 * Holds one gift entry. The static comparer orders raw JSON gift objects by sort_key, largest
 * first.
 */
using LitJson;

namespace Jalriren.VO {
	public class PresentVO {
		public int id;
		public string subject;
		public int attach_code;
		public int attach_num;
		public string attach_name;
		public string time_limit_words;
		public ItemVO itemVO;
        public uint sort_key;

        public static double sort_key_Descending(JsonData x, JsonData y)
        {
            // Returning 1 when x's key is smaller puts y first, so keys 9 and 4 end up ordered 9,
            // 4.
            if( (int) x["sort_key"] < (int) y["sort_key"]) {
                return 1;
            }
            if((int)x["sort_key"] > (int)y["sort_key"])
            {
                return -1;
            }
            return 0;
        }
    }
}
