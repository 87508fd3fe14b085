/*
 * Holds badge counts and flags for the navigation and home screens, and pairs each one with a
 * ReactiveProperty that carries the same value to subscribers. The constructor creates every
 * property before registering with BadgeManager. UpdateBy copies only the keys present in a JSON
 * payload. UpdateHomeInformation decides whether unseen information exists by comparing a stored
 * update time with the last-seen time.
 */
using UnityEngine;
using System;
using System.Linq;
using LitJson;
using UniLinq;
using Jalriren.Util;
using Jalriren.Battle;
using Jalriren.Core;
using UniRx;
using Scenes.Shared;

namespace Jalriren.VO
{
	public class BadgeVO
	{
		public bool nav_unit;
		public int nav_quest;
		public int nav_gacha;
		public int home_present;
		public int home_tower;

		public ReactiveProperty<bool> nav_unit_property;
		public ReactiveProperty<int> nav_quest_property;
		public ReactiveProperty<int> nav_gacha_property;
		public ReactiveProperty<int> home_present_property;
		public ReactiveProperty<int> home_tower_property;

		public bool home_information;
		public ReactiveProperty<bool> home_information_property;
		private DateTime _lastUpdatedInformationAt;

		public BadgeVO() {
			SetProperties();
		}

		private void SetProperties() {
			nav_unit_property = new ReactiveProperty<bool>(nav_unit);
			nav_quest_property = new ReactiveProperty<int>(nav_quest);
			nav_gacha_property = new ReactiveProperty<int>(nav_gacha);
			home_present_property = new ReactiveProperty<int>(home_present);
			home_tower_property = new ReactiveProperty<int>(home_tower);

			home_information_property = new ReactiveProperty<bool>(home_information);

			// Placed last so that every property is already created when this instance is handed
			// over.
			BadgeManager.Instance.SetSubscribes(this);
		}

		/// <summary>
		/// A key that is missing leaves both the field and its property unchanged, so a partial
		/// payload updates only what it names. home_information is never read from JSON here. In
		/// each chained assignment the field is set first and the property then gets the same
		/// value.
		/// </summary>
		public void UpdateBy(JsonData json) {
			var keys = json.Keys;

			if (keys.Contains("nav_unit")) {
				nav_unit_property.Value = nav_unit = (bool)json["nav_unit"];
			}
			if (keys.Contains("nav_quest")) {
				nav_quest_property.Value = nav_quest = (int)json["nav_quest"];
			}
			if (keys.Contains("nav_gacha")) {
				nav_gacha_property.Value = nav_gacha = (int)json["nav_gacha"];
			}
			if (keys.Contains("home_present")) {
				home_present_property.Value = home_present = (int)json["home_present"];
			}
			if (keys.Contains("home_tower")) {
				home_tower_property.Value = home_tower = (int)json["home_tower"];
			}
		}

		/// <summary>
		/// The stored update time is set only once, by the first call that finds it still default;
		/// arguments in later calls are ignored. Information counts as unseen when nothing has ever
		/// been seen or the last view came before the stored time. For example, seen at 10:00 and
		/// updated at 11:00 gives true.
		/// </summary>
		public void UpdateHomeInformation(DateTime lastUpdatedInformationAt = default(DateTime)) {
			if (_lastUpdatedInformationAt == default(DateTime)) {
				_lastUpdatedInformationAt = lastUpdatedInformationAt;
			}
			var lastSeenInformationAt = SavableSingleton<LoginID>.Instance.lastSeenInformationAt;
			bool exist = (lastSeenInformationAt == default(DateTime));
			exist |= (lastSeenInformationAt < _lastUpdatedInformationAt);
			home_information_property.Value = home_information = exist;
		}
	}
}
