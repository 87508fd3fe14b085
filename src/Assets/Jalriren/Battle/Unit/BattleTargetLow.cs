/*
 * Turns a chosen ability and target into a battle command. The constructor picks the target unit
 * and display name, and raises one of three area flags from target_kind. SendSkillCommand runs
 * CheckStatus on the targets and on the static battle_in flag. SkillCommand then checks the acting
 * unit's state, plays the select sound, pays the cost through SubMp and sends the matching
 * realtimeBattleProxy command. The actor's action_inquiry is marked only when a command was sent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.Util;
using Jalriren.VO;
using Jalriren.Battle.UI;

namespace Jalriren.Battle.Unit
{
	public class BattleTargetLow
	{

        public string targetName { get; private set; }

        public UnitVOBase unitVOBase { get; private set; }

        public ActiveAbilityVO activeAbilityVO { get; private set; }

        public UnitVO allyUnitVO { get; private set; }

        public EnemyUnitVO enemyUnitVO { get; private set; }

        /// <summary>
        /// uiManager is used only to play the selection sound in SkillCommand.
        /// </summary>
        BattleUIManager uiManager;

        bool _enemyAll;

        bool _partyAll;

        bool _playerAll;

        /// <summary>
        /// When both units are given, the enemy wins for targetName and unitVOBase. With neither,
        /// both stay null unless an area target_kind sets the name. The area flags are set only
        /// here, so SkillCommand always sees them matching the same ability's target_kind.
        /// </summary>
        public BattleTargetLow(BattleUIManager a_uiManager,
                               ActiveAbilityVO a_activeAbilityVO,
                               EnemyUnitVO a_enemyUnitVO,
                               UnitVO a_unitVO)
        {
            uiManager = a_uiManager;
            activeAbilityVO = a_activeAbilityVO;
            enemyUnitVO = a_enemyUnitVO;
            allyUnitVO = a_unitVO;
            if (enemyUnitVO != null)
            {
                targetName = enemyUnitVO.name;
                unitVOBase = enemyUnitVO;
            }
            else if (allyUnitVO != null)
            {
                targetName = allyUnitVO.name;
                unitVOBase = allyUnitVO;
            }
            _enemyAll = false;
            _partyAll = false;
            _playerAll = false;
            // 発動先の名前を設定する
            if (activeAbilityVO != null)
            {
                // These target_kind values are distinct, so at most one of the three blocks runs;
                // for example, kind 7 sets the ally-wide name and only _playerAll.
                if (activeAbilityVO.target_kind == 11)
                {
                    targetName = "敵全体";
                    _enemyAll = true;
                }
                if (activeAbilityVO.target_kind == 2)
                {
                    targetName = "パーティー全体";
                    _partyAll = true;
                }
                if (activeAbilityVO.target_kind == 3 || activeAbilityVO.target_kind == 7)
                {
                    targetName = "味方全体";
                    _playerAll = true;
                }
            }
        }

        public void SendSkillCommand(UnitVO startUnitVO)
        {
            Utils.Log("BattleTargetLow.SendSkillCommand called", Utils.LogLevel.INFO);
            if (CheckStatus() == true)
            {
                SkillCommand(startUnitVO,
                             this.activeAbilityVO,
                             this.enemyUnitVO,
                             this.allyUnitVO,
                             this._enemyAll,
                             this._partyAll,
                             this._playerAll);
            }
        }

        /// <summary>
        /// Only targets that are present are checked, so area commands with both units null go
        /// straight to the retreat check. With ability_kind 11, a present living target blocks the
        /// command; with any other kind, or with no ability, a present dead target blocks it.
        /// </summary>
        bool CheckStatus()
        {
            if (activeAbilityVO != null)
            {
                if (activeAbilityVO.ability_kind == 11)
                {
                    if (enemyUnitVO != null && enemyUnitVO.alive == true)
                    {
                        return false;
                    }
                    if (allyUnitVO != null && allyUnitVO.alive == true)
                    {
                        return false;
                    }
                }
                else
                {
                    if (enemyUnitVO != null && enemyUnitVO.alive == false)
                    {
                        return false;
                    }
                    if (allyUnitVO != null && allyUnitVO.alive == false)
                    {
                        return false;
                    }
                }
            }
            else
            {
                if (enemyUnitVO != null && enemyUnitVO.alive == false)
                {
                    return false;
                }
                if (allyUnitVO != null && allyUnitVO.alive == false)
                {
                    return false;
                }
            }

            // battle_in is static state on BattlePartyVO shared by every instance, so once it is
            // false no target can send a command.
            if (BattlePartyVO.battle_in == false)
            { // 撤退済み
                return false;
            }

            return true;
        }

        /// <summary>
        /// The blocks below test distinct target_kind values, so at most one command is sent per
        /// call. A case that matches none, such as kind 10 with no enemy unit, sends nothing.
        /// </summary>
        void SkillCommand(UnitVO startUnitVO,
                          ActiveAbilityVO a_activeAbilityVO,
                          EnemyUnitVO a_enemyUnitVO,
                          UnitVO a_unitVO,
                          bool a_enemyAll,
                          bool a_partyAll,
                          bool a_playerAll)
        {
            Utils.Log("BattleTargetLow.SkillCommand called", Utils.LogLevel.INFO);

            // 発動スキルなし
            if (a_activeAbilityVO == null)
            {
                return;
            }



            if (startUnitVO.hasStun == true)
            { // 気絶中は行動できない
                return;
            }
            if (startUnitVO.hasBerserker == true)
            { // 暴走中は行動できない
                return;
            }
            if (startUnitVO.hasSilence == true && a_activeAbilityVO.magic_flg == true)
            { // 沈黙中は魔法を使えない
                return;
            }
            if (startUnitVO.battle_real_hp == 0)
            { // HP0 は行動できない
                return;
            }
            // These checks run before SubMp, so a unit at 0 MP cannot act even with an ability
            // whose mp is 0 or with a full sp gauge.
            if (startUnitVO.real_mp == 0)
            { // MP0 は行動できない
                return;
            }

            // The sound plays once the actor passes its checks, before the target match and the
            // cost payment are known to succeed.
            uiManager.PlaySkillSelectSE();


            if (a_activeAbilityVO.target_kind == 10 && a_enemyUnitVO != null)
            { // 敵一体
                if (SubMp(a_activeAbilityVO, startUnitVO))
                { // MP消費
                    App.proxy.realtimeBattleProxy.BattleAbilityEnemyOneCommandCmd(startUnitVO, a_enemyUnitVO, a_activeAbilityVO);
                    // action_inquiry is set only after SubMp has paid the MP or SP and the command
                    // was sent.
                    startUnitVO.action_inquiry = true;
                }
            }

            if (a_activeAbilityVO.target_kind == 11)
            { // 敵全体
                if (a_enemyAll == true)
                {
                    if (SubMp(a_activeAbilityVO, startUnitVO))
                    { // MP消費
                        App.proxy.realtimeBattleProxy.BattleAbilityEnemyAllCommandCmd(startUnitVO, a_activeAbilityVO);
                        startUnitVO.action_inquiry = true;
                    }
                }
            }

            if (a_activeAbilityVO.target_kind == 1 || a_activeAbilityVO.target_kind == 6 || a_activeAbilityVO.target_kind == 4)
            { // 自分か単体
                if (a_unitVO != null)
                {
                    if (SubMp(a_activeAbilityVO, startUnitVO))
                    { // MP消費
                        App.proxy.realtimeBattleProxy.BattleAbilityOneCommandCmd(startUnitVO, a_unitVO, a_activeAbilityVO);
                        startUnitVO.action_inquiry = true;
                    }
                }
            }

            if (a_activeAbilityVO.target_kind == 2)
            { // パーティ
                if (a_partyAll == true)
                {
                    if (SubMp(a_activeAbilityVO, startUnitVO))
                    { // MP消費
                        App.proxy.realtimeBattleProxy.BattleAbilityPartyAllCommandCmd(startUnitVO, a_activeAbilityVO);
                        startUnitVO.action_inquiry = true;
                    }
                }
            }

            if (a_activeAbilityVO.target_kind == 3 || a_activeAbilityVO.target_kind == 7)
            { // 味方全体
                if (a_playerAll == true)
                {
                    if (SubMp(a_activeAbilityVO, startUnitVO))
                    { // MP消費
                        App.proxy.realtimeBattleProxy.BattleAbilityPlayerAllCommandCmd(startUnitVO, a_activeAbilityVO);
                        startUnitVO.action_inquiry = true;
                    }
                }
            }
        }

        // MP減算確認をして、減算可能なら減算する
        public Boolean SubMp(ActiveAbilityVO a_activeAbilityVO, UnitVO startUnitVO) {
            // The full-gauge path is checked first; when taken, it empties sp and leaves real_mp
            // untouched. Otherwise MP is paid only if enough remains: real_mp 30 with mp 12 leaves
            // 18, while real_mp 10 with mp 12 returns false and changes nothing.
            if (a_activeAbilityVO.sp_enable && startUnitVO.sp == startUnitVO.sp_limit)
            { //奇跡の場合
                startUnitVO.sp = 0;
                return true;
            }
            else if (startUnitVO.real_mp >= a_activeAbilityVO.mp)
            { // 通常の場合
                startUnitVO.real_mp -= a_activeAbilityVO.mp;
                return true;
            }
            return false;
        }
    }
}
