/*
 * Turns LitJson JsonData into VO objects. The static json2vo copies flat scalar JSON values onto
 * same-named public members by reflection, and each Build method creates a VO (or reuses one
 * passed in), runs json2vo, then fills by hand the nested arrays, objects, dates and renamed keys
 * that json2vo skips. Unit data goes through a shared list, App.core.unitVOs: UpdateUnitVOs hands
 * each element to UpdateUnitVO, which finds or adds the matching VO and refreshes it through
 * BuildOrUpdateUnitVO and UpdateUnitAttrs. Composite builders such as BuildBattleResultVO and
 * BuildMatchingVO call the smaller builders for each optional section they find.
 */
using System;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.Util;
using LitJson;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using System.Linq;
using UniRx;

namespace Jalriren.Proxy
{
	public class BaseProxy
	{

		public BaseProxy ()
		{
		}

		/// <summary>
		/// Reads AppLoader.Instance on every access instead of caching it.
		/// </summary>
		protected AppLoader loader {
			get { 
				return AppLoader.Instance;
			}
		}

		/// <summary>
		/// Copies each top-level key whose value is a scalar onto the public instance field, or
		/// else the property, of the same exact name; null, array and object values are skipped, as
		/// are keys with no matching member. A field wins over a property of the same name. Only
		/// int, bool, string and double members are written: float logs an error and any other
		/// member type is left untouched. A null or array json logs an error and leaves vo as it
		/// was, but vo itself must be non-null because GetType runs first.
		/// </summary>
		public static void json2vo (object vo, JsonData json)
		{
			Type voType = vo.GetType ();
			if (json == null) {
				Utils.LogError ("invalid json. null");
				return;
			}
			if (json.IsArray) {
				Utils.LogError ("invalid json type: Array.");
				return;
			}
			    
		
			foreach (string key in json.Keys) {
				JsonData dat = json [key];
				if (dat == null) {
					continue;
				}
				if (dat.IsArray) {
					continue;
				}
				if (dat.IsObject) {
					continue;
				}
			
				FieldInfo fieldInfo = voType.GetField (key, BindingFlags.Public | BindingFlags.Instance);
				PropertyInfo propertyInfo = voType.GetProperty (key, BindingFlags.Public | BindingFlags.Instance);
			
				if (fieldInfo != null) {				
					Type fieldType = fieldInfo.FieldType;
					if (fieldType == typeof(int)) {
						fieldInfo.SetValue (vo, (int)dat);
					} else if (fieldType == typeof(bool)) {
						fieldInfo.SetValue (vo, (bool)dat);
					} else if (fieldType == typeof(string)) {
						fieldInfo.SetValue (vo, (string)dat);
					} else if (fieldType == typeof(double)) {
						// A JSON integer such as 5 is passed as an int for a double member, and a
						// JSON double such as 2.5 as a double; any other kind, such as a string,
						// only logs a parse error.
						if (dat.IsInt) {
							fieldInfo.SetValue (vo, (int)dat);
						} else if (dat.IsDouble) {
							fieldInfo.SetValue (vo, (double)dat);
						} else {
							Utils.LogError ("[BaseProxy.json2vo] parse error key: " + key);
						}
					} else if (fieldType == typeof(float)) {
						Utils.LogError ("[BaseProxy.json2vo] not supported key:" + key + " fieldType:" + fieldType);
					}
				} else if (propertyInfo != null) {				
					Type propertyType = propertyInfo.PropertyType;
					if (propertyType == typeof(int)) {
						propertyInfo.SetValue (vo, (int)dat, null);
					} else if (propertyType == typeof(bool)) {
						propertyInfo.SetValue (vo, (bool)dat, null);
					} else if (propertyType == typeof(string)) {
						propertyInfo.SetValue (vo, (string)dat, null);
					} else if (propertyType == typeof(double)) {
						// Same int-or-double handling as the field branch above, applied to a
						// double property.
						if (dat.IsInt) {
							propertyInfo.SetValue (vo, (int)dat, null);
						} else if (dat.IsDouble) {
							propertyInfo.SetValue (vo, (double)dat, null);
						} else {
							Utils.LogError ("[BaseProxy.json2vo] parse error key: " + key);
						}
					} else if (propertyType == typeof(float)) {
						Utils.LogError ("[BaseProxy.json2vo] not supported key:" + key + " propertyType:" + propertyType);
					}
				} else {
					continue;
				}
			}
		}

		/// <summary>
		/// リフレクション！！
		/// </summary>
		/// <param name="json">Json.</param>
		public T BuildVO<T> (JsonData json) where T : new()
		{
			// T needs a parameterless constructor; with a null json the VO comes back with its
			// constructor defaults after json2vo logs an error.
			T vo = new T ();

			json2vo (vo, json);

			return vo;
		}

		public List<T> BuildVOs<T> (JsonData json) where T : new()
		{
			List<T> voList = new List<T> ();
			// Expects json to be an array; each element becomes one VO in the same order, so an
			// empty array gives an empty list.
			for (int i = 0; i < json.Count; i++) {
				T vo = new T ();

				json2vo (vo, json [i]);

				voList.Add (vo);
			}

			return voList;
		}

		public List<QuestMasterVO> BuildQuestMasterVOs (JsonData json)
		{
			List<QuestMasterVO> voList = new List<QuestMasterVO> ();
			for (int i = 0; i < json.Count; i++) {

				QuestMasterVO vo = new QuestMasterVO ();

				json2vo (vo, json [i]);

				// ToString copies the value as text whatever its JSON kind, so a non-string value
				// that json2vo would not write still reaches beginning_at; a null value leaves the
				// field as json2vo left it.
				if (json [i].Keys.Contains ("beginning_at") && json [i] ["beginning_at"] != null) {
					vo.beginning_at = json [i] ["beginning_at"].ToString ();
				}
				if (json [i].Keys.Contains ("end_at") && json [i] ["end_at"] != null) {
					vo.end_at = json [i] ["end_at"].ToString ();
				}

				voList.Add (vo);
			}

			return voList;
		}

		protected ItemVO BuildItemVO (JsonData json)
		{
			ItemVO vo = new ItemVO ();

			json2vo (vo, json);

			return vo;
		}

		protected List<ItemVO> BuildItemVOs (JsonData json)
		{
			List<ItemVO> itemVOList = new List<ItemVO> ();

			for (int i = 0; i < json.Count; i++) {
				// Logs every element to the Unity console before it is converted.
				Debug.Log (json [i]);
				ItemVO vo = BuildItemVO (json [i]);
				itemVOList.Add (vo);
			}

			return itemVOList;
		}

		protected ActiveAbilityVO BuildActiveAbilityVO (JsonData json)
		{
			// A null json gives a null VO instead of an empty one.
			if (json == null)
				return null;
			
			ActiveAbilityVO vo = new ActiveAbilityVO ();

			json2vo (vo, json);

			// All three bonus arrays are read without a presence check and their ints are
			// appended, so the lists must already exist on a new ActiveAbilityVO.
			for (int j = 0; j < json ["bonus1_attrs"].Count; j++) {
				vo.bonus1_attrs.Add ((int)json ["bonus1_attrs"] [j]);
			}

			for (int j = 0; j < json ["bonus2_attrs"].Count; j++) {
				vo.bonus2_attrs.Add ((int)json ["bonus2_attrs"] [j]);
			}

			for (int j = 0; j < json ["bonus3_attrs"].Count; j++) {
				vo.bonus3_attrs.Add ((int)json ["bonus3_attrs"] [j]);
			}

			return vo;
		}

		/// <summary>
		/// 指定unitsのみ更新
		/// </summary>
		/// <param name="units">Units.</param>
		public void UpdateUnitVOs (JsonData units)
		{
			// A non-array input only logs an error and updates nothing.
			if (!units.IsArray) {
				Utils.LogError ("[UnitProxy.updateUnitVOs] invalid units, is not array");
				return;
			}

			for (int i = 0; i < units.Count; i++) {
				UpdateUnitVO (units [i]);
			}
		}

		/// <summary>
		/// Builds all fields of the unit VO.  
		/// First time call by build, but later it will be updated if they 
		/// have the same ids.
		/// </summary>
		/// <returns>The unit VO.</returns>
		/// <param name="json">Json.</param>
		/// <param name="vo">Vo. Set if update</param>
		public UnitVO BuildOrUpdateUnitVO (JsonData json, UnitVO vo = null)
		{
			// With no vo a new UnitVO is built; with one, it is updated in place and only the keys
			// present in json overwrite its values.
			if (vo == null) {
				vo = new UnitVO ();
			}
			json2vo (vo, json);

			ICollection<string> keys = json.Keys;

			if (keys.Contains ("total_attrs")) {
				// total_attrs is a positional int array; with these prefixes an entry named "hp"
				// or "mp" in STATUS_LIST goes to "max_hp" or "max_mp", and any other name n goes
				// to "total_" + n.
				UpdateUnitAttrs (json ["total_attrs"], vo, "total_", 
					string.Empty, "max_");
			}

			if (keys.Contains ("passive_abilities")) {
				// The list is emptied and rebuilt instead of merged, so abilities missing from the
				// new json are dropped from an existing unit.
				if (vo.passive_abilities != null) {
					vo.passive_abilities.Clear ();
				} else {
					vo.passive_abilities = new List<PassiveAbilityVO> ();
				}
					
				var json_active_ability1 = json ["passive_abilities"];
				for (int i = 0; i < json_active_ability1.Count; i++) {
					vo.passive_abilities.Add (BuildPassiveAbilityVO (json_active_ability1 [i]));
				}
				// Keeps the list ordered by the comparer PassiveAbilityVO.CodeAscending after each
				// rebuild.
				vo.passive_abilities.Sort (PassiveAbilityVO.CodeAscending);
			}

			if (keys.Contains ("battle_effects")) {
				// Replaces the whole battle effect list; a null value yields a null list.
				vo.battle_effects = this.buildBattleEffectVOs (json ["battle_effects"]);
			}

			return vo;
		}

		/// <summary>
		/// Updates all status of the unit VO.
		/// </summary>
		/// <param name="json_array">Json array.</param>
		/// <param name="vo">Vo.</param>
		/// <param name="attr_prefix">Attr prefix.</param>
		/// <param name="attr_suffix">Attr suffix.</param>
		/// <param name="hp_mp_prefix">Hp mp prefix.</param>
		public void UpdateUnitAttrs (JsonData json_array, UnitVO vo,
		                             string attr_prefix = "", string attr_suffix = "",
		                             string hp_mp_prefix = "", int status_list_offset = 0)
		{
			// Element i of json_array is written to the property named after
			// STATUS_LIST[status_list_offset + i], so the array must not run past the end of
			// STATUS_LIST. For example, with offset 2 the first value uses STATUS_LIST[2].
			int list_idex = status_list_offset;
			for (int i = 0; i < json_array.Count; i++) {
				string property;
				string attr_name = UnitVO.STATUS_LIST [list_idex++];
				Type voType = vo.GetType ();
				// An empty hp_mp_prefix sends every name, hp and mp included, through attr_prefix.
				if (hp_mp_prefix != string.Empty) {
					if (attr_name == "hp" || attr_name == "mp") {
						property = hp_mp_prefix + attr_name + attr_suffix;
					} else {
						property = attr_prefix + attr_name + attr_suffix;
					}
				} else {
					property = attr_prefix + attr_name + attr_suffix;
				}
					
				// Only properties are looked up; a name with no matching public property makes
				// propertyInfo null and SetValue throws.
				var propertyInfo = voType.GetProperty (property, BindingFlags.Public | BindingFlags.Instance);
				propertyInfo.SetValue (vo, (int)json_array [i], null);
			}
		}


		private void ParseEquipableTypes (string s_types, List<int> e_types)
		{
			// Splits a comma list such as "3,7,12" into 3, 7 and 12 appended to e_types; an empty
			// or non-numeric piece makes int.Parse throw.
			string[] between = s_types.Split (new char[]{ ',' });
			for (int i = 0; i < between.Length; i++) {
				e_types.Add (int.Parse (between [i]));
			}
		}

		/// <summary>
		/// Updates unit VO. same id -> Update , anothers -> add
		/// </summary>
		/// <param name="src">Source.</param>
		public UnitVO UpdateUnitVO (JsonData src)
		{
			bool found = false;
			// src must carry an int "id"; it is the key used to match units already held in
			// App.core.unitVOs.
			int id = (int)src ["id"];
			UnitVO updatedUnitVO = null;
			// The scan does not stop at the first match: every unit with this id is updated, and
			// the last one updated is returned.
			App.core.unitVOs.ForEach (delegate(UnitVO dst) {
				if (dst.id == id) {
					updatedUnitVO = BuildOrUpdateUnitVO (src, dst);
					found = true;
				}
			});

			if (!found) {
				
				// An unknown id builds a new UnitVO and appends it to the shared list.
				updatedUnitVO = BuildOrUpdateUnitVO (src);
				App.core.unitVOs.Add (updatedUnitVO);
			}

			return updatedUnitVO;
		}

		protected BattleResultVO BuildBattleResultVO (JsonData json)
		{
			BattleResultVO vo = new BattleResultVO ();
			json2vo (vo, json);

			// Each nested section is optional and only built when its key is present and non-null;
			// otherwise that member keeps its default.
			if (json.Keys.Contains ("reward") && json ["reward"] != null) {
				vo.reward = BuildBattleRewardVO (json ["reward"]);
			}
            
			if (json.Keys.Contains ("achievement") && json ["achievement"] != null) {
				vo.achievementVO = BuildAchievementVO (json ["achievement"]);
			}

			// 「直前バトルエリア情報」関わるデータの更新
			if (json.Keys.Contains ("area") && json ["area"] != null) {
				// The area is always built as a new AreaVO, not merged into an existing one.
				vo.areaVO = BuildOrUpdateAreaVO (json ["area"], null);
			}

			// 階層戦情報更新
			if (json.Keys.Contains ("tower_chest") && json ["tower_chest"] != null) {
				vo.tower_chest = BuildTowerChestVO (json ["tower_chest"]);
			}

			if (json.Keys.Contains ("mission_reward_item") && json ["mission_reward_item"] != null) {
				vo.mission_reward_item = this.BuildItemVO(json["mission_reward_item"]);
			}

			return vo;
		}

		protected BattleRewardVO BuildBattleRewardVO (JsonData json)
		{
			BattleRewardVO vo = new BattleRewardVO ();
			json2vo (vo, json);

			if (json.Keys.Contains ("items")) {
				JsonData jsons = json ["items"];

				vo.itemVOs = new List<ItemVO> ();
				for (int i = 0; i < jsons.Count; i++) {
					JsonData itemJson = jsons [i];
					ItemVO item = new ItemVO ();
					json2vo (item, itemJson);
					// json2vo matches exact member names only, so the item's "code" key is copied
					// into item_code here; each item must carry an int "code".
					item.item_code = (int)itemJson ["code"];
					vo.itemVOs.Add (item);
				}
			}

			return vo;
		}
		// thisが指定された時点でareaVOが存在していなければbuildされる
		// thisがnullのときは作る
		public AreaVO BuildOrUpdateAreaVO (JsonData json, AreaVO vo = null)
		{
			// With no vo a new AreaVO is built; with one, it is updated in place.
			if (vo == null) {
				vo = new AreaVO ();
			}
			json2vo (vo, json);

			// 「報酬受取りタイマー」
			if (json.Keys.Contains ("reward_received_at")) {
				// Each timer has three cases: a non-null value is parsed with DateTime.Parse, a
				// null value resets it to DateTime.MinValue, and a missing key leaves the current
				// value, which matters when an existing vo is updated.
				JsonData reward_received_at = json ["reward_received_at"];
				if (reward_received_at != null) {
					vo.reward_received_at = DateTime.Parse (reward_received_at.ToString ());
				} else {
					vo.reward_received_at = DateTime.MinValue;
				}
			}

			// 「新規追い出しタイマー」
			if (json.Keys.Contains ("first_mission_finished_at")) {
				JsonData first_mission_finished_at = json ["first_mission_finished_at"];
				if (first_mission_finished_at != null) {
					vo.first_mission_finished_at = DateTime.Parse (first_mission_finished_at.ToString ());
				} else {
					vo.first_mission_finished_at = DateTime.MinValue;
				}
			}

			// 「捕らえタイマー」
			if (json.Keys.Contains ("second_mission_finished_at")) {
				JsonData second_mission_finished_at = json ["second_mission_finished_at"];
				if (second_mission_finished_at != null) {
					vo.second_mission_finished_at = DateTime.Parse (second_mission_finished_at.ToString ());
				} else {
					vo.second_mission_finished_at = DateTime.MinValue;
				}
			}

			// 「討伐タイマー」
			if (json.Keys.Contains ("last_mission_finished_at")) {
				JsonData last_mission_finished_at = json ["last_mission_finished_at"];
				if (last_mission_finished_at != null) {
					vo.last_mission_finished_at = DateTime.Parse (last_mission_finished_at.ToString ());
				} else {
					vo.last_mission_finished_at = DateTime.MinValue;
				}
			}
			return vo;
		}

		public KeyRingVO BuildKeyRingVO (JsonData json)
		{
			KeyRingVO vo = new KeyRingVO ();
			// The list is created before json2vo, and the passive_ability_codes array must be
			// present since it is read without a check.
			vo.passiveAbilityCodes = new List<int> ();
			json2vo (vo, json);

			var jsonPassiveCodes = json ["passive_ability_codes"];
			foreach (JsonData jsonPassiveCode in jsonPassiveCodes) {
				vo.passiveAbilityCodes.Add ((int)jsonPassiveCode);				
			}

			return vo;
		}

		public RegionVO BuildRegionVO (JsonData json)
		{
			RegionVO vo = new RegionVO ();

			json2vo (vo, json);

			return vo;
		}

		protected LevelUpResultUnitVO BuildLevelUpResultUnitVO (JsonData json, UnitVO unitVO)
		{
			LevelUpResultUnitVO vo = new LevelUpResultUnitVO ();
			vo.unitVO = unitVO;
			// Does not use json2vo: only levelup_times and add_exp are read, and the unit comes
			// from the caller.
			vo.levelup_times = (int)json ["levelup_times"];
			vo.add_exp = (int)json ["add_exp"];

			return vo;
		}

		protected PassiveAbilityVO BuildPassiveAbilityVO (JsonData json)
		{
			if (json == null)
				return null;
			
			PassiveAbilityVO vo = new PassiveAbilityVO ();
			json2vo (vo, json);

			return vo;
		}

		protected List<PassiveAbilityMasterVO> BuildPassiveAbilityMasterVOs (JsonData jsons)
		{
			// A null input gives a null list rather than an empty one.
			if (jsons == null)
				return null;

			List<PassiveAbilityMasterVO> vos = new List<PassiveAbilityMasterVO> ();

			for (int i = 0; i < jsons.Count; i++) {
				PassiveAbilityMasterVO vo = new PassiveAbilityMasterVO ();
				json2vo (vo, jsons [i]);
				vos.Add (vo);
			}

			return vos;
		}

		protected BattleEffectVO BuildBattleEffectVO (JsonData json)
		{
			BattleEffectVO vo = new BattleEffectVO ();			
			json2vo (vo, json);
			return vo;
		}

		protected List<BattleEffectVO> buildBattleEffectVOs (JsonData json)
		{
			// A null input gives null; otherwise every call returns a new list with one VO per
			// element.
			if (json == null)
				return null;
			
			List<BattleEffectVO> voList = new List<BattleEffectVO> ();

			if (json == null) {
				voList.Clear ();
			} else {
				voList.Clear ();
				for (int i = 0; i < json.Count; i++) {
					voList.Add (BuildBattleEffectVO (json [i]));
				}
			}

			return voList;
		}

		protected List<Dictionary<string, int>> buildParyUnitsVOs (JsonData json)
		{
			// A null input gives null instead of an empty list.
			if (json == null)
				return null;
			
			List<Dictionary<string, int>> voList = new List<Dictionary<string, int>> ();

			if (json == null) {
				voList.Clear ();
			} else {
				voList.Clear ();
				for (int i = 0; i < json.Count; i++) {
					Dictionary<string, int> v = new Dictionary<string, int> ();
					// unit_index is always read, unit_id only when non-null, so
					// {"unit_id":null,"unit_index":2} becomes a dictionary holding only unit_index
					// 2.
					if (json [i] ["unit_id"] != null) {
						v.Add ("unit_id", (int)json [i] ["unit_id"]);
					}
					v.Add ("unit_index", (int)json [i] ["unit_index"]);
					voList.Add (v);
				}
			}

			return voList;
		}

		protected StoryVO BuildStoryVO (JsonData json)
		{
			// A null input gives a null story.
			if (json == null)
				return null;
			
			StoryVO vo = new StoryVO ();

			json2vo (vo, json);

			if (json.Keys.Contains ("scenes") && json ["scenes"] != null) {
				var scenes = json ["scenes"];
				for (int i = 0; i < scenes.Count; i++) {
					SceneVO scene = new SceneVO ();
					// Each scene is added before ReplacePlayerName and ExtractCommand run; the
					// listed object is the same instance, so it gets their changes.
					json2vo (scene, scenes [i]);
					vo.sceneVOs.Add (scene);
					scene.ReplacePlayerName ();
					scene.ExtractCommand ();

				}
			}

			return vo;
		}


		/// <summary>
		/// Builds the matching V.
		/// </summary>
		/// <returns>The matching V.</returns>
		/// <param name="json">Json.</param>
		public static MatchingVO BuildMatchingVO (JsonData json)
		{
			if (json == null)
				return null;
			
			MatchingVO vo = new MatchingVO ();

			// Static, so it can be called without a proxy instance.
			json2vo (vo, json);

			// matching_player_maxおよびmin対応 max_member_numからの持ち越し
			if (json.Keys.Contains ("max_member_num") && ! json.Keys.Contains ("matching_player_max")) {
				// The older key is only used when the newer one is absent: {"max_member_num":4}
				// sets matching_player_max to 4, but a json that also has matching_player_max
				// keeps the value json2vo copied.
				vo.matching_player_max = (int)json ["max_member_num"];
			}
			if (json.Keys.Contains ("min_member_num") && ! json.Keys.Contains ("matching_player_min")) {
				vo.matching_player_min = (int)json ["min_member_num"];
			}

			// MatchingVOのstatusは、バトル開始などでAppNoticeのgameDataが更新される度にREST/WS通信を経由せずに随時書き換え反映したいので、
			// ReactivePropertyにしておく。
			if (json.Keys.Contains ("status")) {
				vo.status = new ReactiveProperty<int> ((int)json ["status"]);
				// InitReactiveProperty runs only after status has been set from the json.
				vo.InitReactiveProperty ();
			}
			
			List<UnitVO> unitVOs = null;
			if (json.Keys.Contains ("party_units_json")) {
				unitVOs = new List<UnitVO> ();
				// Party units are mapped with json2vo alone, so only their flat scalar values are
				// filled.
				for (int i = 0; i < json ["party_units_json"].Count; i++) {
					JsonData unitJson = json ["party_units_json"] [i];
					UnitVO unitVO = new UnitVO ();
					json2vo (unitVO, unitJson);

					unitVOs.Add (unitVO);
				}
			}

			// マッチング参加者の事前処理。
			if (json.Keys.Contains ("players_json")) {
				
				var players = json ["players_json"];
				vo.raidPlayers = new ReactiveCollection<RaidPlayerVO> ();
				for (int i = 0; i < players.Count; i++) {
					RaidPlayerVO raidPlayers = new RaidPlayerVO ();
					// Each player is built through App.proxy.playerProxy; when party_units_json
					// was present the player receives the party units whose player_id equals that
					// player's id, otherwise partyUnitVOs is not set.
					raidPlayers.playerVO = App.proxy.playerProxy.BuildPlayerVO (players [i], null);

					if (unitVOs != null) {
						var m = unitVOs.Where (unitVO => unitVO.player_id == raidPlayers.playerVO.id).ToList ();
						raidPlayers.partyUnitVOs = m;
					}
						
					vo.raidPlayers.Add(raidPlayers);
				}
			}
				

			// ローカル：発生した現在日時
			vo.receiveDate = DateTime.Now;

			// マッチングで出現するエネミーの名前格納
			vo.enemyPopVO = BuildEnemyPopVO (json);

			return vo;
		}
		/// <summary>
		/// Maps the given json onto a new EnemyPopVO with json2vo alone.
		/// </summary>
		public static EnemyPopVO BuildEnemyPopVO (JsonData json) {
			EnemyPopVO vo = new EnemyPopVO ();
			json2vo (vo, json);
			return vo;
		}

		/// <summary>
		/// Same bonus array handling as BuildActiveAbilityVO, but without a null check on json.
		/// </summary>
		protected ActiveAbilityMasterVO BuildActiveAbilityMaster (JsonData json)
		{
			ActiveAbilityMasterVO vo = new ActiveAbilityMasterVO ();

			json2vo (vo, json);

			for (int j = 0; j < json ["bonus1_attrs"].Count; j++) {
				vo.bonus1_attrs.Add ((int)json ["bonus1_attrs"] [j]);
			}

			for (int j = 0; j < json ["bonus2_attrs"].Count; j++) {
				vo.bonus2_attrs.Add ((int)json ["bonus2_attrs"] [j]);
			}

			for (int j = 0; j < json ["bonus3_attrs"].Count; j++) {
				vo.bonus3_attrs.Add ((int)json ["bonus3_attrs"] [j]);
			}
			return vo;
		}

		/// <summary>
		/// 「実績VO作成」
		/// </summary>
		/// <returns>The achievement VO.</returns>
		/// <param name="json">Json.</param>
		public AchievementVO BuildAchievementVO (JsonData json)
		{
			AchievementVO vo = new AchievementVO ();

			// Each category key implies its "-count" companion, which is then read without its own
			// check.
			if (json.Keys.Contains ("take")) {
				vo.takeDamages = BuildAchievementDictionary (json ["take"]);
				vo.takeDamagesCount = BuildAchievementDictionary (json ["take-count"]);
			}

			if (json.Keys.Contains ("give")) {
				vo.giveDamages = BuildAchievementDictionary (json ["give"]);
				vo.giveDamagesCount = BuildAchievementDictionary (json ["give-count"]);
			}

			if (json.Keys.Contains ("heal")) {
				vo.heal = BuildAchievementDictionary (json ["heal"]);
				vo.healCount = BuildAchievementDictionary (json ["heal-count"]);
			}

			return vo;
		}

		/// <summary>
		/// 「実績VOの辞書作成」
		/// </summary>
		/// <returns>The unit actions dictionary.</returns>
		/// <param name="json">Json.</param>
		public Dictionary<int,int> BuildAchievementDictionary (JsonData json)
		{
			Dictionary<int,int> dic = new Dictionary<int, int> ();
			// Pairs the i-th key, parsed as an int, with the i-th value, so both must enumerate in
			// the same order. Values are stored as absolute numbers: {"0":-120,"2":30} gives
			// {0:120, 2:30}. A non-numeric key makes int.Parse throw, and two keys that parse to
			// one int, such as "1" and "01", make Add throw.
			List<int> attackIndexes = json.Keys.Select (int.Parse).ToList ();
			for (int i = 0; i < json.Count; i++) {
				dic.Add (attackIndexes [i], Math.Abs ((int)json [i]));
			}

			return dic;
		}

		public TowerVO BuildTowerVO (JsonData json)
		{
			TowerVO vo = new TowerVO ();

			json2vo (vo, json);

			// units and chests are required arrays whose entries are appended to the VO's existing
			// lists.
			for (int i = 0; i < json ["units"].Count; i++) {
				var unit_json = json ["units"] [i];
				var unit = new TowerUnitVO ();
				json2vo (unit, unit_json);

				vo.units.Add (unit);
			}

			for (int i = 0; i < json ["chests"].Count; i++) {
				vo.chests.Add (BuildTowerChestVO (json ["chests"] [i]));
			}

			// last_revived_at is only parsed when non-null; otherwise the default from
			// construction is kept.
			if (json ["last_revived_at"] != null) {
				vo.last_revived_at = DateTime.Parse (json ["last_revived_at"].ToString ());
			}

			return vo;
		}

		public TowerChestVO BuildTowerChestVO (JsonData json)
		{
			TowerChestVO vo = new TowerChestVO ();

			json2vo (vo, json);

			// A null dropped_at leaves the date at its default.
			if (json ["dropped_at"] != null) {
				vo.dropped_at = DateTime.Parse (json ["dropped_at"].ToString ());
			}

			return vo;
		}

		public GachaVO BuildGachaVO (JsonData json)
		{
			GachaVO vo = new GachaVO ();

			json2vo (vo, json);

			// Only a non-null last_free_at is parsed; a null value keeps the default date.
			if (json ["last_free_at"] != null) {
			
				vo.last_free_at = DateTime.Parse (json ["last_free_at"].ToString ());
			}

			return vo;
		}
    }            
}
