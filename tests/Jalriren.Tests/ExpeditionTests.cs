using System;
using System.Collections.Generic;
using System.Linq;
using Jalriren.Battle;
using Jalriren.Battle.UI;
using Jalriren.Battle.Unit;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.VO;
using LitJson;
using Scenes.Shared;
using Scenes.WorldMap;
using UnityEngine;
using Xunit;

namespace Jalriren.Tests
{
	// J18-J24, J29-J34: world map, character map, parties, speed ticket, AP purchase, solo battle and tower. What the game's
	// server would publish on Faye during a battle is published by the test itself on the local Faye server, from a second client.
	public class ExpeditionTests
	{
		// J18: the map shows the region's areas; a battle area's info screen shows enemies, drops, missions and AP;
		// a story area plays its story and then pays its reward.
		[Fact]
		public void WorldMapShowsAreasAndAStoryAreaPaysItsReward()
		{
			using var game = new TestGame();
			game.BootToHome();
			OpenArea(game, 1);
			Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<AreaPoint>().Length);
			Assert.Equal("First Region Village Gate", TestGame.Text("_title"));
			Assert.Equal("Tengu", TestGame.Text("Name"));
			Assert.Equal(new[] { "倒された式姫が1体以内でクリア", "合計60秒以内でクリア", "刀系式姫を1体以上編成してクリア" },
				UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Where(t => t.name == "Text" && t.text.EndsWith("クリア")).Select(t => t.text));
			// The assert counts two drops although the area lists item 11 twice.
			Assert.Equal(2, TestGame.Field<List<DropItem>>(TestGame.Live<AreaInfoScreen>(), "_dropItems").Count);   // item 11 twice: the higher ratio stays

			TestGame.Live<MapModule>().GotoArea(App.core.areaMasterDic[3]);
			Assert.True(game.RunUntil(() => TestGame.Text("_serifText") != null), "the story did not play");
			Assert.True(game.Requested("GET /api/stories/3.json"));
			// Taps through the story until the reward confirmation shows.
			Assert.True(game.RunUntil(() => { if (TestGame.Live<StoryPlayer>() != null) game.Tap("StoryPlayer.OnPointerClick"); return TestGame.Text("MainText") == "神霊石×5を受け取りました"; }));
			// Counts player loads before the reward window closes: closing it must load the player
			// again.
			int loads = game.requests.Count(r => r.StartsWith("GET /api/players.json"));
			Close(game);
			Assert.True(game.RunUntil(() => game.requests.Count(r => r.StartsWith("GET /api/players.json")) > loads));
		}

		// J19: the character map lists the shikihime regions in the sort order; filters and sorts are the windows' rules.
		[Fact]
		public void CharacterMapListsRegionsSortedAndFiltered()
		{
			using var game = new TestGame();
			game.BootToHome();
			game.Tap("GardenSceneController.OnClickExpeditionButton");
			Assert.True(game.RunUntil(() => TestGame.Live<MapModule>() != null && TestGame.Text("_regionNameText") != null));
			game.Tap("MapModule.OnClickCharAreaButton");
			Assert.True(game.RunUntil(() => TestGame.Live<CharMapSelectScreen>() != null));
			// shown by level, highest first (the saved sort): the player's own region, Akane Lv2, Aoi Lv1
			var list = TestGame.Field<Scenes.WorldMap.CharMapsList.CharMapsListScrollView>(TestGame.Live<CharMapSelectScreen>(), "_charMapsListScrollView");
			// The player's own region comes first, then the character regions sorted by level.
			Assert.Equal(new[] { 1, 10, 11 }, TestGame.Field<List<Scenes.WorldMap.CharMapsList.CharMapListItemVO>>(list, "tableData").Select(v => v.regionVO.region_code));
			var regions = App.core.playerVO.charRegions.Where(r => r.master.kind == RegionMasterVO.CATEGORY_CHARACTER).ToList();
			var status = SavableSingleton<SortStatus>.Instance;
			status.region_sort_type = (int)RegionSortWindow.TYPE.LEVEL;
			status.region_sort_is_ascending = false;
			Assert.Equal(new[] { 10, 11 }, RegionSortWindow.GetSortedList(regions).Select(r => r.region_code));   // Akane Lv2, Aoi Lv1
			status.region_sort_is_ascending = true;
			Assert.Equal(new[] { 11, 10 }, RegionSortWindow.GetSortedList(regions).Select(r => r.region_code));

			var filter = TestGame.Field<UnitFilterList>(TestGame.Live<CharMapSelectScreen>(), "_unitFilter");
			TestGame.Field<UnityEngine.UI.Toggle>(filter, "_bowToggle").isOn = false;     // Aoi is an archer
			Assert.Equal(new[] { 10 }, filter.GetFilteredList(regions).Select(r => r.region_code));
			TestGame.Field<UnityEngine.UI.Toggle>(filter, "_bowToggle").isOn = true;
			TestGame.Field<UnityEngine.UI.Toggle>(filter, "_attr11Toggle").isOn = false;  // Akane's attribute
			Assert.Equal(new[] { 11 }, filter.GetFilteredList(regions).Select(r => r.region_code));

			TestGame.Field<UnityEngine.UI.Toggle>(filter, "_attr11Toggle").isOn = true;
			// Akane's item: her own map, its area and her pattern count
			list._charMapItemList.First(i => i._charMapUnit._regionVO.region_code == 10).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
			Assert.True(game.RunUntil(() => SceneLoader.Instance.currentSceneName == "CharMap" && TestGame.Text("_regionNameText") == "Akaneの巻"), "the character map did not open");
			Assert.Equal(new[] { "Akane's Path" }, UnityEngine.Object.FindObjectsOfType<AreaPoint>().Select(p => TestGame.Field<AreaMasterVO>(p, "_areaMasterVO").name));
			// The slash is the full-width one the screen uses.
			Assert.Equal("2／10", TestGame.Text("_katagamiNumText"));
		}

		// J20: a party edited and decided is saved with its units.
		[Fact]
		public void PartyEditSavesTheParty()
		{
			using var game = new TestGame();
			game.BootToHome();
			OpenArea(game, 1);
			game.Tap("AreaInfoScreen.OnClickNextButton");
			game.Tap("PartyListItem[1].OnClickEditButton");
			Assert.True(game.RunUntil(() => TestGame.Live<PartyEditScreen>() != null));
			// the fourth unit is in no party: a tap on its icon adds it to party 2
			TestGame.Live<PartyEditScreen>().GetType().GetMethod("OnClickFaceIconInPage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.Invoke(TestGame.Live<PartyEditScreen>(), new object[] { App.core.unitVOs.First(u => u.id == 4) });
			game.Tap("PartyEditScreen.OnClickDecideButton");
			Assert.True(game.RunUntil(() => game.Requested("POST /api/parties/1.json")));
			// The party sent holds only unit 4, at index 1.
			Assert.Contains(game.requests, r => r.StartsWith("POST /api/parties/1.json") && r.Contains("\"unit_ids\":[4]") && r.Contains("\"index\":1"));
			Assert.True(game.RunUntil(() => App.core.partyVOs.Any(p => p.index == 1 && p.unitIds.Contains(4))));
		}

		// J20: the expedition refuses with its message when a rule fails, and sends nothing.
		[Fact]
		public void ExpeditionRefusesWhenARuleFails()
		{
			using var game = new TestGame();
			game.BootToHome();
			OpenArea(game, 1);
			game.Tap("AreaInfoScreen.OnClickNextButton");
			Assert.Equal("出撃する討伐隊を選択してください", Refusal(game));
			game.Tap("PartyListItem[0].OnClickThis");
			// Too little AP for the area; the next line restores it so the entry rule is reached.
			// The refusals come one rule at a time, each failing rule met before the next is
			// checked.
			App.core.playerVO.ap = 4;
			Assert.Equal("スタミナが不足しています", Refusal(game));
			App.core.playerVO.ap = 80;

			App.core.playerVO.charRegions.First(r => r.region_code == 1).enterable_count = 0;
			Assert.Equal("挑戦回数が残っていません", Refusal(game));   // no entries left today in the area's region
			// None of the refusals sent an enter request.
			Assert.False(game.Requested("POST /api/areas/"));
		}

		// J20, J24: the tower map shows the floor; a party with an injured unit may not set out; chests, wall and revive.
		[Fact]
		public void TowerMapOpensChestsAttacksTheWallAndRevives()
		{
			using var game = new TestGame();
			game.BootToHome();
			game.Tap("GardenSceneController.OnClickTowerButton");
			Assert.True(game.RunUntil(() => TestGame.Text("_regionNameText") == "Tower 1F"), "the tower map did not open");
			Assert.True(game.Requested("GET /api/towers/1.json"));
			var tower = App.core.playerVO.towers[1];
			Assert.True(tower.isDeadUnit(2));

			// the chest: opened, its items received
			TestGame.Field<UnityEngine.UI.Button>(TestGame.Live<ChestItem>(), "_button").onClick.Invoke();
			Assert.True(game.RunUntil(() => game.Requested("POST /api/towers/open_chest.json")));
			Assert.True(game.RunUntil(() => TestGame.Live<ChestResultWindow>() != null));
			Assert.Empty(tower.chests);

			// the wall: refused without units, then attacked by Aoi
			TestGame.Live<TowerMapModule>().OpenWallInfoScreen(App.core.areaMasterDic[202]);
			Assert.True(game.RunUntil(() => TestGame.Live<WallInfoScreen>() != null));
			game.Tap("WallInfoScreen.OnClickDecideButton");
			Assert.True(game.RunUntil(() => TestGame.Text("MainText") == "攻撃に参加させる式姫を選んでください。"));
			Close(game);
			TestGame.Live<WallInfoScreen>().OnClickUnitsListItem(App.core.unitVOs.First(u => u.id == 3));
			game.Tap("WallInfoScreen.OnClickDecideButton");
			Assert.True(game.RunUntil(() => game.Requested("POST /api/towers/attack_wall.json")));
			Assert.Contains(game.requests, r => r.StartsWith("POST /api/towers/attack_wall.json") && r.Contains("\"unit_ids\":[3]"));
			Assert.True(game.RunUntil(() => App.core.playerVO.areas.Any(a => a.area_code == 202 && a.wall_hp == 380)));

			// the injured unit: the tower party holding it may not set out
			App.core.partyVOs.Add(new PartyVO { kind = (int)PartyVO.KINDS.TOWER, index = 0 });
			App.core.partyVOs.Last().AddUnitVO(App.core.unitVOs.First(u => u.id == 2));
			// Screens are closed before the area info screen is reopened from the tower map.
			ScreenManager.CloseAllScreen();
			TestGame.Live<TowerMapModule>().OpenAreaInfoScreen(App.core.regionMasterDic[20], App.core.areaMasterDic[201]);
			Assert.True(game.RunUntil(() => TestGame.Live<AreaInfoScreen>() != null));
			game.Tap("AreaInfoScreen.OnClickNextButton");
			game.Tap("PartyListItem[0].OnClickThis");
			Assert.Equal("負傷した式姫が編成に含まれています", Refusal(game));

			// revive: the injured unit chosen and confirmed
			ScreenManager.CloseAllScreen();
			game.Tap("TowerMapModule.OnClickReviveButton");
			Assert.True(game.RunUntil(() => TestGame.Live<ReviveUnitListItem>() != null));
			TestGame.Field<UnitFaceIcon>(TestGame.Live<ReviveUnitListItem>(), "_unitFaceIcon").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
			Assert.True(game.RunUntil(() => TestGame.Live<ConfirmReviveUnitWindow>() != null));
			game.Tap("ConfirmReviveUnitWindow.OnClickYesButton");
			Assert.True(game.RunUntil(() => game.Requested("POST /api/towers/revive_unit.json")));
			Assert.Contains(game.requests, r => r.StartsWith("POST /api/towers/revive_unit.json") && r.Contains("\"tower_unit_id\":71"));
		}

		// J21: speed tickets on a cleared area give the rewards without a battle; with too little AP the AP purchase opens.
		[Fact]
		public void SpeedTicketGivesRewardsOrOffersAp()
		{
			using var game = new TestGame();
			game.BootToHome();
			OpenArea(game, 1);
			game.Tap("AreaInfoScreen.OnClickNextButton");
			game.Tap("PartyListItem[0].OnClickThis");
			game.Tap("SpeedTicketModule.OnClickUseSpeedTicket");
			game.Tap("SpeedTicketUseInfoWindow.OnClickDecisionButton");
			Assert.True(game.RunUntil(() => TestGame.Live<TicketRewardWindow>() != null), "no reward window");
			// Three tickets are used on party 0.
			Assert.Contains(game.requests, r => r.StartsWith("POST /api/battles/use_speed_ticket.json") && r.Contains("\"party_indexes\":[0]") && r.Contains("\"num\":3"));
			Assert.Equal(70, App.core.playerVO.ap);
			Assert.Equal("3", TestGame.Text("_useSpeedTicketNum"));

			App.core.playerVO.ap = 4;
			game.Tap("SpeedTicketModule.OnClickCantUseSpeedTicket");
			Assert.True(game.RunUntil(() => TestGame.Live<BuyApWindow>() != null), "no AP purchase");
			Assert.Equal("スタミナを20回復しますか？", TestGame.Text("_rewardApText"));
		}

		// J22: AP bought with premium currency after the yes/no; refused above the maximum; the server's balance check is shown.
		[Fact]
		public void ApPurchaseAsksFirstAndKeepsItsLimits()
		{
			using var game = new TestGame(TestGame.Answers(("payment_shops/buy_ap.post.json", "{\"response\":{\"head\":{\"status\":1,\"message\":\"神霊石が足りません\"},\"body\":{}}}")));
			game.BootToHome();
			// 90 plus the 20 bought would give 110, above the maximum of 100.
			App.core.playerVO.ap = 90;
			game.Tap("MainOverlayController.OnClickActionPointConfirmButton");
			Assert.True(game.RunUntil(() => TestGame.Text("MainText") == "スタミナの上限100を超えてしまうため回復できません。"));
			Close(game);

			// 80 plus 20 is 100, exactly the maximum, so this purchase is asked.
			App.core.playerVO.ap = 80;
			game.Tap("MainOverlayController.OnClickActionPointConfirmButton");
			Assert.True(game.RunUntil(() => TestGame.Text("MainText") == "神霊石5個を消費して\nスタミナ20を回復しますか？"));
			// Nothing is sent before the yes.
			Assert.False(game.Requested("POST /api/payment_shops/buy_ap.json"));
			Yes(game);
			Assert.True(game.RunUntil(() => game.Requested("POST /api/payment_shops/buy_ap.json")));
			Assert.True(game.RunUntil(() => TestGame.Text("MainText") == "神霊石が足りません"), "the balance check was not shown");
		}

		// J22: with the balance the purchase goes through and the player is reloaded.
		[Fact]
		public void ApPurchaseWithTheBalanceReloadsThePlayer()
		{
			using var game = new TestGame();
			game.BootToHome();
			int loads = game.requests.Count(r => r.StartsWith("GET /api/players.json"));
			game.Tap("MainOverlayController.OnClickActionPointConfirmButton");
			Yes(game);
			Assert.True(game.RunUntil(() => game.requests.Count(r => r.StartsWith("GET /api/players.json")) > loads));
			Assert.Contains(AppsFlyer.Calls, c => (string)c[1] == "af_spent_credits");
		}

		// J23, J29-J34: party 0 sets out to Village Gate; the battle runs its modes on the server's messages and ends in the result.
		[Fact]
		public void SoloBattleRunsOnTheServersMessagesToItsResult()
		{
			using var game = new TestGame();
			using var server = SetOut(game);
			Assert.Contains(game.requests, r => r.StartsWith("POST /api/areas/1/enter.json") && r.Contains("\"party_indexes\":[0]"));
			// The failure message lists every command sent.
			Assert.True(server.Until(() => server.Sent("start")), string.Join(",", server.commands));

			// J34: an action's damage comes from the server and pops over the enemy
			var enemy = App.core.currentBattleVO.enemy_unitVOs.First(e => e.battle_index == 1);
			game.Publish("/battle/5001/info", "{\"info_type\":\"action\",\"info\":{\"action\":{\"action\":\"ability\",\"name\":\"Slash\",\"code\":1,\"kind\":1,\"ability_kind\":1,\"target_kind\":10},"
				+ "\"actor\":" + Unit(1, 1, 300, 300) + ",\"targets\":[" + Unit(2, 1, 500, 800, ",\"effect_info\":{\"effect_name\":\"\",\"hp_value\":[300],\"hp_type\":2}") + "]}}");
			Assert.True(server.Until(() => enemy.real_hp == 500), "hp " + enemy.real_hp);
			// J32: a line from the enemy to the unit that holds its hate
			game.Publish("/battle/5001/info", "{\"info_type\":\"sync_hate\",\"info\":[" + Unit(2, 1, 500, 800, ",\"hate_unit_id\":2") + "]}");
			Assert.True(server.Until(() => TestGame.Live<HateLine>() != null));
			Assert.Equal(2, TestGame.Live<HateLine>().target.unitVO.id);
			// J33: a buff on the second unit shows its icon
			game.Publish("/battle/5001/info", Buff(2, 3, 3));
			// One buff on unit 2 gives exactly one icon.
			Assert.True(server.Until(() => Units().GetUnitPlayer(2).buffFrame.buffIconList.Count == 1));
			// J30: the first unit's ability cast on the auto target goes to the server as a command
			var own = App.core.currentBattleVO.p_battle_unitVOs.First(u => u.id == 1);
			var ui = TestGame.Live<BattleUIManager>();
			ui.panelManager.targetSelector.CastActionToAutoTarget(new BattleTarget(ui, own.active_abilities[0], own), own);
			Assert.True(server.Until(() => server.Sent("ability_enemy")), string.Join(",", server.commands));

			game.Publish("/battle/5001/info", "{\"info_type\":\"battle_result\",\"info\":{\"won\":true}}");
			// A won result puts the battle in FINISH_LOOP; the battle_finished on the player's
			// channel then brings up the result.
			Assert.True(server.Until(() => Mode() == "FINISH_LOOP"), "mode " + Mode());
			game.Publish("/players/1/battle", "{\"info_type\":\"battle_finished\"}");
			Assert.True(server.Until(() => TestGame.Text("_areaText") == "First Region Village Gate"), "no result");
			Assert.True(game.Requested("POST /api/battles/finish.json"));
			Assert.True(App.core.playerVO.areas.Single(a => a.area_code == 2).first_mission_finished_now);
		}

		// J29, J33, J23: buff icons show three to a page, turning each second; a battle_result lost ends the battle in its result and the map.
		[Fact]
		public void BuffIconsTurnPagesAndALostResultEndsTheBattle()
		{
			using var game = new TestGame();
			using var server = SetOut(game);
			foreach (var kind in new[] { 3, 4, 5, 6 }) game.Publish("/battle/5001/info", Buff(1, kind, 1));
			game.Publish("/battle/5001/info", Buff(1, 2, 1));
			// Four kinds (3 to 6) plus kind 2 twice: 5 icons are expected, so the two kind 2 buffs
			// share one.
			game.Publish("/battle/5001/info", Buff(1, 2, 2));   // attack, defence, accuracy: only the top effect shows
			var icons = Units().GetUnitPlayer(1).buffFrame.buffIconList;
			Assert.True(server.Until(() => icons.Count == 5), "icons " + icons.Count);
			Assert.True(server.Until(() => icons[0].gameObject.activeSelf));
			// Three to a page: the first page shows icons 0 to 2, the second 3 and 4.
			Assert.Equal(new[] { true, true, true, false, false }, icons.Select(i => i.gameObject.activeSelf));
			Assert.True(server.Until(() => icons[3].gameObject.activeSelf));
			Assert.Equal(new[] { false, false, false, true, true }, icons.Select(i => i.gameObject.activeSelf));

			// a lost battle: the units' last moves, then the lost effect, whose end (an animation event) fetches the result and
			// returns to the map
			game.Publish("/battle/5001/info", "{\"info_type\":\"battle_result\",\"info\":{\"won\":false}}");
			Assert.True(server.Until(() => Mode() == "LOST_LOOP"), "mode " + Mode());
			Assert.False(App.core.currentBattle.won);
			Assert.StartsWith("02:", TestGame.Text("_timerText"));   // the battle's 180 s count down: the lost effect, not the time-up one
			Assert.NotNull(GameObject.Find("lostEffectPrefab(Clone)"));
			Assert.True(server.Until(() => game.Requested("POST /api/battles/finish.json")), "mode " + Mode());
			Assert.True(server.Until(() => SceneLoader.Instance.currentSceneName == "WorldMap"), "the map did not open");
		}

		// J23: surrender from the suspend menu is sent to the server and goes back to the map.
		[Fact]
		public void SurrenderReturnsToTheMap()
		{
			using var game = new TestGame();
			using var server = SetOut(game);
			game.Tap("SoloBattleScene.SuspendAndOpenMenu");
			Assert.True(server.Until(() => server.Sent("pause")));
			TestGame.Live<SoloBattleScene>().Surrender();
			Assert.True(server.Until(() => game.Requested("POST /api/battles/surrender.json")));
			Assert.True(server.Until(() => SceneLoader.Instance.currentSceneName == "WorldMap"));
			Assert.Equal(75, App.core.playerVO.ap);
		}

		// J31: the ATB gauge fills with the time left to the unit's next turn; stun empties it.
		[Fact]
		public void AtbGaugeFollowsTheTimeToTheNextTurn()
		{
			var unit = new UnitVO { atb_total_msec = 3000, until_next_turn = 1500 };
			var atb = new BattleATB(unit);
			atb.UpdateATBTimer();
			atb.UpdateATB();
			// 1500 ms left of 3000 gives a gauge about half full.
			Assert.InRange(atb.nowPer, 0.45f, 0.55f);
			unit.hasStun = true;
			atb.UpdateATB();
			Assert.Equal(0f, atb.nowPer);
			unit.hasStun = false;
			unit.until_next_turn = 0;
			atb.UpdateATB();
			// Nothing left gives a full gauge, and nowSec the whole 3000 ms as 3 s.
			Assert.Equal(1f, atb.nowPer);
			Assert.Equal(3f, atb.nowSec);
			unit.until_next_turn = -1;   // the turn taken before the gauge was full
			atb.UpdateATB();
			Assert.Equal(0f, atb.nowPer);
		}

		// J30: an ability may be used by the target kind: enemies present, a dead ally, live allies; never by a dead unit or out of battle.
		[Fact]
		public void AbilityTargetsFollowTheTargetKind()
		{
			using var game = new TestGame();
			game.BootToHome();
			var caster = App.core.unitVOs.First(u => u.id == 1);
			caster.real_hp = 300;
			var ally = App.core.unitVOs.First(u => u.id == 2);
			var battle = App.core.currentBattleVO;
			// Party index 1 means the party is in the battle; 929 sets it to 0.
			battle.battle_partyVOs.Add(new BattlePartyVO { player_id = App.core.playerVO.id, party_index = 1 });
			battle.enemy_unitVOs = new List<EnemyUnitVO>();
			battle.p_active_unitVOs.Add(ally);
			Func<AbilityTargetType, bool> usable = kind => {
				// Each target kind gets its own master under code 900 + kind.
				App.core.activeAbilityMasterDic[900 + (int)kind] = new ActiveAbilityMasterVO { code = 900 + (int)kind, target_kind = (int)kind };
				return new BattleTarget(null, new ActiveAbilityVO { code = 900 + (int)kind }, caster).IsEnable();
			};
			Assert.False(usable(AbilityTargetType.ENEMY_ONE));
			battle.enemy_unitVOs.Add(new EnemyUnitVO { code = 11, battle_index = 1 });
			Assert.True(usable(AbilityTargetType.ENEMY_ALL_TARGET));
			ally.real_hp = 100;
			Assert.False(usable(AbilityTargetType.DEAD_ALLY_ALL_TARGET));
			Assert.True(usable(AbilityTargetType.ALLY_ONE));
			ally.real_hp = 0;
			Assert.True(usable(AbilityTargetType.DEAD_ALLY_ALL_TARGET_ACTIVE));
			caster.real_hp = 0;
			Assert.False(usable(AbilityTargetType.ENEMY_ONE));
			caster.real_hp = 300;
			battle.battle_partyVOs[0].party_index = 0;   // the party has left the battle
			Assert.False(usable(AbilityTargetType.ENEMY_ONE));
		}

		// home, Village Gate, party 0, set out; the server's sync_all puts the battle in its loop
		static ServerSide SetOut(TestGame game)
		{
			game.BootToHome();
			// Made before setting out, so it sees the commands from the very first one.
			var server = new ServerSide(game, "/battle/5001/command");
			OpenArea(game, 1);
			game.Tap("AreaInfoScreen.OnClickNextButton");
			game.Tap("PartyListItem[0].OnClickThis");
			game.Tap("PartySelectScreen.OnClickGoExpeditionButton");
			Assert.True(server.Until(() => Mode() == "SYNC_ALL_WAIT"), "mode " + Mode());
			Assert.True(server.Until(() => server.Sent("sync_all")));
			// Three of the player's units against two enemies, all at full hp.
			game.Publish("/players/1/battle", "{\"info_type\":\"sync_all\",\"info\":[{\"player_id\":1,\"party_index\":1,\"target_index\":1,\"party_type\":\"player\",\"name\":\"Tester\",\"units\":["
				+ Unit(1, 1, 300, 300) + "," + Unit(1, 2, 250, 250) + "," + Unit(1, 3, 200, 200) + "]},"
				+ "{\"player_id\":0,\"party_type\":\"enemy\",\"units\":[" + Unit(2, 1, 800, 800) + "," + Unit(2, 2, 1200, 1200) + "]}]}");
			Assert.True(server.Until(() => Mode() == "BATTLE_LOOP"), "mode " + Mode());
			return server;
		}

		static BattleUnitManager Units() { return TestGame.Field<BattleUnitManager>(App.core.currentBattle, "_battleUnitManager"); }

		static string Buff(int unit, int kind, int attr)
		{
			return "{\"info_type\":\"buff_notify\",\"info\":{\"ability_kind\":" + kind + ",\"start\":true,\"buff\":true,\"attr\":" + attr + ",\"level\":1,\"value\":10,\"actor\":" + Unit(1, unit, 300, 300) + "}}";
		}

		static string Unit(int type, int index, int hp, int maxHp, string more = "")
		{
			return "{\"unit_type\":" + type + ",\"id\":" + index + ",\"battle_index\":" + index + ",\"party_index\":1,\"until_next_turn\":1500,\"atb_total_msec\":3000,"
				+ "\"real_hp\":" + hp + ",\"max_hp\":" + maxHp + ",\"real_mp\":20,\"max_mp\":50,\"pos\":" + index + ",\"buffs\":[],\"ability_info\":[{\"code\":1,\"left_msec\":0}]" + more + "}";
		}

		// the confirmation the expedition button shows instead of setting out
		static string Refusal(TestGame game)
		{
			game.Tap("PartySelectScreen.OnClickGoExpeditionButton");
			Assert.True(game.RunUntil(() => TestGame.Live<ConfirmWindow>() != null));
			string message = TestGame.Text("MainText");
			Close(game);
			// Waits for the window to go; the result is not checked, so a slow close does not fail
			// here.
			game.RunUntil(() => TestGame.Live<ConfirmWindow>() == null, 5);
			return message;
		}

		// the close button of the confirmation, once it has opened
		static void Close(TestGame game)
		{
			Assert.True(game.RunUntil(() => TestGame.Live<ConfirmWindow>()?.mode == WindowBase.Mode.Opened));
			game.Tap("ConfirmWindow.CloseButton");
		}

		// the yes of the yes/no window, once it has opened
		static void Yes(TestGame game)
		{
			Assert.True(game.RunUntil(() => TestGame.Live<YesNoWindow>()?.mode == WindowBase.Mode.Opened));
			game.Tap("YesNoWindow.YesButton");
		}

		static string Mode()
		{
			var battle = App.core.currentSoloBattle;
			// __mode is read by reflection; "none" when there is no solo battle.
			return battle == null ? "none" : TestGame.Field<object>(battle, "__mode").ToString();
		}

		// The world map from home, then the area's info screen as a tap on its point opens it.
		static void OpenArea(TestGame game, int areaCode)
		{
			game.Tap("GardenSceneController.OnClickExpeditionButton");
			// The world map opens on the first region.
			Assert.True(game.RunUntil(() => TestGame.Text("_regionNameText") == "First Region"), "the world map did not open");
			TestGame.Live<MapModule>().GotoArea(App.core.areaMasterDic[areaCode]);
			Assert.True(game.RunUntil(() => TestGame.Live<AreaInfoScreen>() != null));
		}
	}
}
