/*
 * Keeps one BadgeData per badge type in step with reactive properties on a BadgeVO. Any value
 * other than the type's default shows the badge, and the default hides it. BadgeModule instances
 * register themselves and receive the current data at once and again on every later change. The
 * singleton is found by searching the App object for a child named BadgeManager.
 */
using Jalriren.Core;
using Jalriren.VO;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace Scenes.Shared
{
	public class BadgeData
	{
		public BadgeModule badgeModule;
		public float alpha;
		public Sprite icon;
		public int num;
	}

	public class BadgeManager : MonoBehaviour
	{
		public enum BadgeType
		{
			UNIT,
			GACHA,
			QUEST,
			PRESENT,
			TOWER,
			INFORMATION,
		}

		public Sprite _icon_new;
		public Sprite _icon_red;

		private BadgeVO _badgeVO;
		
		private Dictionary<BadgeType, BadgeData> _badgeDataDic = new Dictionary<BadgeType, BadgeData>();
		
		private static BadgeManager _instance;

		public static BadgeManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = App.Instance.gameObject.FindDeep("BadgeManager", true).GetComponent<BadgeManager>();
				}
				return _instance;
			}
		}
		
		void Awake ()
		{
			// Creates an entry for every badge type up front, so later lookups by type find one.
			foreach (BadgeType badgeType in Enum.GetValues(typeof(BadgeType)))
			{
				_badgeDataDic.Add(badgeType, new BadgeData());
			}
		}

		public void SetSubscribes(BadgeVO badgeVO)
		{
			_badgeVO = badgeVO;
			Subscribe(BadgeType.UNIT, _badgeVO.nav_unit_property, _icon_new);
			Subscribe(BadgeType.GACHA, _badgeVO.nav_gacha_property, _icon_new);
			Subscribe(BadgeType.QUEST, _badgeVO.nav_quest_property, _icon_red);
			Subscribe(BadgeType.PRESENT, _badgeVO.home_present_property, _icon_red);
			Subscribe(BadgeType.TOWER, _badgeVO.home_tower_property, _icon_red);
			Subscribe(BadgeType.INFORMATION, _badgeVO.home_information_property, _icon_new);
		}

		private void IconSet(bool isDisp, BadgeType badgeType, int num = 0)
		{
			if (isDisp)
			{
				_badgeDataDic[badgeType].alpha = 1.0f;
				// A zero count leaves the previous number in place.
				if (num != 0) _badgeDataDic[badgeType].num = num;
			}
			else
			{
				_badgeDataDic[badgeType].alpha = 0f;
			}

			if (_badgeDataDic[badgeType].badgeModule != null)
			{
				_badgeDataDic[badgeType].badgeModule.SetManagerData(_badgeDataDic[badgeType]);
			}
		}

		private void Subscribe<T>(BadgeType badgeType, ReactiveProperty<T> property, Sprite sprite)
		{
			_badgeDataDic[badgeType].icon = sprite;
			bool isDisp = !EqualityComparer<T>.Default.Equals(property.Value, default(T));
			if (!isDisp) _badgeDataDic[badgeType].alpha = 0f;

			property.Subscribe(x =>
				{
					bool isDisp2 = !EqualityComparer<T>.Default.Equals(x, default(T));
					
					// Only red-icon badges over int properties pass a count. For example, a QUEST
					// value of 4 shows "4", while new-icon badges never set a number.
					if (x is int && sprite == _icon_red) {
						int count = (int)(object)x;
	 					IconSet(isDisp2, badgeType, count);
					}
					else {
					 	IconSet(isDisp2, badgeType);
					}
				});
		}

		public void SetBadgeModule(BadgeModule badgeModule)
		{
			_badgeDataDic[badgeModule._badgeType].badgeModule = badgeModule;
			badgeModule.SetManagerData(_badgeDataDic[badgeModule._badgeType]);		
		}
	}
}
