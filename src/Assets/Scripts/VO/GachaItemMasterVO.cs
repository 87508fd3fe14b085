/*
 * One weighted entry of a gacha step: an item code and quantity, a weight and a pickup flag, with
 * lookups of the related item, shikihime and key ring masters.
 */
using UnityEngine;
using Jalriren.Core;

namespace Jalriren.VO
{
    public class GachaItemMasterVO
    {
		public int item_code;
		public int quantity;
		public int weight;
		public bool pickup;

		public ItemMasterVO item_master
		{
			get
			{
				// Looked up from App.core.itemMasters on every read and never cached, so each
				// property below repeats this lookup.
				return App.core.itemMasters[item_code];
			}
		}

		public ShikihimeMasterVO shikihime_master
		{
			get
			{
				// Only a KATAGAMI item resolves a shikihime master, through its kind_code, and
				// only when that key exists; in every other case the result is null.
				if (item_master != null && item_master.kind == (int)ItemMasterVO.ITEM_KIND.KATAGAMI)
				{
					if (App.core.shikihimeMasters.ContainsKey(item_master.kind_code))
					{
						return App.core.shikihimeMasters[item_master.kind_code];
					}
				}
				return null;
			}
		}

		public KeyRingMasterVO key_ring_master
		{
			get
			{
				// This is the opposite case: any non-KATAGAMI item whose kind_code is a key of
				// keyRingMasterDic.
				if (item_master != null && item_master.kind != (int)ItemMasterVO.ITEM_KIND.KATAGAMI)
				{
					if (App.core.keyRingMasterDic.ContainsKey(item_master.kind_code))
					{
						return App.core.keyRingMasterDic[item_master.kind_code];
					}
				}
				return null;
			}
		}

		public int rarity
		{
			get
			{
				var ret = 1;
				// Rarity falls back in order: shikihime first rarity, then key ring rarity, then 3
				// for any other item, then 1. Any result of 0 or below is raised to 1.
				if (shikihime_master != null) ret = shikihime_master.first_rarity;
				else if (key_ring_master != null) ret = key_ring_master.rarity;
				else if (item_master != null) ret = 3; //要素石ガチャ想定
				if (ret <= 0) ret = 1;
				return ret;
			}
		}
    }
}
