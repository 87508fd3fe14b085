/*
 * Master record for a stamp. asset_path joins the stamp bundle folder with name, so name is also
 * the asset file name.
 */
using System;
using Jalriren.Core;
using System.Collections.Generic;

namespace Jalriren.VO {
	[Serializable]
	public class StampMasterVO {
		
		public int id;
		public string name; //スタンプ名
		public int position; //並び順
		public string display_name; //スタンプ表示名
		public List<int> categoris; //スタンプカテゴリ

		public string asset_path {
			get {
				return Core.AssetBundle.AssetBundlePaths.stamp_path + name;
			}
		}
	}
}
