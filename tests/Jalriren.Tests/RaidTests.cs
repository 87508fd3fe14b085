using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Jalriren.Battle.UI;
using Jalriren.Battle.Unit;
using Jalriren.Core;
using Jalriren.Proxy;
using Jalriren.Proxy.Faye;
using Jalriren.SceneController;
using Jalriren.VO;
using LitJson;
using Scenes.Matching;
using UnityEngine;
using Xunit;

namespace Jalriren.Tests
{
	// J25-J27, J50-J52, J69: raid menu, rooms, stamps, chat and the realtime client. What the game's server would publish
	// on Faye is published by the test itself on the local Faye server, from a second client.
	public class RaidTests
	{
		// J69: the player channel opened at login; each command the server publishes on it changes App.core.
		[Fact]
		public void PlayerChannelCommandsChangeTheCore()
		{
			using var game = new TestGame();
			game.BootToHome();
			var player = App.core.playerVO;
			Assert.Equal("/players/1", player.player_ch);

			game.Publish(player.player_ch, "{\"command\":\"update_region\",\"info\":{\"region_code\":1,\"current_area_code\":2,\"enterable_count\":1}}");
			Assert.True(game.RunUntil(() => player.charRegions.Single(r => r.region_code == 1).current_area_code == 2));
			game.Publish(player.player_ch, "{\"command\":\"update_key_ring\",\"info\":{\"id\":7,\"key_ring_code\":1,\"level\":1,\"passive_ability_codes\":[]}}");
			Assert.True(game.RunUntil(() => player.keyRings.Any(k => k.id == 7)));
			game.Publish(player.player_ch, "{\"command\":\"update_key_ring\",\"info\":{\"id\":7,\"key_ring_code\":1,\"level\":2,\"passive_ability_codes\":[]}}");
			Assert.True(game.RunUntil(() => player.keyRings.Single(k => k.id == 7).level == 2));
			game.Publish(player.player_ch, "{\"command\":\"destroy_key_ring\",\"info\":{\"id\":7}}");
			Assert.True(game.RunUntil(() => player.keyRings.All(k => k.id != 7)));
		}

		// J25: the raid menu lists today's boss with its tribe and AP; its reward screen merges the drops of the chosen difficulty.
		[Fact]
		public void RaidMenuShowsTodaysBossAndItsDrops()
		{
			using var game = new TestGame();
			game.BootToHome();
			OpenRaidMenu(game);
			Assert.Contains(game.requests, r => r.StartsWith("POST /api/matchings/open_possible_enemy_list") && r.Contains("\"drop_type\":0"));
			Assert.Equal("種族：鬼", TestGame.Text("_tribeText"));
			Assert.Equal("10", TestGame.Text("_requireAPText"));

			game.Tap("BossListModule.OnClickDecideButton");
			Assert.True(game.RunUntil(() => TestGame.Live<RaidBossRewardScreen>() != null));
			var reward = TestGame.Live<RaidBossRewardScreen>();
			// easy (group 1001): item 11 twice for the organizer (the higher ratio kept), item 701 for the participants
			var organizer = TestGame.Field<Transform>(reward, "_organizerDropListParent").GetComponentsInChildren<DropListItem>();
			var participant = TestGame.Field<Transform>(reward, "_participantDropListParent").GetComponentsInChildren<DropListItem>();
			Assert.Equal(new[] { "~8%" }, organizer.Select(d => TestGame.Field<UnityEngine.UI.Text>(d, "_itemRatio").text));
			Assert.Equal(new[] { "~1%" }, participant.Select(d => TestGame.Field<UnityEngine.UI.Text>(d, "_itemRatio").text));
		}

		// J25: a difficulty above the player's rank is locked with its rank; a boss that needs more AP than the player has says so.
		[Fact]
		public void NormalBossListLocksRanksAndChecksAP()
		{
			using var game = new TestGame();
			game.BootToHome();
			OpenRaidMenu(game);
			game.Tap("RaidMenuScreen.OnClickNormalBossList");
			Assert.True(game.RunUntil(() => TestGame.Text("_bossNameText") == "Great Oni"));
			Assert.Equal("RANK\n30で解放", TestGame.Text("_hardButtonText"));
			Assert.False(TestGame.Field<UnityEngine.UI.Button>(TestGame.Live<BossListModule>(), "_hardButton").interactable);

			game.Tap("BossListModule.OnClickDecideButton");
			Assert.True(game.RunUntil(() => Shows("募集に必要な行動力が足りません")));
			Assert.Null(TestGame.Live<RaidBossRewardScreen>());
		}

		// J26, J52: the host creates a room; players join, send stamps and leave through /matching/{id}; the host cancels.
		[Fact]
		public void HostCreatesARoomAndSeesItsMembers()
		{
			using var game = new TestGame();
			game.BootToHome();
			var room = OpenRoom(game);
			Assert.Contains(game.requests, r => r.StartsWith("POST /api/matchings.json") && r.Contains("\"code\":1") && r.Contains("\"party_index\":0") && r.Contains("\"difficulty\":1"));
			var matching = App.core.currentMatchingVO;
			Assert.Equal(21, matching.id);
			Assert.Equal("Gate Oni", TestGame.Text("_bossNameText"));

			game.Publish("/matching/21", Join(2, "Raider"));
			Assert.True(game.RunUntil(() => TestGame.Text("_playerNameText") == "Raider"));
			Assert.Equal(2, matching.member_count);
			Assert.Equal(123456789, PlayerID.Instance.playerID);   // the title's ID stays the player's own
			game.Publish("/matching/21", Join(3, "Veteran"));
			Assert.True(game.RunUntil(() => matching.raidPlayers.Count == 3));

			// J52: a stamp sent by a member shows its balloon; the player's own stamp goes to stamp.json
			game.Publish("/matching/21", "{\"command_type\":\"stamp\",\"player_id\":2,\"stamp_name\":\"stamp_hello\"}");
			Assert.True(game.RunUntil(() => TestGame.Live<StampBalloon>() != null));
			var stamps = TestGame.Live<StampModule>();
			stamps.OnClickOpenStampButton((int)StampModule.CATEGORY.MATCHING);
			var icons = TestGame.Field<Transform>(stamps, "_stampListParent");
			Assert.True(game.RunUntil(() => icons.GetComponentsInChildren<Scenes.Shared.StampIcon>().Length == 2));
			TestGame.Field<UnityEngine.UI.Button>(icons.GetComponentsInChildren<Scenes.Shared.StampIcon>()[1], "_button").onClick.Invoke();
			Assert.True(game.RunUntil(() => game.Requested("POST /api/matchings/stamp.json")));
			Assert.Contains(game.requests, r => r.StartsWith("POST /api/matchings/stamp.json") && r.Contains("\"stamp_name\":\"stamp_thanks\""));

			game.Publish("/matching/21", "{\"command_type\":\"leave\",\"player_id\":3}");
			Assert.True(game.RunUntil(() => matching.raidPlayers.Count == 2 && matching.member_count == 2));
			game.Publish("/matching/21", "{\"command_type\":\"kick\",\"player_id\":2}");
			Assert.True(game.RunUntil(() => matching.raidPlayers.Count == 1 && matching.member_count == 1));
			game.Publish("/matching/21", "{\"command_type\":\"ready\"}");
			Assert.True(game.RunUntil(() => matching.status.Value == MatchingVO.STATUS_READY));

			game.Tap("RecruitRoomScreen.OnClickCancelButton");
			Assert.True(game.RunUntil(() => Shows("募集を中断しました。")));
			Assert.True(game.Requested("POST /api/matchings/quit.json"));
			Assert.Null(App.core.currentMatchingVO);
		}

		// J26: when the room is closed (quit), the host's room ends with its message; a kick of the player marks it kicked.
		[Fact]
		public void RoomClosedOrPlayerKickedEndsTheRoom()
		{
			using var game = new TestGame();
			game.BootToHome();
			OpenRoom(game);
			var matching = App.core.currentMatchingVO;
			game.Publish("/matching/21", "{\"command_type\":\"kick\",\"player_id\":1}");
			Assert.True(game.RunUntil(() => matching.status.Value == MatchingVO.STATUS_KICKED));
			game.Publish("/matching/21", "{\"command_type\":\"quit\"}");
			Assert.True(game.RunUntil(() => Shows("募集が中断されました")));
			Assert.True(game.Requested("POST /api/matchings/quit.json"));
			Assert.Null(App.core.currentMatchingVO);
		}

		// J27: the room list shows the rooms open to the player's rank; /matching/list keeps it live; joining opens the room.
		[Fact]
		public void RoomListFollowsTheListChannelAndJoins()
		{
			using var game = new TestGame();
			game.BootToHome();
			OpenRaidMenu(game);
			game.Tap("RaidMenuScreen.OnClickRoomList");
			Assert.True(game.RunUntil(() => TestGame.Text("_ownerNameText") == "Raider"));
			var list = App.core.currentMatchingList;

			game.Publish("/matching/list", "{\"command_type\":\"update_member\",\"matching_id\":11,\"member_count\":4,\"published_time\":100.5}");
			Assert.True(game.RunUntil(() => list[0].member_count == 4 && TestGame.Text("_unableText") == "満員"));
			// an older update is ignored
			game.Publish("/matching/list", "{\"command_type\":\"update_member\",\"matching_id\":11,\"member_count\":1,\"published_time\":50}");
			game.Publish("/matching/list", "{\"command_type\":\"update_member\",\"matching_id\":11,\"member_count\":3,\"published_time\":101}");
			Assert.True(game.RunUntil(() => list[0].member_count == 3));
			// a new room above the player's rank is not listed; one within it is, and a deleted one goes
			game.Publish("/matching/list", Room(31, 40));
			game.Publish("/matching/list", Room(32, 1));
			Assert.True(game.RunUntil(() => list.Any(m => m.id == 32)));
			Assert.DoesNotContain(list, m => m.id == 31);
			game.Publish("/matching/list", "{\"command_type\":\"delete\",\"matching_id\":32}");
			Assert.True(game.RunUntil(() => list.All(m => m.id != 32) && TestGame.Text("_unableText") == "解散済み"));

			UnityEngine.Object.FindObjectsOfType<RoomListItem>().First(i => i.matchingVO != null && i.matchingVO.id == 11).OnClick();
			Assert.True(game.RunUntil(() => TestGame.Live<Scenes.WorldMap.PartyListItem>() != null));
			game.Tap("PartyListItem[0].OnClickThis");
			Assert.True(game.RunUntil(() => TestGame.Live<JoinRoomScreen>() != null && TestGame.Text("_playerNameText") != null));
			Assert.Contains(game.requests, r => r.StartsWith("POST /api/matchings/11/join.json") && r.Contains("\"party_index\":0"));
			Assert.Equal(11, App.core.currentMatchingVO.id);
			Assert.Equal(new[] { "Raider", "Tester" }, App.core.currentMatchingVO.raidPlayers.Select(p => p.playerVO.name));

			game.Tap("JoinRoomScreen.OnClickCancelButton");
			Assert.True(game.RunUntil(() => Shows("部屋を抜けました")));
			Assert.True(game.Requested("POST /api/matchings/cancel.json"));
			Assert.Null(App.core.currentMatchingVO);
		}

		// J28: the host starts the raid battle (enemy_pop.json) against the room's boss, sees another party's HP and MP, and retires
		// (surrender.json) to the Garden.
		[Fact]
		public void HostStartsTheRaidBattleAndRetires()
		{
			using var game = new TestGame();
			game.BootToHome();
			OpenRoom(game);
			using var serverSide = new ServerSide(game, "/battle/6001/command");
			game.Tap("RecruitRoomScreen.OnClickBattleStartButton");
			Assert.True(game.RunUntil(() => TestGame.Live<RaidBattleSceneController>() != null && App.core.currentBattleVO.enemy_unitVOs.Count == 1));
			Assert.Equal("Gate Oni", App.core.currentBattleVO.enemy_unitVOs[0].master.name);
			Assert.Contains(game.requests, r => r.StartsWith("POST /api/battles/enemy_pop.json") && r.Contains("\"code\":1") && r.Contains("\"member_num\":1"));
			var battle = App.core.currentBattleVO;
			Assert.Equal(6001, battle.id);
			Assert.Equal(BattleVO.BattleType.RAID, battle.battleType);
			Assert.Equal(1000, battle.battleResultVO.reward.money);
			Assert.True(TestGame.Field<UnityEngine.UI.Button>(TestGame.Live<RaidBattleSceneController>(), "_raidRetireButton").interactable);   // the owner may retire

			// the server answers the battle's sync_all; another party joins (others.json) and the server syncs its unit: its name,
			// rank, HP and MP show beside the player's own
			Assert.True(serverSide.Until(() => serverSide.Sent("sync_all")));
			game.Publish(App.core.playerVO.player_battle_ch, "{\"info_type\":\"sync_all\",\"info\":[]}");
			Assert.True(serverSide.Until(() => serverSide.Sent("start")));
			game.Publish("/battle/6001/info", "{\"info_type\":\"join\",\"info\":{\"player_id\":3,\"name\":\"Veteran\",\"party_index\":2,"
				+ "\"units\":[{\"unit_type\":1,\"battle_index\":93,\"real_hp\":900,\"real_mp\":120}]}}");
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<PlayerBattleUnit>().Any(u => u.unitVO.id == 93 && u.info != null)));
			game.Publish(App.core.playerVO.player_battle_ch, "{\"info_type\":\"sync_unit\",\"info\":{\"unit_type\":1,\"battle_index\":93,"
				+ "\"real_hp\":300,\"max_hp\":900,\"real_mp\":30,\"max_mp\":120}}");
			Assert.True(game.RunUntil(() => TestGame.Text("NameText") == "Veteran"));
			Assert.Equal("Rank40", TestGame.Text("RankText"));
			var gauges = TestGame.Field<GameObject>(TestGame.Live<OtherPartyHpMpManager>(), "_otherParty1GO");
			Assert.Equal(1 / 3f, gauges.FindDeep("HpGauge").FindDeep("Image").GetComponent<UnityEngine.UI.Image>().fillAmount, 3);
			Assert.Equal(0.25f, gauges.FindDeep("MpGauge").FindDeep("Image").GetComponent<UnityEngine.UI.Image>().fillAmount, 3);
			// a mutate_enemy list where the other party's fallen unit follows the boss: the boss takes its own HP and stays shown
			var boss = UnityEngine.Object.FindObjectsOfType<EnemyBattleUnit>().Single();
			game.Publish("/battle/6001/info", "{\"info_type\":\"mutate_enemy\",\"info\":[{\"unit_type\":2,\"battle_index\":1,\"pos\":1,"
				+ "\"real_hp\":5000,\"max_hp\":5000},{\"unit_type\":1,\"battle_index\":93,\"pos\":-1,\"real_hp\":0,\"max_hp\":900}]}");
			Assert.True(game.RunUntil(() => boss.enemyUnitVO.max_hp != 50000));
			Assert.Equal(5000, boss.enemyUnitVO.max_hp);
			Assert.True(boss.shaked.activeSelf);

			game.Tap("RaidBattleSceneController.OnClickRaidRetireMenu");
			game.Tap("RaidBattleSceneController.Surrender");
			Assert.True(game.RunUntil(() => game.Requested("POST /api/battles/surrender.json") && TestGame.Live<GardenSceneController>() != null));
			Assert.Null(App.core.currentRaidBattle);
		}

		// J27, J28: a member's room receives scene_load_info and loads the raid battle; once started it joins (match_join.json);
		// a party that joins on /battle/{id}/info is fetched with others.json.
		[Fact]
		public void MemberLoadsTheRaidBattleAndJoinsIt()
		{
			using var game = new TestGame();
			game.BootToHome();
			OpenRaidMenu(game);
			game.Tap("RaidMenuScreen.OnClickRoomList");
			Assert.True(game.RunUntil(() => TestGame.Live<RoomListItem>() != null));
			game.Tap("RoomListItem.OnClick");
			Assert.True(game.RunUntil(() => TestGame.Live<Scenes.WorldMap.PartyListItem>() != null));
			game.Tap("PartyListItem[0].OnClickThis");
			Assert.True(game.RunUntil(() => TestGame.Live<JoinRoomScreen>() != null && App.core.currentMatchingVO != null));
			game.RunUntil(() => false, 0.5);

			game.Publish("/matching/11", "{\"command_type\":\"scene_load_info\",\"info\":{\"mode\":0,\"raid_flag\":true,\"other_parties\":[],"
				+ "\"battle\":{\"id\":6002,\"owner_id\":2,\"mode\":0,\"status\":0,\"kind\":1,\"solo\":false,\"image_name\":\"field_1\",\"limit_time\":600000,\"enemy_group_codes\":[1001]}}}");
			Assert.True(game.RunUntil(() => TestGame.Live<RaidBattleSceneController>() != null));
			var battle = App.core.currentBattleVO;
			Assert.Equal(2, battle.owner_id);
			Assert.False(TestGame.Field<UnityEngine.UI.Button>(TestGame.Live<RaidBattleSceneController>(), "_raidRetireButton").interactable);
			game.RunUntil(() => false, 0.5);
			Assert.False(game.Requested("POST /api/battles/match_join.json"));

			game.Publish("/matching/11", "{\"command_type\":\"battle_started\"}");
			Assert.True(game.RunUntil(() => battle.battleResultVO.reward != null && battle.battleResultVO.reward.money == 600));
			Assert.True(game.Requested("POST /api/battles/match_join.json"));
			Assert.Equal(MatchingVO.STATUS_IN_BATTLE, App.core.currentMatchingVO.status.Value);
			Assert.True(game.RunUntil(() => App.core.currentRaidBattle.isBattleJoined));

			// another party joins: others.json adds it to the battle
			game.Publish("/battle/6002/info", "{\"info_type\":\"join\",\"info\":{\"player_id\":3,\"party_index\":3,\"units\":[]}}");
			Assert.True(game.RunUntil(() => battle.GetBattlePartyVO(3) != null));
			Assert.Contains(game.requests, r => r.StartsWith("POST /api/battles/others.json") && r.Contains("\"player_ids\":[3]"));
			Assert.Equal("Aoi", battle.GetBattlePartyVO(3).unitVOs.Single().name);
		}

		// J27: a room the server refuses to join (full) shows the server's message and leaves the player out of it.
		[Fact]
		public void ARefusedJoinShowsTheServersMessage()
		{
			using var game = new TestGame();
			game.server.dataDirs.Insert(0, TestGame.Answers(("matchings/11/join.post.json", "{\"response\":{\"head\":{\"status\":1,\"message\":\"この募集は満員です\"},\"body\":{}}}")));
			game.BootToHome();
			OpenRaidMenu(game);
			game.Tap("RaidMenuScreen.OnClickRoomList");
			Assert.True(game.RunUntil(() => TestGame.Live<RoomListItem>() != null));
			game.Tap("RoomListItem.OnClick");
			Assert.True(game.RunUntil(() => TestGame.Live<Scenes.WorldMap.PartyListItem>() != null));
			game.Tap("PartyListItem[0].OnClickThis");
			Assert.True(game.RunUntil(() => Shows("この募集は満員です")));
			Assert.Null(App.core.currentMatchingVO);
			Assert.Null(TestGame.Live<JoinRoomScreen>());
		}

		// J69: a command is published on Faye; when the Faye server is gone a publish fails and the game returns to the title.
		[Fact]
		public void PublishesCommandsAndAFailureReturnsToTheTitle()
		{
			using var game = new TestGame();
			game.BootToHome();
			OpenRoom(game);
			var listener = new Faye.Client(game.server.settings["FAYE_URL"], null);
			JsonData heard = null;
			bool subscribed = false;
			listener.Subscribe("/matching/21", m => heard = m["data"], () => subscribed = true);
			Assert.True(game.RunUntil(() => { listener.HandleMessage(); return subscribed; }));
			App.proxy.fayeProxy.BattleEntryChatCmd("hello");
			Assert.True(game.RunUntil(() => { listener.HandleMessage(); return heard != null; }));
			Assert.Equal("chat", (string)heard["command_type"]);
			Assert.Equal("Tester", (string)heard["name"]);
			listener.Disconnect();

			var faye = TestGame.Field<Process>(game, "faye");
			faye.Kill();
			faye.WaitForExit();
			App.proxy.fayeProxy.BattleEntryChatCmd("anyone?");
			Assert.True(game.RunUntil(() => Shows("サーバと切断")));
			Assert.True(game.RunUntil(() => TestGame.Live<ConfirmWindow>().mode == WindowBase.Mode.Opened));
			game.Tap("ConfirmWindow._closeButton");
			Assert.True(game.RunUntil(() => TestGame.Live<TapStartSceneController>() != null));
			Assert.Null(App.core.currentRaidBattle);
		}

		// J69: every new connection of the realtime client completes: 200 new clients in a row each deliver their message.
		[Fact]
		public void EveryNewClientConnectsAndDelivers()
		{
			using var game = new TestGame();
			using var server = new ServerSide(game, "/loop");
			for (int i = 0; i < 200; i++)
				game.Publish("/loop", "{\"command_type\":\"" + i + "\"}");
			Assert.True(server.Until(() => server.commands.Count == 200));
		}

		// J50: the chat window loads the messages, sends with messages.json and shows one received through the Faye proxy;
		// the overlay's chat button still says chat is unavailable.
		[Fact]
		public void WorldChatLoadsSendsAndReceives()
		{
			using var game = new TestGame();
			game.BootToHome();
			game.Tap("MainOverlayController.OnClickChatButton");
			Assert.True(game.RunUntil(() => Shows("現在チャット機能が使えません。\n詳しくはお知らせをご確認ください。")));

			// the overlay's chat window, as its prefab's buttons call it
			var chat = TestGame.Field<ChatWindow>(TestGame.Live<MainOverlayController>(), "_chatWindow");
			chat.Open();
			Assert.True(game.RunUntil(() => chat.opened && UnityEngine.Object.FindObjectsOfType<MessageListItem>().Length == 2));
			Assert.True(game.Requested("GET /api/messages.json"));
			TestGame.Field<UnityEngine.UI.InputField>(chat, "_input").text = "Ready when you are";
			chat.OnClickSendButton();
			Assert.True(game.RunUntil(() => game.Requested("POST /api/messages.json")));
			Assert.Contains(game.requests, r => r.StartsWith("POST /api/messages.json") && r.Contains("\"content\":\"Ready when you are\"") && r.Contains("\"kind\":1"));

			new ChatEventHandler(JsonMapper.ToObject("{\"data\":{\"id\":3,\"content\":\"On my way\",\"player_name\":\"Raider\",\"player_id\":2}}"), App.proxy.fayeProxy.onReceiveWorldChatMessage);
			Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<MessageListItem>().Length);
			Assert.Equal("On my way", App.core.messageVOList.Last().content);
		}

		// J51: the group-chat calls parse their answers into GroupChatVOs and members.
		[Fact]
		public void GroupChatCallsParseTheirAnswers()
		{
			using var game = new TestGame();
			game.BootToHome();
			var proxy = new GroupChatProxy();
			System.Collections.Generic.List<GroupChatVO> chats = null, joined = null;
			System.Collections.Generic.List<GroupChatMemberVO> members = null;
			proxy.Load(v => chats = v);
			proxy.Join(5, v => joined = v);
			proxy.Members(5, v => members = v);
			Assert.True(game.RunUntil(() => chats != null && joined != null && members != null));
			Assert.Equal(new[] { "Oni hunters", "Garden friends" }, chats.Select(c => c.name));
			Assert.Equal(4, joined.Single().members_count);
			Assert.Equal(GroupChatMemberVO.STATUS_APPLICATION, joined.Single().my_status);
			Assert.Equal(new[] { "Raider", "Tester" }, members.Select(m => m.playerVO.name));
			Assert.True(members[0].owner_flg && members[1].sub_leader_flg);
			Assert.Contains(game.requests, r => r.StartsWith("POST /api/group_chats/join.json") && r.Contains("\"group_chat_id\":5"));
			Assert.Contains(game.requests, r => r.StartsWith("GET /api/group_chats/members.json"));
		}

		static bool Shows(string text)
		{
			return UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Any(t => t.text == text);
		}

		static void OpenRaidMenu(TestGame game)
		{
			game.Tap("GardenSceneController.OnClickRaidButton");
			Assert.True(game.RunUntil(() => TestGame.Live<RaidMenuScreen>() != null && TestGame.Text("_bossNameText") == "Gate Oni"), "no raid menu");
		}

		// J26 up to the waiting room: today's boss, easy, its reward screen, the first party.
		static RecruitRoomScreen OpenRoom(TestGame game)
		{
			OpenRaidMenu(game);
			game.Tap("BossListModule.OnClickDecideButton");
			Assert.True(game.RunUntil(() => TestGame.Live<RaidBossRewardScreen>() != null));
			game.Tap("RaidBossRewardScreen.OnClickNextButton");
			Assert.True(game.RunUntil(() => TestGame.Live<Scenes.WorldMap.PartyListItem>() != null));
			game.Tap("PartyListItem[0].OnClickThis");
			Assert.True(game.RunUntil(() => TestGame.Live<RecruitRoomScreen>() != null && TestGame.Text("_restTimeText") != null), "no room");
			game.RunUntil(() => false, 0.5);   // the room's channel subscription reaches the Faye server
			return TestGame.Live<RecruitRoomScreen>();
		}

		static string Join(int id, string name)
		{
			return "{\"command_type\":\"join\",\"player\":{\"id\":" + id + ",\"name\":\"" + name + "\",\"rank\":8},\"units\":[{\"id\":9" + id + ",\"player_id\":" + id + ",\"name\":\"Aoi\",\"job_code\":201,\"job_level\":10}]}";
		}

		static string Room(int id, int requiredRank)
		{
			return "{\"command_type\":\"new\",\"id\":" + id + ",\"status\":1,\"owner_id\":9,\"owner_name\":\"Newcomer\",\"required_rank\":" + requiredRank
				+ ",\"matching_player_max\":4,\"left_sec\":300,\"member_count\":1,\"difficulty\":1,\"kind\":1,\"code\":1,\"enemy_unit_code\":1}";
		}
	}
}
