/*
 * Dispatches one server-pushed battle message, already parsed as LitJson data, to the battle
 * currently held in App.core. The constructor does all the work. It reads the "data" object and
 * its "info_type" string, requires a current battle, and refreshes the raid battle's no-response
 * timer when one exists. It then switches on the channel event name and, within that, on
 * info_type. Each case turns the payload into BattleInfo value objects through the private Create*
 * builders, which call one another (a player detail builds units, a unit builds buffs and an
 * effect, a buff builds its actor unit), and hands the result to the matching method on the
 * current battle. Unknown channels and types are only logged.
 */
using System.Collections.Generic;
using Jalriren.Battle;
using Jalriren.Core;
using Jalriren.Util;
using LitJson;

namespace Jalriren.Proxy.Faye {
	/// <summary>
	/// Has no fields, so an instance exists only to process the single message given to its
	/// constructor.
	/// </summary>
	public class BattleEventHandler {
		/// <summary>
		/// These two names are the only eventName values handled; any other name reaches the outer
		/// default branch and is logged as an error.
		/// </summary>
		public const string BATTLE_PLAYER_CHANNEL_EVENT = "playerBattleCh";
		public const string BATTLE_CHANNEL_EVENT = "battleCh";

		/// <summary>
		/// Processing is synchronous, so the current battle has already been updated when
		/// construction returns.
		/// </summary>
		public BattleEventHandler(string eventName, JsonData json) {
			HandleBattleEvent( eventName, json );
		}

		private void HandleBattleEvent(string eventName, JsonData json) {
			JsonData data;
			// A message without "data" is logged at INFO level and dropped rather than treated as
			// an error.
			if( json.Keys.Contains( "data" ) == true ) {
				data = json[ "data" ];
			}else{
				Utils.Log( "not contain data.", Utils.LogLevel.INFO );
				return;
			}
			string info_type;
			if( data.Keys.Contains( "info_type" ) == true ) {
				// The explicit cast requires info_type to be a JSON string; LitJson throws on any
				// other JSON type.
				info_type = (string)data["info_type"];
			}else{
				Utils.Log( "not contain info_type.", Utils.LogLevel.INFO );
				return;
			}
			// Every branch below needs a battle, so a message that arrives with no battle active
			// is discarded before any of its "info" is parsed.
			BaseBattle currentBattle = App.core.currentBattle;
			if( currentBattle == null ) {
				Utils.LogError("App.core.currentBattle is null.");
				return;
			}
			RaidBattle currentRaidBattle = App.core.currentRaidBattle;
			// This refresh happens for every message that gets past the checks above, on either
			// channel and for any info_type, including types that later fall to a default branch.
			if( currentRaidBattle != null ) {
				currentRaidBattle.UpdateNoResTime();
			}

			switch( eventName ) {
			case BATTLE_PLAYER_CHANNEL_EVENT:
				switch (info_type) {
				case "sync_all": {
					// 戦闘情報が返ってくる
					Utils.Log("info_type: sync_all");
					// The whole list is built before SyncAll runs, so the battle receives every
					// player at once, in payload order.
					List<BattleInfo.PlayerDetail> battlePlayerDetailList = new List<BattleInfo.PlayerDetail>();
					for (int i = 0; i < data["info"].Count; i++) {
						BattleInfo.PlayerDetail playerDetail = CreatePlayerDetail(data["info"][i]);
						battlePlayerDetailList.Add(playerDetail);
					}
					currentBattle.SyncAll(battlePlayerDetailList);
					break;
				}
				case "sync_unit": {
					// 状態異常の情報が返ってくる
					Utils.Log("info_type: sync_unit");
					// Here "info" is a single unit object, not an array.
					BattleInfo.Unit unit = CreateUnit(data["info"]);
					currentBattle.SyncUnit(unit);
					break;
				}
				case "failed": {
					// speed attack選択時にChargeが足りないため発動出来ず
					// デッドロックなどアクションが失敗した際に返ってくる
					Utils.Log("PlayerCh received failed");
					// Unlike sync_unit, the unit sits one level deeper, under info.actor.
					BattleInfo.Unit unit = CreateUnit(data["info"]["actor"]);
					currentBattle.SyncUnit(unit);
					break;
				}
				case "next_auto_target": {
					// 次のオート戦闘の基本情報が返ってくる
					Utils.Log("PlayerCh received next_auto_target");
					BattleInfo.NextAutoTargetInfo info = new BattleInfo.NextAutoTargetInfo();
					// No nested builder runs here, so only what BaseProxy.json2vo maps onto the
					// new object reaches NextAutoTarget.
					BaseProxy.json2vo( info, data[ "info" ] );
					currentBattle.NextAutoTarget( info );
					break;
				}
				case "battle_finished": {
					// 戦闘終了時の情報が返ってくる
					Utils.Log("PlayerCh received battle_finished");
					currentBattle.BattleFinished();
					break;
				}
				case "lot_command": {
					// じゃんけんコマンド受信
					Utils.Log("PlayerCh recieved lot_command");
					// The raw JsonData is passed through unparsed, so reading it is left to the
					// battle.
					currentBattle.LotCommand( data[ "info" ] );
					break;
				}
				case "sally_accept": {
					// オートスタートサインのレスポンス
					currentBattle.SortieCmdResponse( true );
					break;
				}
				case "sally_reject": {
					currentBattle.SortieCmdResponse( false );
					break;
				}
				case "wait_accept": {
					// wait
					currentBattle.WaitCmdResponse( true );
					break;
				}
				case "wait_reject": {
					// wait
					currentBattle.WaitCmdResponse( false, data );
					break;
				}
				case "player_ids": {
					// BattleCh player_ids
					Utils.Log( "BattleCh player_ids" );
					List<int> ids = new List<int>();
					for (int i=0; i < data[ "info" ].Count; i++){
						// Each element of "info" is cast straight to int, so the array must hold
						// bare numbers.
						ids.Add(( int )data[ "info" ][ i ] );
					}
					currentBattle.PlayerIds( ids );
					break;
				}
				case "mode": {
					// BattleCh mode
					Utils.Log( "BattleCh mode" );
					int mode = ( int )data[ "info" ][ "mode" ];
					currentBattle.ModePsoss( mode );
					break;
				}
				case "sync_players": {
					// 戦闘情報が返ってくる
					Utils.Log("BattleCh sync_players");
					// Unlike sync_all, each player goes to SyncPlayers one at a time as soon as it
					// is built, not as a single list.
					for (int i = 0; i < data["info"].Count; i++) {
						BattleInfo.PlayerDetail playerDetail = CreatePlayerDetail(data["info"][i]);
						currentBattle.SyncPlayers(playerDetail);
					}
					break;
				}
				default: {
					Utils.LogError("BATTLE_PLAYER_CHANNEL_EVENT, not implemented: " + info_type);
					break;
				}
				}
				break;
			case BATTLE_CHANNEL_EVENT:
				// This guard applies only on the battle channel and only while a raid battle
				// exists; outside raids every battle-channel message is processed.
				if (currentRaidBattle != null) {
					// 参加直後対策
					if (!currentRaidBattle.isBattleJoined) {
						return;
					}
				}
				switch (info_type) {
				case "action": {
					// 本来通常のバトルでは一緒に帰ってくる状態異常の情報が帰ってこないため、次のsync_unitと整合を取る為に
					// 通常レイドバトルアクション時と挑戦者のintervention、
					// グランドクエストステータスアップ時はここ
					BattleInfo.ActionInfo actionInfo = CreateActionInfo( data["info"] );
					// The false flag is also passed for after_battle_recover, which reuses the
					// same builder and battle method.
					currentBattle.Action( actionInfo, false );
					break;
				}
				case "after_battle_recover": {
					// グランドクエスト戦闘終了時のステータスアップ
					BattleInfo.ActionInfo actionInfo = CreateActionInfo( data["info"] );
					currentBattle.Action( actionInfo, false );
					break;
				}
				case "stance_prepare": {
					// スタンスアクション取得時
					BattleInfo.StancePrepareInfo stance_prepare_info = CreateStancePrepareInfo( data["info"] );
					currentBattle.StancePrepare( stance_prepare_info );
					break;
				}
				case "failed": {
					// レイドバトルのオート戦闘時のみ、インターバル代わりとして一人分のFAILEDが飛ぶ
					BattleInfo.Unit unit = CreateUnit(data["info"]["actor"]);
					currentBattle.SyncUnit(unit);
					break;
				}
				case "hot": {
					// hot, mphot and dot share the HotDotInfo shape and differ only in which
					// battle method receives it.
					BattleInfo.HotDotInfo info = CreateHotDotInfo( data[ "info" ] );
					currentBattle.HpHot( info );
					break;
				}
				case "mphot": {
					BattleInfo.HotDotInfo info = CreateHotDotInfo( data[ "info" ] );
					currentBattle.MpHot( info );
					break;
				}
				case "hp_burst": {
					BattleInfo.HpBurstInfo info = CreateHpBurstInfo( data[ "info" ] );
					currentBattle.HpBurst( info );
					break;
				}
				case "dot": {
					BattleInfo.HotDotInfo info = CreateHotDotInfo( data[ "info" ] );
					currentBattle.Dot( info );
					break;
				}
				case "buff_notify": {
					currentBattle.BuffNotify( CreateBuff( data[ "info" ] ) );
					break;
				}
				case "battle_result": {
					// "won" must be a JSON boolean for this cast to succeed.
					bool won = ( bool )data[ "info" ][ "won" ];
					currentBattle.BattleResult( won, true );
					break;
				}
				case "join": {
					Utils.Log( "BattleCh join" );
					BattleInfo.PlayerDetail playerDetail = CreatePlayerDetail( data["info"] );
					currentBattle.Join( playerDetail );
					break;
				}
				case "change_mode": {
					// モード変更
					List<BattleInfo.PlayerDetail> battlePlayerDetailList = new List<BattleInfo.PlayerDetail>();
					// Built the same way as sync_all, but the finished list goes to ChangeMode.
					for (int i = 0; i < data["info"].Count; i++) {
						BattleInfo.PlayerDetail playerDetail = CreatePlayerDetail(data["info"][i]);
						battlePlayerDetailList.Add(playerDetail);
					}
					currentBattle.ChangeMode( battlePlayerDetailList );
					break;
				}
				case "knockback": {
					// ノックバック
					BattleInfo.PlayerDetail playerDetail = CreatePlayerDetail( data[ "player_info" ] );
					currentBattle.KnockBack( playerDetail );
					break;
				}
				case "stamp": {
					// レイドバトルのスタンプ
					BattleInfo.Stamp info = CreateStamp( data[ "info" ][ "stamp" ] );
					currentBattle.NotifyStamp( info );
					break;
				}
				case "battle_message": {
					// グランドクエスト戦闘終了時のメッセージ
					string msg = ( string )data[ "info" ];
					currentBattle.ShowSmokeMsg( msg );
					break;
				}
				case "mutate_enemy": {
					// グランドクエスト戦闘終了時のファイナルアビリティと、紫ステータス変動
					List<BattleInfo.Unit> enemyList = new List<BattleInfo.Unit>();
					for (int i = 0; i < data[ "info" ].Count; i++) {
						BattleInfo.Unit unit = CreateUnit( data[ "info" ][ i ] );
						enemyList.Add( unit );
					}
					currentBattle.MutateEnemy( enemyList );
					break;
				}
				case "gush_enemy": {
					// グランドクエスト戦闘終了時の赤ステータス変動
					BattleInfo.Unit info = CreateUnit( data[ "info" ] );
					currentBattle.GushEnemy( info );
					break;
				}
				case "breaking_ability_barrier": {
					// グランドクエスト戦闘終了時のアビリティ展開用
					int battleIndex = ( int )data[ "info" ][ "battle_index" ];
					currentBattle.BreakAbilityBarrier( battleIndex );
					break;
				}
				case "sync_hate": {
					// BattleCh sync_hate
					Utils.Log( "BattleCh sync_hate" );
					List<BattleInfo.Unit> info = new List<BattleInfo.Unit>();
					for (int i=0; i < data[ "info" ].Count; i++){
							// Each element is built as a full unit, including any buffs, abilities
							// and effect it carries.
							info.Add( CreateUnit( data[ "info" ][ i ] ) );
					}
					currentBattle.SyncHate( info );
					break;
				}
				default: {
					Utils.LogError("BATTLE_CHANNEL_EVENT, not implemented: " + info_type);
					break;
				}
				}
				break;
			default:
				Utils.LogError("FayeProxy.HandleBattleEvent error, illigal eventName");
				break;
			}
		}

		/// <summary>
		/// Flat fields come from BaseProxy.json2vo. The items and units lists are then replaced by
		/// explicitly built ones, but only when their keys exist; otherwise those fields keep
		/// whatever json2vo or the constructor left. For example, "items":[a,b] and "units":[u]
		/// give two Items and one Unit built by CreateUnit.
		/// </summary>
		private BattleInfo.PlayerDetail CreatePlayerDetail( JsonData json )
		{
			BattleInfo.PlayerDetail player = new BattleInfo.PlayerDetail();
			BaseProxy.json2vo (player, json );

			// アイテム取得
			if( json.Keys.Contains( "items" ) == true ) {
				player.items = new List<BattleInfo.Item>();
				for (int j = 0; j < json["items"].Count; j++) {
					BattleInfo.Item item = new BattleInfo.Item();
					BaseProxy.json2vo( item, json["items"][j] );
					player.items.Add( item );
				}
			}

			// ユニット取得
			if( json.Keys.Contains( "units" ) == true ) {
				player.units = new List<BattleInfo.Unit>();
				for (int j = 0; j < json["units"].Count; j++) {
					player.units.Add(CreateUnit(json["units"][j]));
				}
			}

			return player;
		}

		/// <summary>
		/// Builds a unit together with its nested lists. The nesting is recursive through
		/// CreateBuff: each buff's actor is itself a full unit, which can carry buffs of its own,
		/// so the depth follows the JSON.
		/// </summary>
		private BattleInfo.Unit CreateUnit(JsonData json)
		{
			BattleInfo.Unit unit = new BattleInfo.Unit();
			BaseProxy.json2vo (unit, json );

			// バフ取得
			if( json.Keys.Contains( "buffs" ) == true ) {
				unit.buffs = new List<BattleInfo.Buff>();
				for (int j = 0; j < json["buffs"].Count; j++) {
					unit.buffs.Add(CreateBuff(json["buffs"][j]));
				}
			}

			// アビリティ取得
			if( json.Keys.Contains( "ability_info" ) == true ) {
				unit.ability_info = new List<BattleInfo.Ability>();
				for (int j = 0; j < json["ability_info"].Count; j++) {
					BattleInfo.Ability ability = new BattleInfo.Ability();
					BaseProxy.json2vo( ability, json["ability_info"][j] );
					unit.ability_info.Add( ability );
				}
			}

			// エフェクト情報
			if( json.Keys.Contains( "effect_info" ) == true ) {
				// The effect is built only when "effect_info" is present; otherwise effect_info
				// keeps whatever json2vo set.
				unit.effect_info = CreateEffect( json["effect_info"] );
			}

			return unit;
		}

		/// <summary>
		/// The three value lists are assigned after json2vo, so anything it mapped into them is
		/// replaced. They are always non-null afterwards: "hp_value":[120,30] gives [120,30], while
		/// a missing or null hp_value gives an empty list. The double and counter flags are set
		/// only when their keys are present.
		/// </summary>
		private BattleInfo.Effect CreateEffect(JsonData json)
		{
			BattleInfo.Effect effect = new BattleInfo.Effect();
			BaseProxy.json2vo (effect, json);
			effect.hp_value = new List<int>();
			effect.mp_value = new List<int>();
			effect.barrier_hp_value = new List<int>();
			// double処理用
			if( json.Keys.Contains( "double" ) == true ){
				effect.double_flg = ( bool ) json[ "double" ] ;
			}
			// counter処理用
			if( json.Keys.Contains( "counter" ) == true ){
				effect.counter_flg = ( bool ) json[ "counter" ] ;
			}
			if( json.Keys.Contains( "hp_value" ) == true && json["hp_value"] != null ) {
				for (int j = 0; j < json["hp_value"].Count; j++) {
					effect.hp_value.Add((int)json["hp_value"][j]);
				}
			}
			if( json.Keys.Contains( "mp_value" ) == true && json["mp_value"] != null ) {
				for (int j = 0; j < json["mp_value"].Count; j++) {
					effect.mp_value.Add((int)json["mp_value"][j]);
				}
			}
			if( json.Keys.Contains( "barrier_hp_value" ) == true && json["barrier_hp_value"] != null ) {
				for (int j = 0; j < json["barrier_hp_value"].Count; j++) {
					effect.barrier_hp_value.Add((int)json["barrier_hp_value"][j]);
				}
			}
			return effect;
		}

		/// <summary>
		/// "action", "targets" and "actor" are read without the key checks used for "items", so all
		/// three must be present in the payload.
		/// </summary>
		private BattleInfo.ActionInfo CreateActionInfo(JsonData json)
		{
			BattleInfo.ActionInfo actionInfo = new BattleInfo.ActionInfo();
			actionInfo.action = new BattleInfo.ActionDetail();
			BaseProxy.json2vo (actionInfo.action, json["action"]);
			actionInfo.targets = new List<BattleInfo.Unit>();
			for (int j = 0; j < json["targets"].Count; j++) {
				actionInfo.targets.Add(CreateUnit(json["targets"][j]));
			}
			actionInfo.actor = CreateUnit(json["actor"]);
			if( json.Keys.Contains( "items" ) == true ) {
				actionInfo.items = new List<BattleInfo.Item>();
				for (int j = 0; j < json["items"].Count; j++) {
					BattleInfo.Item item = new BattleInfo.Item();
					BaseProxy.json2vo( item, json["items"][j] );
					actionInfo.items.Add( item );
				}
			}
			return actionInfo;
		}

		private BattleInfo.StancePrepareInfo CreateStancePrepareInfo(JsonData json)
		{
			BattleInfo.StancePrepareInfo stancePrepareInfo = new BattleInfo.StancePrepareInfo();
			// battle_index and name are required; share_targets is optional and holds bare
			// integers.
			stancePrepareInfo.battle_index = (int)json["battle_index"];
			stancePrepareInfo.name = (string)json["name"];
			if( json.Keys.Contains( "share_targets" ) == true ) {
				stancePrepareInfo.share_targets = new List<int>();
				JsonData share_targets = json[ "share_targets" ];
				for( int j=0; j< share_targets.Count; j++) {
					stancePrepareInfo.share_targets.Add( ( int )share_targets[ j ] );
				}
			}
			return stancePrepareInfo;
		}

		private BattleInfo.Buff CreateBuff( JsonData json )
		{
			BattleInfo.Buff buff = new BattleInfo.Buff();
			BaseProxy.json2vo(buff, json);
			// Each buff rebuilds its actor as a full unit, which closes the recursion with
			// CreateUnit.
			buff.actor = CreateUnit(json["actor"]);
			return buff;
		}

		private BattleInfo.HotDotInfo CreateHotDotInfo( JsonData json )
		{
			BattleInfo.HotDotInfo info = new BattleInfo.HotDotInfo();
			BaseProxy.json2vo( info, json );
			// value and actor are set explicitly after json2vo, so these two fields always come
			// from the explicit reads.
			info.value = ( int ) json[ "value" ];
			info.actor = CreateUnit(json["actor"]);
			return info;
		}

		private BattleInfo.HpBurstInfo CreateHpBurstInfo( JsonData json )
		{
			// No json2vo runs here, so only value, actor and ability_name are filled.
			BattleInfo.HpBurstInfo info = new BattleInfo.HpBurstInfo();
			info.value = ( int ) json[ "value" ];
			info.actor = CreateUnit(json["actor"]);
			info.ability_name = ( string ) json[ "ability_name" ];
			return info;
		}

		private BattleInfo.Stamp CreateStamp( JsonData json )
		{
			BattleInfo.Stamp info = new BattleInfo.Stamp();
			// All three keys are read unchecked and must be present with matching JSON types.
			info.in_battle = ( bool )json[ "in_battle" ];
			info.stamp_name = ( string )json[ "stamp_name" ];
			info.player_id = ( int )json[ "player_id" ];
			return info;
		}
	}
}
