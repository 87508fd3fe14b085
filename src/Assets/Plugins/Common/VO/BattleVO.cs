/*
 * Holds the client-side state of one battle: its id and the channel names derived from it, the
 * parties taking part, enemy data, mode constants and the result. Server sync enters through
 * FromBattleServerSyncAll or FromBattleServerPlayer. These update each party's index, name,
 * knockback and unit stats, fire OnChangePartyAction when the local player's party joins or
 * leaves, and rebuild sort_battle_partyVOs by party index. p_battle_unitVOs is rebuilt from the
 * parties on every read.
 */
using System;
using System.Collections.Generic;
using Jalriren.Battle;
using Jalriren.Core;
using UniLinq;
using Jalriren.Util;

namespace Jalriren.VO
{
	public class BattleVO
	{
		// マルチプレイモードのverで命名改名
		public int area_code;

		// jsonのキー
		public const int UNIT_TYPE_PLAYER = 1;
		public const int UNIT_TYPE_ENEMY = 2;

		// inventoryのインデックスとの違いに注意
		public const int TYPE_NONE = 0;
		public const int TYPE_PLUS = 1;
		public const int TYPE_MINUS = 2;

		public enum BattleType { SOLO, RAID };
		public BattleType battleType = BattleType.SOLO;

		public int matching_id = -1;
		private int _id;
		private string _infoCh;
		private string _cmdCh;
		/// <summary>
		/// Setting id also rebuilds both channel paths; for example, id 42 gives /battle/42/info
		/// and /battle/42/command. Until id is set, both paths stay null.
		/// </summary>
		public int id {
			get { return _id; }
			set {
				_id = value;
				string idText = _id.ToString();
				_infoCh = "/battle/" + idText + "/info";
				_cmdCh = "/battle/" + idText + "/command";
			}
		}
		public string infoCh {
			get { return _infoCh; }
		}
		public string cmdCh {
			get { return _cmdCh; }
		}
		public List<BattlePartyVO> battle_partyVOs = new List<BattlePartyVO>();
		public List<UnitVO> p_active_unitVOs = new List<UnitVO>();

		public bool matching_flg;
		public bool named_encount_flg;
		private string _bgm_path;

		/// <summary>
		/// 使用する背景画像の名前。最終的に、この値に対応した背景が表示される。
		/// </summary>
		public string image_name;

		public int limit_time;

		public BattleResultVO battleResultVO = new BattleResultVO();

		public const int BATTLE_MODE_ERROR = -1;
		public const int BATTLE_MODE_BEFORE_START = 0;
		public const int BATTLE_MODE_IN_BATTLE = 1;
		public const int BATTLE_MODE_FINALIZE = 3;
		public const int BATTLE_MODE_FINISHED = 10;
		public const int BATTLE_MODE_ANSWER = 100;
		public int mode;
		public int owner_id;
		public int status;
		public int kind;
		public bool solo;
		public int join_permission;

		// 新サーバ用
		public List<EnemyUnitVO> enemy_unitVOs;

		public List<int> iEnemyGroupCodes = new List<int>();

		/// <summary>
		/// Looked up on first read from the last enemy group code, then cached. Last() throws if
		/// iEnemyGroupCodes is empty at that moment. A null lookup result is not kept, so the
		/// lookup runs again on the next read.
		/// </summary>
		public string bgm_path {
			get {
				return _bgm_path = _bgm_path ?? EnemyGroupMasterVO.FindBgmPath(this.iEnemyGroupCodes.Last());
			}
		}

		/// <summary>
		/// Builds a new flattened list on every access, walking parties in list order and each
		/// party's units in order.
		/// </summary>
		public List<UnitVO> p_battle_unitVOs {
			get {
				List<UnitVO> battle_unitVOs = new List<UnitVO>();
				foreach (BattlePartyVO p_battle_party in battle_partyVOs) {
					foreach (UnitVO a_unit in p_battle_party.unitVOs) {
						battle_unitVOs.Add(a_unit);
					}
				}
				return battle_unitVOs;
			}
		}

		/// <summary>
		/// Refilled by PartySort with at most three parties, in party-index order 1, 2, 3.
		/// </summary>
		public List<BattlePartyVO> sort_battle_partyVOs = new List<BattlePartyVO>();

		/// <summary>
		/// Finds the battle party of a_player_id.
		/// </summary>
		/// <returns>The battle party VO.</returns>
		/// <param name="a_player_id">A player_id.</param>
		public BattlePartyVO GetBattlePartyVO(int a_player_id)
		{
			if (battle_partyVOs == null)
			{
				return (null);
			}
			
			for (int index = 0; index < this.battle_partyVOs.Count; index++)
			{
				if (this.battle_partyVOs[index].player_id == a_player_id)
				{
					return this.battle_partyVOs[index];
				}
			}
			
			return (null);
		}

		/// <summary>
		/// Scans the units of every party through a freshly built list and returns the first unit
		/// whose id matches, or null.
		/// </summary>
		public UnitVO SearchUnitFromBattleUnitVOsByUnitId(int a_unit_id)
		{
			if (p_battle_unitVOs == null)
			{
				return (null);
			}
			
			foreach (UnitVO unitVO in p_battle_unitVOs)
			{
				if (unitVO.id == a_unit_id)
				{
					return (unitVO);
				}
			}
			
			return (null);
		}

		/// <summary>
		/// Copies each party's player_name onto every unit in that party.
		/// </summary>
		public void UpdateBattleUnits() {
			foreach (BattlePartyVO battleParty in battle_partyVOs) {
				foreach (UnitVO uvo in battleParty.unitVOs) {
					uvo.player_name = battleParty.player_name;
					UnitVO unitVO = SearchUnitFromBattleUnitVOsByUnitId(uvo.id);
					if (unitVO == null) {
						p_battle_unitVOs.Add(uvo);
					}
				}
			}
		}

		/// <summary>
		/// Takes the first party with index 1, then 2, then 3. Parties with any other index, such
		/// as 0, -1 or 4, are left out, and a missing index is skipped; for example, parties at 2
		/// and 3 give a two-entry list.
		/// </summary>
		public void PartySort()
		{
			sort_battle_partyVOs.Clear();
			
			foreach (BattlePartyVO battleParty in battle_partyVOs)
			{
				if (battleParty.party_index == 1)
				{
					sort_battle_partyVOs.Add(battleParty);
					break;
				}
			}
			foreach (BattlePartyVO battleParty in battle_partyVOs)
			{
				if (battleParty.party_index == 2)
				{
					sort_battle_partyVOs.Add(battleParty);
					break;
				}
			}
			foreach (BattlePartyVO battleParty in battle_partyVOs)
			{
				if (battleParty.party_index == 3)
				{
					sort_battle_partyVOs.Add(battleParty);
					break;
				}
			}
		}

		public int NumPartys()
		{
			return (battle_partyVOs.Count);
		}

		/// <summary>
		/// Starts as an empty delegate, so Invoke needs no null check. It receives CHANGE_PARTY_OUT
		/// or CHANGE_PARTY_IN.
		/// </summary>
		public Action<int> OnChangePartyAction = (iwi) => {};
		
		/// <summary>
		/// An unknown player id is logged and ignored. A transition is judged from the old index.
		/// Leaving is a move from above 0 to 0 or below, and it also saves the old index. Joining
		/// is a move from 0 or below to above 0. Only these moves set changeParty, and the callback
		/// fires only for the local player's party. Unit stats are applied after the party fields,
		/// and the sorted list is rebuilt last.
		/// </summary>
		public void FromBattleServerPlayer(BattleInfo.PlayerDetail a_player)
		{
			int player_id = a_player.player_id;
			BattlePartyVO battleParty = GetBattlePartyVO(player_id);
			if (battleParty == null)
			{
				Utils.LogError("fromBattleServerJoin : error player id" + player_id);
				return;
			}
			
			int new_party_index = a_player.party_index;
			if (battleParty.party_index != new_party_index)
			{
				// 戦闘から離脱
				if (battleParty.party_index > 0)
				{
					if (new_party_index <= 0)
					{
						battleParty.old_party_index = battleParty.party_index;
						battleParty.changeParty = BattlePartyVO.CHANGE_PARTY_OUT;
						if (App.core.playerVO.id == player_id)
						{
							OnChangePartyAction.Invoke(BattlePartyVO.CHANGE_PARTY_OUT);
						}
					}
				}
				// 戦闘に参加
				else
				{
					if (new_party_index > 0)
					{
						battleParty.changeParty = BattlePartyVO.CHANGE_PARTY_IN;
						if (App.core.playerVO.id == player_id)
						{
							OnChangePartyAction.Invoke(BattlePartyVO.CHANGE_PARTY_IN);
						}
					}
				}
			}
			battleParty.player_name = a_player.name;
			battleParty.party_index = new_party_index;
			// -1 means unset, so only the first sync fixes this value. A party first seen at index
			// 2 keeps order 2 even after moving to 1.
			if (battleParty.all_party_order == -1)
			{
				battleParty.all_party_order = new_party_index;
			}
			battleParty.knockback = a_player.knockback;
			battleParty.FromBattleServerJoin(a_player.units);
			this.PartySort();
		}

		/// <summary>
		/// Applies only details whose party_type is "player". Each applied detail already re-sorts.
		/// The final PartySort still refreshes the sorted list when nothing matched.
		/// </summary>
		public void FromBattleServerSyncAll(List<BattleInfo.PlayerDetail> a_info)
		{
			foreach (BattleInfo.PlayerDetail playerDetail in a_info)
			{
				if (playerDetail.party_type == "player")
				{
					FromBattleServerPlayer(playerDetail);
				}
			}
			
			this.PartySort();
		}

		/// <summary>
		/// Counts parties with an index above 0, the same rule InBattle applies as an index of 1 or
		/// more.
		/// </summary>
		public int ActivePartyCnt()
		{
			int active_parties = 0;
			
			foreach (BattlePartyVO battleParty in this.battle_partyVOs)
			{
				if (battleParty.party_index > 0)
				{
					active_parties++;
				}
			}
			
			return (active_parties);
		}
	}
}
