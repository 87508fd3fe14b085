/*
 * One shop entry: item code, quantity, price and sold_at as a string.
 */
using System;
using Jalriren.Core;

namespace Jalriren.VO {
	[Serializable]
	public class ShopItemVO {
		public int item_code;
		public int quantity;
		public int price;		// 価格
		public string sold_at;	// 終了時間
	}
}
