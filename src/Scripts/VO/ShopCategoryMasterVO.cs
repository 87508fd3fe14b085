/*
 * Master record for a shop category, with code constants. It resolves its currency item master,
 * the category for a given code and the shop that lists it.
 */
using System;
using System.Collections.Generic;
using Jalriren.Core;
using UniLinq;

namespace Jalriren.VO {
	[Serializable]
	public class ShopCategoryMasterVO {
		public const int CATEGORY_POWER_CODE = 101;
        public const int CATEGORY_MONEY_CODE = 201;
        public const int CATEGORY_RAID_POINT_CODE = 971;
        public const int CATEGORY_KEYRING_POINT_CODE = 981;
        public const int CATEGORY_SOUL_POINT_CODE = 991;

        public int code;
		public string name;
		public string icon_name;
		public int currency_item_code;

		private ItemMasterVO _currencyItemMaster;
		public ItemMasterVO currencyItemMaster {
			get {
				// Caches the lookup once it returns non-null; a null result is looked up again on
				// the next read.
				return _currencyItemMaster = _currencyItemMaster ?? App.core.itemMasters[currency_item_code];
			}
		}

		public static ShopCategoryMasterVO FindByCode(int code) {
			List<ShopMasterVO> list = MasterVO.Instance.ShopMasterVOs;
			// Flattens every shop's categories and returns the first one with the code, or null.
			var _result = list.SelectMany(a => a.categories);
			return _result.FirstOrDefault(a => a.code == code);
		}

		public ShopMasterVO FindShopMaster() {
			// Contains matches only this exact instance because Equals is not overridden; with no
			// match, the default pair's Value is null.
			return App.core.shopMasterDic.FirstOrDefault(x => x.Value.categories.Contains(this)).Value;
		}
		
		public string asset_bundle_icon_path {
			get {
				return Core.AssetBundle.AssetBundlePaths.shop_icon_path + icon_name;
			}
		}
	}
}
