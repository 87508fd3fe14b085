/*
 * Holds one area's master data and derives several facts from App.core's shared dictionaries and
 * the player's progress: whether the area can be entered, whether a job requirement blocks it, and
 * whether it is the first or last area of its region. Each derived property reads global state
 * when it is called, so App.core must already be loaded. Entry rules depend on the region kind.
 * Normal regions compare against the player's current area code, unit regions against a unit's job
 * code and per-character region progress, and towers against tower progress.
 */
using Jalriren.Core;
using UnityEngine;
using System;
using System.Collections.Generic;
using UniLinq;

namespace Jalriren.VO
{
	[Serializable]
	public class AreaMasterVO
	{
		public int id;
		public int code;
		public int region_code;
		public string name;
		public int required_ap;
		public int required_job_code;
		public int party_num;
		public string description;
		public int mission_code;
		public int required_rarity;
		public int reward_power;
		public Vector2 pos = new Vector2();
		public List<int> enemy_group_codes;
		public WallMasterVO wall_master;
		public int kind;
		public int story_code;

		public const int MAX_MISSION_NUM = 3;
		public const int SCENE = (int)KIND.STORY;	// ストーリーを再生するエリア

		/// <summary>
		/// Returns 1 when region_code has no entry in regionMasterDic, instead of throwing.
		/// </summary>
		public int region_kind {
			get {
				return App.core.regionMasterDic.Keys.Contains(region_code) ? App.core.regionMasterDic[region_code].kind : 1;
			}
		}
		/// <summary>
		/// An area can be entered once the relevant progress value has reached its code; for
		/// example, a current_area_code of 105 opens areas 105 and below. Any region kind other
		/// than the three handled returns false.
		/// </summary>
		public bool ableToEnter {  // 指定のエリアに入れるか（歩くか）
			get {
				RegionMasterVO regionMasterVO = App.core.regionMasterDic[region_code];

				switch (regionMasterVO.kind) {
					case (int)REGION_KIND.NORMAL:
					{
						return App.core.playerVO.current_area_code >= code;
					}
					case (int)REGION_KIND.UNIT:
					{
						UnitVO unitVO = App.core.unitVOs.FirstOrDefault((vo) => vo.shikihime_code == regionMasterVO.required_shikihime_code);
						if (required_job_code <= unitVO.job_code) {
							RegionVO regionVO = App.core.playerVO.charRegions.FirstOrDefault((vo) => vo.region_code == region_code);
							if (regionVO.current_area_code >= code) {
								return true;
							}
						}
						return false;
					}
					case (int)REGION_KIND.TOWER:
					{
						TowerVO tower = App.core.playerVO.towers[regionMasterVO.tower_code];
						return tower.current_area_code >= code;
					}
				}

				return false;
			}
		}
		/// <summary>
		/// Returns -1 when nothing blocks entry. It returns required_rarity, not the job code, only
		/// for a unit region whose unit's job_code is below required_job_code.
		/// </summary>
		public int CheckRequiredJobCode {
			get {
				RegionMasterVO regionMasterVO = App.core.regionMasterDic[region_code];
				int ret = -1;

				switch (regionMasterVO.kind) {
					case (int)REGION_KIND.NORMAL:
						break;
					case (int)REGION_KIND.UNIT:
						{
							UnitVO unitVO = App.core.unitVOs.FirstOrDefault((vo) => vo.shikihime_code == regionMasterVO.required_shikihime_code);
							if (required_job_code > unitVO.job_code) {
								ret = required_rarity;
							}
						}
						break;
				}
				return ret;
			}
		}
		/// <summary>
		/// Scans every area in areaMasterDic, so the cost grows with the total number of areas.
		/// Returns true when no area in the same region has a higher code.
		/// </summary>
		public bool isEndOfRegion {	// 面の最終エリアか
			get {
				int count = App.core.areaMasterDic.Count(vo => vo.Value.region_code == region_code && vo.Value.code > code);
				return count == 0;
			}
		}

		public bool isFirstOfRegion {	// 面の最初のエリアか
			get {
				int count = App.core.areaMasterDic.Count(vo => vo.Value.region_code == region_code && vo.Value.code < code);
				return count == 0;
			}
		}
		/// <summary>
		/// The values are implicit: STORY 0, BATTLE 1, INSTANT_BATTLE 2, WALL 3. SCENE above
		/// aliases STORY.
		/// </summary>
		public enum KIND {
			STORY = 0,
			BATTLE,
			INSTANT_BATTLE,
			WALL
		}
	}
}
