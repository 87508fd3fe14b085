/*
 * Wraps the battle HTTP endpoints and turns their JSON replies into the shared battle state on
 * App.core. Starting a fight (EnemyPopSolo, EnemyPop) posts to the server, then ParseBattleStart
 * builds a BattleVO from enemy master data, the player's own selected parties and other players'
 * parties, and stores it as currentBattleVO before the start reward is attached. MatchJoin and
 * UpdateOtherUnits add to that battle afterwards. Finish and Surrender read a result and subtract
 * the AP it reports from playerVO, and Finish also merges rewards into the inventory and the
 * returned area into the player's area list.
 */
using Jalriren.Battle;
using Jalriren.Core;
using Jalriren.Util;
using Jalriren.VO;
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace Jalriren.Proxy
{
	public class BattleProxy : BaseProxy
	{
		private const int RAID_BATTLE_UNIT_LIMIT = 3;

		private const int FINISH_RESPONSE_SUCCESSED = 1;

		private const int FINISH_RESPONSE_FAILED = 0;

		public BattleProxy()
		{
		}

		/// <summary>
		/// The server's result carries the AP cost, which is subtracted from the local player; the
		/// result itself is not stored on currentBattleVO.
		/// </summary>
		public virtual void Surrender(Action callback = null)
		{
			base.loader.PostJSON("/api/battles/surrender.json", null, delegate(JsonData json)
			{
				BattleResultVO battleResultVO = this.BuildBattleResultVO(json);
				App.core.playerVO.ap -= battleResultVO.ap;
				if (callback != null)
				{
					callback();
				}
			}, null, false, null, true, true, false);
		}

		/// <summary>
		/// The server reports the AP spent and a single reward, whose items go straight into the
		/// inventory, so the callback's list always holds exactly one element.
		/// </summary>
		public void UseSpeedTicket(List<int> partyIndexes, int areaCode, int useNum, Action<List<BattleRewardVO>> callback)
		{
			JsonData jsonData = new JsonData();
			jsonData["party_indexes"] = partyIndexes.ToJsonData();
			jsonData["area_code"] = areaCode;
			jsonData["num"] = useNum;
			base.loader.PostJSON("/api/battles/use_speed_ticket.json", jsonData, delegate(JsonData json)
			{
				int ap = (int)json["ap"];
				JsonData battleRewardJson = json["battle_reward"];
				App.core.playerVO.ap -= ap;
				List<BattleRewardVO> list = new List<BattleRewardVO>();
				BattleRewardVO battleRewardVO = this.BuildBattleRewardVO(battleRewardJson);
				App.proxy.inventoryProxy.AddItemVOs(battleRewardVO.itemVOs);
				list.Add(battleRewardVO);
				callback(list);
			}, null, false, null, true, true, false);
		}

		public void EnemyPopSolo(int areaCode, Action<int> callback, AppLoader.ErrorCallback errorCallback = null)
		{
			JsonData jsonData = new JsonData();
			jsonData["code"] = areaCode;
			base.loader.PostJSON("/api/battles/enemy_pop_solo.json", jsonData, delegate(JsonData json)
			{
				BattleRewardVO battleRewardVO = this.BuildBattleRewardVO(json["reward"]);
				// ParseBattleStart replaces currentBattleVO, so the reward is attached only after
				// it returns, which is also after its callback has already run.
				this.ParseBattleStart(json["battle"], callback, false, false);
				App.core.currentBattleVO.battleResultVO.reward = battleRewardVO;
			}, errorCallback, false, null, true, true, false);
		}

		public void EnemyPop(int enemy_pop_code, int member_num, Action<int> callback, AppLoader.ErrorCallback errorCallback)
		{
			// The matching channel is closed before the request; currentMatchingVO is read here
			// without a null check, so a matching must be current.
			App.proxy.fayeProxy.CloseMatchingCh(App.core.currentMatchingVO.id);
			JsonData jsonData = new JsonData();
			jsonData["code"] = enemy_pop_code;
			jsonData["member_num"] = member_num;
			base.loader.PostJSON("/api/battles/enemy_pop.json", jsonData, delegate(JsonData json)
			{
				BattleRewardVO battleRewardVO = this.BuildBattleRewardVO(json["reward"]);
				// isRaid is true, so the player's own units are merged into one party by
				// AddSelfBattlePartiesInRaid.
				this.ParseBattleStart(json["battle"], callback, false, true);
				App.core.currentBattleVO.battleResultVO.reward = battleRewardVO;
			}, errorCallback, false, null, true, true, true);
		}

		public void MatchJoin(Action callback)
		{
			// Unlike EnemyPop, the channel is closed only when a matching exists.
			if (App.core.currentMatchingVO != null)
			{
				App.proxy.fayeProxy.CloseMatchingCh(App.core.currentMatchingVO.id);
			}
			base.loader.PostJSON("/api/battles/match_join.json", null, delegate(JsonData json)
			{
				// Only the reward is read from the reply, and it is written onto currentBattleVO,
				// which must already exist.
				BattleRewardVO battleRewardVO = this.BuildBattleRewardVO(json["reward"]);
				App.core.currentBattleVO.battleResultVO.reward = battleRewardVO;
				if (callback != null)
				{
					callback();
				}
			}, null, false, null, false, true, false);
		}

		public void UpdateOtherUnits(Action<Jalriren.Battle.BattleInfo.PlayerDetail> callback, Jalriren.Battle.BattleInfo.PlayerDetail a_info)
		{
			JsonData playerIds = new JsonData();
			playerIds.Add(a_info.player_id);
			JsonData jsonData = new JsonData();
			jsonData["player_ids"] = playerIds;
			// Ownership is decided before the request is sent, from the battle current at call
			// time.
			bool owner = App.core.currentBattleVO.owner_id == App.core.playerVO.id;
			base.loader.PostJSON("/api/battles/others.json", jsonData, delegate(JsonData json)
			{
				// battleJoin is true, so when this player owns the battle, an already known party
				// of another player is marked as joined; unknown players get new parties.
				this.AddOtherBattleParties(App.core.currentBattleVO, json, owner, true);
				callback(a_info);
			}, null, false, null, true, true, false);
		}

		/// <summary>
		/// Reports the battle mode through callback, or -1 when the JSON lacks a battle key or the
		/// mode is unknown.
		/// </summary>
		public void ParseBattleStart(JsonData json, Action<int> callback = null, bool restart = false, bool isRaid = false)
		{
			if (!json.Keys.Contains("battle"))
			{
				if (callback != null)
				{
					callback(-1);
				}
				return;
			}
			int mode = (int)json["mode"];
			// Only modes 0 and 1 build a battle; both take the same path.
			if (mode == 0 || mode == 1)
			{
				BattleVO battleVO = this.BuildBattleVO(json["battle"]);
				battleVO.mode = mode;
				battleVO.enemy_unitVOs = new List<EnemyUnitVO>();
				battleVO.iEnemyGroupCodes.Clear();
				// Each enemy group adds its units in order, numbered by BuildEnemyUnitVOsForBattle
				// from the group's position i.
				for (int i = 0; i < json["battle"]["enemy_group_codes"].Count; i++)
				{
					int enemyGroupCode = (int)json["battle"]["enemy_group_codes"][i];
					List<EnemyUnitVO> collection = this.BuildEnemyUnitVOsForBattle(enemyGroupCode, i);
					battleVO.enemy_unitVOs.AddRange(collection);
					battleVO.iEnemyGroupCodes.Add(enemyGroupCode);
				}
				bool isOwner = battleVO.owner_id == App.core.playerVO.id;
				if (isRaid)
				{
					this.AddSelfBattlePartiesInRaid(battleVO);
				}
				else
				{
					this.AddSelfBattlePartiesInSolo(battleVO);
				}
				// restart is forwarded as battleJoin, deciding whether other players' parties
				// count as joined when this player is the owner.
				this.AddOtherBattleParties(battleVO, json["other_parties"], isOwner, restart);
				battleVO.UpdateBattleUnits();
				battleVO.battleType = BattleVO.BattleType.RAID;
				App.core.currentBattleVO = battleVO;
				// A RaidBattle is created only once: when none exists yet and the reply's
				// raid_flag is true.
				if (App.core.currentRaidBattle == null && (bool)json["raid_flag"])
				{
					App.core.currentRaidBattle = new RaidBattle();
				}
			}
			else
			{
				// Modes 3 and 10 log an error and return without calling callback; every other
				// unknown mode logs and reports -1.
				if (mode != 3)
				{
					if (mode != 10)
					{
						Debug.logger.LogError("BattleProxy", "ParseBattleStart: unknown mode:" + mode);
						if (callback != null)
						{
							callback(-1);
						}
						return;
					}
				}
				Debug.LogError("BattleProxy: restartの実装は消したよ！");
				return;
			}
			// A matching from the reply is adopted only when none is current, so an existing one
			// is kept.
			if (App.core.currentMatchingVO == null && json.Keys.Contains("matching") && json["matching"] != null)
			{
				MatchingVO currentMatchingVO = BaseProxy.BuildMatchingVO(json["matching"]);
				App.core.currentMatchingVO = currentMatchingVO;
			}
			if (callback != null)
			{
				callback(mode);
			}
		}

		protected void AddSelfBattlePartiesInSolo(BattleVO vo)
		{
			// Each selected party becomes its own battle party holding all of its units.
			foreach (PartyVO current in App.core.selectedPartyVOs)
			{
				BattlePartyVO battlePartyVO = new BattlePartyVO();
				battlePartyVO.player_name = App.core.playerVO.name;
				battlePartyVO.player_id = App.core.playerVO.id;
				current.unitVOs.ForEach(delegate(UnitVO a)
				{
					battlePartyVO.unitVOs.Add(a);
				});
				battlePartyVO.changeParty = 2;
				battlePartyVO.SortPartyUnitIndexAscending();
				vo.battle_partyVOs.Add(battlePartyVO);
			}
		}

		protected void AddSelfBattlePartiesInRaid(BattleVO vo)
		{
			BattlePartyVO battlePartyVO = new BattlePartyVO();
			battlePartyVO.player_name = App.core.playerVO.name;
			battlePartyVO.player_id = App.core.playerVO.id;
			battlePartyVO.player_rank = App.core.playerVO.rank;
			battlePartyVO.favorite_appearance_code = App.core.playerVO.favorite_appearance_code;
			battlePartyVO.bBattleJoinParty = true;
			// Units from all selected parties are flattened, in party order, into one battle
			// party.
			IEnumerable<UnitVO> enumerable = App.core.selectedPartyVOs.SelectMany((PartyVO a) => a.unitVOs);
			foreach (UnitVO current in enumerable)
			{
				// Units with battle_index 0 are skipped.
				if (current.battle_index == 0)
				{
					continue;
				}
				// This is a break, not a continue: the first unit with party_unit_index above 3
				// ends the scan, so every unit after it, in any selected party, is left out.
				if (current.party_unit_index > 3)
				{
					break;
				}
				// The inquiry flag is cleared and every active ability's left_msec is set to 0
				// before the unit enters the party.
				current.action_inquiry = false;
				if (current.active_abilities != null)
				{
					current.active_abilities.ForEach(delegate(ActiveAbilityVO active_ability)
					{
						active_ability.left_msec = 0;
					});
				}
				battlePartyVO.unitVOs.Add(current);
			}
			battlePartyVO.SortPartyUnitIndexAscending();
			vo.battle_partyVOs.Add(battlePartyVO);
		}

		/// <summary>
		/// Merges other players' parties from JSON, matched by player_id: a known party only has
		/// bBattleJoinParty updated, and only when this player owns the battle and the party is not
		/// the player's own; an unknown player gets a new party with in_out_status 0, filled from
		/// the JSON and from units built by unitProxy.
		/// </summary>
		private void AddOtherBattleParties(BattleVO vo, JsonData partyJsons, bool owner, bool battleJoin)
		{
			for (int i = 0; i < partyJsons.Count; i++)
			{
				JsonData jsonData = partyJsons[i];
				for (int j = 0; j < vo.battle_partyVOs.Count; j++)
				{
					int playerId = (int)jsonData["player_id"];
					BattlePartyVO battlePartyVO = vo.GetBattlePartyVO(playerId);
					if (battlePartyVO != null)
					{
						if (owner && battlePartyVO.player_id != App.core.playerVO.id)
						{
							battlePartyVO.bBattleJoinParty = battleJoin;
						}
					}
					else
					{
						battlePartyVO = new BattlePartyVO();
						battlePartyVO.player_id = playerId;
						battlePartyVO.in_out_status = 0;
						battlePartyVO.bBattleJoinParty = (owner ? battleJoin : battlePartyVO.bBattleJoinParty);
						BaseProxy.json2vo(battlePartyVO, jsonData);
						JsonData unitsJson = jsonData["units"];
						for (int k = 0; k < unitsJson.Count; k++)
						{
							JsonData json = unitsJson[k];
							UnitVO uvo = App.proxy.unitProxy.BuildOrUpdateUnitVO(json, null);
							battlePartyVO.unitVOs.Add(uvo);
						}
						vo.battle_partyVOs.Add(battlePartyVO);
					}
				}
			}
			// Refreshes the battle's unit list once all parties are merged.
			vo.UpdateBattleUnits();
		}

		public void BattleMode(Action<int> callback)
		{
			base.loader.GetJSON("/api/battles/battle_mode", null, delegate(JsonData json)
			{
				// Only the mode is taken from the reply.
				int mode = (int)json["mode"];
				callback(mode);
			}, null, null, true, true, false);
		}

		public void Finish(Action callback)
		{
			// The matching is cleared before the request, so it is gone even if the request fails.
			App.core.currentMatchingVO = null;
			base.loader.PostJSON("/api/battles/finish.json", null, delegate(JsonData json)
			{
				BattleResultVO battleResultVO = this.BuildBattleResultVO(json);
				App.core.currentBattleVO.battleResultVO = battleResultVO;
				App.core.playerVO.ap -= battleResultVO.ap;
				// A result may come without a reward, in which case no items are added.
				if (battleResultVO.reward != null)
				{
					App.proxy.inventoryProxy.AddItemVOs(battleResultVO.reward.itemVOs);
				}
				if (battleResultVO.areaVO != null)
				{
					bool found = false;
					// An area with the same area_code is replaced after SetMissionFinishedNow
					// compares new and old; when none matches, the area is appended and compared
					// with null.
					for (int i = 0; i < App.core.playerVO.areas.Count; i++)
					{
						if (App.core.playerVO.areas[i].area_code == battleResultVO.areaVO.area_code)
						{
							App.core.currentBattleVO.battleResultVO.areaVO.SetMissionFinishedNow(battleResultVO.areaVO, App.core.playerVO.areas[i]);
							App.core.playerVO.areas[i] = battleResultVO.areaVO;
							found = true;
							break;
						}
					}
					if (!found)
					{
						App.core.playerVO.areas.Add(battleResultVO.areaVO);
						App.core.currentBattleVO.battleResultVO.areaVO.SetMissionFinishedNow(battleResultVO.areaVO, null);
					}
				}
				App.core.playerVO.current_area_code = (int)json["current_area_code"];
				callback();
			}, delegate(WWW error)
			{
				// A failed finish sends the player back to the title.
				App.proxy.fayeProxy.ReturnToTitle();
			}, false, null, true, false, false);
		}

		private BattleVO BuildBattleVO(JsonData json)
		{
			BattleVO battleVO = new BattleVO();
			BaseProxy.json2vo(battleVO, json);
			return battleVO;
		}

		private List<EnemyUnitVO> BuildEnemyUnitVOsForBattle(int enemyGroupCode, int index)
		{
			// Master data is looked up by dictionary indexer, so an unknown code throws
			// KeyNotFoundException.
			EnemyGroupMasterVO enemyGroupMasterVO = App.core.enemyGroupMasterVOs[enemyGroupCode];
			int unitIndex = 1;
			return enemyGroupMasterVO.enemy_unit_codes.Select(delegate(int enemyUnitCode)
			{
				EnemyUnitMasterVO enemyUnitMasterVO = App.core.enemyUnitMasterDic[enemyUnitCode];
				EnemyUnitVO enemyUnitVO = enemyUnitMasterVO.BuildEnemyUnitVO();
				// Example: the second group (index 1), third unit gives 3 + 1 * 10 = 13. unitIndex
				// is captured by the lambda and advanced per element, so numbering depends on
				// ToList enumerating the sequence once, in order.
				enemyUnitVO.battle_index = unitIndex + index * 10;
				unitIndex++;
				return enemyUnitVO;
			}).ToList<EnemyUnitVO>();
		}

		private List<EnemyUnitVO> BuildEnemyUnitVOs(JsonData json)
		{
			List<EnemyUnitVO> list = new List<EnemyUnitVO>();
			// Expects an enemy_units array in json.
			for (int i = 0; i < json["enemy_units"].Count; i++)
			{
				EnemyUnitVO value = this.BuildEnemyUnitVO(json["enemy_units"][i]);
				list.Add(value);
			}
			return list;
		}

		public EnemyUnitVO BuildEnemyUnitVO(JsonData json)
		{
			// A null json yields null rather than an empty unit.
			if (json == null)
			{
				return null;
			}
			EnemyUnitVO enemyUnitVO = new EnemyUnitVO();
			BaseProxy.json2vo(enemyUnitVO, json);
			// Battle effects are built only when the key is present; otherwise the field stays as
			// json2vo left it.
			if (json.Keys.Contains("battle_effects"))
			{
				enemyUnitVO.battle_effects = this.buildBattleEffectVOs(json["battle_effects"]);
			}
			return enemyUnitVO;
		}
	}
}
