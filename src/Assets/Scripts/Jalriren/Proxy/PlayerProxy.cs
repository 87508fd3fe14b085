/*
 * Wraps the server's player endpoints. Each public request method builds an optional JSON body and
 * sends it through the inherited loader's GetJSON or PostJSON. Its success delegate then either
 * hands the caller freshly built VOs or writes the response into app-wide state under
 * Core.App.core before invoking the callback. BuildPlayerVO is the shared parser behind LoadSelf,
 * LoadOther and LoadOtherFromDisplayId: json2vo fills the flat fields, then nested keys are
 * rebuilt one by one. Results only ever arrive through callbacks, and only Create, UpdateName and
 * UpdateConfig let the caller supply an error callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Jalriren.VO;
using Jalriren.Core;

namespace Jalriren.Proxy
{
	public class PlayerProxy : BaseProxy
	{
		public PlayerProxy()
		{
		}

		// ------------------------------------------------------------
		/// <summary>
		/// 実名を登録する
		/// </summary>
		public void Confirm( string name, string invite_code, int job_code, int hair_style, int hair_color, System.Action<JsonData> callback )
		{
			JsonData jsonData = new JsonData();
			jsonData["name"] = name;
			jsonData["invite_code"] = invite_code;
			jsonData["job_code"] = job_code;
			jsonData["hair_style"] = hair_style;
			jsonData["hair_color"] = hair_color;

			// The raw response goes straight to the callback; nothing is parsed or stored locally,
			// and failures get no error callback.
			loader.PostJSON("/api/players/confirm.json", jsonData,
			                delegate(JsonData json) {
				callback(json);

			}, null);
		}

		// ------------------------------------------------------------
		/// <summary>
		// Save Player
		/// </summary>
		public void Create( string name, System.Action<JsonData> callback, AppLoader.ErrorCallback errorCallback = null )
		{
			JsonData jsonData = new JsonData();
			jsonData["name"] = name;
			// The operating system type is read from a static on PlayerVO and sent as its integer
			// value.
			jsonData["os_type"] = (int)PlayerVO.osType;

			loader.PostJSON("/api/players.json", jsonData,
				delegate(JsonData json) {
					callback( json );
				},
				errorCallback);
		}

		// ------------------------------------------------------------
		/// <summary>
		// Check if the player data exists or not
		/// </summary>
		public void CheckPlayerCreated( System.Action<bool> callback )
		{
			loader.GetJSON("/api/players/check_player_created.json", null,
			               delegate(JsonData json) {
				// The client id is stored on the app loader before the callback runs, so code
				// inside the callback already sees it.
				App.loader.client_id = (string)json["client_id"];
				bool created = (bool)json["player_created"];

				callback( created );
			}, null);
		}

		// ------------------------------------------------------------
		/// <summary>
		// Check if the player can restart
		/// </summary>
		public void CanRestart( System.Action<bool, bool> callback )
		{
			loader.GetJSON("/api/players/can_restart.json", null,
			               delegate(JsonData json) {
				// Both flags must be present and boolean in the response, and they reach the
				// callback in solo-then-raid order.
				bool solo_restart = (bool)json["can_solo_restart"];
				bool raid_restart = (bool)json["can_raid_restart"];

				callback( solo_restart, raid_restart );
			}, null);
		}

		// ------------------------------------------------------------
		/// <summary>
		/// Load the player
		/// </summary>
		public void LoadSelf( System.Action callback = null )
		{
			loader.GetJSON("/api/players.json", null,
			               delegate(JsonData json) {
				// The response updates the app's own player VO in place instead of producing a new
				// one, so the callback takes no arguments.
				UpdateSelfPlayerVO(json);

				if ( callback != null ) {
					callback();
				}
			}, null);
		}

		// ------------------------------------------------------------
		/// <summary>
		/// Load the other player
		/// </summary>
		public void LoadOther( int playerId, System.Action<PlayerVO, List<UnitVO>> callback )
		{
			loader.GetJSON("/api/players/" + playerId + ".json", null,
			               delegate(JsonData json) {
				PlayerVO playerVO = BuildPlayerVO(json);

				List<UnitVO> unitVOs = new List<UnitVO>();
				// Units keep the server's order, and each passes through the unit proxy so an
				// already known unit VO can be updated rather than duplicated.
				for ( int i = 0; i < json["units"].Count; i++ )
				{
					JsonData unitJd = json["units"][i];
					UnitVO unitVO = Core.App.proxy.unitProxy.BuildOrUpdateUnitVO(unitJd);
					unitVOs.Add (unitVO);
				}
				
				callback( playerVO, unitVOs );
			}, null);
		}

		// ------------------------------------------------------------
		/// <summary>
		/// Load the other player(display_id)
		/// </summary>
		public void LoadOtherFromDisplayId( int displayId, System.Action<PlayerVO, UnitVO> callback )
		{
			JsonData jsonData = new JsonData();
			jsonData["display_id"] = displayId;
			loader.PostJSON("/api/players/search_display_id.json", jsonData,
			               delegate(JsonData json) {
				PlayerVO playerVO = BuildPlayerVO(json);
				// This search returns a single support unit instead of a units array, so only one
				// UnitVO reaches the callback.
				UnitVO unitVO = Core.App.proxy.unitProxy.BuildOrUpdateUnitVO(json["support_unit"]);
				callback( playerVO, unitVO );
			},
			null);
		}

		// ------------------------------------------------------------
		/// <summary>
		/// Change name
		/// </summary>
		public void UpdateName( string name, System.Action callback, AppLoader.ErrorCallback error_callback = null )
		{
			JsonData jsonData = new JsonData();
			jsonData["name"] = name;

			loader.PostJSON("/api/players/update_name.json", jsonData,
			               delegate(JsonData json) {
				// The name stored locally is the one the server returns, not the submitted
				// argument.
				Core.App.core.playerVO.name = (string) json["name"];
				if( callback != null )
				{
					callback();
				}
			}, error_callback);
		}

		// ------------------------------------------------------------
		/// <summary>
		/// Update preference
		/// </summary>
		public void UpdateConfig( ConfigVO configVO, System.Action callback, AppLoader.ErrorCallback error_callback = null )
		{
			// The server's reply, not the submitted configVO, is copied into the shared config
			// before the callback runs.
			var jsonData = configVO.ToParams();
			loader.PostJSON("/api/players/update_config.json", jsonData,
			               delegate(JsonData json) {
				UpdateConfigVO(json);
				callback();
			},error_callback);
		}
		// ------------------------------------------------------------
		/// <summary>
		/// Update preference
		/// </summary>
		public void UpdateChatFilter( ConfigVO configVO, System.Action callback )
		{
			// Follows the same flow as UpdateConfig, but the body comes from ToParamsForChat and
			// failures get no error callback.
			loader.PostJSON("/api/players/update_chat_filter.json", configVO.ToParamsForChat(),
				delegate(JsonData json) {
					UpdateConfigVO(json);
					callback();
				}, null);
		}

		// ------------------------------------------------------------
		/// <summary>
		/// Load new arrival
		/// </summary>
		public void NewArrival( System.Action<NewArrivalVO> callback )
		{
			// An error is logged on every call, yet the request is still sent and handled
			// normally.
			UnityEngine.Debug.LogError("古いAPIだから使わんといて");
			loader.GetJSON("/api/players/mypage_new_arrival.json", null,
			               delegate(JsonData json) {
				NewArrivalVO newArrivalVO = BuildNewArrivalVO(json);
				// The quest completion flag is updated before the optional callback runs.
				Core.App.core.isCompleteQuest.Value = newArrivalVO.is_quest;

				if ( callback != null ) {
					callback(newArrivalVO);
				}
			}, null);
		}

		// ------------------------------------------------------------
		/// <summary>
		/// Load school new arrival
		/// </summary>
		public void SchoolNewArrival( System.Action<SchoolNewArrivalVO> callback )
		{
			UnityEngine.Debug.LogError("古いAPIだから使わんといて");
			loader.GetJSON("/api/players/school_new_arrival.json", null,
			               delegate(JsonData json) {
				SchoolNewArrivalVO newArrivalVO = BuildSchoolNewArrivalVO(json);
				Core.App.core.isCompleteQuest.Value = newArrivalVO.is_quest;

				if ( callback != null ) {
					callback(newArrivalVO);
				}
			}, null);
		}

		// ------------------------------------------------------------
		/// <summary>
		/// Login Bonus
		/// </summary>
		public void LoginBonus( System.Action callback )
		{
			// The bonus is marked receivable only when the response is a JSON object with a day
			// key. Otherwise loginBonusVO is left as it was, and canReceive is never reset to
			// false here. The callback runs in both cases.
			loader.GetJSON("/api/players/login_bonus", null, delegate (JsonData json) {
				//day
				if (
					json != null
					&& json.GetJsonType() == JsonType.Object
					&& json.Keys.Contains("day")) {
					App.core.loginBonusVO.day = (int)json["day"];
					App.core.loginBonusVO.canReceive = true;
				}

				if ( callback != null ) {
					callback();
				}

			}, null, null, true, false);
		}

		// ------------------------------------------------------------
		/// <summary>
		/// お気に入りの甲姫を変更
		/// </summary>
		public void UpdateFavoriteUnit( int appearanceCode, System.Action callback )
		{
			JsonData jsonData = new JsonData();
			jsonData["appearance_code"] = appearanceCode;

			loader.PostJSON("/api/players/favorite_shikihime", jsonData, delegate (JsonData json) {

				// The requested code is stored rather than anything from the response, so the
				// local value changes only after the server reports success.
				App.core.playerVO.favorite_appearance_code = appearanceCode;

				callback();
			}, null);
		}

		// ------------------------------------------------------------
		/// <summary>
		/// Update Self vo
		/// </summary>
		public void UpdateSelfPlayerVO( JsonData json )
		{
			// Passing the app's own VO into BuildPlayerVO makes it update in place and triggers
			// the saved display id at its end.
			PlayerVO playerVO = Core.App.core.playerVO;
			BuildPlayerVO(json, playerVO);

			//preference
			ICollection<string> keys = json.Keys;
			if ( keys.Contains("configs") ) {
				UpdateConfigVO( json["configs"] );
			}
		}

		// ------------------------------------------------------------
		/// <summary>
		/// build player vo
		/// </summary>
		public PlayerVO BuildPlayerVO( JsonData json, PlayerVO vo = null )
		{
			// A null vo gives a fresh PlayerVO, which is how other players are built; a passed-in
			// vo is mutated and returned.
			if ( vo == null ) {
				vo = new PlayerVO();
			}

			//basic
			json2vo(vo, json);

			//json2voだと解決できない
			ICollection<string> keys = json.Keys;
			// A present but null timestamp leaves last_accessed_at unchanged.
			if ( keys.Contains("last_accessed_at") ) {
				JsonData jd = json["last_accessed_at"];
				if (jd != null) {
					vo.last_accessed_at = System.DateTime.Parse(jd.ToString());
				}
			}

			//party
			if ( keys.Contains("all_parties") ) {
				// Parties are not stored on vo but replace the app-wide party list whenever the
				// key is present.
				Core.App.core.partyVOs = BuildPartyVOs(json["all_parties"]);
			}

			//regions
			if ( keys.Contains("regions") ) {
				// Each collection is cleared only when its key is present, then refilled in
				// response order. A missing key therefore keeps the previous contents.
				vo.charRegions.Clear();
				for ( int i = 0; i < json["regions"].Count; i++ ) {
					RegionVO regionVO = BuildRegionVO(json["regions"][i]);
					vo.charRegions.Add(regionVO);
				}
			}

			//areas
			if ( keys.Contains ("areas") ) {
				vo.areas.Clear();
				for ( int i = 0; i < json["areas"].Count; i++ ) {
					AreaVO areaVO = BuildOrUpdateAreaVO( json["areas"][i] );
					vo.areas.Add(areaVO);
				}
			}

			// KeyRings
			if ( keys.Contains ("key_rings") ) {
				vo.keyRings.Clear();
				for ( int i = 0; i < json["key_rings"].Count; i++ ) {
					KeyRingVO keyRingVO = BuildKeyRingVO( json["key_rings"][i] );
					vo.keyRings.Add(keyRingVO);
				}
			}

			//tower
			if ( keys.Contains("towers") ) {
				vo.towers.Clear();
				for ( int i = 0; i < json["towers"].Count; i++ ) {
					TowerVO towerVO = BuildTowerVO(json["towers"][i]);
					vo.towers.Add(towerVO.tower_code, towerVO);
				}
			}

			//gachas
			if ( keys.Contains ("gachas") ) {
				vo.gachas.Clear();
				for ( int i = 0; i < json["gachas"].Count; i++ ) {
					GachaVO gachaVO = BuildGachaVO(json["gachas"][i]);
					vo.gachas.Add(gachaVO.gacha_code, gachaVO);
				}
			}

			//バッジ
			if ( keys.Contains ("badge") ) {
				// The shared badge VO is created on first use and then updated from the badge
				// data.
				Core.App.core.badgeVO = Core.App.core.badgeVO ?? new BadgeVO();
				Core.App.core.badgeVO.UpdateBy( json["badge"] );
			}

			//チュートリアル
			if ( keys.Contains ("unlocked_tutorials") ) {
				vo.unlocked_tutorials.Clear();
				// Every tutorial flag from the response is copied under its own key after the old
				// entries are cleared.
				foreach( KeyValuePair<string, JsonData> pair in json["unlocked_tutorials"] ) {
					vo.unlocked_tutorials[pair.Key] = (bool) pair.Value;
				}

				if ( vo.IsUnlockTutorial(101) ) {
					Debug.Log("こんな感じでチュートリアルの進行状況をチェックできる");
				}
			}

			// The payment log is always cleared first, even when the response has no
			// paid_payment_logs key.
			Core.App.core.playerVO.paymentLog.Clear();
			if( keys.Contains ("paid_payment_logs") ) {
				for( int i = 0; i < json["paid_payment_logs"].Count; i++ ) {
					// Counts purchases per shop code: log entries with codes 5, 5, 7 give {5: 2,
					// 7: 1}.
					var paymentShopCode = (int)json["paid_payment_logs"][i]["payment_shop_code"];
					if( ! Core.App.core.playerVO.paymentLog.ContainsKey( paymentShopCode ) ) {
						Core.App.core.playerVO.paymentLog.Add( paymentShopCode, 1);
					}else{
						Core.App.core.playerVO.paymentLog[paymentShopCode]++;
					}
				 
				}
			}
			//変数名が大文字になってるけど、文字列の扱いが怖くて変更してない。
			if ( vo == Core.App.core.playerVO ) {
				// Only the app's own player VO persists its display id; VOs built for other
				// players skip this step.
				SavableSingleton< PlayerID >.Instance.playerID = vo.display_id;
				SavableSingleton< PlayerID >.Instance.Save();
			}

			return vo;
		}

		//-------------------------------------------------------------------------------------
		private List<PartyVO> BuildPartyVOs( JsonData json )
		{
			List<PartyVO> list = new List<PartyVO>();

			// Each party is filled by json2vo and then given its unit list, which json2vo does not
			// build.
			for ( int i = 0;i < json.Count; i++ )
			{
				JsonData data = json[i];
				PartyVO vo = new PartyVO();

				json2vo(vo, data);

				//json2voだと解決できない
				vo.partyUnitVOs = BuildPartyUnitVOs(data["party_units"]);

				list.Add(vo);
			}
			
			return list;
		}

		//-------------------------------------------------------------------------------------
		private List<PartyUnitVO> BuildPartyUnitVOs( JsonData json )
		{
			List<PartyUnitVO> list = new List<PartyUnitVO>();

			for ( int i = 0;i < json.Count; i++ )
			{
				PartyUnitVO vo = new PartyUnitVO();
				
				// A slot whose unit_id is 0 is dropped after parsing, so slots with ids 12, 0, 0
				// yield a one-element list.
				json2vo( vo, json[i] );

				// デフォルトパーティだと 0 がはいっているのでスキップしとく
				if ( vo.unit_id == 0 )
				{
					continue;
				}

				list.Add(vo);
			}
			
			return list;
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Update ConfigVO
		/// </summary>
		private void UpdateConfigVO( JsonData json )
		{
			// The shared config VO is updated in place, then its volume and battle effect settings
			// are mirrored onto App.main.
			json2vo(Core.App.core.configVO, json);

			// App.Main にも反映させておく
			App.main.main_volume = Core.App.core.configVO.main_volume;
			App.main.bgm_volume = Core.App.core.configVO.bgm_volume;
			App.main.se_volume = Core.App.core.configVO.se_volume;
			App.main.battle_effect_type = Core.App.core.configVO.battle_effect_type;
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Update FieldBuffVOs
		/// </summary>
		private void UpdateFieldBuffVOs(JsonData json)
		{
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// build newArrivalVO
		/// </summary>
		private NewArrivalVO BuildNewArrivalVO(JsonData json)
		{
			NewArrivalVO vo = new NewArrivalVO();

			//basic
			json2vo(vo, json);

			//json2voだと解決できない
			JsonData jd = json["new_notice_time"];
			// A null value leaves new_notice_time at its default.
			if (jd != null) {
				vo.new_notice_time = System.DateTime.Parse(jd.ToString());
			}

			return vo;
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// build schoolNewArrivalVO
		/// </summary>
		private SchoolNewArrivalVO BuildSchoolNewArrivalVO(JsonData json)
		{
			// Only the flat fields are filled through json2vo.
			SchoolNewArrivalVO vo = new SchoolNewArrivalVO();

			//basic
			json2vo(vo, json);

			// school_historyはJsonDataまま保持しているのでとくに何もしない

			return vo;
		}
	}
}
