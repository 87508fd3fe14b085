/*
 * Keeps the device uuid, SNS tokens and the time notices were last seen as a saved singleton; the
 * time is stored as ticks, and recording it saves at once and refreshes the home notice badge.
 */
using System;

namespace Jalriren.Core
{
	/// <summary>ログインに使う端末のuuidとSNSトークン、お知らせの既読時刻</summary>
	public class LoginID : SavableSingleton<LoginID> {
		public string uuid = string.Empty;
		public string facebookToken;
		public string twitterToken;
		public long lastSeenInformationTicks;	// JsonUtility は DateTime を保存しないので Ticks で持つ

		public DateTime lastSeenInformationAt {
			// Zero ticks, the default, gives DateTime.MinValue.
			get { return new DateTime(lastSeenInformationTicks); }
			set { lastSeenInformationTicks = value.Ticks; }
		}

		public bool CanLogin() {
			return !string.IsNullOrEmpty(uuid);
		}

		/// <summary>お知らせを見た時刻を記録し、お知らせバッジを更新する</summary>
		public void TouchLastSeenInformationAt() {
			lastSeenInformationAt = DateTime.Now;
			Save();
			// When badgeVO is null, the badge update is skipped.
			if (App.core.badgeVO != null) App.core.badgeVO.UpdateHomeInformation();
		}
	}
}
