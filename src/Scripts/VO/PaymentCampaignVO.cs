/*
 * Describes a payment campaign banner. IsOpen parses view_limit_to on every read and reports
 * whether that moment has not yet passed in local time; view_limit_from is not consulted.
 */
using System;
using UniLinq;

namespace Jalriren.VO {
	[Serializable]
	public class PaymentCampaignVO {
		public string view_limit_from;	// 表示期間(開始)
		public string view_limit_to;	// 表示期間(終了)
		public int required_price;	// 表示に必要な課金額
		public string banner_path; // バナー画像
		public string information_url; // 説明URL

		public bool IsOpen {
			get {
				bool is_open = false;

				// Expects "year/month/day hour:minute" with one space between the parts, and
				// seconds are set to 0; a string missing either part or holding non-numeric fields
				// throws.
				string[] limit_to_ymd = view_limit_to.Split(' ');
				int[] end_ary = limit_to_ymd[0].Split('/').Select(int.Parse).ToArray();
				int[] times = limit_to_ymd[1].Split(':').Select(int.Parse).ToArray();
				DateTime end_date = new DateTime(end_ary[0], end_ary[1], end_ary[2], times[0], times[1], 0);
				double diff = end_date.Subtract(DateTime.Now).TotalMilliseconds;
				
				if (diff >= 0) {
					is_open = true;
				}
				return is_open;
			}
		}		
	}
}
