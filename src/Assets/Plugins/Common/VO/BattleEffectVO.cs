/*
 * Describes a battle effect by name, resource path and type code, where 1 is single and 2 is area.
 * Copy overwrites all three fields from another instance.
 */
using System;
using UnityEngine;

namespace Jalriren.VO
{
	[Serializable]
	public class BattleEffectVO
	{
		public string name;
		public string path;
		public int type;

		public const int EFFECT_TYPE_SINGLE = 1;
		public const int EFFECT_TYPE_AREA = 2;

		public BattleEffectVO()
		{
		}

		public void Copy(BattleEffectVO a_battleEffectVO)
		{
			name = a_battleEffectVO.name;
			path = a_battleEffectVO.path;
			type = a_battleEffectVO.type;
		}
	}
}
