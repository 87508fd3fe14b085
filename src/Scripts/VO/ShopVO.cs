/*
 * Holds the list of items offered by a shop.
 */
using System.Collections.Generic;

namespace Jalriren.VO {
	public class ShopVO {
		public List<ItemVO> itemVOs = new List<ItemVO>();
	}
}
