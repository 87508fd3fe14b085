/*
 * Applies one matching-room message to the client's shared matching state in App.core. After
 * "data" is checked, a rank gate drops any message whose required_rank exceeds the player's rank,
 * and command_type is then dispatched per channel. The list channel edits
 * App.core.currentMatchingList and signals onRoomCountChange or onUpdateMember. The info channel
 * edits the current room held in App.core.currentMatchingVO (its status, member_count and
 * raidPlayers), or hands data to the battle proxy and raid battle. Every callback is optional and
 * skipped when null.
 */
using System.Linq;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.Util;
using LitJson;

namespace Jalriren.Proxy.Faye {
public class MatchingEventHandler {
	public const string MATCHING_LIST_EVENT = "matchingListCh";
	public const string MATCHING_INFO_EVENT = "matchingInfoCh";

	public MatchingEventHandler (string eventName, JsonData json, System.Action onUpdateMember, System.Action onRoomCountChange, System.Action<int, string> onStampReceive)
	{
		HandleMatchingEvent( eventName, json, onUpdateMember, onRoomCountChange, onStampReceive );
	}

	private void HandleMatchingEvent (string eventName, JsonData json, System.Action onUpdateMember, System.Action onRoomCountChange, System.Action<int, string> onStampReceive)
	{
		if( json.Keys.Contains( "data" ) != true ) {
			Utils.Log( "not contain data.", Utils.LogLevel.INFO );
			return;
		}

		JsonData data = json["data"];
		// The rank gate runs before the command_type check, so gated messages are dropped
		// silently. For example, with required_rank 20, a rank 15 player returns here, while a
		// rank 20 player passes.
		if(data.Keys.Contains( "required_rank" ) == true && ( int )data[ "required_rank" ] > App.core.playerVO.rank ) {
			return;
		}
		if( data.Keys.Contains( "command_type" ) != true ) {
			Utils.Log( "not contain command_type.", Utils.LogLevel.INFO );
			return;
		}

		var command_type = ( string ) data[ "command_type" ];
		// Read once for the whole message; when it is null, the info-channel cases that need a
		// room do nothing.
		MatchingVO matchingVO = App.core.currentMatchingVO;
		switch( eventName ) {
		case MATCHING_LIST_EVENT: {
			switch( command_type ) {
			case "new": {
				Utils.Log( "command_type: new" );
				MatchingVO newVO = BaseProxy.BuildMatchingVO( data );
				// A room is added only if its id is not already listed and the player does not own
				// it. Duplicates and the player's own room cause no change and no callback.
				if (App.core.currentMatchingList.Count(vo => vo.id == newVO.id) == 0
					&& newVO.owner_id != App.core.playerVO.id) {
						App.core.currentMatchingList.Add(newVO);
					if (onRoomCountChange != null) {
						onRoomCountChange ();
					}
				}
				break;
			}
			case "delete": {
				Utils.Log( "command_type: delete" );
				int delete_id = ( int ) data[ "matching_id" ];
				if (App.core.currentMatchingList.Count(vo => vo.id == delete_id) > 0) {
						// Only the first room with that id is removed, and the callback fires only
						// when such a room existed.
						App.core.currentMatchingList.Remove(App.core.currentMatchingList.FirstOrDefault(vo => vo.id == delete_id));
					if (onRoomCountChange != null) {
						onRoomCountChange ();
					}
				}
				break;
			}
			case "update_member": {
				Utils.Log( "command_type: update_member" );
				int UpdateId = ( int ) data[ "matching_id" ];
				for (int i = 0; i < App.core.currentMatchingList.Count; i++) {
						if (App.core.currentMatchingList[i].id == UpdateId) {
							// An update applies only if its published_time is not older than the
							// stored one, which keeps out-of-order messages from rolling the count
							// back. For example, with 10.5 stored, an update stamped 10.2 is
							// ignored, while one stamped 10.5 is applied. The loop stops at the
							// first room with that id either way.
							if (App.core.currentMatchingList[i].published_time <= float.Parse (data ["published_time"].ToString ())) {
								App.core.currentMatchingList [i].member_count = ( int )data [ "member_count" ];
								App.core.currentMatchingList [i].published_time = float.Parse (data ["published_time"].ToString ());
								if (onUpdateMember != null) {
									onUpdateMember ();
								}
							}
						break;
					}
				}
				break;
			}
			default: {
				Utils.LogError("handleMatchingListEvent, not implemented: " + command_type );
				break;
			}
			}
			break;
		}
		case MATCHING_INFO_EVENT: {
			switch( command_type ) {
			case "scene_load_info": {
				Utils.Log( "command_type: scene_load_info" );
				// The callback loads the raid scene only when a battle VO and raid battle both
				// exist and the player is not the owner.
				App.proxy.battleProxy.ParseBattleStart( data[ "info" ],( int mode ) => {
					if( App.core.currentBattleVO == null ) {
						return;
					}
					// 主催者はこのタイミングでは既にシーン間遷移が終っている
					if( App.core.currentBattleVO.owner_id == App.core.playerVO.id ) {
						return;
					}
					if (App.core.currentRaidBattle == null) {
						return;
					}
					// 先にロード
					App.core.currentRaidBattle.TryLoadScene();
				}, false, true );
				break;
			}
			case "battle_started": {
				Utils.Log( "command_type: battle_started" );
				if (matchingVO != null) {
						// Marks both the room status and the raid battle as started, each only if
						// it exists.
						matchingVO.status.Value = (int)MatchingStatus.Battle;
				}
				if (App.core.currentRaidBattle != null) {
						App.core.currentRaidBattle.isBattleStarted = true;
				}
				break;
			}
			case "join_completed": {
				Utils.Log( "command_type: battle_started" );
				break;
			}
			case "join": {
				Utils.Log( "command_type: join" );
				RaidPlayerVO playerVO = new RaidPlayerVO ();
				// The player VO is built before the duplicate check, but it is stored and counted
				// only when the room exists and the player is not already in raidPlayers. A
				// repeated join therefore leaves member_count unchanged.
				playerVO.playerVO = App.proxy.playerProxy.BuildPlayerVO( data["player"], null );
				JsonData unitsJson = data[ "units" ];
				if (matchingVO != null && matchingVO.raidPlayers.Count(vo => vo.playerVO.id == playerVO.playerVO.id) < 1) {
					for (int i = 0; i < unitsJson.Count; i++) { // リング
							UnitVO unitVO = new UnitVO ();
						BaseProxy.json2vo (unitVO, unitsJson [ i ] );
						playerVO.partyUnitVOs.Add (unitVO);
	                }
						matchingVO.member_count++;
						matchingVO.raidPlayers.Add (playerVO);
				}
				break;
			}
			case "leave": {
				Utils.Log( "command_type: leave" );
				if (matchingVO != null) {
					int leaved_player_id = ( int ) data[ "player_id" ];
						RaidPlayerVO removeVO = matchingVO.raidPlayers.FirstOrDefault(vo => vo.playerVO.id == leaved_player_id );
						matchingVO.member_count--;
					if (removeVO != null) {
							matchingVO.raidPlayers.Remove(removeVO);
					}
				}
				break;
			}
			case "quit": {// 立て主が終了させた
				Utils.Log( "command_type: quit" );
				if (matchingVO != null) {
						matchingVO.status.Value = (int)MatchingStatus.Exit;
				}
				break;
			}
			case "kick": {
				Utils.Log( "command_type: kick" );
				if (matchingVO != null) {
					int player_id = ( int ) data[ "player_id" ];
					// 自分であれば、退出直後に弾かれたということ
					if (App.core.playerVO.id == player_id) {
							matchingVO.status.Value = (int)MatchingStatus.Kick;
					} else {
							RaidPlayerVO removeVO = matchingVO.raidPlayers.FirstOrDefault(vo => vo.playerVO.id == player_id);
							matchingVO.member_count--;
						if (removeVO != null) {
								matchingVO.raidPlayers.Remove(removeVO);
						}
					}
				}
				break;
			}
			case "ready": {
				Utils.Log( "command_type: ready" );
				if (matchingVO != null) {
						matchingVO.status.Value = (int)MatchingStatus.Ready;
				}
				break;
			}
			case "stamp": {
				Utils.Log( "command_type: stamp" );
				// The stamp is forwarded only while a room is active and a callback was supplied.
				if (App.core.currentMatchingVO != null) {
					string stamp_name = ( string )data [ "stamp_name" ];
					int player_id = ( int )data [ "player_id" ];
					if (onStampReceive != null) {
						onStampReceive ( player_id, stamp_name );
					}
				}
				break;
			}
			default: {
				Utils.LogError("handleMatchingInfoEvent, not implemented: " + command_type );
				break;
			}
			}
			break;
		}
		default:
			Utils.LogError("FayeProxy.handleMatchingEvent error, illigal eventName");
			break;
		}
	}

}
}
