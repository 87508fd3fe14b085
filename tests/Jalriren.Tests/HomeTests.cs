// Home jobs (J10-J15, J17): the Garden home, its unit AP gift, login bonus, present box, quests and rank-up, badges and
// garden editing, driven from the home through the project's classes as the start does, against the game-server
// stand-in's data (a test's own answers first where a case needs other ones).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Jalriren.Core;
using Jalriren.GameServer;
using Jalriren.SceneController;
using Jalriren.VO;
using Jalriren.SwfMovieClip;
using Scenes.Garden;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

using static Jalriren.Tests.TestGame;

namespace Jalriren.Tests
{
	public class HomeTests
	{
		// J10: the home shows the first party's units as chips (not the player's own unit) and the garden's objects.
		[Fact]
		public void HomeShowsPartyChipsAndObjects()
		{
			using var game = Home();
			Assert.Equal(new[] { "Akane", "Aoi" }, Live<GardenUnit>().Select(u => u.GetComponentInChildren<ShikihimeMovieClip>().name).OrderBy(n => n));
			var lantern = Live<GardenBuilding>().Single();
			Assert.Equal((701, new Vector3(2, 0, 2)), (lantern.gardenObjectVO.item_code, lantern.gb3d.transform.localPosition));
		}

		// J10 rule: a room is kept when its required rank is at most the player's rank.
		[Fact]
		public void MatchingListKeepsRoomsUpToThePlayersRank()
		{
			using var game = Home();
			string rooms = string.Join(",", new[] { 4, 5, 6 }.Select(r =>
				"{\"id\": " + (100 + r) + ", \"required_rank\": " + r + ", \"status\": 1, \"member_count\": 1}"));
			game.server.dataDirs.Insert(0, Answers(("matchings.json", JsonNode.Parse("{\"matchings\": [" + rooms + "]}"))));
			bool loaded = false;
			App.proxy.matchingProxy.Load(() => loaded = true);
			Assert.True(game.RunUntil(() => loaded));
			Assert.Equal(new[] { 104, 105 }, App.core.currentMatchingList.Select(m => m.id));
		}

		// J12: the unit that carries AP (its mark shown) gives it once: the server's new AP, the gift message, the mark gone.
		[Fact]
		public void GardenUnitGivesItsAp()
		{
			using var game = Home();
			var unit = ApUnit();
			unit.OnClick();
			Assert.Equal(JobName(unit) + "が、スタミナを20くれました", Shown<ConfirmWindow>(game));
			Assert.Equal(100, App.core.playerVO.ap);
			Assert.True(game.Requested("POST /api/gardens/receive_garden_ap.json"));
			Assert.False(TestGame.Field<GameObject>(unit, "_apMark").activeSelf);
		}

		// J12 mistake checked: AP already at its maximum, the server gives nothing and the unit says so.
		[Fact]
		public void GardenUnitApAtMaximumIsNotReceived()
		{
			var player = Json("players.json");
			player["ap"] = 100;
			// The player is already at 100, and the server's answer keeps it there. The unit must
			// then show the upper-limit message, not the gift.
			using var game = Home(Answers(("players.json", player), ("gardens/receive_garden_ap.post.json", JsonNode.Parse("{\"ap\": 100}"))));
			var unit = ApUnit();
			unit.OnClick();
			Assert.Equal(JobName(unit) + "が、スタミナをくれましたが\n上限値なので受け取れませんでした", Shown<ConfirmWindow>(game));
			Assert.Equal(100, App.core.playerVO.ap);
		}

		// J13: day 1 from the server ends a 7-day card: days 1-6 stamped, day 7's bonus (5 Power) stamped and shown; closing
		// it leaves the card unreceivable until the next login.
		[Fact]
		public void LoginBonusStampsTheCard()
		{
			using var game = Home();
			Assert.True(game.RunUntil(() => Live<LoginBonusResultWindow>().Any()), "the login bonus result did not show");
			var card = Live<LoginBonusWindow>().Single();
			var days = TestGame.Field<GameObject[]>(card, "_bonusListGO").Take(7).ToArray();
			Assert.Equal(new[] { "1000", "10", "2000", "1", "3000", "20", "5" }, days.Select(d => d.FindDeep("NumText").GetComponent<Text>().text));
			Assert.All(days.Take(6), d => Assert.True(Stamped(d)));
			Assert.Equal(new[] { "Power", "5" }, Labels(Live<LoginBonusResultWindow>().Single(), "_nameText", "_getNumText"));
			// The card becomes unreceivable as soon as the result shows, before it is closed.
			Assert.False(App.core.loginBonusVO.canReceive);
			game.Tap("LoginBonusResultWindow.OnClickCloseButton");
			Assert.True(game.RunUntil(() => !Live<LoginBonusWindow>().Any()), "the card did not close");
		}

		// J13 rule: day N from the server receives day N-1's bonus, stamps the days before it only.
		[Fact]
		public void LoginBonusDayThreeReceivesDayTwo()
		{
			using var game = Home(Answers(("players/login_bonus.json", JsonNode.Parse("{\"day\": 3}"))));
			Assert.True(game.RunUntil(() => Live<LoginBonusResultWindow>().Any()), "the login bonus result did not show");
			var days = TestGame.Field<GameObject[]>(Live<LoginBonusWindow>().Single(), "_bonusListGO");
			Assert.Equal(new[] { true, true, false }, days.Take(3).Select(Stamped));
			Assert.Equal(new[] { "Action points", "10" }, Labels(Live<LoginBonusResultWindow>().Single(), "_nameText", "_getNumText"));
		}

		// J14: the box lists 3 presents; one received (50 AP, capped at the maximum 100), then the rest at once (5000 Mon);
		// each receipt reloads the inventory and the box ends empty.
		[Fact]
		public void PresentBoxReceivesOneThenAll()
		{
			using var game = Home();
			game.Tap("GardenSceneController.OnClickPresentBoxButton");
			Assert.True(game.RunUntil(() => TestGame.Text("_presentAllNum") == "3"), "the present box did not open");
			game.Tap("PresentListItem[1]._receiveButton");
			Assert.True(game.RunUntil(() => TestGame.Text("_presentAllNum") == "2"));
			Assert.Equal(100, App.core.playerVO.ap);
			Assert.True(Sent(game, "POST /api/present_boxes/2/receive.json", "GET /api/inventories.json"));
			game.Tap("PresentBoxWindow.OnClickReceiveAllButton");
			Assert.True(game.RunUntil(() => App.core.presentVOs.Count == 0));
			Assert.Equal("下記の贈り物を一括で受け取りました", TestGame.Text("_confirmText"));
			Assert.Equal(17000, App.core.playerVO.money);
			Assert.True(Sent(game, "POST /api/present_boxes/receive_all.json", "GET /api/inventories.json"));
			Assert.Equal("0", TestGame.Text("_presentAllNum"));
		}

		// J14 mistake avoided: an empty box says so and offers no "receive all".
		[Fact]
		public void EmptyPresentBoxOffersNothing()
		{
			using var game = Home(Answers(("present_boxes.json", new JsonArray())));
			game.Tap("GardenSceneController.OnClickPresentBoxButton");
			Assert.True(game.RunUntil(() => Live<PresentBoxWindow>().Any()), "the present box did not open");
			var box = Live<PresentBoxWindow>().Single();
			Assert.True(TestGame.Field<GameObject>(box, "_nonPresentTextGO").activeSelf);
			Assert.False(TestGame.Field<GameObject>(box, "_receiveAllButtonGO").activeSelf);
		}

		// J15: the daily tab lists its two done quests; one completed (30 AP, capped at 100), then all (again 30 AP and
		// 500 Mon); the server's new rank (6) shows the rank-up with the reloaded maximum AP and the AP it healed.
		[Fact]
		public void QuestsCompleteOneThenAllAndRankUp()
		{
			using var game = Home();
			game.Tap("GardenSceneController.OnClickQuestButton");
			Assert.True(game.RunUntil(() => Live<MainQuestItem>().Count() == 2), "the quests did not show");
			game.Tap("MainQuestItem[0].OnClickCompleteButton");
			Assert.True(game.RunUntil(() => Live<RewardWindow>().Any()), "no reward shown");
			Assert.Equal(new[] { "Action points", "30" }, Labels(Live<RewardWindow>().Single(), "_nameText", "_getNumText"));
			Assert.Equal((100, 450), (App.core.playerVO.ap, App.core.playerVO.rank_exp));
			Close<RewardWindow>(game, "RewardWindow.OnClickCloseButton");

			var player = Json("players.json");
			(player["rank"], player["max_ap"], player["ap"]) = (6, 110, 110);
			// Put first so that the next players reload returns rank 6 and max_ap 110. That reload
			// is what triggers the rank-up.
			game.server.dataDirs.Insert(0, Answers(("players.json", player)));
			// Cleared so that the check below sees only calls made by the complete-all and the
			// rank-up.
			AppsFlyer.Calls.Clear();
			game.Tap("MainQuestWindow.OnCompleteAllButton");
			Assert.True(game.RunUntil(() => Live<RewardsWindow>().Any()), "no rewards shown");
			// The daily tab is sent as category 0.
			Assert.Equal(0, (int)Body(game, "POST /api/quests/complete_all.json")["category"]);
			// 12000 + 500 = 12500. The second 30 AP is lost at the cap of 100.
			Assert.Equal((100, 12500), (App.core.playerVO.ap, App.core.playerVO.money));
			Close<RewardsWindow>(game, "RewardsWindow.OnClickCloseButton");
			Assert.True(game.RunUntil(() => TestGame.Text("_apHealedText") != null), "no rank-up shown");
			// The healed amount is the difference of the two AP values: 110 - 100 = 10.
			Assert.Equal(new[] { "100", "110", "スタミナが10回復しました" },
				new[] { "_beforeApText", "_afterApText", "_apHealedText" }.Select(TestGame.Text));
			// Index 1 of a recorded call holds the event name.
			Assert.Contains(AppsFlyer.Calls, c => (string)c[1] == "af_level_achieved");
		}

		// J15 rule: QuestProxy.AddQuestRewards adds by the reward item's kind: money, power (point), AP up to the game's
		// maximum AP; other kinds add nothing.
		[Fact]
		public void QuestRewardsAddByKindWithApCapped()
		{
			using var game = Home();
			var player = App.core.playerVO;
			(player.money, player.point, player.ap) = (100, 10, 95);
			App.proxy.questProxy.AddQuestRewards(new[] { (1, 50), (2, 3), (3, 4), (11, 9) }
				.Select(r => new QuestMasterVO { reward_item_code = r.Item1, reward_item_amount = r.Item2 }).ToList());
			// Worked numbers: code 1 adds money, 100 + 50 = 150. Code 2 adds power, 10 + 3 = 13.
			// Code 3 adds AP, 95 + 4 = 99. Code 11 adds nothing.
			Assert.Equal((150, 13, 99), (player.money, player.point, player.ap));
			App.proxy.questProxy.AddQuestRewards(new[] { new QuestMasterVO { reward_item_code = 3, reward_item_amount = 4 } }.ToList());
			// 99 + 4 would pass the maximum, so AP stops at it. This holds only while the game's
			// max_ap is between 99 and 102.
			Assert.Equal(App.core.gameInfoVO.max_ap, player.ap);
		}

		// J17: the badges come from the players answer, and a Faye update_badge changes the keys it names only.
		[Fact]
		public void BadgesFollowThePlayerAnswerAndFaye()
		{
			var player = Json("players.json");
			player["badge"] = JsonNode.Parse("{\"nav_unit\": true, \"nav_quest\": 2, \"nav_gacha\": 0, \"home_present\": 1, \"home_tower\": 0}");
			using var game = Home(Answers(("players.json", player)));
			var badge = App.core.badgeVO;
			Assert.Equal((true, 2, 1), (badge.nav_unit_property.Value, badge.nav_quest_property.Value, badge.home_present_property.Value));

			// The message names only home_present and nav_quest. nav_unit must keep its true from
			// the players answer.
			game.Publish(App.core.playerVO.player_ch, "{\"command\":\"update_badge\",\"info\":{\"home_present\": 3, \"nav_quest\": 0}}");
			Assert.True(game.RunUntil(() => badge.home_present == 3), "the badge update did not arrive");
			Assert.Equal((true, 0, 3), (badge.nav_unit_property.Value, badge.nav_quest_property.Value, badge.home_present_property.Value));
		}

		// J11: in edit mode a long bench (2x1) is placed from the owned list at the pointer, flipped (1x2), long-pressed and
		// dragged elsewhere; each stop snaps to the grid (an even side on a half tile); leaving edit mode saves the garden.
		[Fact]
		public void GardenEditPlacesFlipsMovesAndSaves()
		{
			using var game = Home();
			game.Tap("GardenSceneController.OnClickStartGardenEditButton");
			// The null-conditional skips icons whose VO field is unset instead of throwing.
			var bench = Live<HaveBuildingIcon>().Single(i => TestGame.Field<HaveBuildingIconVO>(i, "_haveBuildingIconVO")?.haveObjectCode == 703);
			bench.OnPointerClick(new PointerEventData { position = new Vector2(102, 203.6f) });
			var built = Live<GardenBuilding>().Single(b => b.gardenObjectVO.item_code == 703);
			// The bench is 2 wide, an even side, so it rests on a half tile in x (2.5). After the
			// flip, at the next check, the half moves to z.
			Assert.True(game.RunUntil(() => Placed(built) == new Vector3(2.5f, 0, 8)), "not placed on the grid");
			game.Tap("GardenManager.Reverse");
			Assert.True(game.RunUntil(() => Placed(built) == new Vector3(2, 0, 8.5f)), "not flipped on the grid");
			built.OnLongTap();
			built.OnDrag(new PointerEventData { position = new Vector2(255, 305.5f) });
			built.OnEndDrag(new PointerEventData { position = new Vector2(255, 305.5f) });
			Assert.Equal(new Vector3(5, 0, 12.5f), built.gb3d.transform.localPosition);
			game.Tap("GardenSceneController.OnClickEndGardenEditButton");
			Assert.True(game.RunUntil(() => game.Requested("POST /api/gardens.json ")));
			var saved = Body(game, "POST /api/gardens.json")["garden_objects"].AsArray();
			// Positions are saved as tenths of a tile: 5 -> 50 and 12.5 -> 125. inversed is true
			// because of the flip at the Reverse tap.
			Assert.Equal("{\"item_code\":703,\"inversed\":true,\"position_x\":50,\"position_y\":0,\"position_z\":125}", saved[1].ToJsonString());
			// The lantern placed before edit mode stays first. A newly placed object is appended
			// after it.
			Assert.Equal(701, (int)saved[0]["item_code"]);
		}

		// J11: a second long bench dropped on the first one overlaps it (the engine's trigger messages), so it is moved to a
		// free spot beside it and saved there.
		[Fact]
		public void GardenEditMovesABuildingDroppedOnAnotherToAFreeSpot()
		{
			using var game = Home();
			game.Tap("GardenSceneController.OnClickStartGardenEditButton");
			game.Tap("HaveBuildingIcon[2].OnPointerClick(102,203.6)");
			Assert.True(game.RunUntil(() => Placed(Live<GardenBuilding>().Last()) == new Vector3(2.5f, 0, 8)));
			game.Tap("HaveBuildingIcon[2].OnPointerClick(102,203.6)");
			// The second bench starts on the first one's cells. It is only accepted once it has
			// been moved to the free spot beside it.
			Assert.True(game.RunUntil(() => Placed(Live<GardenBuilding>().Last()) == new Vector3(1.5f, 0, 9), 20), "left on the first bench");
			game.Tap("GardenSceneController.OnClickEndGardenEditButton");
			Assert.True(game.RunUntil(() => game.Requested("POST /api/gardens.json ")));
			// Same scaling: the moved bench at (1.5, 0, 9) is saved as 15 and 90.
			Assert.Equal("{\"item_code\":703,\"inversed\":false,\"position_x\":15,\"position_y\":0,\"position_z\":90}",
				Body(game, "POST /api/gardens.json")["garden_objects"][2].ToJsonString());
		}

		// J11: the lantern put away frees its index; a bench placed after it gets an index of its own, so putting that bench
		// away takes only itself away and the first bench is saved.
		[Fact]
		public void GardenEditPutsAwayOnlyTheChosenBuilding()
		{
			using var game = Home();
			game.Tap("GardenSceneController.OnClickStartGardenEditButton");
			game.Tap("HaveBuildingIcon[2].OnPointerClick(102,203.6)");
			// Kept by reference so that the final check proves the surviving building is this same
			// instance, not a rebuilt one.
			var first = Live<GardenBuilding>().Last();
			Assert.True(game.RunUntil(() => Placed(first) == new Vector3(2.5f, 0, 8)));
			Live<GardenBuilding>().Single(b => b.gardenObjectVO.item_code == 701).OnClick();
			game.Tap("GardenManager.PutAway");
			var bench = Live<HaveBuildingIcon>().Single(i => TestGame.Field<HaveBuildingIconVO>(i, "_haveBuildingIconVO")?.haveObjectCode == 703);
			bench.OnPointerClick(new PointerEventData { position = new Vector2(102, 203.6f) });
			Assert.True(game.RunUntil(() => Placed(Live<GardenBuilding>().Last()) == new Vector3(1.5f, 0, 9), 20));
			game.Tap("GardenManager.PutAway");
			game.Tap("GardenSceneController.OnClickEndGardenEditButton");
			Assert.True(game.RunUntil(() => game.Requested("POST /api/gardens.json ")));
			// Only the first bench is left: 2.5 -> 25 and 8 -> 80. The lantern and the second
			// bench were put away.
			Assert.Equal("[{\"item_code\":703,\"inversed\":false,\"position_x\":25,\"position_y\":0,\"position_z\":80}]",
				Body(game, "POST /api/gardens.json")["garden_objects"].ToJsonString());
			// After saving, the put-away second bench must also be gone from the scene, not just
			// from the request.
			Assert.True(game.RunUntil(() => Live<GardenBuilding>().Length == 1));
			Assert.Same(first, Live<GardenBuilding>().Single());
		}

		// J11 rules: the 4 allowed areas (3 rectangles and a diagonal strip); a footprint must lie inside them and off the
		// cells of objects of its own type (a flipped object swaps its sides); the free spot nearest a blocked one.
		[Fact]
		public void GardenPlacementRules()
		{
			using var game = Home();
			var manager = Live<GardenManager>().Single();
			// The placement rules are private instance methods reached by name. A rename or
			// signature change fails only at run time: GetMethod returns null, or Invoke throws.
			Func<string, object[], object> call = (name, args) =>
				typeof(GardenManager).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(manager, args);
			Func<float, float, bool> area = (x, z) => (bool)call("AbleToSetArea", new object[] { new Vector3(x, 0, z) });
			Assert.Equal(new[] { true, true, true, true, false, false, false },
				new[] { (0f, 0f), (20f, 0f), (0f, -8f), (-20f, -10.5f), (-20f, -5f), (0f, -3f), (30f, 0f) }.Select(p => area(p.Item1, p.Item2)));

			var bench = Vo("go_5002111");      // 2 wide, 1 deep
			// The cells already taken by objects of the bench's own type.
			var used = new[] { new Vector3(3, 0, 2) }.ToList();
			Func<GardenObjectVO, Vector3, bool> able = (vo, at) => (bool)call("AbleToSet", new object[] { vo, used, at });
			Assert.False(able(bench, new Vector3(2.5f, 0, 2)));      // covers (2,2) and (3,2)
			Assert.True(able(bench, new Vector3(2.5f, 0, 3)));
			Assert.False(able(bench, new Vector3(16.5f, 0, 12)));    // (17,12) is outside
			bench.inversed = true;
			Assert.True(able(bench, new Vector3(2, 0, 2.5f)));       // now (2,2) and (2,3)
			Assert.False(able(bench, new Vector3(3, 0, 2.5f)));

			// the lantern (an object) stands at (2,0,2): an object is moved beside it, a carpet may lie under it
			Assert.Equal(new Vector3(1, 0, 3), call("GetAbleToSetPos", new object[] { Vo("go_5001111"), new Vector3(2, 0, 2) }));
			Assert.Equal(new Vector3(2, 0, 2), call("GetAbleToSetPos", new object[] { Vo("go_1001101"), new Vector3(2, 0, 2) }));
		}

		// the garden unit that carries AP (its mark shown; which one is random)
		static GardenUnit ApUnit()
		{
			// Single fails the test unless exactly one unit shows the mark.
			return Live<GardenUnit>().Single(u => TestGame.Field<GameObject>(u, "_apMark").activeSelf);
		}

		static string JobName(GardenUnit unit) { return TestGame.Field<UnitVO>(unit, "_unitVO").job_name; }

		// a day of the card with its stamp set (a day the code leaves alone has no stamp object)
		static bool Stamped(GameObject day)
		{
			// The search includes inactive children, so a stamp that exists but is switched off is
			// found and counted as not stamped.
			return day.GetComponentsInChildren<Transform>(true).Any(t => t.name == "Stamp" && t.gameObject.activeSelf);
		}

		static GardenObjectVO Vo(string imageName)
		{
			// Every test VO has the same code, so the different results for the bench, the lantern
			// and the carpet come only from image_name.
			return new GardenObjectVO(new ItemMasterVO { code = 799, image_name = imageName });
		}

		// where a placed building came to rest (its drop tween done)
		static Vector3 Placed(GardenBuilding building)
		{
			// While the manager's isAnimation flag is set (read by its backing field's name), this
			// returns a point no placed building reaches. A RunUntil comparison therefore matches
			// only after the drop tween has ended, never at a point the tween passes through.
			return TestGame.Field<bool>(Live<GardenManager>().Single(), "<isAnimation>k__BackingField") ? Vector3.one * -99 : building.gb3d.transform.localPosition;
		}

		static T[] Live<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>(); }

		static string Shown<T>(TestGame game) where T : WindowBase
		{
			// TestGame.Live may return null before the window exists, so the wait keeps polling
			// instead of throwing.
			Assert.True(game.RunUntil(() => TestGame.Live<T>()?.mode == WindowBase.Mode.Opened), "no " + typeof(T).Name + " opened");
			return Labels(TestGame.Live<T>(), "MainText").Single();
		}

		static void Close<T>(TestGame game, string tap) where T : WindowBase
		{
			var window = TestGame.Live<T>();
			Assert.True(game.RunUntil(() => window.mode == WindowBase.Mode.Opened));
			game.Tap(tap);
			// Unity's overloaded == makes a destroyed object compare equal to null, so this waits
			// until the window is destroyed, not just hidden.
			Assert.True(game.RunUntil(() => window == null), typeof(T).Name + " did not close");
		}

		static string[] Labels(Component root, params string[] names)
		{
			// Inactive labels are included. First throws if a name is absent, which fails the test
			// at the missing label.
			return names.Select(n => root.GetComponentsInChildren<Text>(true).First(t => t.name == n).text).ToArray();
		}
	}
}
