/*
 * Holds flags and counts that signal new content: mail, friend offers, notices, quests, the enemy
 * catalog and event quests.
 */
using UnityEngine;

namespace Jalriren.VO
{
	public class NewArrivalVO {

		#region public members
		public bool is_travel;
		public int mail_count;
		public int friend_offerd_count;
		public System.DateTime new_notice_time;
		public bool is_quest;
		public bool is_enemy_catalog;
		public bool is_event_quest;
		public bool is_event_quest_open;
		public string event_quest_term;
		#endregion
	}
}
