namespace Jalriren.Battle.Unit
{
	//=========================================================
	// アビリティの対象(ActiveAbilityVO.target_kind の値)
	public enum AbilityTargetType
	{
		/// <summary>
		/// target_kind holds these as plain ints compared through casts, so renumbering changes
		/// which abilities match.
		/// </summary>
		ALLY_ONE = 1,						// 味方単体
		ALLY_MY_PARTY_TARGET = 2,			// 自パーティ
		ALLY_ALL_TARGET = 3,				// 味方全体
		ALLY_SELF_TARGET = 4,				// 自分
		DEAD_ALLY_ALL_TARGET = 6,			// 戦闘不能の味方単体
		DEAD_ALLY_ALL_TARGET_ACTIVE = 7,	// 戦闘不能を含む味方全体
		ENEMY_ONE = 10,						// 敵単体
		ENEMY_ALL_TARGET = 11,				// 敵全体
	}
}
