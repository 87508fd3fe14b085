/*
 * Carries one battle's outcome: the win flag, AP, area progress, rewards, achievement, total time,
 * tower chest and mission reward item.
 */
namespace Jalriren.VO
{
	public class BattleResultVO
	{
		public int ap;
		public bool won;
		public AreaVO areaVO;
		public BattleRewardVO reward;
		public AchievementVO achievementVO;
		public int total_time;
		public TowerChestVO tower_chest;
		public ItemVO mission_reward_item;
	}
}
