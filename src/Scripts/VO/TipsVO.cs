using System;
using Jalriren.Core.AssetBundle;

namespace Jalriren.VO {
	[Serializable]
	public class TipsVO {
		public enum TipsKind{
			Default = 0,	// ふつうのTips
			Shikihime = 1,	// ユニットTips
		}
        public int id;
		public int code;
		public int kind;
		public string title;
		public string content;
		public string image_name;

        public string image_path {
            get {
                return string.IsNullOrEmpty(image_name) ? string.Empty : AssetBundlePaths.tips_path + image_name;
            }
        }
	}
}
