/*
 * A tip or topic entry whose kind holds Kind.Tips (0) or Kind.DailyTopics (1); TipsKind is a
 * separate enum that also uses 0 and 1.
 */
using System;
using Jalriren.Core.AssetBundle;

namespace Jalriren.VO {
	[Serializable]
	public class TipsVO {
		public enum TipsKind{
			Default = 0,	// ふつうのTips
			Shikihime = 1,	// ユニットTips
		}
		/// <summary>kind の値（Tips：文字のTips＝GameDefine.TIPS_TYPE.TEXT、DailyTopics：画像だけのお知らせ）</summary>
		public static class Kind {
			public const int Tips = 0;
			public const int DailyTopics = 1;
		}
        public int id;
		public int code;
		public int kind;
		public string title;
		public string content;
		public string image_name;

        public string image_path {
            get {
                // A null or empty image name gives an empty path rather than the folder prefix
                // alone.
                return string.IsNullOrEmpty(image_name) ? string.Empty : AssetBundlePaths.tips_path + image_name;
            }
        }
	}
}
