/*
 * Builds, places and tracks the battle's unit components from App.core.currentBattleVO: player
 * units (the own units plus other players' units) and enemy units, all built by unitPrefabAsset
 * and held in three lists. CreateUnit clears the old units, builds players, then builds enemies
 * (sharing out the drop rewards) and resolves the boss. IsCreatedUnit is polled until every unit
 * reports ready, and then places the enemies. SetPositionUnitPlayer places player units, rebuilds
 * the shared active-unit list and plays party swaps. Battle results (heals, DOT, HOT, attacks) are
 * routed to units by unit_type and battle_index, and the class also drives target masks, own-party
 * effects and enemy colliders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Jalriren.Battle.BattleInfo;
using Jalriren.Battle.UI;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.Sound;
using Jalriren.VO;
using Scenes.ExpeditionMenu.Battle;

namespace Jalriren.Battle.Unit
{
    public class BattleUnitManager : MonoBehaviour
    {
        /// <summary>
        /// Every player-side unit built for this battle, own units included, in creation order;
        /// lookups by battle_index search this list.
        /// </summary>
        private List<PlayerBattleUnit> _playerBattleUnitList;
        /// <summary>
        /// Subset of _playerBattleUnitList built from units flagged isOwn; each of these is added
        /// to both lists, so the same component appears twice.
        /// </summary>
        private List<OwnBattleUnit> _ownBattleUnitList;

        /// <summary>
        /// Returns the field itself rather than a copy, so a caller that adds or removes entries
        /// changes the manager's own list.
        /// </summary>
        public List<PlayerBattleUnit> playerBattleUnitList
        {
            get { return _playerBattleUnitList; }
        }

        public List<OwnBattleUnit> ownBattleUnitList
        {
            get { return _ownBattleUnitList; }
        }

        /// <summary>
        /// Rebuilt on every read: the player units whose unitVO id appears in p_active_unitVOs,
        /// sorted by world x from left to right. The result is only as current as the last
        /// UpdateActiveUnits call.
        /// </summary>
        public List<PlayerBattleUnit> playerBattleUnitInBattleList
        {
            get
            {
                // The ids are captured into a list first, so the filter below checks each unit
                // against a fixed snapshot.
                var inBattleIdList = App.core.currentBattleVO.p_active_unitVOs.Select(unitVO => unitVO.id).ToList();
                return this._playerBattleUnitList
                    .OrderBy(battleUnit => battleUnit.transform.position.x)
                    .Where(unit => inBattleIdList.Contains(unit.unitVO.id))
                    .ToList();
            }  
        }

        private List<EnemyBattleUnit> _enemyBattleUnitList;

        /// <summary>
        /// Returns a new list sorted by world x, so its index order can differ from the creation
        /// order that AllocateDropRewardToEnemyUnit and GetUnitEnemy use.
        /// </summary>
        public List<EnemyBattleUnit> enemyBattleUnitList
        {
            get
            {
                return _enemyBattleUnitList
                    .OrderBy(battleUnit => battleUnit.transform.position.x)
                    .ToList();
            }
        }

        /// <summary>
        /// 討伐系クエストのボスのデータ
        /// </summary>
        private EnemyUnitVO bossUnit;

        /// <summary>
        /// Component whose battle_index matches bossUnit, set by CreateUnit or SetBossUnit;
        /// ClearUnit leaves both boss fields untouched.
        /// </summary>
        private EnemyBattleUnit bossBattleUnit;

        public BuffIconAsset buffIconAsset;
        public EffectPrefabAsset effectPrefabAsset;

        public GameObject playerUnitsGO;
        public GameObject enemyUnitsGO;

        public HateLineManager hateLineManager;

        public BattleNumAsset battleNumAsset;
        /// <summary>
        /// Builds every own, other-player and enemy unit; each build receives this manager.
        /// </summary>
        public UnitPrefabAsset unitPrefabAsset;

        /// <summary>
        /// Receives the starting enemy count and, through each player unit's onSyncUnit callback,
        /// the whole player list.
        /// </summary>
        public BattleUIManager uiManager;

        //================================================================================
        // SE
        //================================================================================

        /// <summary>登場</summary>
        public SEContainer appearSE;

        /// <summary>離脱</summary>
        public SEContainer escapeSE;

        //================================================================================
        // ドロップSE
        //================================================================================

        /// <summary>
        /// ドロップ1体分のSE
        /// </summary>
        public SEContainer dropSE01;

        /// <summary>
        /// ドロップ2体分のSE
        /// </summary>
        public SEContainer dropSE02;

        /// <summary>
        /// ドロップ3体分のSE
        /// </summary>
        public SEContainer dropSE03;

        //================================================================================
        // メソッド
        //================================================================================

        private void Awake()
        {
            // The lists exist only from Awake onward, so every other method assumes Awake has
            // already run.
            this._playerBattleUnitList = new List<PlayerBattleUnit>();
            this._ownBattleUnitList = new List<OwnBattleUnit>();
            this._enemyBattleUnitList = new List<EnemyBattleUnit>();

            // Hands this manager to the hate line manager once, after the lists are created.
            hateLineManager.Initialize(this);
        }

        /// <summary>
        /// ボスのデータを返す
        /// </summary>
        /// <returns></returns>
        public EnemyUnitVO GetBossUnitVO()
        {
            return bossUnit;
        }

        public EnemyBattleUnit GetBossBattleUnit()
        {
            return bossBattleUnit;
        }

        /// <summary>
        /// Empties all three lists, calling Destructor and then Destroy on each player and enemy
        /// unit.
        /// </summary>
        public void ClearUnit()
        {
            if (_ownBattleUnitList != null)
            {
                // Own units are only dropped from this list here, because the player loop below
                // also holds them and tears them down.
                _ownBattleUnitList.Clear();
            }

            if (_playerBattleUnitList != null)
            {
                foreach (var unit in this._playerBattleUnitList)
                {
                    // Destructor runs on each unit before its component is passed to Destroy.
                    unit.Destructor();
                    UnityEngine.Object.Destroy(unit);
                }
                _playerBattleUnitList.Clear();
            }

            if (this._enemyBattleUnitList != null)
            {
                foreach (var unit in this._enemyBattleUnitList)
                {
                    unit.Destructor();
                    UnityEngine.Object.Destroy(unit);
                }
                this._enemyBattleUnitList.Clear();
            }
        }

        /// <summary>
        /// キャラクターユニット作成
        /// </summary>
        public void CreateUnit()
        {
            // The order matters here. Clearing first lets the duplicate check in CreatePlayerUnit
            // start from empty. The enemy list must exist before the boss search and before the UI
            // count.
            ClearUnit();
            CreatePlayerUnits();

            // Non-null only in a raid where an enemy has pos > 0 (see CreateEnemyUnit); otherwise
            // bossUnit becomes null and bossBattleUnit is not reassigned.
            bossUnit = CreateEnemyUnit();
            if (bossUnit != null)
            {
                // Every match is assigned, so if several enemies share the boss's battle_index,
                // the last one in the list wins.
                foreach (var unit in this._enemyBattleUnitList)
                {
                    if (this.bossUnit.battle_index == unit.enemyUnitVO.battle_index)
                    {
                        this.bossBattleUnit = unit;
                    }
                }
            }

			// The UI starts its remaining-enemy counter from the number of enemies just built.
			uiManager.InitRestEnemyNum (_enemyBattleUnitList.Count);
		}

        /// <summary>
        /// ボスのみ作成
        /// </summary>
        public void SetBossUnit(int battle_index)
        {
            // Marks an already built enemy as the boss. If no enemy has this battle_index,
            // bossUnit keeps its previous value, and the loop below finds no match, so
            // bossBattleUnit stays as it was.
            var bossUnit = GetUnitEnemy(battle_index);
            if (bossUnit != null)
            {
                this.bossUnit = bossUnit.enemyUnitVO;
            }

            // When the lookup above succeeded, this loop assigns the same enemy found there, or
            // the last enemy with that index.
            if (this.bossUnit != null)
            {
                foreach (var unit in this._enemyBattleUnitList)
                {
                    if (battle_index == unit.enemyUnitVO.battle_index)
                    {
                        this.bossBattleUnit = unit;
                    }
                }
            }
        }

        /// <summary>
        /// プレイヤーキャラ作成
        /// </summary>    
        public void CreatePlayerUnits()
        {
            // Walks every unit of every battle party. A unit that appears in more than one party
            // is built only once, because of the battle_index check in CreatePlayerUnit.
            foreach (var battlePartyVO in App.core.currentBattleVO.battle_partyVOs)
            {
                foreach (var unitVO in battlePartyVO.unitVOs)
                {
                    CreatePlayerUnit(_ownBattleUnitList, unitVO, battlePartyVO);
                }
            }
        }

        /// <summary>
        /// Builds one player-side unit and registers it. Own units go into both ownUnitList and
        /// _playerBattleUnitList; other units go only into the player list.
        /// </summary>
        private void CreatePlayerUnit(List<OwnBattleUnit> ownUnitList, UnitVO unitVO, BattlePartyVO battlePartyVO)
        {
            // Buffs are cleared before the checks below, so even a unit that is skipped as a
            // duplicate or as unplaced loses its buffs.
            unitVO.ClearBuff();
            // A unit already built for this battle_index is skipped; this check is what makes
            // repeated party entries harmless.
            if (GetUnitPlayer(unitVO.battle_index) != null)
            {
                return;
            }
            // A battle_index of zero or below means the unit gets no battle unit at all.
            if (unitVO.battle_index <= 0)
            {
                return;
            }

            PlayerBattleUnit playerBattleUnit;
            if (unitVO.isOwn)
            {
                // Own units take their party index from PartyVO and their slot from the unit's own
                // party_unit_index; SetPositionUnitPlayer uses both to place them.
                var ownBattleUnit = this.unitPrefabAsset.BuildOwnBattleUnit(this, unitVO);
                ownBattleUnit.party_index = PartyVO.GetPartyIndexFor(unitVO);
                ownBattleUnit.party_unit_index = unitVO.party_unit_index;
                // The callback captures the list field, not a snapshot, so the UI always receives
                // the current player list at sync time.
                ownBattleUnit.onSyncUnit = () => { uiManager.OnSyncUnit(this._playerBattleUnitList); };
                playerBattleUnit = ownBattleUnit;
                ownUnitList.Add(ownBattleUnit);
            }
            else
            {
                // Other players' units take their slot from their position inside this battle
                // party instead.
                playerBattleUnit = this.unitPrefabAsset.BuildPlayerBattleUnit(this, unitVO);
                playerBattleUnit.party_unit_index = battlePartyVO.GetIndexFor(unitVO);
                playerBattleUnit.onSyncUnit = () => { uiManager.OnSyncUnit(this._playerBattleUnitList); };
            }
            this._playerBattleUnitList.Add(playerBattleUnit);
            // Reparents the unit's parent object, not the unit itself, under playerUnitsGO,
            // keeping its world position. Code elsewhere in this file reads OwnPartyEffect from
            // that same parent.
            playerBattleUnit.transform.parent.SetParent(this.playerUnitsGO.transform, true);
        }

        /// <summary>
        /// Replaces the enemy list with fresh units for each enemy_unitVO, shifts the enemy root in
        /// raids, assigns drops and returns the raid boss data, or null.
        /// </summary>
        private EnemyUnitVO CreateEnemyUnit()
        {
            EnemyUnitVO bossUnit = null;
            //敵キャラ作成
            this._enemyBattleUnitList = new List<EnemyBattleUnit>();

            var isRaid = false;
            if (App.core.currentBattleVO != null &&
                  App.core.currentBattleVO.battleType == BattleVO.BattleType.RAID)
            {
                isRaid = true;
                if (App.core.currentBattleVO.battleType == BattleVO.BattleType.RAID && App.core.currentMatchingVO != null)
                {
                    // In a raid with matching data, row shifts the enemy root along x and column
                    // along z.
                    int offsetX = App.core.currentMatchingVO.enemyPopVO.row;
                    int offsetY = App.core.currentMatchingVO.enemyPopVO.column;
                    Debug.logger.Log("CreateEnemyUnit offsetX:" + offsetX + " offsetY:" + offsetY);
                    var pos = enemyUnitsGO.transform.localPosition;
                    // The shift adds to the current position and forces y to 0. For example, (1,
                    // 2, 3) with row 2 and column 1 becomes (3, 0, 4).
                    enemyUnitsGO.transform.localPosition = (new Vector3(pos.x + offsetX, 0f, pos.z + offsetY));
                }
            }

            foreach (var enemyUnitVO in App.core.currentBattleVO.enemy_unitVOs)
            {
                // Each enemy is told whether this is a raid, and is parented directly under
                // enemyUnitsGO below.
                var enemyBattleUnit = this.unitPrefabAsset.BuildEnemyBattleUnit(this, enemyUnitVO, isRaid);
                this._enemyBattleUnitList.Add(enemyBattleUnit);
                enemyBattleUnit.transform.SetParent(this.enemyUnitsGO.transform, true);

                // Only raid enemies with pos > 0 count as boss; if several qualify, the last one
                // in enemy_unitVOs is returned.
                if (isRaid && enemyUnitVO.pos > 0)
                {
                    bossUnit = enemyUnitVO;
                }
            }
            // Drops are assigned only after every enemy exists, because the split depends on the
            // final count and order.
            this.AllocateDropRewardToEnemyUnit();
            return bossUnit;
        }

        /// <summary>
        /// Splits the battle's total item count and money across enemies in list order. Each enemy
        /// except the last gets the floor share, and the last takes whatever remains, so the totals
        /// are always preserved. The integer division below needs at least one enemy.
        /// </summary>
        public void AllocateDropRewardToEnemyUnit()
        {
            BattleRewardVO battleRewardVO = App.core.currentBattleVO.battleResultVO.reward;
            var enemyNum = this._enemyBattleUnitList.Count;
            var remainItemNum = battleRewardVO.itemVOs.Sum(vo => vo.num);
            var remainMoneyNum = battleRewardVO.money;
            // For example, 7 items and 100 money over 3 enemies gives an even share of 2 items and
            // 33 money.
            var itemNumEvenly = remainItemNum / enemyNum;
            var moneyNumEvenly = remainMoneyNum / enemyNum;
            for (var i = 0; i < this._enemyBattleUnitList.Count; i++)
            {
                var moneyNum = 0;
                var itemNum = 0;
                // The last enemy takes the remainder. With no bonus items that gives 2, 2 and 3
                // items and 33, 33 and 34 money in the example above.
                if (i == this._enemyBattleUnitList.Count - 1)
                {
                    moneyNum = remainMoneyNum;
                    itemNum = remainItemNum;
                }
                else
                {
                    moneyNum = moneyNumEvenly;
                    itemNum = itemNumEvenly;
                    // While more items remain than the even share, each non-last enemy gets one
                    // extra item with about a half chance. Because remain is at least share plus 1
                    // here, the remainder never goes negative.
                    if (remainItemNum > itemNum)
                    {
                        if (UnityEngine.Random.Range(0f, 1f) > 0.5f)
                        {
                            itemNum += 1;
                        }
                    }
                    // Only the non-last branch subtracts, which leaves the exact remainder for the
                    // final enemy.
                    remainMoneyNum -= moneyNum;
                    remainItemNum -= itemNum;
                }
                this._enemyBattleUnitList[i].dropItemNum = itemNum;
                this._enemyBattleUnitList[i].dropMoneyNum = moneyNum;
            }
        }

        /// <summary>
        /// プレイヤーユニット配置
        /// </summary>
        public void SetPositionUnitPlayer()
        {
            // Hate icons are hidden on every player unit before anything is moved.
            this.HideAllHateIcons();

            if (App.core.currentBattleVO.battleType == BattleVO.BattleType.RAID)
            {
                // In a raid, own units all use group 0 and keep their party slot; noFriend is true
                // when exactly one own unit exists.
                bool noFriend = ownBattleUnitList.Count == 1;
                foreach (OwnBattleUnit ownUnit in ownBattleUnitList)
                {
                    //自パーティ - 移動処理
                    //ユニット基本座標は[0](画面一番左)
                    ownUnit.SetInitPosAndScale(0, ownUnit.party_unit_index, noFriend);
                }
                //他プレイヤー
                //複数プレイヤー
                {
                    // Gives each other player a group number from 1 upward, in the order their
                    // first unit appears in _playerBattleUnitList.
                    Dictionary<int, int> dicPlayerOrder = new Dictionary<int, int>();
                    {
                        int player_order = 1;
                        foreach (PlayerBattleUnit playerBattleUnit in _playerBattleUnitList)
                        {
                            // The local player's units are skipped here because the loop above
                            // already placed them.
                            if (playerBattleUnit.unitVO.player_id == App.core.playerVO.id)
                            {
                                continue;
                            }
                            else
                            {
                                int innner_player_order = 0;
                                // For example, units owned by A, A and B give A group 1 for both
                                // units and B group 2.
                                if (dicPlayerOrder.Keys.Contains (playerBattleUnit.unitVO.player_id)) {
                                    innner_player_order = dicPlayerOrder [playerBattleUnit.unitVO.player_id];
                                } else {
                                    innner_player_order = player_order;
                                    dicPlayerOrder.Add (playerBattleUnit.unitVO.player_id, innner_player_order);
                                    player_order += 1;
                                }
                                playerBattleUnit.SetInitPosAndScale (innner_player_order, playerBattleUnit.party_unit_index, false);
                            }
                        }
                    }
                }
            }
            else
            {
                // Outside raids, noFriend counts only own units in party index 0, and each own
                // unit is placed by its own party index. Other players' units are not placed in
                // this branch.
                var fighterCount = ownBattleUnitList.Count(a => PartyVO.GetPartyIndexFor(a.unitVO) == 0);
                var noFriend = fighterCount == 1;
                foreach (OwnBattleUnit ownUnit in ownBattleUnitList)
                {
                    var partyIndex = PartyVO.GetPartyIndexFor(ownUnit.unitVO);
                    //ユニット基本座標は[partyIndex][0](画面一番左)
                    ownUnit.SetInitPosAndScale(partyIndex, ownUnit.party_unit_index, noFriend);
                }
            }

            // Must run before SetInOut: it skips parties whose changeParty is 1, and SetInOut
            // resets that flag to 0.
            UpdateActiveUnits();

            //パーティー入り替え
            this.SetInOut();
        }

        /// <summary>
        /// Applied to every player unit, own units included.
        /// </summary>
        private void HideAllHateIcons()
        {
            this._playerBattleUnitList.ForEach(unit => unit.HideHateIcon());
        }

        /// <summary>
        /// 現在の入り直しを含めたバトルパーティを元に、
        /// バトルで使用するアクティブユニットのリストを更新する
        /// </summary>
        private void UpdateActiveUnits()
        {
            // Clears and refills p_active_unitVOs from sort_battle_partyVOs in three passes, for
            // party index 3, then 1, then 2. Parties leaving this turn (changeParty 1) are
            // skipped. Within a party, units are reordered by a fixed pattern for 1 to 5 units;
            // any other count, or any other party index, adds nothing.
            App.core.currentBattleVO.p_active_unitVOs.Clear();

            foreach (var battleParty in App.core.currentBattleVO.sort_battle_partyVOs)
            {
                if (battleParty.changeParty == 1)
                {
                    continue;
                }
                // The party index 3 pass runs first, so its units lead the list.
                if (battleParty.party_index != 3)
                {
                    continue;
                }
                if (battleParty.unitVOs.Count == 1)
                {
                    // A party 3 with one unit adds that unit twice.
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[0]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[0]);
                }
                else if (battleParty.unitVOs.Count == 2)
                {
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[1]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[0]);
                }
                else if (battleParty.unitVOs.Count == 3)
                {
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[1]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[0]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[2]);
                }
                else if (battleParty.unitVOs.Count == 4)
                {
                    // Four units are added in the order 3, 1, 0, 2 for party indexes 3 and 2. Five
                    // units use 3, 1, 0, 2, 4 in every pass.
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[3]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[1]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[0]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[2]);
                }
                else if (battleParty.unitVOs.Count == 5)
                {
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[3]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[1]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[0]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[2]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[4]);
                }
            }

            foreach (var battleParty in App.core.currentBattleVO.sort_battle_partyVOs)
            {
                if (battleParty.changeParty == 1)
                {
                    continue;
                }
                // Second pass: party index 1 units follow those of index 3.
                if (battleParty.party_index != 1)
                {
                    continue;
                }
                if (battleParty.unitVOs.Count == 1)
                {
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[0]);
                }
                if (battleParty.unitVOs.Count == 2)
                {
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[1]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[0]);
                }
                if (battleParty.unitVOs.Count == 3)
                {
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[1]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[0]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[2]);
                }
                if (battleParty.unitVOs.Count == 4)
                {
                    // In this pass, four units are added in the order 1, 3, 0, 2.
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[1]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[3]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[0]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[2]);
                }
                if (battleParty.unitVOs.Count == 5)
                {
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[3]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[1]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[0]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[2]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[4]);
                }
            }

            foreach (var battleParty in App.core.currentBattleVO.sort_battle_partyVOs)
            {
                if (battleParty.changeParty == 1)
                {
                    continue;
                }
                // Third pass: party index 2 units come last.
                if (battleParty.party_index != 2)
                {
                    continue;
                }
                if (battleParty.unitVOs.Count == 1)
                {
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[0]);
                }
                if (battleParty.unitVOs.Count == 2)
                {
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[1]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[0]);
                }
                if (battleParty.unitVOs.Count == 3)
                {
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[1]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[0]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[2]);
                }
                if (battleParty.unitVOs.Count == 4)
                {
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[3]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[1]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[0]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[2]);
                }
                if (battleParty.unitVOs.Count == 5)
                {
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[3]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[1]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[0]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[2]);
                    App.core.currentBattleVO.p_active_unitVOs.Add(battleParty.unitVOs[4]);
                }
            }
        }

        /// <summary>
        /// Applies pending party swaps to built units. changeParty 1 either knocks the unit back or
        /// sends it out, and changeParty 2 brings it in. Units with no built battle unit are
        /// ignored.
        /// </summary>
        private void SetInOut()
        {
            bool is_regist_in = false;
            bool is_regist_out = false;

            foreach (var battleParty in App.core.currentBattleVO.battle_partyVOs)
            {
                foreach (var unit in battleParty.unitVOs)
                {
                    PlayerBattleUnit playerUnit = this.GetUnitPlayer(unit.battle_index);
                    if (playerUnit != null)
                    {
                        if (battleParty.changeParty == 1)
                        {
                            // A knockback exit does not set the out flag, so it plays no escape
                            // sound.
                            if (battleParty.knockback)
                            {
                                playerUnit.KnockbackSet();
                            }
                            else
                            {
                                playerUnit.OutSet();
                                is_regist_out = true;
                            }
                        }
                        else if (battleParty.changeParty == 2)
                        {
                            playerUnit.InSet();
                            is_regist_in = true;
                        }
                    }
                }
                // Every party's flag is reset whether or not it had units, so a second call right
                // after does nothing.
                battleParty.changeParty = 0;
            }

            // Each sound plays at most once per call, however many units moved.
            if (is_regist_in) { appearSE.PlaySE(); }
            if (is_regist_out) { escapeSE.PlaySE(); }
        }

        /// <summary>
        /// 敵ユニットの配置
        /// </summary>
        public void InitPositionUnitEnemy()
        {
            // Enemies with a negative pos are left where they are.
            foreach (var unit in this._enemyBattleUnitList)
            {
                if (unit.enemyUnitVO.pos < 0) continue;

                unit.SetInitPosition();
            }
        }

        /// <summary>
        /// ユニットがすべて生成できているかどうか
        /// </summary>
        /// <returns><c>true</c>, if unit was created, <c>false</c> otherwise.</returns>
        public bool IsCreatedUnit()
        {
            // Returns false at the first player or enemy unit that is not ready yet; empty lists
            // count as ready.
            foreach (var unit in this._playerBattleUnitList)
            {
                if (!unit.ReadyCheck())
                {
                    return false;
                }
            }

            foreach (var unit in this._enemyBattleUnitList)
            {
                if (!unit.ReadyCheck())
                {
                    return false;
                }
            }

            // Enemy positions are set on every call that returns true, not just the first.
            this.InitPositionUnitEnemy();

            return true;
        }

        /// <summary>
        /// HOT回復
        /// </summary>
        public void HpHot(HotDotInfo a_info)
        {
            // unit_type 1 is looked up among player units and 2 among enemy units; an unknown
            // battle_index returns early without logging.
            BattleInfo.Unit actor = a_info.actor;

            // 設定用のユニットの取得
            PlayerBattleUnit battleUnitPlayer = null;
            EnemyBattleUnit battleUnitEnemy = null;
            // State from the actor is synced before the number is shown, and BuffCheck runs for
            // player units only.
            if (actor.unit_type == 1)
            {
                battleUnitPlayer = this.GetUnitPlayer(actor.battle_index);
                if (battleUnitPlayer == null)
                {
                    return;
                }
                battleUnitPlayer.SyncUnit(actor);
                battleUnitPlayer.SetRecoveryHpNum(a_info.value, null, battleUnitPlayer.unitVO.name, 7, true);
                battleUnitPlayer.BuffCheck();
            }
            else if (actor.unit_type == 2)
            {
                battleUnitEnemy = this.GetUnitEnemy(actor.battle_index);
                if (battleUnitEnemy == null)
                {
                    return;
                }
                battleUnitEnemy.SyncUnit(actor);
                battleUnitEnemy.SetRecoveryHpNum(a_info.value, null, battleUnitEnemy.enemyUnitVO.name, 7, false);
            }
            var name = actor.unit_type == 1 ? battleUnitPlayer.unitVO.name : battleUnitEnemy.enemyUnitVO.name;
            Debug.logger.Log("HOT: " + name + "が" + a_info.value + "回復\n");
        }
        /// <summary>
        /// MP HOT
        /// </summary>
        public void MpHot(HotDotInfo a_info)
        {
            // Goes through GetBattleUnit, which treats any unit_type other than 1 as an enemy.
            BattleInfo.Unit actor = a_info.actor;

            // 設定用のユニットの取得
            BattleUnitBase battleUnit = this.GetBattleUnit(actor.unit_type, actor.battle_index);
            // A missing unit returns before the sync and before the log.
            if (battleUnit == null)
            {
                return;
            }
            battleUnit.SyncUnit(actor);
            // The player and enemy branches pass different kind codes, and only players re-check
            // buffs.
            if (actor.unit_type == 1)
            {
                battleUnit.SetRecoveryMpNum(a_info.value, null, battleUnit.unitVOBase.name, 7, true);
                battleUnit.BuffCheck();
            }
            else
            {
                battleUnit.SetRecoveryMpNum(a_info.value, null, battleUnit.unitVOBase.name, 22, false);
            }
            Debug.logger.Log("HOT: " + battleUnit.unitVOBase.name + "が" + a_info.value + " MP回復\n");
        }
        /// <summary>
        /// HPSP回復
        /// </summary>
        public void HpBurst(HpBurstInfo a_info)
        {
            // Shows a burst heal labelled with the ability name; an unknown unit is silently
            // ignored, and no log is written.
            BattleInfo.Unit actor = a_info.actor;

            // キャラ取得と回復
            if (actor.unit_type == 1)
            {
                PlayerBattleUnit battleUnit = this.GetUnitPlayer(actor.battle_index);
                if (battleUnit != null)
                {
                    battleUnit.SyncUnit(actor);
                    battleUnit.SetRecoveryHpNum(a_info.value, a_info.ability_name, battleUnit.unitVO.name, 29, true);
                    battleUnit.BuffCheck();
                }
            }
            else if (actor.unit_type == 2)
            {
                EnemyBattleUnit battleUnit = this.GetUnitEnemy(actor.battle_index);
                if (battleUnit != null)
                {
                    battleUnit.SyncUnit(actor);
                    battleUnit.SetRecoveryHpNum(a_info.value, a_info.ability_name, battleUnit.enemyUnitVO.name, 29, false);
                }
            }
        }
        /// <summary>
        /// DOT回復
        /// </summary>
        public void Dot(HotDotInfo a_info)
        {
            // Same routing as HpHot, but it shows damage, and a missing unit does not return
            // early.
            BattleInfo.Unit actor = a_info.actor;

            // 設定用のユニットの取得
            PlayerBattleUnit battleUnitPlayer = null;
            EnemyBattleUnit battleUnitEnemy = null;
            if (actor.unit_type == 1)
            {
                battleUnitPlayer = this.GetUnitPlayer(actor.battle_index);
                if (battleUnitPlayer != null)
                {
                    battleUnitPlayer.SyncUnit(actor);
                    battleUnitPlayer.SetDamageNum(a_info.value, string.Empty, battleUnitPlayer.unitVO.name, 12, true, 1, 0, false, false, false, false, true);
                    battleUnitPlayer.BuffCheck();
                }
            }
            else if (actor.unit_type == 2)
            {
                battleUnitEnemy = this.GetUnitEnemy(actor.battle_index);
                if (battleUnitEnemy != null)
                {
                    battleUnitEnemy.SyncUnit(actor);
                    battleUnitEnemy.SetDamageNum(a_info.value, string.Empty, battleUnitEnemy.enemyUnitVO.name, 12, false, 1, 0, false, false, false, false, true);
                }
            }
            // Falls back to an empty name so the log line below still works when the unit was not
            // found.
            var name = actor.unit_type == 1 ? (battleUnitPlayer != null ? battleUnitPlayer.unitVO.name : string.Empty) : (battleUnitEnemy != null ? battleUnitEnemy.enemyUnitVO.name : string.Empty);
            Debug.logger.Log("DOT: " + name + "が" + a_info.value + "ダメージ\n");
        }

        /// <summary>
        /// Checks every player-side unit, own units included.
        /// </summary>
        public bool HasPlayer(int a_player_id)
        {
            return this._playerBattleUnitList.Any(u => u.unitVO.player_id == a_player_id);
        }

        /// <summary>
        /// unit_type 1 means player side; every other value is looked up among enemies.
        /// </summary>
        public BattleUnitBase GetBattleUnit(int unit_type, int battle_index)
        {
            if (unit_type == 1)
            {
                return this.GetUnitPlayer(battle_index);
            }
            else
            {
                return this.GetUnitEnemy(battle_index);
            }
        }

        public PlayerBattleUnit GetUnitPlayer(int battle_index)
        {
            // Returns the first unit with this battle_index, or null. CreatePlayerUnit relies on
            // this to avoid building duplicates.
            return this._playerBattleUnitList.FirstOrDefault(u => u.unitVO.battle_index == battle_index);
        }

        public EnemyBattleUnit GetUnitEnemy(int battle_index)
        {
            return this._enemyBattleUnitList.FirstOrDefault(e => e.enemyUnitVO.battle_index == battle_index);
        }

        public OwnBattleUnit FindOwnBattleUnit(int battle_index)
        {
            // -1 short-circuits to null; only own units are searched.
            if (battle_index == -1)
            {
                return null;
            }

            var own_unit = this._ownBattleUnitList.FirstOrDefault(u => u.unitVO.battle_index == battle_index);
            return own_unit;
        }

        /// <summary>
        /// 攻撃対象
        /// </summary>
        public float AttackTargets(List<BattleTargetVO> a_battleTargets, bool a_self)
        {
            // 衝撃波対象リストで使う
            List<BattleUnitBase> unitList = new List<BattleUnitBase>();

            // Applies each target's effects to its unit, skipping targets with no unit. It then
            // returns the midpoint of the player targets' local x, or -1 when there were none.
            foreach (var battleTarget in a_battleTargets)
            {
                BattleUnitBase battleUnit = this.GetBattleUnit(battleTarget.unit_type, battleTarget.battle_index);
                if (battleUnit == null)
                {
                    continue;
                }

                bool is_player = (battleTarget.unit_type == 1); // 被攻撃キャラ判定

                // 衝撃波リストに追加
                if (is_player)
                {
                    // Only player-side targets feed the midpoint; enemy targets get effects but do
                    // not affect the result.
                    unitList.Add(battleUnit);
                }

                AttackEffect(battleTarget, battleUnit, is_player, a_self);
            }

            // The caller's list is emptied, so targets cannot be applied twice from the same list.
            a_battleTargets.Clear();

            // xの最小最大値を取得する
            float min_x = float.MaxValue;
            // Starting at the float extremes makes the first unit set both the minimum and the
            // maximum.
            float max_x = float.MinValue;
            float middle_x = -1f;
            foreach (var battleUnit in unitList)
            {
                if (min_x > battleUnit.transform.localPosition.x)
                {
                    min_x = battleUnit.transform.localPosition.x;
                }

                if (max_x < battleUnit.transform.localPosition.x)
                {
                    max_x = battleUnit.transform.localPosition.x;
                }
            }

            // 最小と最大の中点を取得する
            if (unitList.Count != 0)
            {
                // For example, player targets at x 2, 5 and 3 give min 2 and max 5, so the
                // midpoint is 3.5.
                middle_x = min_x + (max_x - min_x) * 0.5f;
            }

            return middle_x;
        }

        /// <summary>
        /// Applies the HP part and the MP part of one target independently, so a target can both
        /// heal and lose MP. It then plays either the miss effect or the named attack effect. name
        /// and effectName stay empty strings throughout.
        /// </summary>
        private void AttackEffect(BattleTargetVO battleTarget, BattleUnitBase a_battleUnitChar, bool a_player, bool a_self)
        {
            string name = string.Empty; // キャラ名
            string effectName = string.Empty; // エフェクト名

            // HP効果
            // 回復
            if (battleTarget.hp_type == 1) // HP回復
            {
                // Each HP value is shown as its own heal, and PlusHPEffect plays once per value
                // rather than once per target.
                foreach (int num in battleTarget.hp_value)
                {
                    a_battleUnitChar.SetRecoveryHpNum(num, effectName, name, battleTarget.ability_kind, a_player);
                    // HP自動回復
                    if (battleTarget.after_battle_recover)
                    {
                        a_battleUnitChar.AutoRecoveryHPEffect();
                    }
                    // HP増加エフェクト
                    a_battleUnitChar.PlusHPEffect();
                }
            }
            else if (battleTarget.hp_type == 2) // HPダメージ
            {
                // All HP hits are passed in one call through battleTarget, followed by a single
                // hit effect.
                a_battleUnitChar.SetDamageNums(effectName, name, battleTarget, a_player, a_self);

                // ダメージを喰らうエフェクト
                a_battleUnitChar.MinusHPEffect();
            }

            // MP効果
            if (battleTarget.mp_type == 1) // MP回復
            {
                // Each MP value is shown separately; unlike the HP branch, PlusMPEffect plays once
                // after the loop.
                foreach (int num in battleTarget.mp_value)
                {
                    a_battleUnitChar.SetRecoveryMpNum(num, effectName, name, battleTarget.ability_kind, a_player);
                    // MP自動回復
                    if (battleTarget.after_battle_recover)
                    {
                        a_battleUnitChar.AutoRecoveryMPEffect();
                    }
                }
                // MP増加エフェクト
                a_battleUnitChar.PlusMPEffect();
            }
            else if (battleTarget.mp_type == 2) // MPダメージ
            {
                int cnt = 0;

                // Each MP hit carries the total hit count and its running index (0, 1, 2 and so
                // on) together with the critical, double and counter flags.
                foreach (int num in battleTarget.mp_value)
                {
                    a_battleUnitChar.SetDamageNum(num, effectName, name, battleTarget.ability_kind, a_player, battleTarget.mp_value.Count, cnt++, battleTarget.critical, battleTarget.double_flag, battleTarget.counter_flag, a_self);
                }
                // MPのダメージを喰らうエフェクト
                a_battleUnitChar.MinusMPEffect();
            }

            // ミスエフェクト
            if (battleTarget.miss)
            {
                // A miss replaces the attack effect; it does not stop the numbers above from being
                // shown.
                a_battleUnitChar.PlayMissEffect();
            }
            else
            {
                // 攻撃エフェクト
                a_battleUnitChar.SetEffect(battleTarget.effectName);
            }
        }

        /// <summary>
        /// Prepares only the player-side units; enemies are not called here.
        /// </summary>
        public void PrepareUnitFinish()
        {
            foreach (PlayerBattleUnit playerBattleUnit in _playerBattleUnitList)
            {
                playerBattleUnit.PrepareToFinish();
            }
        }

        public bool AllUnitFinish()
        {
            List<BattleUnitBase> units = new List<BattleUnitBase>();
            _playerBattleUnitList.ForEach(a => units.Add(a));
            _enemyBattleUnitList.ForEach(a => units.Add(a));

            // Player units are checked first, then enemies, and the name and mode of the first
            // unfinished unit are logged.
            foreach (var unit in units)
            {
                // Inactive GameObjects are skipped, so hidden units never block the finish; empty
                // lists return true.
                if (!unit.gameObject.activeSelf) continue;
                if (unit.IsFinish()) continue;

                Debug.Log("AllUnitFinish: is wating for " + unit.GetUnitName() + " (" + unit.GetModeName() + ")");
                return false;
            }

            return true;
        }

        public List<int> GetHighHateUnitIds()
        {
            if (this._enemyBattleUnitList == null)
            {
                return null;
            }
            // Enemies whose real_hp is 0 are excluded. The ids come back in creation order,
            // duplicates included; null is returned only if the list does not exist yet.
            return this._enemyBattleUnitList
                .Where(e => e.enemyUnitVO.real_hp != 0)
                .Select(e => e.enemyUnitVO.hate_unit_id)
                .ToList();
        }

        /// <summary>
        /// Read by UpdateEnableCollision; after changing it, call that method again so the enemy
        /// colliders follow.
        /// </summary>
        public bool isOpenScreen = false;

        /// <summary>
        /// Shows the OwnPartyEffect on the parent object of each living own unit; units without
        /// that component are skipped.
        /// </summary>
        public void ShowOwnPartyEffects()
        {
            this._ownBattleUnitList.ForEach(unit =>
            {
                if (unit.unitVO.alive)
                {
                    var effect = unit.transform.parent.gameObject.GetComponent<OwnPartyEffect>();
                    if (effect != null)
                    {
                        effect.Show();
                    }
                }
            });
        }

        /// <summary>
        /// Hides the effect on every own unit, alive or not.
        /// </summary>
        public void HideOwnPartyEffects()
        {
            this._ownBattleUnitList.ForEach(unit =>
            {
                var effect = unit.transform.parent.gameObject.GetComponent<OwnPartyEffect>();
                if (effect != null)
                {
                    effect.Hide();
                }
            });
        }

        public void ShowTargetMask(BattleTarget battleTarget)
        {
            // 対象リストに１つも含まれない場合はマスク処理をしない
            var targetList = battleTarget.GetTargetList();
            // With no targets at all, the existing masks stay as they are.
            if (targetList.Count == 0)
            {
                return;
            }

            // Kind 10 masks all player units and own-party effects and unmasks all enemies. Kinds
            // 1, 2, 4, 6 and 7 mask all enemies and leave player masks as they were. Kind 0 only
            // logs an error, and any other kind clears every mask.
            switch (battleTarget.GetTargetKind())
            {
                case 10:
                    this._playerBattleUnitList.ForEach(u => u.StartMask());
                    this._enemyBattleUnitList.ForEach(u => u.StopMask());
                    this._ownBattleUnitList.ForEach(u =>
                    {
                        var effect = u.transform.parent.gameObject.GetComponent<OwnPartyEffect>();
                        if (effect != null)
                        {
                            effect.StartMask();
                        }
                    });
                    break;
                case 1:
                case 2:
                case 4:
                case 6:
                case 7:
                    this._enemyBattleUnitList.ForEach(u => u.StartMask());
                    break;
                case 0:
                    Debug.logger.LogError("Error", "[BattleUnitManager.ShowTargetMask] battleTarget.GetTargetKind() == TARGET_KIND_INVALID");
                    break;
                default:
                    this.StopMaskOfAllUnits();
                    break;
            }
        }

        public void ShowTargetMask(BattleTargetLow targetLow)
        {
            // Kind 10 masks the player side and every enemy except the one whose id matches
            // targetLow's enemy. Kinds 1, 2, 4, 6 and 7 mask all enemies. Unlike the other
            // overload, any other kind changes nothing, and no empty-target check is made.
            switch (targetLow.activeAbilityVO.target_kind)
            {
                case 10:
                    this._playerBattleUnitList.ForEach(u => u.StartMask());
                    this._ownBattleUnitList.ForEach(u =>
                    {
                        var effect = u.transform.parent.gameObject.GetComponent<OwnPartyEffect>();
                        if (effect != null)
                        {
                            effect.StartMask();
                        }
                    });
                    // Matching is by enemyUnitVO id, not battle_index.
                    this._enemyBattleUnitList.ForEach(u =>
                    {
                        if (targetLow.enemyUnitVO.id == u.enemyUnitVO.id)
                        {
                            u.StopMask();
                        }
                        else
                        {
                            u.StartMask();
                        }
                    });
                    break;
                case 1:
                case 2:
                case 4:
                case 6:
                case 7:
                    this._enemyBattleUnitList.ForEach(u => u.StartMask());
                    break;
            }

        }

        /// <summary>
        /// Clears the masks on all three lists, own-party effects included.
        /// </summary>
        public void HideTargetMask()
        {
            this.StopMaskOfAllUnits();
        }

        private void StopMaskOfAllUnits()
        {
            // Own units are unmasked here as player units and again through their OwnPartyEffect
            // on the parent object.
            this._playerBattleUnitList.ForEach(u => u.StopMask());
            this._enemyBattleUnitList.ForEach(u => u.StopMask());
            this._ownBattleUnitList.ForEach(u =>
           {
               var effect = u.transform.parent.gameObject.GetComponent<OwnPartyEffect>();
               if (effect != null)
               {
                   effect.StopMask();
               }
           });
        }

        /// <summary>
        /// Enemies can only be hit by a collider while no screen is open and no window is open;
        /// this must be called again whenever either of these changes.
        /// </summary>
        public void UpdateEnableCollision()
        {
            if (this._enemyBattleUnitList == null) return;

            foreach (var item in this._enemyBattleUnitList)
            {
                var collider = item.GetComponentInChildren<BoxCollider>();
                // Only the first BoxCollider found under each enemy is switched.
                collider.enabled = !this.isOpenScreen && !WindowManager.IsOpenAnyWindow();
            }
        }
    }
}
