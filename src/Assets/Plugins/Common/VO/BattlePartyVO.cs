/*
 * Holds one player's party in the current battle: its units, the player's identity and its party
 * indexes, where an index of 1 or more means the party is in the battle. Instance methods find
 * units by battle index, apply server unit snapshots, and test whether every unit is down or any
 * living unit has hate or bind set. Static helpers search App.core.currentBattleVO for a party by
 * player id, by a unit's battle index, or for the local player's own party, and they refresh the
 * shared battle_in flag.
 */
using System;
using System.Collections.Generic;
using Jalriren.Battle;
using Jalriren.Core;
using UniLinq;
using Jalriren.Util;

namespace Jalriren.VO
{
	public class BattlePartyVO
	{
		public const int CHANGE_PARTY_NONE = 0;
		public const int CHANGE_PARTY_OUT = 1;
		public const int CHANGE_PARTY_IN = 2;

		public const int IN_OUT_STATUS_NONE = 0;
		public const int IN_OUT_STATUS_OUT = 1;
		public const int IN_OUT_STATUS_IN = 2;

		/// <summary>
		/// A static value shared by all instances and overwritten on every BattleIn call.
		/// </summary>
		public static bool battle_in = false;

		public List<UnitVO> unitVOs = new List<UnitVO>();

		public int changeParty;

		// vo saves
		public int player_id;
		public string player_name;
		public int player_rank;
		/// <summary>
		/// Starts at -1; InBattle treats any value below 1 as outside the battle.
		/// </summary>
		public int party_index = -1;
		public int old_party_index = -1;
		public int all_party_order = -1;
		public bool bBattleJoinParty = true; // リロード検証に使う
		public int favorite_appearance_code;
		public bool knockback;
		public int in_out_status;

		/// <summary>
		/// For the local player's party, sorts by each unit's party_unit_index. For other parties,
		/// the key is the unit's current list position, so the existing order is kept. OrderBy runs
		/// over the old list before the assignment.
		/// </summary>
		public void SortPartyUnitIndexAscending() {
			this.unitVOs = this.unitVOs.OrderBy(GetIndexFor).ToList();
		}

		public int GetIndexFor(UnitVO unitVO) {
			return App.core.playerVO.id == player_id ? unitVO.party_unit_index : unitVOs.IndexOf(unitVO);
		}

		/// <summary>
		/// A linear scan that returns the first unit with that battle index, or null if none has
		/// it.
		/// </summary>
		public UnitVO SearchUnitFromBattleIndex(int a_battle_index)
		{
			for (int index = 0; index < unitVOs.Count; index++)
			{
				if (unitVOs[index].battle_index == a_battle_index)
				{
					return unitVOs[index];
				}
			}

			return null;
		}

		/// <summary>
		/// Copies HP, MP, SP and the wait until the next turn onto the matching local unit. The
		/// server's real_hp goes into both battle_real_hp and real_hp. A server unit with no local
		/// match is logged and skipped; it is never added.
		/// </summary>
		public void FromBattleServerJoin(List<BattleInfo.Unit> a_units)
		{
			foreach (BattleInfo.Unit battleTargetUnit in a_units)
			{
				int battleTargetUnitIndex = battleTargetUnit.battle_index;
				UnitVO unitVO = SearchUnitFromBattleIndex(battleTargetUnitIndex);
				if (unitVO == null)
				{
					Utils.LogWarning("fromBattleServerJoin: unit not found " + battleTargetUnitIndex);
					continue;
				}
				unitVO.battle_real_hp = battleTargetUnit.real_hp;
				unitVO.real_hp = battleTargetUnit.real_hp;
				unitVO.real_mp = battleTargetUnit.real_mp;
				unitVO.sp = battleTargetUnit.sp;
				unitVO.until_next_turn = battleTargetUnit.until_next_turn;
			}
		}

		public bool InBattle() {
			return party_index >= 1;
		}

		/// <summary>
		/// Also returns true for an empty party, because the loop never finds a living unit.
		/// </summary>
		public bool IsDestruction() {
			foreach (var unitVO in unitVOs) {
				if(unitVO.alive) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Only living units count, so a downed unit that still has hate set does not make the
		/// party targeted.
		/// </summary>
		public bool IsTargeted() {
			foreach (var unitVO in unitVOs) {
				if (unitVO.hate && unitVO.alive)
					return true;
			}
			return false;
		}

		public bool IsBinded() {
			foreach (var unitVO in unitVOs) {
				if (unitVO.hasBind && unitVO.alive)
					return true;
			}
			return false;
		}

		public static BattlePartyVO FindByPlayerId(int player_id) {
			foreach (BattlePartyVO a_battleParty in App.core.currentBattleVO.battle_partyVOs) {
				if (a_battleParty.player_id == player_id) {
					return a_battleParty;
				}
			}
			return null;
		}

		/// <summary>
		/// Scans parties in list order and returns the party that owns the first unit with that
		/// battle index.
		/// </summary>
		public static BattlePartyVO FindByBattleIndex(int battle_index) {
			foreach (BattlePartyVO a_battleParty in App.core.currentBattleVO.battle_partyVOs) {
				foreach (UnitVO a_unitVO in a_battleParty.unitVOs) {
					if (a_unitVO.battle_index == battle_index)
						return a_battleParty;
 				}
			}
			return null;
		}

		public static BattlePartyVO FindMyParty() {
			foreach (BattlePartyVO a_battleParty in App.core.currentBattleVO.battle_partyVOs) {
				if (a_battleParty.player_id == App.core.playerVO.id) {
					return a_battleParty;
				}
			}
			return null;
		}

		/// <summary>
		/// When the local party is absent, records false and returns false.
		/// </summary>
		public static bool BattleIn() {
			BattlePartyVO myBattleParty = FindMyParty();
			if (myBattleParty == null)
			{
				battle_in = false;
				return battle_in;
			}
			if (myBattleParty.InBattle()) {
				battle_in = true;
			} else {
				battle_in = false;
			}
			return battle_in;
		}

		/// <summary>
		/// Clears action_inquiry on every unit in the local player's party; does nothing when that
		/// party is absent.
		/// </summary>
		public static void DisableActionInquiry() {
			BattlePartyVO myBattleParty = FindMyParty();
			if (myBattleParty == null) {
				return;
			}
			foreach (UnitVO uvo in myBattleParty.unitVOs) {
				uvo.action_inquiry = false;
			}
		}
	}
}
