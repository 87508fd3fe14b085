// Unit menu and key-ring jobs (J35-J42), driven from the Garden home through the project's classes as the start does,
// against the game-server stand-in's data (a test's own answers first where a case needs other ones); then the sort,
// filter and cost rules they rest on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Jalriren.Core;
using Jalriren.GameServer;
using Jalriren.SceneController;
using Jalriren.VO;
using Scenes.Produce;
using Scenes.Shared;
using Scenes.UnitMenu;
using Scenes.UnitMenu.KeyRingsList;
using Scenes.UnitMenu.UnitsList;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

using static Jalriren.Tests.TestGame;

namespace Jalriren.Tests
{
	public class UnitMenuTests
	{
		// units of the stand-in's data: 1 Tester Lv3, 2 Akane Lv2, 3 Aoi Lv1 (bow), 4 Kuro Lv5 rarity 5
		// J35: the list sorted by level (descending, then ascending, then by power from the sort window) and each unit's
		// enhance/evolve badges: Aoi has the mitama stones and katagami, Akane the stones only, Kuro is at the maximum.
		[Fact]
		public void UnitListSortsAndShowsBadges()
		{
			using var game = UnitMenu();
			// The default order is level, descending: Kuro Lv5, Tester Lv3, Akane Lv2, Aoi Lv1.
			Assert.Equal(new[] { 4, 1, 2, 3 }, ListedUnits());
			// Each pair is (enhancement badge, evolve badge).
			var badges = new Dictionary<int, (bool, bool)> { [4] = (false, false), [1] = (false, false), [2] = (true, false), [3] = (true, true) };
			foreach (var unit in badges) {
				SelectUnit(game, unit.Key);
				var menu = TestGame.Live<UnitMenuSceneController>();
				Assert.Equal(unit.Value, (Field<GameObject>(menu, "_enhancementBadge").activeSelf, Field<GameObject>(menu, "_evolveBadge").activeSelf));
			}
			game.Tap("UnitMenuSceneController.OnClickSortAcsendingButton");
			Assert.Equal(new[] { 3, 2, 1, 4 }, ListedUnits());
			Assert.Equal("▲", TestGame.Text("_sortAcsendingText"));
			game.Tap("UnitMenuSceneController.OnClickSortButton");
			Assert.True(game.RunUntil(() => TestGame.Live<UnitSortWindow>()?.mode == WindowBase.Mode.Opened));
			game.Tap("UnitSortWindow._buttonList[1]");
			// The order stays ascending. Powers 90, 100, 120, 300 give the same order as levels
			// did.
			Assert.Equal(new[] { 3, 2, 1, 4 }, ListedUnits());   // power 90, 100, 120, 300
			Assert.Equal((int)UnitSortWindow.TYPE.POWER, SortStatus.Instance.unit_sort_type);
		}

		// J35 rule: each sort key orders ascending or descending, units equal on the key by power (highest first);
		// the power key itself has no second key.
		[Fact]
		public void UnitSortOrdersByEachKeyThenByPower()
		{
			// Unit() gives every stat, including enhancement_code, the same key value, so codes 1
			// and 2 must exist in the master.
			MasterVO.Instance.EnhancementMasterDic = new[] { 1, 2 }.ToDictionary(c => c, c => new EnhancementMasterVO { code = c, level = c });
			// Units 1 and 3 tie on every key. Unit 3 (power 30) comes before unit 1 (power 10) in
			// both directions. Ascending gives 3, 1, 2; descending gives 2, 3, 1.
			var units = new[] { Unit(1, 1, 10), Unit(2, 2, 20), Unit(3, 1, 30) }.ToList();
			foreach (UnitSortWindow.TYPE type in Enum.GetValues(typeof(UnitSortWindow.TYPE))) {
				SortStatus.Instance.unit_sort_type = (int)type;
				foreach (bool ascending in new[] { true, false }) {
					SortStatus.Instance.unit_sort_is_ascending = ascending;
					// The power key has no ties: ascending by power gives 1, 2, 3 (10, 20, 30).
					int[] expected = type == UnitSortWindow.TYPE.POWER ? new[] { 1, 2, 3 } : new[] { 3, 1, 2 };
					if (!ascending) expected = type == UnitSortWindow.TYPE.POWER ? new[] { 3, 2, 1 } : new[] { 2, 3, 1 };
					Assert.Equal(expected, UnitSortWindow.GetSortedList(units).Select(u => u.id));
				}
			}
		}

		// J35 rule: a unit shows while the toggles of its job (1-6) and of its attribute (0, 10-12, 20-21) are on;
		// other jobs and attributes never show.
		[Fact]
		public void UnitFilterShowsTheToggledJobsAndAttributes()
		{
			var go = new GameObject("UnitFilterList");
			EngineHost.MarkPlaceholder(go);
			var filter = go.AddComponent<UnitFilterList>();
			var units = new List<UnitVO> {
				new UnitVO { id = 1, job_kind = 1, attribute_kind = 10 }, new UnitVO { id = 2, job_kind = 4, attribute_kind = 20 },
				new UnitVO { id = 3, job_kind = 6, attribute_kind = 0 }, new UnitVO { id = 4, job_kind = 7, attribute_kind = 10 },
				new UnitVO { id = 5, job_kind = 1, attribute_kind = 3 } };
			// All toggles start on. Unit 4 (job 7) and unit 5 (attribute 3) never show.
			Assert.Equal(new[] { 1, 2, 3 }, filter.GetFilteredList(units).Select(u => u.id));
			// Turning this toggle off hides unit 2.
			Field<Toggle>(filter, "_bowToggle").isOn = false;
			Assert.Equal(new[] { 1, 3 }, filter.GetFilteredList(units).Select(u => u.id));
			// Turning this toggle off hides unit 3 (attribute 0).
			Field<Toggle>(filter, "_attr0Toggle").isOn = false;
			Assert.Equal(new[] { 1 }, filter.GetFilteredList(units).Select(u => u.id));
			Field<Toggle>(filter, "_bowToggle").isOn = true;
			// Unit 2 stays hidden by its attribute although its job toggle is on again: both
			// toggles must be on.
			Field<Toggle>(filter, "_attr20Toggle").isOn = false;
			Assert.Equal(new[] { 1 }, filter.GetFilteredList(units).Select(u => u.id));
		}

		// J36: Aoi Lv1 (exp 10 of 100) to the maximum Lv5 costs 90 + 200 + 300 + 400 = 990; the server's unit and money apply.
		[Fact]
		public void LevelUpWithMoneySpendsTheExpTable()
		{
			using var game = UnitMenu();
			SelectUnit(game, 3);
			game.Tap("UnitMenuSceneController.OnClickLevelUpButton");
			// One level: next_exp 100 less the 10 exp held gives 90.
			Assert.Equal("90", TestGame.Text("_requireMoneyText"));
			game.Tap("LevelUpScreen.OnClickMax");
			Assert.Equal("990", TestGame.Text("_requireMoneyText"));
			Assert.Equal("170", TestGame.Text("_afterPowerText"));
			game.Tap("LevelUpScreen.OnClickDecide");
			Assert.True(game.RunUntil(() => TestGame.Live<LevelUpAnimationScreen>() != null));
			Assert.Equal(990, (int)Body(game, "POST /api/units/3/level_up_with_money.json")["money"]);
			Assert.Equal(11010, App.core.playerVO.money);
			Assert.Equal(5, UnitVO.FindBy(3).job_level);
			Assert.Equal("Lv5", TestGame.Text("_afterLevelText"));
		}

		// J36 rules: each level costs the exp table's next_exp (less the exp held); the maximum stops where the money ends;
		// a level beyond the money shows red and cannot be decided; a unit at the rank cap gets the cap's message.
		[Fact]
		public void LevelUpCostStopsAtTheMoneyAndTheRank()
		{
			var player = Json("players.json");
			// With 500 money, Lv3 (90 + 200 = 290) is affordable and Lv4 (590) is not.
			player["money"] = 500;
			using var game = UnitMenu(Answers(("players.json", player)));
			// No unit has been selected yet, so this acts on the first listed unit, Kuro.
			game.Tap("UnitMenuSceneController.OnClickLevelUpButton");   // Kuro Lv5 = rank 5
			Assert.StartsWith("式姫のLvが上限に達しました。", Shown<ConfirmWindow>(game));
			SelectUnit(game, 3);
			game.Tap("UnitMenuSceneController.OnClickLevelUpButton");
			// Each step is a press followed by a release.
			game.Tap("LevelUpScreen.OnClickRight");
			game.Tap("LevelUpScreen.UpRight");
			Assert.Equal("290", TestGame.Text("_requireMoneyText"));
			game.Tap("LevelUpScreen.OnClickLeft");
			game.Tap("LevelUpScreen.UpLeft");
			game.Tap("LevelUpScreen.OnClickMax");
			Assert.Equal("290", TestGame.Text("_requireMoneyText"));   // 590 for Lv4 is beyond 500
			game.Tap("LevelUpScreen.OnClickRight");
			game.Tap("LevelUpScreen.UpRight");
			Assert.Equal(("590", Color.red), (TestGame.Text("_requireMoneyText"), Field<Text>(TestGame.Live<LevelUpScreen>(), "_requireMoneyText").color));
			game.Tap("LevelUpScreen.OnClickDecide");
			// Waits a second, so that a request, had one been sent, would have been recorded.
			game.RunUntil(() => false, 1);
			Assert.False(game.Requested("POST /api/units/3/level_up_with_money.json"));
		}

		// J37: Aoi's soul grade 1 -> 2 uses two mitama stones; the answer's unit replaces her, the badge goes off (the next
		// grade needs a great stone) and the result shows the power before and after.
		[Fact]
		public void EnhancementConsumesTheItemsAndUpdatesTheUnit()
		{
			using var game = UnitMenu();
			SelectUnit(game, 3);
			game.Tap("UnitMenuSceneController.OnClickEnhancementButton");
			Assert.Equal(("3", "2"), (TestGame.Text("HaveNum"), TestGame.Text("NeedNum")));
			game.Tap("EnhancementScreen.OnClickEnhancementButton");
			game.Tap("EnhanceInfoWindow.OnClickDecisionButton");
			Assert.True(game.RunUntil(() => TestGame.Live<EnhanceResultWindow>() != null), "no enhancement result");
			var body = Body(game, "POST /api/enhancements/3.json");
			Assert.Equal((3, 22), ((int)body["id"], (int)body["enhancement_code"]));
			// 3 held less the 2 used leaves 1.
			Assert.Equal(1, App.core.items.Single(i => i.item_code == 51).num);
			Assert.Equal((22, 100), (UnitVO.FindBy(3).enhancement_code, UnitVO.FindBy(3).power));
			Assert.Equal(("90", "100"), (TestGame.Text("_beforePowerText"), TestGame.Text("_afterPowerText")));
			Assert.False(Field<GameObject>(TestGame.Live<UnitMenuSceneController>(), "_enhancementBadge").activeSelf);
		}

		// J38: Aoi (rarity 3, 12 of 10 katagami) evolves; Kuro at rarity 5 and Akane short of katagami get their messages.
		[Fact]
		public void EvolveChecksRarityAndKatagami()
		{
			using var game = UnitMenu();
			// Kuro is the first listed unit and is the one selected before any tap.
			game.Tap("UnitMenuSceneController.OnClikEvolveButton");
			Assert.Equal("これ以上進化できません。", Shown<ConfirmWindow>(game));
			SelectUnit(game, 2);
			game.Tap("UnitMenuSceneController.OnClikEvolveButton");
			Assert.StartsWith("進化に必要な枚数の型紙を所持していません。", Shown<YesNoWindow>(game));
			Assert.Null(TestGame.Live<EvolveScreen>());
			SelectUnit(game, 3);
			game.Tap("UnitMenuSceneController.OnClikEvolveButton");
			Assert.Equal(("3", "4"), (TestGame.Text("_beforeRarity"), TestGame.Text("_afterRarity")));
			game.Tap("EvolveScreen.OnClickDecide");
			Assert.True(game.RunUntil(() => UnitVO.FindBy(3).rarity == 4));
			Assert.Equal(3, (int)Body(game, "POST /api/evolves.json")["id"]);
			// 12 held less the 10 used leaves 2.
			Assert.Equal(2, App.core.items.Single(i => i.item_code == 1202).num);
			Assert.True(game.RunUntil(() => !Field<GameObject>(TestGame.Live<UnitMenuSceneController>(), "_evolveBadge").activeSelf));
		}

		// J39: the key rings newest first, then oldest first; the chosen one equipped in Aoi's fourth slot and taken off;
		// the holding limit expanded for 10 spirit stones after the yes/no.
		[Fact]
		public void KeyRingsEquipUnequipAndExpand()
		{
			using var game = UnitMenu();
			SelectUnit(game, 3);
			game.Tap("UnitMenuSceneController.OnClickKeyRingsButton");
			game.Tap("KeyRingEquipListItem._install");
			// Newest first means ids descending.
			Assert.Equal(new[] { 104, 103, 102, 101 }, ListedKeyRings());
			game.Tap("KeyRingScreen.OnClickSortAcsendingButton");
			Assert.Equal(new[] { 101, 102, 103, 104 }, ListedKeyRings());
			// After the ascending sort, index 1 is key ring 102.
			game.Tap("KeyRingsListScrollView._keyRingsItemList[1]");
			game.Tap("KeyRingScreen.OnClickEquipButton");
			Assert.True(game.RunUntil(() => KeyRing(102).unit_id == 3));
			var body = Body(game, "POST /api/key_rings/102/equip.json");
			// The fourth slot is sent as position 3 (the positions count from 0).
			Assert.Equal((3, 3), ((int)body["unit_id"], (int)body["position"]));
			Assert.Equal(3, KeyRing(102).position);
			Assert.True(game.RunUntil(() => Field<GameObject>(TestGame.Live<KeyRingEquipListItem>(), "_equipKeyRing").activeSelf));
			game.Tap("KeyRingEquipListItem._unEquipButton");
			Assert.True(game.RunUntil(() => KeyRing(102).unit_id == 0));
			Assert.Equal(3, (int)Body(game, "POST /api/key_rings/102/unequip.json")["unit_id"]);
			game.Tap("KeyRingEquipListItem._install");
			game.Tap("KeyRingScreen.OnClickExtensionButton");
			Assert.Equal("神霊石10個を使用して\n人形の所持数上限を20から25に拡張します。", Shown<YesNoWindow>(game));
			game.Tap("YesNoWindow._yesButton");
			Assert.True(game.RunUntil(() => App.core.playerVO.max_key_ring_count == 25));
			Assert.Equal(40, App.core.playerVO.point);
			Assert.Equal("人形の所持数上限が25になりました。", Shown<ConfirmWindow>(game));
		}

		// J39 rule: short of the 10 spirit stones the expansion is refused before any request.
		[Fact]
		public void KeyRingExpandIsRefusedWhenShort()
		{
			var player = Json("players.json");
			// 9 spirit stones is one short of the 10 needed.
			player["point"] = 9;
			using var game = UnitMenu(Answers(("players.json", player)));
			game.Tap("UnitMenuSceneController.OnClickKeyRingsButton");
			game.Tap("KeyRingEquipListItem._install");
			game.Tap("KeyRingScreen.OnClickExtensionButton");
			Assert.Equal("神霊石が不足しています。\n人形の所持数上限拡張には10個の神霊石が必要です。", Shown<ConfirmWindow>(game));
			Assert.Null(TestGame.Live<YesNoWindow>());
			Assert.False(game.Requested("POST /api/key_rings/expand.json"));
		}

		// J39 rule: key rings by id, rarity or level, ascending or descending; equal ones by key-ring code.
		[Fact]
		public void KeyRingSortOrdersByIdRarityAndLevel()
		{
			// The masters give rarity 3 to code 1, rarity 1 to code 2 and rarity 3 to code 3. So
			// ring 10 has rarity 3, ring 11 rarity 3 and ring 12 rarity 1.
			MasterVO.Instance.KeyRingMasterDic = new[] { (1, 3), (2, 1), (3, 3) }.ToDictionary(m => m.Item1, m => new KeyRingMasterVO { code = m.Item1, rarity = m.Item2 });
			var rings = new List<KeyRingVO> { Ring(10, 3, 2), Ring(11, 1, 5), Ring(12, 2, 2) };
			// Ties are broken by code, ascending, in both directions. On rarity, 11 (code 1) comes
			// before 10 (code 3). On level 2, 12 (code 2) comes before 10 (code 3).
			var cases = new (KeyRingSortWindow.TYPE type, bool ascending, int[] ids)[] {
				(KeyRingSortWindow.TYPE.ID, true, new[] { 10, 11, 12 }), (KeyRingSortWindow.TYPE.ID, false, new[] { 12, 11, 10 }),
				(KeyRingSortWindow.TYPE.RARITY, true, new[] { 12, 11, 10 }), (KeyRingSortWindow.TYPE.RARITY, false, new[] { 11, 10, 12 }),
				(KeyRingSortWindow.TYPE.LEVEL, true, new[] { 12, 10, 11 }), (KeyRingSortWindow.TYPE.LEVEL, false, new[] { 11, 12, 10 }) };
			foreach (var c in cases) {
				SortStatus.Instance.keyRing_sort_type = (int)c.type;
				SortStatus.Instance.keyRing_sort_is_ascending = c.ascending;
				Assert.Equal(c.ids, KeyRingSortWindow.GetSortedList(rings).Select(k => k.id));
			}
		}

		// J40: an emptied name is put back and sends nothing; a new name is sent on closing; the favorite unit is Aoi.
		[Fact]
		public void ProfileNameAndFavoriteUnit()
		{
			using var game = Home();
			game.Tap("MainOverlayController.OnClickProfileButton");
			Assert.True(game.RunUntil(() => TestGame.Live<ProfileWindow>()?.mode == WindowBase.Mode.Opened));
			// The text after '=' is entered into the field; here nothing is entered, so the name
			// is emptied.
			game.Tap("ProfileWindow._playerNameEdit=");
			Assert.Equal("Tester", Field<InputField>(TestGame.Live<ProfileWindow>(), "_playerNameEdit").text);
			game.Tap("ProfileWindow.OnClickCloseButton");
			game.RunUntil(() => false, 1);
			Assert.False(game.Requested("POST /api/players/update_name.json"));
			game.Tap("MainOverlayController.OnClickProfileButton");
			Assert.True(game.RunUntil(() => TestGame.Live<ProfileWindow>()?.mode == WindowBase.Mode.Opened));
			game.Tap("ProfileWindow._playerNameEdit=Seimei");
			game.Tap("ProfileWindow.OnClickCloseButton");
			Assert.True(game.RunUntil(() => App.core.playerVO.name == "Seimei"));
			Assert.Equal("Seimei", (string)Body(game, "POST /api/players/update_name.json")["name"]);

			game.Tap("MainOverlayController.OnClickProfileButton");
			Assert.True(game.RunUntil(() => TestGame.Live<ProfileWindow>()?.mode == WindowBase.Mode.Opened));
			game.Tap("ProfileWindow.OnClickChangeIconButton");
			Assert.True(game.RunUntil(() => TestGame.Live<FavoriteUnitSelectScreen>() != null));
			SelectUnit(game, 3);
			game.Tap("FavoriteUnitSelectScreen.OnClickDecide");
			Assert.True(game.RunUntil(() => App.core.playerVO.favorite_appearance_code == 2));
			// Body matches the path exactly, so this path carries no ".json".
			Assert.Equal(2, (int)Body(game, "POST /api/players/favorite_shikihime")["appearance_code"]);
		}

		// J41: a material-only doll cannot be the base, nor a key ring be composed without material; the Moon key ring (102)
		// takes the practice doll (104) (the candidates: the same key ring or a material-only doll of its rarity) and the
		// result shows the new ability.
		[Fact]
		public void ComposeKeyRingShowsTheNewAbility()
		{
			using var game = Home();
			game.Tap("MainOverlayController.OnClickProduceMenuButton");
			Assert.True(game.RunUntil(() => TestGame.Live<ProduceMenuSceneController>() != null));
			game.Tap("ProduceMenuSceneController.OnClickProduceButton");
			game.Tap("ProduceSelectKeyRingScreen.OnClickDecideButton");
			Assert.Equal("素材専用の人形は強化出来ません", Shown<ConfirmWindow>(game));
			game.Tap("KeyRingsListScrollView._keyRingsItemList[2]");
			game.Tap("ProduceSelectKeyRingScreen.OnClickDecideButton");
			Assert.False(Field<Button>(TestGame.Live<ProduceMaterialScreen>(), "_decideButton").interactable);
			game.Tap("ProduceMaterialScreen.OnClickMaterialIcon");
			Assert.Equal(new[] { 104, 101 }, ListedKeyRings());
			game.Tap("KeyRingsListScrollView._keyRingsItemList[0]");
			game.Tap("ProduceSelectMaterialScreen.OnClickDecideButton");
			Assert.True(Field<Button>(TestGame.Live<ProduceMaterialScreen>(), "_decideButton").interactable);
			var player = Json("players.json");   // the server's state after composing
			var ring = player["key_rings"].AsArray().First(k => (int)k["id"] == 102);
			ring["level"] = 3;
			ring["passive_ability_codes"] = new JsonArray(1, 2);
			game.server.dataDirs.Insert(0, Answers(("players.json", player)));
			game.Tap("ProduceMaterialScreen.OnClickDecideButton");
			Assert.True(game.RunUntil(() => TestGame.Live<ProduceResultWindow>() != null), "no compose result");
			Assert.Equal(104, (int)Body(game, "POST /api/key_rings/102/compose.json")["key_ring_ids"][0]);
			Assert.Equal("Agility +5", TestGame.Text("_abilityText"));
			Assert.Equal(3, KeyRing(102).level);
		}

		// J42: nothing chosen is refused; two dolls give 3 + 8 doll souls, the rarity-3 one asks first, then they are sold.
		[Fact]
		public void SellKeyRingsShowsTheSoulsGained()
		{
			using var game = Home();
			game.Tap("MainOverlayController.OnClickProduceMenuButton");
			Assert.True(game.RunUntil(() => TestGame.Live<ProduceMenuSceneController>() != null));
			game.Tap("ProduceMenuSceneController.OnClickSellButton");
			game.Tap("ProduceSellScreen.OnClickSellButton");
			Assert.Equal("売却人形を選択してください", Shown<ConfirmWindow>(game));
			game.Tap("KeyRingsListScrollView._keyRingsItemList[0]");
			game.Tap("KeyRingsListScrollView._keyRingsItemList[1]");
			// Two dolls: 3 + 8 = 11 souls.
			Assert.Equal(("2", "11"), (TestGame.Text("_sellNumText"), TestGame.Text("_getSoulText")));
			game.Tap("ProduceSellScreen.OnClickSellButton");
			Assert.Equal("☆3の人形を選択しています。\n売却してよろしいですか？", Shown<YesNoWindow>(game));
			game.Tap("YesNoWindow._yesButton");
			Assert.True(game.RunUntil(() => TestGame.Live<ProduceSellConfirmWindow>()?.mode == WindowBase.Mode.Opened));
			Assert.Equal("11", TestGame.Text("_getSoulsNumText"));
			game.Tap("ProduceSellConfirmWindow.OnClickDecideButton");
			// After selling, the game fetches the player again and the souls text goes back to 0.
			Assert.True(game.RunUntil(() => game.Requested("GET /api/players.json") && TestGame.Text("_getSoulText") == "0"));
			// Sorting the ids makes the assert ignore the order in which they were sent.
			Assert.Equal(new[] { 104, 103 }, Body(game, "POST /api/key_rings/sell.json")["ids"].AsArray().Select(i => (int)i).OrderDescending());
			Assert.Equal("40", TestGame.Text("_keyRingNumText"));
		}

		static TestGame UnitMenu(string dataDir = null)
		{
			var game = Home(dataDir);
			game.Tap("MainOverlayController.OnClickUnitMenuButton");
			// The unit menu counts as shown once the PowerValue label has text.
			Assert.True(game.RunUntil(() => TestGame.Text("PowerValue") != null), "the unit menu did not show");
			return game;
		}

		static int[] ListedUnits()
		{
			var list = Field<UnitsListScrollView>(TestGame.Live<UnitMenuSceneController>(), "_unitsListScrollView");
			return list._unitsItemList.Select(c => c.unitVO.id).ToArray();
		}

		static int[] ListedKeyRings()
		{
			return TestGame.Live<KeyRingsListScrollView>()._keyRingsItemList.Select(c => c._keyRingVO.id).ToArray();
		}

		// a tap on that unit's icon in the shown list
		static void SelectUnit(TestGame game, int id)
		{
			// The tap goes through the icon's button, as a player's tap would, on the newest list
			// item for that unit.
			var icon = UnityEngine.Object.FindObjectsOfType<UnitsListItem>().Last(c => c.unitVO.id == id).GetComponentInChildren<UnitFaceIcon>();
			Field<Button>(icon, "_button").onClick.Invoke();
			// The half-second wait gives the selection time to show before the test goes on.
			game.RunUntil(() => false, 0.5);
		}

		static KeyRingVO KeyRing(int id) { return App.core.playerVO.keyRings.Single(k => k.id == id); }

		static UnitVO Unit(int id, int key, int power)
		{
			return new UnitVO { id = id, power = power, job_level = key, rarity = key, enhancement_code = key, max_hp = key, max_mp = key,
				physical_offence = key, magical_offence = key, physical_defence = key, magical_defence = key, total_mind = key, total_agility = key };
		}

		static KeyRingVO Ring(int id, int code, int level) { return new KeyRingVO { id = id, key_ring_code = code, level = level }; }

		static T Field<T>(object target, string name)
		{
			// This walks the base types, so it also finds private fields declared on a base class.
			// It throws an ArgumentException naming the field when none is found.
			for (var t = target.GetType(); t != null; t = t.BaseType) {
				var f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
				if (f != null) return (T)f.GetValue(target);
			}
			throw new ArgumentException(name);
		}

		// the message of the newest window of that kind once it has opened
		static string Shown<T>(TestGame game) where T : WindowBase
		{
			Assert.True(game.RunUntil(() => TestGame.Live<T>()?.mode == WindowBase.Mode.Opened), "no " + typeof(T).Name + " opened");
			// Inactive children are searched too (the 'true' argument).
			return TestGame.Live<T>().GetComponentsInChildren<Text>(true).First(t => t.name == "MainText").text;
		}
	}
}
