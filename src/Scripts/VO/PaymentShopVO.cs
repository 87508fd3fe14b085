/*
 * Plain record for one purchasable shop product: a store product id per platform, the price, the
 * charged and free points granted, purchase limits and any bundled items.
 */
using System;
using System.Collections.Generic;

namespace Jalriren.VO {

	public class PaymentShopVO {
		public const int PAYMENT_METHODS_MONEY = 1;
		public const int PAYMENT_METHODS_POINT = 3;
        public const int PAYMENT_METHODS_CURRENCY_POINT = 4;

        public int id;
		public int code;
		public string android_product_id;
		public string apple_product_id;
		public string name;
		public int price;
		public int add_charge_point;
		public int add_free_point;
		public int maximum_count;
		public int current_count;
		public DateTime end_at;
		public bool campaign;
        public List<ItemVO> pack_items;
    }
}
