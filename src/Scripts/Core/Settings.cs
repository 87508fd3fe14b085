/*
 * Saved sound settings. Volumes is Serializable so JsonUtility stores it nested; by default all
 * volumes are 1 and nothing is muted.
 */
using System;

namespace Jalriren.Core
{
	/// <summary>サウンド設定（音量とミュート）</summary>
	public class Settings : SavableSingleton<Settings> {
		[Serializable]
		public class Volumes {
			public float bgm = 1f;
			public float se = 1f;
			public float voice = 1f;
			public bool isMuteBGM;
			public bool isMuteSE;
			public bool isMuteVoice;
		}

		public Volumes volumes = new Volumes();
	}
}
