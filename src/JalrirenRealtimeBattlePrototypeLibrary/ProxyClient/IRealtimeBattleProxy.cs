/*
 * Declares the contract for a realtime battle proxy. It covers message handling, battle start and
 * sync requests, speed and pause toggles, and per-unit attack, item and ability commands. It also
 * covers auto-targeting, advancing to the next fight, suspending, auto-play, stamps, and opening
 * and closing a battle channel. Most command methods return an int whose meaning the interface
 * leaves to implementers. Nothing here enforces a call order, so any ordering between opening a
 * channel and issuing commands is up to the implementation.
 */
using System;
using System.Collections.Generic;
using Jalriren.VO;
using Jalriren.Battle;
using Jalriren.Battle.BattleInfo;


namespace Jalriren.Proxy
{
    public interface IRealtimeBattleProxy
    {
        /// <summary>
        /// Takes no input and returns nothing, so whatever it processes comes from the implementing
        /// object's own state.
        /// </summary>
        void HandleMessage();

        /// <summary>
        /// Returns an int like most commands below; the interface defines no particular value.
        /// </summary>
        int BattleStartCmd();

        /// <summary>
        /// Unlike the unit and player sync methods below, it takes no filter and returns nothing.
        /// </summary>
        void BattleSyncAllCmd();

        /**
         * 指定ユニットのみバトルデータを同期
         */
        int BattleSyncUnitCmd(int a_unit_type, int a_battle_index);

        /**
         * ターゲットとする敵のみのバトルデータを同期
         */
        void BattleSyncPlayerCmd(List<int> target_player_ids);

        /**
         * 英雄実体IDの配列
         */
        void BattlePlayerIdsCmd();

        /// <summary>
        /// Takes no mode argument, so which mode is sent comes from the implementation.
        /// </summary>
        void BattleModeCmd();

        /**
         * 戦闘速度の変更
         */
        void BattleSpeedCmd(bool spee2x);

        /**
         * 戦闘進行の停止／再開
         */
        void BattlePauseCmd(bool pause);

        // コマンド
        /**
         * 通常攻撃
         * ユニットをターゲットとした攻撃コマンドの発行。
         */
        int BattleAttackSelectedTargetCmd(UnitVO a_unitVO, UnitVO a_target_unitVO);

        /**
         * アイテム1体指定コマンド
         */
        int BattleItemOneCommandCmd(UnitVO a_unitVO, UnitVO a_target_unitVO, ItemVO a_itemVO);

        /**
         * アイテム対象全て指定コマンド
         */
        int BattleItemPartyCommandCmd(UnitVO a_unitVO, ItemVO a_itemVO);

        /**
         * アイテム全体指定コマンド
         */
        int BattleItemAllCommandCmd(UnitVO a_unitVO, ItemVO a_itemVO);

        /**
         * アビリティ敵1体指定
         */
        int BattleAbilityEnemyOneCommandCmd(UnitVO a_unitVO, EnemyUnitVO a_enemyUnitVO, ActiveAbilityVO a_activeAbilityVO);

        /**
         * アビリティ敵全体指定
         */
        int BattleAbilityEnemyAllCommandCmd(UnitVO a_unitVO, ActiveAbilityVO a_activeAbilityVO);

        /**
         * アビリティ味方1体指定
         */
        int BattleAbilityOneCommandCmd(UnitVO a_unitVO, UnitVO a_target_unitVO, ActiveAbilityVO a_activeAbilityVO);

        /**
         * アビリティ味方編成指定
         */
        int BattleAbilityPartyAllCommandCmd(UnitVO a_unitVO, ActiveAbilityVO a_activeAbilityVO);

        /**
         * アビリティ味方全体指定
         */
        int BattleAbilityPlayerAllCommandCmd(UnitVO a_unitVO, ActiveAbilityVO a_activeAbilityVO);

        /**
         * 敵ターゲット指定
         */
        int BattleSetAutoTargetCmd(EnemyUnitVO a_enemyUnitVO);

        /**
         * 進軍（次の戦闘へ）
         */
        int BattleSortieCmd();

        /**
         * 戦闘中断する
         */
        int BattleWaitCmd();

        /**
         * オートプレイの設定
         * @param	is_set true:開始 / false:解除
         */
        int SetAICmd(bool is_set);
        
        /**
         * スタンプを送信する
         * @param stamp スタンプの内容
         */
        int BattleNotifyStampCmd(Stamp stamp);

        /// <summary>
        /// onSuccess is optional and defaults to null; when or whether it runs is left to the
        /// implementation.
        /// </summary>
        void OpenBattleCh(int battle_id, Action onSuccess = null);
        /// <summary>
        /// Takes no battle id, unlike OpenBattleCh.
        /// </summary>
        void CloseBattleCh();
    }
}
