/*
 * Runs one battle screen as a per-frame state machine that a subclass drives. The caller invokes
 * OnEnterFrame each frame; it advances _mode through loading, unit creation, a full sync with the
 * server, the battle loop, the win or loss sequence, fetching the result and exit, and its
 * ReturnStatus tells the caller when it may leave or pause. Server messages arrive through public
 * handlers such as SyncAll, SyncUnit, Action, BuffNotify and the Hot/Dot methods, which sync units
 * through BattleUnitManager and refresh BattleUIManager. Those handlers talk to the frame loop
 * through shared flags: _syncAllPross releases SYNC_ALL_WAIT, _battleFinished ends the loop, and
 * _battleProxyFinish and _resultNone settle the result. Outgoing commands go through
 * _realtimeBattleProxy, which a subclass must set, and OnLoadScene must resolve the managers
 * before CreateUnits runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

using Jalriren.Proxy;
using Jalriren.SceneController;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.UI.Com;
using Jalriren.Effect;
using Jalriren.Battle.Unit;
using Jalriren.Battle.UI;
using Jalriren.Sound;
using Jalriren.VO;
using Jalriren.Util;

using Jalriren.Battle;
using Jalriren.Battle.Unit;
using Scenes.ExpeditionMenu.Battle;
using System.Linq;

using Jalriren.Battle.BattleInfo;

namespace Jalriren.Battle
{
    /// <summary>
    /// Subclasses supply _realtimeBattleProxy and can override LoadScene, OnLoadScene,
    /// StartSyncAll, NoResponse, BattleResult, Action, ExitPross and UpdateBattle. The other public
    /// methods are handlers for server messages or senders of player commands.
    /// </summary>
    public abstract class BaseBattle
    {
        /// <summary>
        /// Polling intervals in milliseconds, compared against Utils.GetTimer differences in
        /// BATTLE_LOOP. The first request for the player list waits the shorter interval, and every
        /// later one waits the longer.
        /// </summary>
        public const int BATTLE_PLAYERS_POLLING_FIRST_TIME = 2000;
        public const int BATTLE_PLAYERS_POLLING_TIME = 10000;
		/// <summary>
		/// Timer value of the last player-list request. It starts at 0, so the first check measures
		/// from the timer's zero point and not from battle start.
		/// </summary>
		private int battle_players_polling_timer;
		private bool battle_players_polling_first_time = true;

        public const int COMMAND_TIME = 100000;

        public const int NO_ROT_RES_TIME = 600000;

        /// <summary>
        /// Set once the leader has sent BattleStartCmd, so the command goes out at most once
        /// between InitStateFlag calls.
        /// </summary>
        private bool _startPross;
        /// <summary>
        /// Set by SyncAll and cleared by StartSyncAll and InitStateFlag. SYNC_ALL_WAIT holds until
        /// it becomes true.
        /// </summary>
        private bool _syncAllPross;
        /// <summary>
        /// Counts resend rounds in RetrySyncAll. The fourth round fails the join.
        /// </summary>
        private int _syncAllRetry;
        /// <summary>
        /// Frames counted within the current resend round. The count wraps at 150.
        /// </summary>
        private int _syncAllRetryFrameNum;
        /// <summary>
        /// Set by BattleFinished. SYNC_ALL_WAIT, BATTLE_LOOP and FINISH_LOOP check it to jump to
        /// LOAD_RESULT.
        /// </summary>
        protected bool _battleFinished;
        /// <summary>
        /// Set only by BattleResult. LOAD_RESULT_WAIT reads it to pick WON or LOSE, and it is
        /// copied into the result VO.
        /// </summary>
        private bool _won;
        /// <summary>
        /// Cleared when LOAD_RESULT sends the finish request and set by BattleProxyFinishCallback.
        /// LOAD_RESULT_WAIT waits on it.
        /// </summary>
        private bool _battleProxyFinish;
        /// <summary>
        /// True when the finish callback found no BattleResultVO. LOAD_RESULT_WAIT then routes to
        /// EXIT instead of returning WON or LOSE.
        /// </summary>
        private bool _resultNone;
        /// <summary>
        /// Read in LOAD_RESULT_WAIT. A lost battle then goes through GOTO_HOME instead of returning
        /// LOSE at once.
        /// </summary>
        private bool _reload;
        /// <summary>
        /// True while an auto-target request is outstanding. SetAutoTarget sets it; NextAutoTarget
        /// and SyncAll clear it.
        /// </summary>
        private bool _setAutoTargetReq = true;
        /// <summary>
        /// One-shot callbacks for the pending sortie command. SortieCmdResponse runs one of them
        /// and clears both.
        /// </summary>
        private Action _sortieCmdAcceptCallback;
        private Action _sortieCmdRjectCallback;

        protected BattleUnitManager _battleUnitManager;

        protected BattleUIManager _battleUIManager;

        protected GameObject _backGroundField;
        
        protected BuffIconAsset _buffIconAsset;
        
        /// <summary>
        /// Loaded in CreateUnits and cleared in ExitPross.
        /// </summary>
        public BattleEffects effects = new BattleEffects();

        /// <summary>
        /// Only SetAutoTarget checks this for null. Every other command sender and RetrySyncAll
        /// assume a subclass has set it.
        /// </summary>
        protected IRealtimeBattleProxy _realtimeBattleProxy;

        public bool won {
            get { return _won; }
        } 

        public bool setAutoTargetReq {
            get { return _setAutoTargetReq; }
        }

        /// <summary>
        /// Seconds spent in the current mode. OnEnterFrame adds Time.deltaTime each frame and the
        /// _mode setter resets it to 0.
        /// </summary>
        private float _modeTime;

        /// <summary>
        /// Caps each win or loss wait at 5 seconds, so a unit that never reports finished cannot
        /// stall the end of the battle.
        /// </summary>
        private bool IsModeTimeOut{
            get {
                return _modeTime >= 5.0f;
            }
        }

        /// <summary>
        /// Always assign through this property. Every assignment logs the mode and resets
        /// _modeTime, even when the mode stays the same, and IsModeTimeOut depends on that reset.
        /// </summary>
        protected BattleMode _mode
        {
            get {
                return __mode;
            }
            set {
                Debug.logger.Log("mode = " + value);
                __mode = value;
                _modeTime = 0;
            }
        }

        /// <summary>
        /// Backing field for _mode. Writing it directly skips the log and the timer reset.
        /// </summary>
        protected BattleMode __mode;
        /// <summary>
        /// Once the battle VO reports this many parties, BATTLE_LOOP stops polling for the player
        /// list.
        /// </summary>
        private const int MAX_PARTY_NUM = 10;

        public const int RESULT_PLAYER_WON = 1;
        public const int RESULT_PLAYER_LOST = 2;
        public const int RESULT_PLAYER_ERROR = -1;

        /// <summary>
        /// Returned by OnEnterFrame. NOTING is an alias of STAY, so both have the value 0.
        /// CANNOT_PAUSE is returned only during the win and loss unit waits.
        /// </summary>
        public enum ReturnStatus {
            STAY,
            NOTING = STAY,
            CANNOT_PAUSE,
            WON,
            LOSE
        }

        /// <summary>
        /// OnEnterFrame switches on these states. Several of them, such as LOT, WON_LOOP and
        /// API_WAIT, have no case or only idle, so the battle stays in them until something outside
        /// the switch sets another mode.
        /// </summary>
        protected enum BattleMode
        {
            NONE,
            LOAD_SCENE_WAIT,
            LOAD_ASSET_BUNDLE_WAIT,
            WAIT_BATTLE_START,
            CREATE_UNIT_WAIT,
            SYNC_ALL_WAIT,
            BATTLE_LOOP,
            WON_UNIT_START_WAIT,
            WON_UNIT_WAIT,
            WON_LOOP,
            LOST_UNIT_WAIT,
            LOST,
            LOST_LOOP,
            LOT_RESULT_WAIT,
            LOT,
            LOT_LOOP,
            FINISH,
            FINISH_LOOP,
            LOAD_RESULT,
            LOAD_RESULT_WAIT,
            RESULT,
            RESULT_LOOP,
            RESULT_FINISH,
            RESULT_FINISH_WAIT,
            EXIT,
            FADE_OUT,
            GOTO_HOME,
            GOTO_HOME_LOOP,
            JOIN_FAILD,
            JOIN_FAILD_WAIT,
            ERROR,
            ERROR_WAIT,
            API_WAIT,
            // ソロ続行ボタン待ち
            SOLO_CONTINUE_WAIT,
            // ソロ続行
            SOLO_CONTINUE_YES,
            // ソロ続行しない
            SOLO_CONTINUE_NO,
        }

        /// <summary>
        /// Resets the per-battle flags before units are created. CreateUnits calls it. Polling
        /// state, _battleProxyFinish and _resultNone are set where they are used instead.
        /// </summary>
        private void InitStateFlag()
        {
            _syncAllRetryFrameNum = 0;
            _syncAllRetry = 0;
            _setAutoTargetReq = true;
            _syncAllPross = false;
            _startPross = false;
            _won = false;
            _battleFinished = false;
        }


        /// <summary>
        /// Runs on every path that leaves the battle: the WON and LOSE returns, GOTO_HOME_LOOP and
        /// EXIT. It clears the effects and fades out all sound effects over one second.
        /// </summary>
        public virtual void ExitPross()
        {
            effects.Clear();
            SoundManager.Instance.sePlayer.FadeOutAll(1.0f);
        }

        /// <summary>
        /// Finds the actor by unit type and battle index. If the unit is unknown, the notice is
        /// dropped with no log.
        /// </summary>
        public void BuffNotify(BattleInfo.Buff a_info)
        {
            BattleInfo.Unit la_actor = a_info.actor;
            int la_unit_type = la_actor.unit_type;
            BattleUnitBase lo_unit = _battleUnitManager.GetBattleUnit(la_unit_type, la_actor.battle_index);
            if (lo_unit != null)
            {
                // buff情報を同期
                lo_unit.BuffNotify(a_info);
                // 変数以外の情報も同期
                lo_unit.SyncUnit(la_actor, false);

                string la_name = lo_unit.unitVOBase.name;
                // Chooses the start or end wording for the log line that follows.
                string la_buff = a_info.start ? "開始" : "終了";

                Debug.logger.Log("BUFF: " + la_name
					+ "が" + ActiveAbilityDef.ability_kind_label(a_info.ability_kind) + la_buff);
            }
        }

        /// <summary>
        /// Applies a full server snapshot. Each player's units are synced, null entries are
        /// skipped, and only the local player's target selection is restored. The battle VO is
        /// updated afterwards, player positions and the enemy layout are rebuilt, and _syncAllPross
        /// is set so that SYNC_ALL_WAIT can move on to BATTLE_LOOP.
        /// </summary>
        public void SyncAll(List<PlayerDetail> a_info)
        {
            foreach (var la_detail in a_info)
            {
                if (la_detail == null) continue;

                // player 同期
                if (la_detail.units != null)
                {
                    SyncAllUnits(la_detail.units);
                }

                // target更新
                int lv_player_id = la_detail.player_id;
                // Target buttons show only the local player's choice. Other players' target_index
                // values are ignored.
                if (lv_player_id == App.core.playerVO.id)
                {
                    SetTargetButtonSelect(la_detail.target_index);
                }
            }

            App.core.currentBattleVO.FromBattleServerSyncAll(a_info);
            _battleUnitManager.SetPositionUnitPlayer();
            // A snapshot answers any outstanding auto-target request.
            _setAutoTargetReq = false;
            _syncAllPross = true;
            _battleUnitManager.InitPositionUnitEnemy();
        }

        /// <summary>
        /// Units of any type other than player or enemy are ignored. Player units are synced with
        /// true and enemy units with false.
        /// </summary>
        private void SyncAllUnits(List<BattleInfo.Unit> a_units)
        {
            foreach (var la_unit in a_units)
            {
                int la_unit_type = la_unit.unit_type;
                int la_battle_index = la_unit.battle_index;

                // player/enemyだけ処理する
                if (la_unit_type == UnitVO.UnitType.PLAYER)
                {
                    var lo_player = _battleUnitManager.GetUnitPlayer(la_battle_index);
                    if (lo_player != null)
                    {
                        lo_player.SyncUnit(la_unit, true);
                    }
                }
                if (la_unit_type == UnitVO.UnitType.ENEMY)
                {
                    var lo_enemy = _battleUnitManager.GetUnitEnemy(la_battle_index);
                    if (lo_enemy != null)
                    {
                        lo_enemy.SyncUnit(la_unit, false);
                    }
                }
            }

            // The boss is the first enemy in list order with pos other than -1. If no enemy
            // qualifies, the current boss stays as it is.
            if (a_units.Count > 0)
            {
                // bossを更新
                var lo_boss_unit = a_units.FirstOrDefault(u => (u.pos != -1 &&
                    u.unit_type == UnitVO.UnitType.ENEMY));
                if (lo_boss_unit != null)
                {
                    _battleUnitManager.SetBossUnit(lo_boss_unit.battle_index);
                    _battleUIManager.SyncBoss();
                }
            }
        }

        /// <summary>
        /// Syncs one unit, with true for both players and enemies, unlike SyncAllUnits. Other unit
        /// types and unknown indexes log an error and change nothing.
        /// </summary>
        public void SyncUnit(BattleInfo.Unit a_info)
        {
            BattleUnitBase lo_unit = null;
            int la_type = a_info.unit_type;
            int la_index = a_info.battle_index;
            if (la_type == UnitVO.UnitType.PLAYER) {
                lo_unit = _battleUnitManager.GetUnitPlayer(la_index);
            }
            else if (la_type == UnitVO.UnitType.ENEMY) {
                lo_unit = _battleUnitManager.GetUnitEnemy(la_index);
            }
            if (lo_unit == null) {
                Utils.LogError("[BaseBattle::Syncunit] battleUnit == null, unit_type:" + la_type + " battle_index:" + la_index);
                return;
            }

            lo_unit.SyncUnit(a_info, true);
            // Enemy positions are rebuilt after every single-unit sync, because a sync can show or
            // hide an enemy.
            _battleUnitManager.InitPositionUnitEnemy();
        }

        // Enemy を増援として出現させる。
        // メガ盛りや敵分割で使用される。
        // PlayerのSyncUnitでは倒している敵にbattleunitが紐づけられるので、
        // BattleInfo.Unit.alive にかかわらず無理やり対象Enemyをpullupしたい場合に用いる。
        public void PopEnemy(BattleInfo.Unit a_info)
        {
            // Only enemies are looked up. Any other unit type falls through to the error log.
            BattleUnitBase lo_unit = null;
            if (a_info.unit_type == UnitVO.UnitType.ENEMY) {
                lo_unit = _battleUnitManager.GetUnitEnemy(a_info.battle_index);
            }
            if (lo_unit == null) {
                Utils.LogError("[BaseBattle::Pop Enemy]");
                return;
            }

            lo_unit.SyncUnit(a_info, false); // count配列を更新しないように
            _battleUnitManager.InitPositionUnitEnemy();
        }

        /// <summary>
        /// Syncs each enemy in the list and hides those whose real_hp is exactly 0. Entries that
        /// are not enemies, or that have no unit, are skipped. The list must hold at least one unit
        /// with pos other than -1, because First throws when nothing matches; that unit becomes the
        /// boss.
        /// </summary>
        public void MutateEnemy(List<BattleInfo.Unit> units) {
            foreach (var unitInfo in units) {
                EnemyBattleUnit lo_additionalEnemyUnit = null;
                if (unitInfo.unit_type == UnitVO.UnitType.ENEMY) {
                    lo_additionalEnemyUnit = _battleUnitManager.GetUnitEnemy(unitInfo.battle_index);
                }
                // Uses the unit type's bool conversion instead of a null comparison.
                if (!lo_additionalEnemyUnit) {
                    continue;
                }
                lo_additionalEnemyUnit.SyncUnit(unitInfo, false);
                if (unitInfo.real_hp == 0) {
                    lo_additionalEnemyUnit.HideForMutate();
                }
            }

            _battleUnitManager.InitPositionUnitEnemy();
            _battleUnitManager.SetBossUnit(units.First(u => u.pos != -1).battle_index);
            _battleUIManager.SyncBoss();
        }

        /// <summary>
        /// Brings in one enemy. The unit is made visible only when its pos is not -1, and then
        /// fades in. Other unit types are ignored without a log.
        /// </summary>
        public void GushEnemy(BattleInfo.Unit unitInfo) {
            if (unitInfo.unit_type != UnitVO.UnitType.ENEMY) {
                return;
            }

            EnemyBattleUnit lo_enemy = _battleUnitManager.GetUnitEnemy(unitInfo.battle_index);
            if (lo_enemy == null) {
                Utils.LogError("[BaseBattle#GushEnemy] EnemyUnit not found!");
                return;
            }

            lo_enemy.SyncUnit(unitInfo, false);
            lo_enemy.SetObjectActive((lo_enemy.enemyUnitVO.pos != -1));
            lo_enemy.GushFadeIn();
            _battleUnitManager.InitPositionUnitEnemy();
        }

        /// <summary>
        /// Looks up the enemy by battle index and logs an error if there is none.
        /// </summary>
        public void BreakAbilityBarrier(int battle_index) {
            EnemyBattleUnit lo_enemy = _battleUnitManager.GetUnitEnemy(battle_index);
            if (lo_enemy == null) {
                Utils.LogError("[BaseBattle#BreakAbilityBarrier] EnemyUnit not found!");
                return;
            }

            lo_enemy.BreakAbilityBarrier();
        }

        /// <summary>
        /// Rejected commands are only logged. No state is rolled back.
        /// </summary>
        public void CommandFailed(BattleInfo.FailedInfo info) {
            Utils.Log(string.Format("failed: {0} ,cmd: {1}, msg: {2}", info.actor.battle_index, info.rejected_cmd, info.message));
        }

        /// <summary>
        /// Does nothing when no proxy is set. Otherwise the request flag stays true until
        /// NextAutoTarget or SyncAll answers.
        /// </summary>
        public void SetAutoTarget(EnemyUnitVO a_enemyUnitVO)
        {
            if (_realtimeBattleProxy != null)
            {
                _setAutoTargetReq = true;
                _realtimeBattleProxy.BattleSetAutoTargetCmd(a_enemyUnitVO);
            }
        }

        /// <summary>
        /// The server's chosen target replaces the selection and ends the pending request.
        /// </summary>
        public void NextAutoTarget(NextAutoTargetInfo a_info)
        {
            _setAutoTargetReq = false;
            int la_target_index = a_info.target_index;
            SetTargetButtonSelect(la_target_index);
        }

        /// <summary>
        /// Every enemy is first deselected, with its button disabled when dead and enabled when
        /// alive. Then only the target is selected. An unknown index leaves no button selected.
        /// </summary>
        private void SetTargetButtonSelect(int target_index)
        {
            foreach (EnemyBattleUnit enemyUnit in _battleUnitManager.enemyBattleUnitList)
            {
                if (enemyUnit.enemyUnitVO.alive)
                {
                    enemyUnit.SetTargetButtonDisable(false);
                }
                else
                {
                    enemyUnit.SetTargetButtonDisable(true);
                }

                enemyUnit.SetTargetButtonSelect(false);
            }
            var lo_unit = _battleUnitManager.GetUnitEnemy(target_index);
            if (lo_unit != null)
            {
                lo_unit.SetTargetButtonSelect(true);
            }
        }

        public void TargetButtonUpdate()
        {
            foreach (var lo_enemy in _battleUnitManager.enemyBattleUnitList)
            {
                lo_enemy.TargetButtonUpdate();
            }
        }

        /// <summary>
        /// Ignored when the battle index matches no enemy.
        /// </summary>
        public void StancePrepare(StancePrepareInfo a_info)
        {
            //guard唱え開始
            EnemyBattleUnit lo_target = _battleUnitManager.GetUnitEnemy(a_info.battle_index);
            if (lo_target == null) return;
            lo_target.StancePrepare(a_info);
        }

        /// <summary>
        /// The order is fixed. Each target is synced and its buffs checked, then the actor is
        /// synced, then the actor plays the action, then the menu updates for own units. Targets
        /// without a unit are skipped, but the action still runs. A missing actor, or managers that
        /// are not loaded yet, abort the whole message.
        /// </summary>
        public virtual void Action(BattleInfo.ActionInfo a_info, bool a_after_battle_recover) {
            BattleInfo.Unit la_actor = a_info.actor;

            // シーンのロード中であればreturn
            if (_battleUIManager == null || _battleUnitManager == null) {
                return;
            }
            if (la_actor == null) {
                Debug.logger.LogError("Error", "BaseBattle.Action actor == null");
                return;
            }


            // Actorの取得
            BattleUnitBase la_battleUnit = _battleUnitManager.GetBattleUnit(la_actor.unit_type, la_actor.battle_index);
            if (la_battleUnit == null) {
                Debug.logger.LogWarning("Warning", "BaseBattle.Action la_battleUnit == null, unit_type:"
                                        + la_actor.unit_type + "battle_index:" + la_actor.battle_index);
                return;
            }


            // targetsの取得
            foreach (BattleInfo.Unit lo_target in a_info.targets) {
                BattleUnitBase lt_battleUnit = _battleUnitManager.GetBattleUnit(lo_target.unit_type, lo_target.battle_index);
                if (lt_battleUnit == null) {
                    Debug.logger.LogWarning("Warning", "BaseBattle.Action lt_battleUnit == null, unit_type:"
                                            + lo_target.unit_type + "battle_index:" + lo_target.battle_index);
                    continue;
                }
                lt_battleUnit.SyncUnit(lo_target, false); // まだここではdamage無反映

                // 付与されているバフ状態のチェック
                lt_battleUnit.BuffCheck();

                // A dead player target is only logged. Its unit is still synced and the action
                // goes on.
                if (lo_target.unit_type == UnitVO.UnitType.PLAYER && lo_target.real_hp <= 0) {
                    Debug.logger.LogWarning("Warning", "[BaseBattle.Action] " + lt_battleUnit.unitVOBase.name + " is dead");
                }
            }


            // actorの同期
            la_battleUnit.SyncUnit(la_actor, false);


            // 内容の実行
            la_battleUnit.Action(a_info, a_after_battle_recover);


            // メニューの可視性などを変更
            if (la_battleUnit is OwnBattleUnit) {
                // Only own units drive menu visibility changes.
                _battleUIManager.Action( ((OwnBattleUnit)la_battleUnit).unitVO );
            }
        }

        /// <summary>
        /// Called once per frame in SYNC_ALL_WAIT for raids. Every 150 frames a round ends. For
        /// example, at frames 150, 300 and 450 the round count becomes 1, 2 and 3 and
        /// BattleSyncAllCmd is resent, and at frame 600 it reaches 4 and the mode becomes
        /// JOIN_FAILD. The limit counts frames, so its length in seconds depends on the frame rate.
        /// </summary>
        private void RetrySyncAll()
        {
            _syncAllRetryFrameNum++;
            if (_syncAllRetryFrameNum >= 150)
            {
                _syncAllRetryFrameNum = 0;
                _syncAllRetry++;
                if (_syncAllRetry >= 4)
                {
                    _mode = BattleMode.JOIN_FAILD;
                }
                else
                {
                    _realtimeBattleProxy.BattleSyncAllCmd();
                }
            }
        }

        /// <summary>
        /// LOAD_SCENE_WAIT only idles in OnEnterFrame, so the next mode must come from OnLoadScene
        /// or a subclass.
        /// </summary>
        public virtual void LoadScene()
        {
            this._mode = BattleMode.LOAD_SCENE_WAIT;
        }

        public void StartLoadResult()
        {
            this._mode = BattleMode.LOAD_RESULT;
        }

        /// <summary>
        /// Acts only when a_fromFaye is true. It restores Time.timeScale to 1, records the outcome,
        /// and starts the winning or losing unit wait.
        /// </summary>
        public virtual void BattleResult(bool isWon, bool a_fromFaye)
        {
            if (a_fromFaye)
            {
                Time.timeScale = 1.0f;
                if (isWon)
                {
                    _won = true;
                    _mode = BattleMode.WON_UNIT_START_WAIT;
                }
                else
                {
                    _won = false;
                    _mode = BattleMode.LOST_UNIT_WAIT;
                }
            }
        }

        /// <summary>
        /// The proxy calls BattleProxyUpdateOtherUnitsCallback with the same detail once it has
        /// updated the other units.
        /// </summary>
        public void Join(BattleInfo.PlayerDetail a_info)
        {
            App.proxy.battleProxy.UpdateOtherUnits(BattleProxyUpdateOtherUnitsCallback, a_info);
        }

        public void BattleProxyUpdateOtherUnitsCallback(BattleInfo.PlayerDetail a_info)
        {
            // The VO is updated even while the scene is still loading. Units are built from it
            // once the managers exist.
            App.core.currentBattleVO.FromBattleServerPlayer(a_info);
            if (_battleUnitManager == null)
            {
                Debug.logger.Log("**********************************\n_battleUnitManager == NULL!!\n**********************************");
                return;
            }
            _battleUnitManager.CreatePlayerUnits();
            _battleUnitManager.SetPositionUnitPlayer();
        }
        
        /// <summary>
        /// Every player's VO is updated before positions are set. The units are then synced with
        /// true, so the sync sees the new layout.
        /// </summary>
        public void ChangeMode(List<BattleInfo.PlayerDetail> players)
        {
            foreach (BattleInfo.PlayerDetail detail in players)
            {
                App.core.currentBattleVO.FromBattleServerPlayer(detail);
            }

            BattlePartyVO.DisableActionInquiry();
            _battleUnitManager.SetPositionUnitPlayer();
            foreach (BattleInfo.PlayerDetail detail in players)
            {
                var player_units = detail.units;
                foreach (var player_unit in player_units)
                {
                    PlayerBattleUnit lo_player = _battleUnitManager.GetUnitPlayer(player_unit.battle_index);
                    if (lo_player != null)
                    {
                        lo_player.SyncUnit(player_unit, true);
                    }
                }
            }
        }

        /// <summary>
        /// The Hot, Dot and burst handlers forward their payload to BattleUnitManager without any
        /// checks.
        /// </summary>
        public void HpHot(HotDotInfo a_info)
        {
            _battleUnitManager.HpHot(a_info);
        }

        public void MpHot(HotDotInfo a_info)
        {
            _battleUnitManager.MpHot(a_info);
        }

        public void HpBurst(HpBurstInfo a_info)
        {
            _battleUnitManager.HpBurst(a_info);
        }

        public void Dot(HotDotInfo a_info)
        {
            _battleUnitManager.Dot(a_info);
        }
        
        /// <summary>
        /// Fades out the current battle track over two seconds. LOAD_RESULT and GOTO_HOME use it.
        /// </summary>
        private void FadeOutBGM()
        {
            BGMPlayer lo_bgm = SoundManager.Instance.bgmPlayer;
            lo_bgm.FadeOut(App.core.currentBattleVO.bgm_path, 2.0f);
        }

        private void MusicResultWin()
        {
            SoundManager.Instance.PlayBGM("result_win");
        }

        private void MusicResultLose()
        {
            SoundManager.Instance.PlayBGM("result_lose");
        }

        /// <summary>
        /// SOLO_CONTINUE_YES uses this to restart the battle track after stopping all BGM.
        /// </summary>
        protected void StartToPlayBGM()
        {
            SoundManager.Instance.PlayBGM(App.core.currentBattleVO.bgm_path);
        }

        /// <summary>
        /// Resolves the managers and the background field by name in the loaded scene. CreateUnits
        /// and Fix3DUnitsScale need all three, so this must run first. LOAD_ASSET_BUNDLE_WAIT only
        /// idles, so the next step comes from outside the switch.
        /// </summary>
        protected virtual void OnLoadScene(SceneControllerBase battleScene)
        {
            // Clears earlier handlers, so the background-disable handler is attached once per
            // load.
            battleScene.ClearEventOnEnterComplete();
            battleScene.onEnterComplete += App.sceneLoader.DisableAllBackground;
            _battleUnitManager = battleScene.gameObject.FindDeep("BattleUnitManager").GetComponent<BattleUnitManager>();
            _battleUIManager = battleScene.gameObject.FindDeep("BattleUIManager").GetComponent<BattleUIManager>();
            _backGroundField = battleScene.gameObject.FindDeep("BackgroundField").FindDeep("Field");

            // アセットバンドルのロード
            _mode = BattleMode.LOAD_ASSET_BUNDLE_WAIT;
        }

		// /MainCamera/Unit、/BackgroundField/Fieldのサイズをキャンバスの高さに合わせて拡縮する。
		private void Fix3DUnitsScale() {
			// 高さの重要性が最も高いので、orgScaleは高さを元に算出する。
			float orgScale = 640f / (_battleUIManager.FindDeep("Canvas").transform as RectTransform).sizeDelta.y;

			// Scales the units by 640 divided by the canvas height. For example, a 720-high canvas
			// gives 640/720 ≈ 0.889, and a 640-high canvas gives 1.
			_battleUnitManager.transform.localScale = new Vector3(orgScale, orgScale, 1.0f);

            // The background is scaled only vertically. Its width keeps scale 1.
            _backGroundField.transform.localScale = new Vector3(1.0f, orgScale, 1.0f);
        }

        /// <summary>
        /// The order matters. Flags are reset first so that a new battle starts clean, then units
        /// and UI are created, effects are loaded, and the mode moves to CREATE_UNIT_WAIT.
        /// Fix3DUnitsScale comes last and needs the canvas and field that OnLoadScene found.
        /// </summary>
        public void CreateUnits()
        {
            InitStateFlag();
            _battleUnitManager.CreateUnit();
            _battleUIManager.Initialize(BattleAssets.Instance.GetBattleFieldName());

            // BattleEffect
            effects.Load(App.core.currentBattleVO);
            effects.LoadOtherEffect();

            _mode = BattleMode.CREATE_UNIT_WAIT;

			Fix3DUnitsScale();
        }

        /// <summary>
        /// The base version only clears _syncAllPross, so SYNC_ALL_WAIT waits for a fresh SyncAll.
        /// Overrides can add work at the same point.
        /// </summary>
        protected virtual void StartSyncAll()
        {
            _syncAllPross = false;
        }

        /// <summary>
        /// Has no effect before OnLoadScene has set the unit manager.
        /// </summary>
        public void SetIsOpenScreen(bool flg) {
            if (_battleUnitManager != null) {
                _battleUnitManager.isOpenScreen = flg;
            }
        }

        /// <summary>
        /// Call once per frame. The mode timer advances before the switch, so IsModeTimeOut sees
        /// this frame's time. Most paths return STAY. The caller should treat WON or LOSE as the
        /// end of the battle, because ExitPross has already run by then.
        /// </summary>
        public ReturnStatus OnEnterFrame()
        {
            _modeTime += Time.deltaTime;
            if (_battleUnitManager != null)
            {
                _battleUnitManager.UpdateEnableCollision();
            }

            switch (_mode)
            {
                // ローディングシーンに遷移する
                case BattleMode.LOAD_SCENE_WAIT:
                    break;

                    // バトルシーンへ遷移し、ローディング映像を停止
                    // ユニットを生成し、VOを作る
                case BattleMode.LOAD_ASSET_BUNDLE_WAIT:
                    break;

                // The owner, or a restarted battle, creates units at once. Other members wait for
                // isBattleStarted. After 30000 ms without it, counted from
                // waitingBattleStartCmdTime, the join fails.
                case BattleMode.WAIT_BATTLE_START:
                    // パーティリーダーならば作成へ
                    if (App.core.currentBattleVO.owner_id == App.core.playerVO.id || App.core.currentRaidBattle.isBattleRestarted)
                    {
                        _mode = BattleMode.CREATE_UNIT_WAIT;
                    }
                    // メンバーの場合、バトル開始のフラグがたったら開始処理を行う。
                    else if (App.core.currentRaidBattle.isBattleStarted)
                    {
                        App.core.currentRaidBattle.StartBattleJoin();
                        _mode = BattleMode.CREATE_UNIT_WAIT;
                    }
                    // 30秒でタイムアウトする
                    else if ((Utils.GetTimer() - App.core.currentRaidBattle.waitingBattleStartCmdTime) > 30000)
                    {
                        _mode = BattleMode.JOIN_FAILD;
                    }

                    break;

                    // クリエイト待ち
                case BattleMode.CREATE_UNIT_WAIT:
                    // 全員のユニットを生成する
                    if (_battleUnitManager.IsCreatedUnit())
                    {
                        StartSyncAll();
                        _mode = BattleMode.SYNC_ALL_WAIT;
                    }
                    break;

                    // バトルスタートコマンドを送信
                    // バトルスタート情報を取得
                case BattleMode.SYNC_ALL_WAIT:

                    // バトルが終了してしまった時
                    if (_battleFinished)
                    {
                        // A battle that ended during the sync goes straight to the result.
                        _mode = BattleMode.LOAD_RESULT;
                    }
                    else
                    {
                        if (App.core.currentBattleVO.battleType == BattleVO.BattleType.RAID)
                        {
                            RetrySyncAll();
                        }

                        if (_syncAllPross)
                        {
                            // A battle without a raid object counts as led by this client, so it
                            // sends the start command itself.
                            bool isPartyLeader = (App.core.currentBattleVO.owner_id == App.core.playerVO.id ||
                                                 App.core.currentRaidBattle == null);

                            //リーダーしか飛ばないコマンド
                            if (isPartyLeader && !_startPross)
                            {
                                _realtimeBattleProxy.BattleStartCmd();
                                _startPross = true;
                            }

                            _mode = BattleMode.BATTLE_LOOP;
                        }
                    }
                    break;

                case BattleMode.BATTLE_LOOP:
                    if (_battleFinished)
                    {
                        _mode = BattleMode.LOAD_RESULT;
                    }
                    else
                    {
                        // NoResponse is false in the base class. When a subclass reports true, the
                        // mode becomes ERROR_WAIT, which only idles.
                        if (NoResponse())
                        {
                            _mode = BattleMode.ERROR_WAIT;
                        }
                        else
                        {
                            BattleLoop();

                            // パーティ最大数の場合は、何もせず終了
                            if (App.core.currentBattleVO.NumPartys() >= MAX_PARTY_NUM)  break;

                            // 定期的にサーバからバトルプレーヤー一覧を受信する
                            var lv_time = Utils.GetTimer();

                            // For example, with the timer at 0 the first request goes out once
                            // more than 2000 ms have passed. The flag then switches to the 10000
                            // ms interval for later requests.
                            int lv_interval = battle_players_polling_first_time ? BATTLE_PLAYERS_POLLING_FIRST_TIME : BATTLE_PLAYERS_POLLING_TIME;
                            if ((lv_time - battle_players_polling_timer) > lv_interval)
                            {
                                // 初回のバトルプレーヤー一覧取得はローディング完了待ちからなので、2000msに一回(仮)で、バトルプレーヤー一覧を取りに行く。
                                battle_players_polling_first_time = false;

                                battle_players_polling_timer = lv_time;
                                _realtimeBattleProxy.BattlePlayerIdsCmd();
                            }
						}
                    }
                    break;

                    // 正常に戦闘が終了 -- とって: 正常に終了フェーズ
                case BattleMode.WON_UNIT_START_WAIT:
                    // Units keep ticking and are told to prepare to finish every frame. Win music
                    // and the players' Won calls start once all units finish or 5 seconds pass,
                    // and the mode change then starts a new 5-second window for WON_UNIT_WAIT.
                    BattleLoop();
                    _battleUnitManager.PrepareUnitFinish();
                    if (_battleUnitManager.AllUnitFinish() || IsModeTimeOut)
                    {
                        this.MusicResultWin();

                        _battleUnitManager.playerBattleUnitList.ForEach((player)=>{
                            player.Won();
                        });

                        _mode = BattleMode.WON_UNIT_WAIT;
                    }

                    return ReturnStatus.CANNOT_PAUSE;
   

                case BattleMode.WON_UNIT_WAIT:
                    BattleLoop();
                    if (_battleUnitManager.AllUnitFinish() || IsModeTimeOut)
                    {
                        _mode = BattleMode.FINISH;
                    }
                    break;

                // Only ticks units. No case leaves this mode.
                case BattleMode.WON_LOOP:
                    BattleLoop();
                    break;

                    // 敗北後フェーズ
                case BattleMode.LOST_UNIT_WAIT:
                    // Waits up to 5 seconds for the units to finish, then plays the loss sequence
                    // once.
                    BattleLoop();
                    if (_battleUnitManager.AllUnitFinish() || IsModeTimeOut)
                    {
                        _mode = BattleMode.LOST;
                    }

                    return ReturnStatus.CANNOT_PAUSE;
    

                    // 戦闘終了
                case BattleMode.LOST:

                    {
                        // Runs for a single frame. It picks the time-up effect if the timer ran
                        // out and the loss effect otherwise, and loads the voice asynchronously.
                        this.MusicResultLose();

                        // 破れた唱え
						GameObject lo_recastEffect = null;
                        if (_battleUIManager.battleTimer.isTimeUp()) {
							lo_recastEffect = _battleUIManager.timeupEffectPrefab;
                        }
                        else {
							lo_recastEffect = _battleUIManager.lostEffectPrefab;
                        }
						EffectManager.PlayEffect(lo_recastEffect, ()=>{
							// This callback, not the frame loop, moves the battle from LOST_LOOP
							// to LOAD_RESULT when the effect ends.
							_mode = BattleMode.LOAD_RESULT;
							return;
						});

                        // 破れた音声
						VoiceMasterVO.LoadVoice((int)VoiceMasterVO.KIND_ENUM.LOSE_BATTLE, 0, 0, (voice)=>{
							SoundManager.Instance.PlayVoice(voice.voice_path);
						});
                    }
                    _mode = BattleMode.LOST_LOOP;
                    break;

                case BattleMode.LOST_LOOP:
                    BattleLoop();
                    break;

                case BattleMode.FINISH:
                    BattleLoop();

                    // FINISH lasts a single frame. FINISH_LOOP then waits for BattleFinished
                    // before loading the result.
                    _mode = BattleMode.FINISH_LOOP;
                    break;

                case BattleMode.FINISH_LOOP:
                    BattleLoop();
                    if (_battleFinished)
                    {
                        _mode = BattleMode.LOAD_RESULT;
                    }
                    break;

                    // 結果取得中
                case BattleMode.LOAD_RESULT:
                    {
                        BattleLoop();
                        _mode = BattleMode.LOAD_RESULT_WAIT;
                        // The flag is cleared before the request is sent, so LOAD_RESULT_WAIT ends
                        // only on this request's callback.
                        _battleProxyFinish = false;
                        App.proxy.battleProxy.Finish(this.BattleProxyFinishCallback);
                        FadeOutBGM();
                    }
                    break;

                    // オートマでシーンを遷移する　またはボタンを押して遷移する
                case BattleMode.LOAD_RESULT_WAIT:
                    // Once the result arrives, a missing result goes to EXIT, a win returns WON,
                    // and a loss returns LOSE unless _reload sends it through GOTO_HOME. In every
                    // case the caller ends up with WON or LOSE.
                    BattleLoop();
                    if (_battleProxyFinish)
                    {
                        UiComBlankModal.Hide();
                        if (_resultNone)
                        {
                            // 結果なし
                            _mode = BattleMode.EXIT;
                            break;
                        }
                        else
                        {
                            if (_won)
                            {
                                ExitPross();
                                return ReturnStatus.WON;
                            }
                            else
                            {
                                if (_reload)
                                {
                                    _mode = BattleMode.GOTO_HOME;
                                }
                                else
                                {
                                    ExitPross();
                                    return ReturnStatus.LOSE;
                                }
                            }
                        }
                    }
                    break;

                    // ソロ続行のボタン待ち
                case BattleMode.SOLO_CONTINUE_WAIT:
                    // Idles until the mode is changed from outside the switch.
                    break;

                    // ソロ続行 = YES
                case BattleMode.SOLO_CONTINUE_YES:
                    SoundManager.Instance.bgmPlayer.StopAll();
                    StartToPlayBGM();
                    // Clearing _battleFinished here stops BATTLE_LOOP from jumping straight back
                    // to LOAD_RESULT.
                    _battleFinished = false;
                    UiComBlankModal.Hide();
                    _mode = BattleMode.BATTLE_LOOP;
                    break;

                    // ソロ続行 = NO
                case BattleMode.SOLO_CONTINUE_NO:
                    // Idles like the wait state. Leaving it is up to code outside the switch.
                    break;

                case BattleMode.GOTO_HOME:
                    // One frame of BGM fade. The next frame ticks units, runs ExitPross and
                    // returns LOSE.
                    FadeOutBGM();
                    _mode = BattleMode.GOTO_HOME_LOOP;
                    break;

                case BattleMode.GOTO_HOME_LOOP:
                    BattleLoop();
                    ExitPross();
                    return ReturnStatus.LOSE;

                    // パーティモード再訪問時の結果表示
                case BattleMode.RESULT:
                    // The result view goes straight to FADE_OUT, which returns LOSE on the next
                    // frame.
                    _mode = BattleMode.FADE_OUT;
                    break;

                    // パーティモード再訪問時の結果表示ループ
                case BattleMode.RESULT_LOOP:
                    BattleLoop();
                    break;

                    // パーティモード再訪問時の結果表示終了
                case BattleMode.RESULT_FINISH_WAIT:
                    _mode = BattleMode.RESULT_FINISH;
                    break;

                    // パーティモード再訪問時の結果表示終了
                case BattleMode.RESULT_FINISH:
                    _mode = BattleMode.EXIT;
                    break;

                    // ループ脱出
                case BattleMode.EXIT:
                    Debug.logger.LogWarning("Warning", "mode == BattleMode.EXIT");
                    // ExitPross runs here, and the next frame FADE_OUT resets the mode to NONE and
                    // returns LOSE.
                    ExitPross();
                    _mode = BattleMode.FADE_OUT;
                    break;

                case BattleMode.FADE_OUT:
                    //exit
                    _mode = BattleMode.NONE;
                    return ReturnStatus.LOSE;

                    // エラー中（エラー表示？）
                case BattleMode.JOIN_FAILD:
                    {
                        // The mode is set before the dialog opens, so the dialog is built only
                        // once. Its button returns to the title screen.
                        _mode = BattleMode.JOIN_FAILD_WAIT;
                        ConfirmWindow confirmWindow = ConfirmWindow.Build(
                            "サーバと切断", "サーバとの接続が切れました。 \nタイトル画面に戻ります。", () => {
                                App.proxy.fayeProxy.ReturnToTitle();
                            });
                        WindowManager.OpenWithModal(confirmWindow, true);
                    }

                    break;

                case BattleMode.JOIN_FAILD_WAIT:
                    break;

                case BattleMode.ERROR:
                    // ERROR lasts one frame and then idles in ERROR_WAIT.
                    _mode = BattleMode.ERROR_WAIT;
                    break;

                case BattleMode.ERROR_WAIT:
                    break;

                case BattleMode.API_WAIT:
                    break;
            }

            return ReturnStatus.STAY;
        }

        // サブクラスが毎フレームの処理を足すためのフック(フレームは OnEnterFrame が進める)
        public virtual void UpdateBattle()
        {
        }

        /// <summary>
        /// The base class never reports a lost connection.
        /// </summary>
        protected virtual bool NoResponse()
        {
            return false;
        }

        public void ModePsoss(int a_body_info_mode)
        {
        }

        /// <summary>
        /// Ticks every player unit and then every enemy unit, once per call. Most battle modes call
        /// this so that animations keep running.
        /// </summary>
        void BattleLoop()
        {
            foreach (PlayerBattleUnit lo_unit in _battleUnitManager.playerBattleUnitList)
            {
                lo_unit.onEnterFrame();
            }
            foreach (EnemyBattleUnit lo_unit in _battleUnitManager.enemyBattleUnitList)
            {
                lo_unit.onEnterFrame();
            }
        }

        /// <summary>
        /// The finish flag is set before the result is checked, so LOAD_RESULT_WAIT always moves
        /// on, either to EXIT when there is no result or with the win flag copied into it.
        /// </summary>
        public void BattleProxyFinishCallback()
        {
            _battleProxyFinish = true;

            BattleResultVO result = App.core.currentBattleVO.battleResultVO;
            if (result == null)
            {
                Debug.logger.LogWarning("Warning", "結果がない");
                _resultNone = true;// result == null is true
                return;
            }

            _resultNone = false;
            result.won = _won;
        }

        /// <summary>
        /// Only raises the flag. The frame loop reacts to it on its next pass.
        /// </summary>
        public void BattleFinished()
        {
            _battleFinished = true;
        }

        public void LotCommand(JsonData a_info)
        {
            return;
        }

        /// <summary>
        /// Handled the same way as a join.
        /// </summary>
        public void SyncPlayers(BattleInfo.PlayerDetail a_info)
        {
            Join(a_info);
        }

        /// <summary>
        /// Copies each enemy's hate_unit_id onto its VO by battle index. Every index in the list
        /// must resolve to an enemy unit.
        /// </summary>
        public void SyncHate(List<BattleInfo.Unit> units)
        {
            foreach (var unit in units) {
                int index = unit.battle_index;
                EnemyBattleUnit lo_enemy = _battleUnitManager.GetUnitEnemy(index);
                lo_enemy.enemyUnitVO.hate_unit_id = unit.hate_unit_id;
            }
        }

        /// <summary>
        /// Collects the server's player ids that have no local units and asks the server to sync
        /// them, whenever the server list is not empty.
        /// </summary>
        public void PlayerIds(List<int> playerIds) {
            List<int> nonexistenceMemberIds = playerIds.Where(playerId => !_battleUnitManager.HasPlayer(playerId)).ToList();
            if (playerIds.Count > 0) {
                _realtimeBattleProxy.BattleSyncPlayerCmd(nonexistenceMemberIds);
            }
        }

        /// <summary>
        /// Stores the callbacks for the next response. A second call before that response replaces
        /// the first pair.
        /// </summary>
        public void SortieCmd(Action accpetCallback, Action rejectCallback)
        {
            _sortieCmdAcceptCallback = accpetCallback;
            _sortieCmdRjectCallback = rejectCallback;
            _realtimeBattleProxy.BattleSortieCmd();
        }

        public void SortieCmdResponse(bool accept)
        {
            if (accept)
            {
                // At most one callback runs per response. Both are cleared afterwards, so a
                // repeated response does nothing.
                if (_sortieCmdAcceptCallback != null) _sortieCmdAcceptCallback();
            }
            else
            {
                if (_sortieCmdRjectCallback != null) _sortieCmdRjectCallback();
            }

            _sortieCmdAcceptCallback = null;
            _sortieCmdRjectCallback = null;
        }

        private Action _waitCmdAcceptCallback;
        /// <summary>
        /// The reject callback receives the response body, which is null when none is given.
        /// </summary>
        private Action<JsonData> _waitCmdRjectCallback;
        public void WaitCmd(Action accpetCallback, Action<JsonData> rejectCallback)
        {
            _waitCmdAcceptCallback = accpetCallback;
            _waitCmdRjectCallback = rejectCallback;
            _realtimeBattleProxy.BattleWaitCmd();
        }

        /// <summary>
        /// Runs the matching callback and clears both, as SortieCmdResponse does.
        /// </summary>
        public void WaitCmdResponse(bool accept, JsonData a_body=null)
        {
            if (accept)
            {
                if (_waitCmdAcceptCallback != null) _waitCmdAcceptCallback();
            }
            else
            {
                if (_waitCmdRjectCallback != null) _waitCmdRjectCallback(a_body);
            }

            _waitCmdAcceptCallback = null;
            _waitCmdRjectCallback = null;
        }

        public void SetAICmd(bool isSet)
        {
            _realtimeBattleProxy.SetAICmd(isSet);
        }

        /// <summary>
        /// Updates the player's VO, then syncs each unit through SyncUnit, which rebuilds enemy
        /// positions every time. Player positions are set last.
        /// </summary>
        public void KnockBack(BattleInfo.PlayerDetail player_info) {
            App.core.currentBattleVO.FromBattleServerPlayer(player_info);

            // player 同期
            if (player_info.units.Count > 0) {
                List<BattleInfo.Unit> units = player_info.units;
                foreach (var unit in units) {
                    SyncUnit(unit);
                }
            }

            _battleUnitManager.SetPositionUnitPlayer();
        }

        public void NotifyStamp(Stamp stamp) {
            _battleUIManager.NotifyStamp(stamp);
        }

        public void ShowSmokeMsg(string msg)
        {
            // Looks for SmokeText on the UI manager's own GameObject. If it is missing, the
            // message is dropped.
            SmokeText smokeText = _battleUIManager.GetComponent<SmokeText>();
            if (smokeText != null) {
                smokeText.Show(msg, null);
            }
        }

        public void BattleSpeedCmd(bool speed2x)
        {
            _realtimeBattleProxy.BattleSpeedCmd(speed2x);
        }

        public void BattlePauseCmd(bool pause)
        {
            _realtimeBattleProxy.BattlePauseCmd(pause);
        }

        /// <summary>
        /// Clears units and UI. Both managers must already be set, so this is valid only after
        /// OnLoadScene.
        /// </summary>
        public void Dispose()
        {
            _battleUnitManager.ClearUnit();
            _battleUIManager.Clear();
        }

    }
}
