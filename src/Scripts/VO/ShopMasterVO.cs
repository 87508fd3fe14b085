/*
 * Master record for a shop, holding its categories, update times and icon name.
 */
using System;
using System.Collections.Generic;
using Jalriren.Core;
using System.Linq;

namespace Jalriren.VO {
	[Serializable]
	public class ShopMasterVO {
		public const int SHOP_MONEY_CODE = 2;

		public int code;
		public string name;
		public string icon_name;
		public List<string> update_times;
		public int position;
		public List<ShopCategoryMasterVO> categories;

		private ShopCategoryMasterVO _firstCategory;
		public ShopCategoryMasterVO firstCategory {
			get {
				// Caches categories.First() on the first read; an empty list throws, and later
				// changes to categories are not picked up.
				return _firstCategory = _firstCategory ?? categories.First();
			}
		}

		public string asset_bundle_icon_path {
			get {
                return Core.AssetBundle.AssetBundlePaths.shop_icon_path + icon_name;
            }
		}
	}
}
