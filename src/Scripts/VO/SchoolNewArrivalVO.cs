/*
 * Four flags, one each for quests, event quests, the enemy catalog and level-cap release quests.
 */
namespace Jalriren.VO {
    public class SchoolNewArrivalVO {
		public bool is_quest;
        public bool is_event_quest;
		public bool is_enemy_catalog;
		public bool is_release_level_cap_quest;

	}
}
