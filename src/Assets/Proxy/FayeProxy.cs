/*
 * Wraps a single Faye pub/sub client for the player, battle and matching channels. CreateClient
 * builds the client and must run before the other calls that use it. Subscribe callbacks hand each
 * incoming payload to PlayerEventHandler, BattleEventHandler or MatchingEventHandler. Fields hold
 * the battle channel names and the matching subscription flags, so the open and close methods
 * agree on what is joined. Most battle methods build a Faye.Message tagged with command_type,
 * player_id and client_id and send it to the battle command channel through Publish; many also
 * return the Utils.GetTimer reading they store in publish_timer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using RSG;
using Jalriren.Core;
using Jalriren.Proxy.Faye;
using Jalriren.VO;
using Jalriren.Util;
using Jalriren.SceneController;
using Jalriren.Battle;

namespace Jalriren.Proxy
{
    /**
     * Faye
     */
    public class FayeProxy : BaseProxy, IRealtimeBattleProxy
    {
        /// <summary>
        /// Stays null until CreateClient runs; Disconnect checks for null, but the subscribe and
        /// publish methods call it directly.
        /// </summary>
        private global::Faye.Client _client;

        /*** battle ***/
        private string _battleCmdCh;
        /// <summary>
        /// Both battle channel names are built from the battle id in OpenBattleCh: the info channel
        /// is subscribed for incoming battle events and receives stamp notices, while the command
        /// channel is only published to.
        /// </summary>
        private string _battleInfoCh;
        /**************/

        /*** matching ***/
        private bool _isConnectingMatchingList;
        /// <summary>
        /// Open sets these flags and Close or Reset clears them, so a second Open before a Close
        /// does not subscribe again.
        /// </summary>
        private bool _isConnectingMatchingInfo;
        #region interface
        /// <summary>
        /// These are read inside the subscription lambdas when each message arrives, not when
        /// subscribing, so assigning them after opening a matching channel still affects later
        /// messages.
        /// </summary>
        public Action onUpdateMember;
        public Action onRoomCountChange;
        public Action<int, string> onStampReceive;
        /******************/
        #endregion

        /*** chat ***/
        public Action<MessageVO> onReceiveWorldChatMessage;

        private bool _isConnectingChat;

        /*** callback methods ***/
		public delegate void FayeCallback ();
        /************************/

        public FayeProxy ()
        {
        }

		/// <summary>
		/// Each call builds a fresh client from App.serverConfig.fayeUrl and sends its transport
		/// events to OnTrigger.
		/// </summary>
		public void CreateClient ()
		{
            Debug.Log("App.serverConfig.fayeUrl:" + App.serverConfig.fayeUrl);
			_client = new global::Faye.Client (App.serverConfig.fayeUrl, null);
			_client.onTrigger = OnTrigger;
		}

		/// <summary>
		/// Clears only the subscription flags; the client and channel names are left as they are,
		/// and ReturnToTitle pairs this with Disconnect.
		/// </summary>
		public void Reset ()
		{
			_isConnectingMatchingList = false;
			_isConnectingMatchingInfo = false;
			_isConnectingChat = false;
		}

		public void HandleMessage ()
		{
			_client.HandleMessage ();
		}

		public void Disconnect ()
		{
			if (null == _client)
				return;
			_client.Disconnect ();
		}

		/// <summary>
		/// This is the confirm action of the disconnect window opened by Publish. It drops the
		/// connection, clears the flags, disposes loading assets, forgets the current raid battle
		/// and then loads the start scene.
		/// </summary>
		public void ReturnToTitle ()
		{
			this.Disconnect ();
			this.Reset ();
			SceneLoader.Instance.DisposeLoadingAsset ();
			App.core.currentRaidBattle = null;
			TapStartSceneController.Load ();
		}
		
		/// <summary>
		/// Transport up and down are only logged, and other event names are ignored. A dropped
		/// transport does not itself lead back to the title; only a failed Publish does.
		/// </summary>
		private void OnTrigger (string eventName)
		{
			switch (eventName) {
			case "transport:up":
				Debug.Log ("Faye: CONNECTION:UP");
				break;
			case "transport:down":
				Debug.LogError ("Faye: CONNECTION:DOWN");
				break;
			}
		}
		
		/// <summary>
		/// Every message on the player's channel is applied through PlayerEventHandler, whose
		/// constructor does all the work. The promise resolves with the constant 1 once the
		/// subscription completes, which only signals completion.
		/// </summary>
		public Promise<int> OpenPlayerCh ()
		{
			Promise<int> promise = new Promise<int> ();
			
			_client.Subscribe (App.core.playerVO.player_ch, (json) => {
				var eventHandler = new PlayerEventHandler (json);
			}, () => {
				promise.Resolve (1);
			});
			
			return promise;
		}

		/// <summary>
		/// Follows the same pattern as OpenPlayerCh for the player's battle channel, and tags its
		/// messages as playerBattleCh for BattleEventHandler.
		/// </summary>
		public Promise<int> OpenPlayerBattleCh ()
		{
			Promise<int> promise = new Promise<int> ();
			
			_client.Subscribe (App.core.playerVO.player_battle_ch, (json) => {
				var eventHandler = new BattleEventHandler ("playerBattleCh", json);
			}, () => {
				promise.Resolve (1);
			});
			
			return promise;
		}

		/// <summary>
		/// For example, battle_id 12 subscribes to /battle/12/info and stores /battle/12/command
		/// for the command methods. onSuccess may be null, in which case nothing is notified when
		/// the subscription completes.
		/// </summary>
		public void OpenBattleCh (int battle_id, Action onSuccess = null)
		{
			_battleInfoCh = "/battle/" + battle_id + "/info";
			_client.Subscribe (_battleInfoCh, (json) => {
				var eventHandler = new BattleEventHandler ("battleCh", json);
			}, onSuccess);
			
			_battleCmdCh = "/battle/" + battle_id + "/command";
		}
		
		/// <summary>
		/// _battleInfoCh serves as the sign that a battle channel was opened. The command channel
		/// name is cleared here, but the info channel name keeps its value.
		/// </summary>
		public void CloseBattleCh ()
		{
			if (null == _battleInfoCh)
				return;
			
			_client.Unsubscribe (_battleInfoCh, (json) => {
				Utils.Log ("battle unsubscribe: " + _battleInfoCh);
			});
			
			_battleCmdCh = null;
		}

		/// <summary>
		/// When already subscribed, the promise resolves at once, so callers can chain on it either
		/// way. The flag is set before Subscribe, so a second call made before the server confirms
		/// also takes this early path.
		/// </summary>
		public Promise<int> OpenMatchingListCh ()
		{
			Promise<int> promise = new Promise<int> ();
			if (_isConnectingMatchingList) {
				promise.Resolve (1);
				return promise;
			}

			_isConnectingMatchingList = true;
			_client.Subscribe ("/matching/list", (json) => {
				var eventHandler = new MatchingEventHandler ("matchingListCh", json, onUpdateMember, onRoomCountChange, onStampReceive);
			}, () => {
				promise.Resolve (1);
			});
			
			return promise;
		}

		/// <summary>
		/// The flag is cleared before unsubscribing, so the next OpenMatchingListCh subscribes
		/// afresh; the unsubscribe callback does nothing.
		/// </summary>
		public void CloseMatchingListCh ()
		{
			if (!_isConnectingMatchingList)
				return;
			_isConnectingMatchingList = false;
			
			_client.Unsubscribe ("/matching/list", (json) => {
			});
		}

		/// <summary>
		/// Only one room subscription is tracked, because the flag holds no id. While any room is
		/// open, a request for another id is ignored until CloseMatchingCh runs. No completion
		/// callback is passed.
		/// </summary>
		public void OpenMatchingCh (int matchingId)
		{
			if (_isConnectingMatchingInfo)
				return;
			_isConnectingMatchingInfo = true;
			
			_client.Subscribe (MatchingCh (matchingId), (json) => {
				var eventHandler = new MatchingEventHandler ("matchingInfoCh", json, onUpdateMember, onRoomCountChange, onStampReceive);
			}, null);
		}
		
		/// <summary>
		/// Only the flag is checked and the channel name is rebuilt from the argument, so
		/// matchingId must be the same one given to OpenMatchingCh.
		/// </summary>
		public void CloseMatchingCh (int matchingId)
		{
			if (!_isConnectingMatchingInfo)
				return;
			_isConnectingMatchingInfo = false;
			
			_client.Unsubscribe (MatchingCh (matchingId), (json) => {
			});
		}

		/// <summary>
		/// For example, matchingId 42 gives /matching/42. Both the room subscription and
		/// BattleEntryChatCmd use this name.
		/// </summary>
		private string MatchingCh (int matchingId)
		{
			return "/matching/" + matchingId;
		}

		/// <summary>
		/// Every outgoing message goes through here. Success is ignored, and any failed publish
		/// opens a modal window about the lost server connection, whose confirm button runs
		/// ReturnToTitle.
		/// </summary>
		private void Publish (string channelName, global::Faye.Message message)
		{
			_client.Publish (channelName, message).Done ((_) => {
			}).Catch ((Exception exception) => {
				string confirmTitle = "サーバと切断";
				string confirmMessage = "サーバとの接続が切れました。 \nタイトル画面に戻ります。";
				var confirmWindow = ConfirmWindow.Build (confirmTitle,
				                                        confirmMessage,
				                                        ReturnToTitle);
				WindowManager.OpenWithModal (confirmWindow);
			});
		}
		
		/*** battle command methods ***/
		public void BattleEntryChatCmd (string message)
		{
			// This chat goes to the current matching room channel rather than the battle command
			// channel, so it needs App.core.currentMatchingVO but not OpenBattleCh.
			var fayeMessage = new global::Faye.Message ();
			fayeMessage ["command_type"] = "chat";
			fayeMessage ["name"] = App.core.playerVO.name;
			fayeMessage ["message"] = message;
			
			Publish (MatchingCh (App.core.currentMatchingVO.id), fayeMessage);
		}
		
		public int BattleStartCmd ()
		{
			/*
			 * 送信したメッセージが、送信した本人に届くと、
			 * 送信したメッセージがまだ届いていないのに、受け取ったメッセージと認識する。
			 * 
			 * サーバから送信されてくるメッセージを、送信側がすぐに受信してしまうので
			 * battle_id を送信しないことで対応している。
			 */
			int timer = Utils.GetTimer ();
			
			// The timer read above is sent as publish_timer and also returned, so the caller holds
			// the exact value it stamped on this start command.
			var message = new global::Faye.Message ();

			message ["command_type"] = "start";
			message ["player_id"] = App.core.playerVO.id;
			message ["client_id"] = App.loader.client_id;
			message ["speed2x"] = SavableSingleton<BattleSpeed>.Instance.is_speedx2;
			message ["publish_timer"] = timer;

			Publish (_battleCmdCh, message);
			
			return timer;
		}
		
		/// <summary>
		/// The timer is read inline for publish_timer and not returned, unlike BattleStartCmd.
		/// </summary>
		public void BattleSyncAllCmd ()
		{
			var message = new global::Faye.Message ();
			message ["command_type"] = "sync_all";
			message ["player_id"] = App.core.playerVO.id;
			message ["client_id"] = App.loader.client_id;
			message ["publish_timer"] = Utils.GetTimer ();
			
			Publish (_battleCmdCh, message);
		}
		
		public int BattleSyncUnitCmd (int a_unit_type, int a_battle_index)
		{
			int timer = Utils.GetTimer ();
			
			var message = new global::Faye.Message ();
			message ["command_type"] = "sync_unit";
			message ["player_id"] = App.core.playerVO.id;
			message ["unit_type"] = a_unit_type;
			message ["battle_index"] = a_battle_index;
			message ["client_id"] = App.loader.client_id;
			message ["publish_timer"] = timer;
			
			Publish (_battleCmdCh, message);
			
			return timer;
		}

		/// <summary>
		/// The id list travels as a JSON array built by ToJsonData under target_player_ids.
		/// </summary>
		public void BattleSyncPlayerCmd (List<int> target_player_ids)
		{
			var message = new global::Faye.Message ();
			message ["command_type"] = "sync_players";
			message ["player_id"] = App.core.playerVO.id;
			message ["client_id"] = App.loader.client_id;
			message ["publish_timer"] = Utils.GetTimer ();
			message ["target_player_ids"] = target_player_ids.ToJsonData ();
			
			Publish (_battleCmdCh, message);
		}

		/// <summary>
		/// This message and BattleModeCmd carry no publish_timer, only the sender ids.
		/// </summary>
		public void BattlePlayerIdsCmd ()
		{
			var message = new global::Faye.Message ();
			message ["command_type"] = "player_ids";
			message ["player_id"] = App.core.playerVO.id;
			message ["client_id"] = App.loader.client_id;
			
			Publish (_battleCmdCh, message);
		}

		public void BattleModeCmd ()
		{
			var message = new global::Faye.Message ();
			message ["command_type"] = "mode";
			message ["player_id"] = App.core.playerVO.id;
			message ["client_id"] = App.loader.client_id;
			
			Publish (_battleCmdCh, message);
		}

		public int BattleAttackSelectedTargetCmd (UnitVO a_unitVO, UnitVO a_target_unitVO)
		{
			// Every command that carries battle_message_id first increments the shared
			// App.core.battle_message_id, so successive commands from this client get rising ids,
			// for example 7 then 8. The increment happens before publishing and is not undone if
			// the publish fails.
			App.core.battle_message_id++;
			
			int timer = Utils.GetTimer ();
			
			var fayeMessage = new global::Faye.Message ();
			fayeMessage ["command_type"] = "battle_command";
			fayeMessage ["player_id"] = App.core.playerVO.id;
			fayeMessage ["battle_message_id"] = App.core.battle_message_id;
			fayeMessage ["client_id"] = App.loader.client_id;
			fayeMessage ["battle_index"] = a_unitVO.battle_index;
			fayeMessage ["enemy_index"] = a_target_unitVO.battle_index;
			fayeMessage ["publish_timer"] = timer;
			
			Utils.Log ("BattleAttackSelectedTargetCmd=" + fayeMessage.ToJson ());
			Publish (_battleCmdCh, fayeMessage);
			
			return timer;
		}

		public void BattleSpeedCmd (bool speed2x)
		{
			var message = new global::Faye.Message ();
			message ["command_type"] = "battle_speed";
			message ["player_id"] = App.core.playerVO.id;
			message ["client_id"] = App.loader.client_id;
			message ["speed2x"] = speed2x;
			
			Publish (_battleCmdCh, message);
		}
		
		public void BattlePauseCmd (bool pause)
		{
			var message = new global::Faye.Message ();
			message ["command_type"] = "pause";
			message ["player_id"] = App.core.playerVO.id;
			message ["client_id"] = App.loader.client_id;
			message ["pause"] = pause;
			
			Publish (_battleCmdCh, message);
		}
		
		public int BattleItemOneCommandCmd (UnitVO a_unitVO, UnitVO a_target_unitVO, ItemVO a_itemVO)
		{
			App.core.battle_message_id++;
			
			int timer = Utils.GetTimer ();
			
			var fayeMessage = new global::Faye.Message ();
			fayeMessage ["command_type"] = "battle_item";
			fayeMessage ["player_id"] = App.core.playerVO.id;
			fayeMessage ["battle_message_id"] = App.core.battle_message_id;
			fayeMessage ["client_id"] = App.loader.client_id;
			fayeMessage ["battle_index"] = a_unitVO.battle_index;
			// Sends the chosen unit's battle_index as target_index, while the party and all
			// variants below send 0 in that field.
			fayeMessage ["target_index"] = a_target_unitVO.battle_index;
			fayeMessage ["item_code"] = a_itemVO.item_code;
			fayeMessage ["publish_timer"] = timer;

			Utils.Log ("battleItemOneCommandCmd=" + fayeMessage.ToJson ());
			Publish (_battleCmdCh, fayeMessage);
			
			return timer;
		}
		
		public int BattleItemPartyCommandCmd (UnitVO a_unitVO, ItemVO a_itemVO)
		{
			App.core.battle_message_id++;
			
			int timer = Utils.GetTimer ();
			
			var fayeMessage = new global::Faye.Message ();
			fayeMessage ["command_type"] = "battle_item";
			fayeMessage ["player_id"] = App.core.playerVO.id;
			fayeMessage ["battle_message_id"] = App.core.battle_message_id;
			fayeMessage ["client_id"] = App.loader.client_id;
			fayeMessage ["battle_index"] = a_unitVO.battle_index;
			// No single target is given, so target_index is fixed at 0.
			fayeMessage ["target_index"] = 0;
			fayeMessage ["item_code"] = a_itemVO.item_code;
			fayeMessage ["publish_timer"] = timer;
			
			Utils.Log ("battleItemPartyCommandCmd=" + fayeMessage.ToJson ());
			Publish (_battleCmdCh, fayeMessage);
			
			return timer;
		}
		
		/// <summary>
		/// Builds a message with exactly the same fields and values as BattleItemPartyCommandCmd,
		/// including command_type battle_item and target_index 0.
		/// </summary>
		public int BattleItemAllCommandCmd (UnitVO a_unitVO, ItemVO a_itemVO)
		{
			App.core.battle_message_id++;
			
			int timer = Utils.GetTimer ();
			
			var fayeMessage = new global::Faye.Message ();
			fayeMessage ["command_type"] = "battle_item";
			fayeMessage ["player_id"] = App.core.playerVO.id;
			fayeMessage ["battle_message_id"] = App.core.battle_message_id;
			fayeMessage ["client_id"] = App.loader.client_id;
			fayeMessage ["battle_index"] = a_unitVO.battle_index;
			fayeMessage ["target_index"] = 0;
			fayeMessage ["item_code"] = a_itemVO.item_code;
			fayeMessage ["publish_timer"] = timer;
			
			Utils.Log ("battleItemPartyCommandCmd=" + fayeMessage.ToJson ());
			Publish (_battleCmdCh, fayeMessage);
			
			return timer;
		}
		
		public int BattleAbilityEnemyOneCommandCmd (UnitVO a_unitVO, EnemyUnitVO a_enemyUnitVO, ActiveAbilityVO a_activeAbilityVO)
		{
			App.core.battle_message_id++;
			
			int timer = Utils.GetTimer ();
			
			var fayeMessage = new global::Faye.Message ();
			fayeMessage ["command_type"] = "ability_enemy";
			fayeMessage ["player_id"] = App.core.playerVO.id;
			fayeMessage ["battle_message_id"] = App.core.battle_message_id;
			fayeMessage ["client_id"] = App.loader.client_id;
			fayeMessage ["battle_index"] = a_unitVO.battle_index;
			// Enemy-targeted abilities use command_type ability_enemy with the target in
			// enemy_index, while abilities aimed at the player's side use ability_player with
			// target_index.
			fayeMessage ["enemy_index"] = a_enemyUnitVO.battle_index;
			fayeMessage ["ability_code"] = a_activeAbilityVO.code;
			fayeMessage ["publish_timer"] = timer;
			
			Utils.Log ("battleAbilityEnemyOneCommandCmd=" + fayeMessage.ToJson ());
			Publish (_battleCmdCh, fayeMessage);
			
			return timer;
		}
		
		public int BattleAbilityEnemyAllCommandCmd (UnitVO a_unitVO, ActiveAbilityVO a_activeAbilityVO)
		{
			App.core.battle_message_id++;
			
			int timer = Utils.GetTimer ();
			
			var fayeMessage = new global::Faye.Message ();
			fayeMessage ["command_type"] = "ability_enemy";
			fayeMessage ["player_id"] = App.core.playerVO.id;
			fayeMessage ["battle_message_id"] = App.core.battle_message_id;
			fayeMessage ["client_id"] = App.loader.client_id;
			fayeMessage ["battle_index"] = a_unitVO.battle_index;
			// An all-enemies ability sends enemy_index 0 instead of a specific enemy's
			// battle_index.
			fayeMessage ["enemy_index"] = 0;
			fayeMessage ["ability_code"] = a_activeAbilityVO.code;
			fayeMessage ["publish_timer"] = timer;
			
			Utils.Log ("battleAbilityEnemyAllCommandCmd=" + fayeMessage.ToJson ());
			Publish (_battleCmdCh, fayeMessage);
			
			return timer;
		}
		
		public int BattleAbilityOneCommandCmd (UnitVO a_unitVO, UnitVO a_target_unitVO, ActiveAbilityVO a_activeAbilityVO)
		{
			App.core.battle_message_id++;
			
			int timer = Utils.GetTimer ();
			
			var fayeMessage = new global::Faye.Message ();
			fayeMessage ["command_type"] = "ability_player";
			fayeMessage ["player_id"] = App.core.playerVO.id;
			fayeMessage ["battle_message_id"] = App.core.battle_message_id;
			fayeMessage ["client_id"] = App.loader.client_id;
			fayeMessage ["battle_index"] = a_unitVO.battle_index;
			fayeMessage ["target_index"] = a_target_unitVO.battle_index;
			fayeMessage ["ability_code"] = a_activeAbilityVO.code;
			fayeMessage ["publish_timer"] = timer;

			Utils.Log ("battleAbilityOneCommandCmd=" + fayeMessage.ToJson ());
			Publish (_battleCmdCh, fayeMessage);
			
			return timer;
		}
		
		/// <summary>
		/// This method and BattleAbilityPlayerAllCommandCmd publish messages of the same shape,
		/// with target_index 0 and command_type ability_player.
		/// </summary>
		public int BattleAbilityPartyAllCommandCmd (UnitVO a_unitVO, ActiveAbilityVO a_activeAbilityVO)
		{
			App.core.battle_message_id++;
			
			int timer = Utils.GetTimer ();
			
			var fayeMessage = new global::Faye.Message ();
			fayeMessage ["command_type"] = "ability_player";
			fayeMessage ["player_id"] = App.core.playerVO.id;
			fayeMessage ["battle_message_id"] = App.core.battle_message_id;
			fayeMessage ["client_id"] = App.loader.client_id;
			fayeMessage ["battle_index"] = a_unitVO.battle_index;
			fayeMessage ["target_index"] = 0;
			fayeMessage ["ability_code"] = a_activeAbilityVO.code;
			fayeMessage ["publish_timer"] = timer;
			
			Utils.Log ("battleAbilityPartyAllCommandCmd=" + fayeMessage.ToJson ());
			Publish (_battleCmdCh, fayeMessage);
			
			return timer;
		}
		
		public int BattleAbilityPlayerAllCommandCmd (UnitVO a_unitVO, ActiveAbilityVO a_activeAbilityVO)
		{
			App.core.battle_message_id++;
			
			int timer = Utils.GetTimer ();
			
			var fayeMessage = new global::Faye.Message ();
			fayeMessage ["command_type"] = "ability_player";
			fayeMessage ["player_id"] = App.core.playerVO.id;
			fayeMessage ["battle_message_id"] = App.core.battle_message_id;
			fayeMessage ["client_id"] = App.loader.client_id;
			fayeMessage ["battle_index"] = a_unitVO.battle_index;
			fayeMessage ["target_index"] = 0;
			fayeMessage ["ability_code"] = a_activeAbilityVO.code;
			fayeMessage ["publish_timer"] = timer;
			
			Utils.Log ("battleAbilityPlayerAllCommandCmd=" + fayeMessage.ToJson ());
			Publish (_battleCmdCh, fayeMessage);
			
			return timer;
		}
		
		/// <summary>
		/// Unlike the item, ability and attack commands, this one assigns no battle_message_id.
		/// </summary>
		public int BattleSetAutoTargetCmd (EnemyUnitVO a_enemyUnitVO)
		{
			int timer = Utils.GetTimer ();
			
			var message = new global::Faye.Message ();
			message ["command_type"] = "set_auto_target";
			message ["player_id"] = App.core.playerVO.id;
			message ["client_id"] = App.loader.client_id;
			message ["target_index"] = a_enemyUnitVO.battle_index;
			message ["publish_timer"] = timer;
			
			Publish (_battleCmdCh, message);
			
			return timer;
		}

		/// <summary>
		/// The command_type sent for a sortie is sally.
		/// </summary>
		public int BattleSortieCmd ()
		{
			int timer = Utils.GetTimer ();
			
			var message = new global::Faye.Message ();
			message ["command_type"] = "sally";
			message ["player_id"] = App.core.playerVO.id;
			message ["client_id"] = App.loader.client_id;
			message ["publish_timer"] = timer;
			
			Utils.Log ("battleSortieCmd=" + message.ToJson ());
			Publish (_battleCmdCh, message);
			
			return timer;
		}

		public int BattleWaitCmd ()
		{
			int timer = Utils.GetTimer ();
			
			var message = new global::Faye.Message ();
			message ["command_type"] = "wait";
			message ["player_id"] = App.core.playerVO.id;
			message ["client_id"] = App.loader.client_id;
			message ["publish_timer"] = timer;
			
			Utils.Log ("battleWaitCmd=" + message.ToJson ());
			Publish (_battleCmdCh, message);
			
			return timer;
		}
		
		/// <summary>
		/// Unlike the other battle methods, this one publishes to the info channel and nests its
		/// payload. The outer message holds info_type stamp and an info object with the sender ids
		/// and a stamp object. No publish_timer is sent, though the timer is still read and
		/// returned.
		/// </summary>
		public int BattleNotifyStampCmd (BattleInfo.Stamp stamp)
		{
			int timer = Utils.GetTimer ();
			
			var stamp_message = new JsonData ();
			stamp_message ["stamp_name"] = stamp.stamp_name;
			stamp_message ["player_id"] = stamp.player_id;
			stamp_message ["in_battle"] = stamp.in_battle;
			
			var info_message = new global::Faye.Message ();
			info_message ["player_id"] = App.core.playerVO.id;
			info_message ["client_id"] = App.loader.client_id;
			info_message ["stamp"] = stamp_message;
			
			var message = new global::Faye.Message ();
			message ["info_type"] = "stamp";
			message ["info"] = info_message;
			
			Utils.Log ("BattleNotifyStampCmd=" + message.ToJson ());
			Publish (_battleInfoCh, message);
			
			return timer;
		}
		
		/// <summary>
		/// command_type starts as unset_ai and is overwritten only when is_set is true, so passing
		/// false sends unset_ai.
		/// </summary>
		public int SetAICmd (bool is_set)
		{
			int timer = Utils.GetTimer ();
			
			var message = new global::Faye.Message ();
			message ["command_type"] = "unset_ai";
			if (is_set) {
				message ["command_type"] = "set_ai";
			}
			message ["player_id"] = App.core.playerVO.id;
			message ["client_id"] = App.loader.client_id;
			message ["publish_timer"] = timer;

			Utils.Log ("setAICmd=" + message.ToJson ());
			Publish (_battleCmdCh, message);

			return timer;
		}

		public int BattleChangeUnitCmd (int slotNo1, int a_battle_index, int slotNo2, int b_battle_index)
		{
			int timer = Utils.GetTimer ();
			
			return timer;
		}
		/******************************/
    }
}
