/*
 * Stores one passive ability's stat bonuses and description. It also has a static table shared by
 * all instances that maps abbreviated stat labels to their full labels.
 */
using System;
using System.Collections.Generic;

namespace Jalriren.VO
{
	[Serializable]
	public class PassiveAbilityMasterVO
	{

		#region public members
		public int code;
		public int hp;
		public int mp;
		public int agility;
		public int mind;
		/// <summary>
		/// Stored exactly as received; nothing in this class applies variantList to it.
		/// </summary>
		public string description;
		/** @constant variantList */
		public static Dictionary<string,string> variantList = new Dictionary<string, string>() {
			{ "物攻+", "物理攻撃力+" },
			{ "物防+", "物理防御力+" },
			{ "魔攻+", "魔法攻撃力+" },
			{ "魔防+", "魔法防御力+" },
			{ "火魔攻+", "火魔法攻撃力+" },
			{ "火魔防+", "火魔法防御力+" },
			{ "水魔攻+", "水魔法攻撃力+" },
			{ "水魔防+", "水魔法防御力+" },
			{ "風魔攻+", "風魔法攻撃力+" },
			{ "風魔防+", "風魔法防御力+" },
			{ "光魔攻+", "光魔法攻撃力+" },
			{ "光魔防+", "光魔法防御力+" },
			{ "闇魔攻+", "闇魔法攻撃力+" },
			{ "闇魔防+", "闇魔法防御力+" },
		};
		#endregion
	}
}
