using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.Sound;
using Jalriren.VO;
using Scenes.Shared;
using UnityEngine;
using Xunit;

namespace Jalriren.Tests
{
	public class AccountTests
	{
		// J04, J53, J72: a first start: terms, backup login, "create a new player", then the prologue (its bundles, effect,
		// input, sleep, goto); the name typed in the story's input creates the player, "(player)" becomes the name, then the
		// first solo battle is asked for.
		[Fact]
		public void AFirstStartCreatesThePlayerInThePrologue()
		{
			using var game = new TestGame();
			StartAsNewPlayer(game);
			var seen = new List<string>();
			// Stops once the first two lines are seen and the name input is active, so the next
			// assert shows that nothing is posted before a name is typed.
			Assert.True(TapStory(game, seen, () => seen.Count == 2 && TestGame.Field<GameObject>(TestGame.Live<StoryPlayer>(), "_inputGroup").activeSelf));
			Assert.Equal(new[] { "……ここは、どこだろう。", "目が覚めましたか？\nあなたの名前を教えてください。" }, seen);
			Assert.False(game.Requested("POST /api/players.json"));
			// The prologue's background bundle, bell effect and voice are fetched before the name
			// input.
			Assert.True(game.Requested("GET /battle_field_2d/bg_shrine") && game.Requested("GET /se/se_bell") && game.Requested("GET /story_voice/story_024"));

			// The text after "=" is what gets typed into the named field; the next assert finds it
			// in the player POST.
			game.Tap("StoryPlayer._inputField=Taro");
			game.Tap("StoryPlayer.DecideButton");
			Assert.True(TapStory(game, seen, () => game.Requested("POST /api/areas/1/enter")));
			// These lines come after the input, so "(player)" in them already reads as the typed
			// name.
			Assert.Equal(new[] { "Taroさん、ですね。よろしくお願いします。", "Taroさん、敵が来ます！" }, seen.Skip(2));
			Assert.Contains(game.requests, r => r.StartsWith("POST /api/players.json") && r.Contains("\"name\":\"Taro\""));
			Assert.True(game.Requested("GET /api/players/check_player_created") && game.Requested("GET /api/units"));
			Assert.Equal(TestGame.Uuid, LoginID.Instance.uuid);
			Assert.True(PlayerCreateSceneController.IsNewPlayer);
		}

		// J07: the debug build's login on the title (no saved uuid: only "create player" enabled): a user id typed, the
		// staging address set, the debug login, then the same loading as the uuid login, up to the Garden.
		[Fact]
		public void TheDebugLoginLogsInByUserIdOnTheStagingAddress()
		{
			using var game = new TestGame();
			game.BootToTitle();
			game.Tap("TapStartSceneController.OnClickDebugLogin");
			var debugLogin = TestGame.Live<Scenes.Development.DebugLogin>();
			Assert.True(TestGame.Field<UnityEngine.UI.Button>(debugLogin, "_createPlayerButton").interactable);
			Assert.False(TestGame.Field<UnityEngine.UI.Button>(debugLogin, "_uuidLoginButton").interactable);
			game.Tap("DebugLogin._inputField=1");
			game.Tap("DebugLogin.OnClickSetStagingAddr");
			game.Tap("DebugLogin.OnClickUserIdLogin");
			Assert.True(game.RunUntil(() => TestGame.Live<AssetBundleDownloadSceneController>() is var c && c != null
				&& TestGame.Field<int>(c, "_loadedCount") == TestGame.Field<int>(c, "_maxCount")));
			Assert.Contains(game.requests, r => r.StartsWith("POST /api/users/debug_login") && r.Contains("\"user_id\":\"1\""));
			Assert.Equal("https://api.staging.game.example", ServerConfig.Instance.apiHost);
			Assert.True(game.Requested("GET /api/inventories") && App.Instance.fayeProxyCreated);
			game.Tap("AssetBundleDownloadSceneController._tapScreen");
			Assert.True(game.RunUntil(() => SceneLoader.Instance.currentSceneName == "Garden"));
		}

		// the title tapped on a first start: terms agreed, "create a new player" in the backup-login window, confirmed
		static void StartAsNewPlayer(TestGame game)
		{
			game.BootToTitle();
			// Each tap is followed by a run whose condition never holds, so the next window can
			// open before the next tap; that run can only end at its limit.
			foreach (string tap in new[] { "TapStartSceneController.OnClick", "TermsWindow.OnClickAgreeButton", "BackupLoginWindow._loginButton" }) {
				game.Tap(tap);
				game.RunUntil(() => false, 1);
			}
			// The last tap must have reached the yes/no window that asks about a new player, or
			// the yes below would go nowhere.
			Assert.Contains("新しくプレイヤーを作成しますか", TestGame.Text("MainText"));
			game.Tap("YesNoWindow._yesButton");
		}

		static void CloseConfirmWindow(TestGame game)
		{
			// Taps only once the window reports Opened.
			Assert.True(game.RunUntil(() => TestGame.Live<ConfirmWindow>()?.mode == WindowBase.Mode.Opened));
			game.Tap("ConfirmWindow._closeButton");
		}

		// taps through the story, noting each line once it is fully shown, until done()
		static bool TapStory(TestGame game, List<string> seen, Func<bool> done)
		{
			return game.RunUntil(() => {
				var text = TestGame.Text("_serifText");
				// Only texts that are messages of the start story count, and each is noted once,
				// so seen keeps the order in which lines first appeared.
				if (text != null && !seen.Contains(text) && App.core.gameStartStoryVO.sceneVOs.Any(s => s.message == text)) seen.Add(text);
				// Taps only every 20th frame and never once done() holds, so no tap goes past the
				// state being waited for.
				if (Time.frameCount % 20 == 0 && !done() && TestGame.Live<StoryPlayer>() != null) game.Tap("StoryPlayer.OnPointerClick");
				return done();
			}, 60);
		}

		// J04: when the server never confirms the new player, the poll gives up: the device forgets its uuid and returns to the title.
		[Fact]
		public void APlayerNeverConfirmedSendsTheUserBackToTheTitle()
		{
			// check_player_created always answers false, so every poll fails.
			string dir = TestGame.Answers(("players/check_player_created.json", "{\"client_id\": \"c\", \"player_created\": false}"));
			using var game = new TestGame(dir);
			StartAsNewPlayer(game);
			// Waits for the prologue, then calls PlayerCreate directly rather than typing the
			// name.
			Assert.True(game.RunUntil(() => TestGame.Text("_serifText") != null));
			TestGame.Live<PlayerCreateSceneController>().PlayerCreate("Taro", () => { });
			Assert.True(game.RunUntil(() => TestGame.Text("TitleText") == "プレイヤー作成失敗", 40));
			// Exactly ten polls are made before the give-up message.
			Assert.Equal(10, game.requests.Count(r => r.StartsWith("GET /api/players/check_player_created")));
			// The device's uuid is emptied, so the next start counts as a first one again.
			Assert.Equal("", LoginID.Instance.uuid);
			CloseConfirmWindow(game);
			Assert.True(game.RunUntil(() => TestGame.Live<TapStartSceneController>() != null));
		}

		// J05: a registered device gets a transfer code and password after logging in.
		[Fact]
		public void ARegisteredDeviceIssuesATransferCode()
		{
			using var game = new TestGame();
			// A saved login makes the title treat this device as registered.
			game.SaveLogin();
			game.BootToTitle();
			game.Tap("TapStartSceneController.OnClickTransferButton");
			Assert.True(game.RunUntil(() => TestGame.Text("MainText")?.Contains("コード: A1B2C3D4\nパスワード: 7391") == true));
			Assert.True(game.Requested("POST /api/users/login"));
		}

		// J06: a new device enters a code and password; the server accepts; the device keeps the uuid it sent and logs in with it.
		[Fact]
		public void ANewDeviceTransfersWithACode()
		{
			using var game = new TestGame();
			game.BootToTitle();
			string sent = EnterTransferCode(game, "A1B2C3D4", "7391");
			Assert.True(game.RunUntil(() => TestGame.Text("MainText") == "機種変更が完了しました。"));
			// The first transfer attempt carries the code, the password and retry_flag false.
			Assert.Contains("\"code\":\"A1B2C3D4\",\"password\":\"7391\"", sent);
			Assert.Contains("\"retry_flag\":false", sent);
			string uuid = LoginID.Instance.uuid;
			// The uuid sent with the transfer is the one LoginID holds afterwards.
			Assert.Contains("\"uuid\":\"" + uuid + "\"", sent);
			CloseConfirmWindow(game);
			Assert.True(game.RunUntil(() => game.requests.Any(r => r.StartsWith("POST /api/users/login") && r.Contains(uuid))));
		}

		// J06: empty fields are refused by the server with its message; the device stays unregistered, and the next try sends
		// the same temporary uuid as a retry.
		[Fact]
		public void ARefusedTransferLeavesTheDeviceUnregistered()
		{
			const string refusal = "機種変更コードとパスワードを入力してください。";
			// Any transfer answer has head status 1 with the refusal text, whatever code is
			// entered.
			string dir = TestGame.Answers(("users/transfer.post.json", "{\"response\":{\"head\":{\"status\":1,\"message\":\"" + refusal + "\"},\"body\":{}}}"));
			using var game = new TestGame(dir);
			game.BootToTitle();
			string first = EnterTransferCode(game, "", "");
			Assert.True(game.RunUntil(() => TestGame.Text("MainText") == refusal));
			// A refused transfer leaves the uuid empty.
			Assert.Equal("", LoginID.Instance.uuid);
			CloseConfirmWindow(game);
			string second = EnterTransferCode(game, "A1B2C3D4", "");
			Assert.Contains("\"retry_flag\":true", second);
			// Compares the text between "uuid": and the next comma, so this relies on another
			// field following uuid in the body.
			Assert.Equal(first.Split("\"uuid\":")[1].Split(',')[0], second.Split("\"uuid\":")[1].Split(',')[0]);
		}

		static string EnterTransferCode(TestGame game, string code, string pass)
		{
			// Only requests made after this count is taken belong to this attempt; earlier
			// transfers are skipped.
			int before = game.requests.Count;
			game.Tap("TapStartSceneController.OnClickTransferButton");
			Assert.True(game.RunUntil(() => TestGame.Live<InputHangOverCodeWindow>()?.mode == WindowBase.Mode.Opened));
			game.Tap("InputHangOverCodeWindow.codeInputField=" + code);
			game.Tap("InputHangOverCodeWindow.passInputField=" + pass);
			game.Tap("InputHangOverCodeWindow._yesButton");
			Assert.True(game.RunUntil(() => game.requests.Skip(before).Any(r => r.StartsWith("POST /api/users/transfer"))));
			return game.requests.Skip(before).Last(r => r.StartsWith("POST /api/users/transfer"));
		}

		// J01, J09: at a first start, declining the terms, saying no to a new player, or the user cancelling the Facebook or
		// Twitter login (the code logs it) leave the user at the title without a word to the server.
		[Fact]
		public void DecliningOrCancellingStaysAtTheTitle()
		{
			using var game = new TestGame();
			game.BootToTitle();
			game.Tap("TapStartSceneController.OnClick");
			Assert.True(game.RunUntil(() => TestGame.Live<TermsWindow>()?.mode == WindowBase.Mode.Opened));
			// Declining the terms must not open the backup-login window.
			game.Tap("TermsWindow.OnClickDisagreeButton");
			game.RunUntil(() => false, 1);
			Assert.Null(TestGame.Live<BackupLoginWindow>());
			// Three ways out: the plain login answered no, and the Facebook and Twitter logins,
			// which end as cancelled here (the log lines below).
			foreach (string button in new[] { "_loginButton", "_facebookLoginButton", "_TwitterLoginButton" }) {
				game.Tap("TapStartSceneController.OnClick");
				Assert.True(game.RunUntil(() => TestGame.Live<TermsWindow>() != null));
				game.Tap("TermsWindow.OnClickAgreeButton");
				Assert.True(game.RunUntil(() => TestGame.Live<BackupLoginWindow>() != null));
				game.Tap("BackupLoginWindow." + button);
				if (button == "_loginButton") {
					Assert.True(game.RunUntil(() => TestGame.Live<YesNoWindow>()?.mode == WindowBase.Mode.Opened));
					game.Tap("YesNoWindow._noButton");
				}
				game.RunUntil(() => false, 1);
			}
			Assert.Contains("Facebook Login error", game.log);
			Assert.Contains("Twitter Login Failure: code=1 msg=User cancelled the login.", game.log);
			// Not one request for the whole test, across all the declines and cancels.
			Assert.Empty(game.requests);
			Assert.NotNull(TestGame.Live<TapStartSceneController>());
			Assert.Equal("", LoginID.Instance.uuid);
		}

		// J08, J72: the asset download step loads the download voices of the voice masters and every BGM from the asset host.
		[Fact]
		public void TheAssetDownloadLoadsVoicesAndBgm()
		{
			using var game = new TestGame();
			game.BootToHome();
			Assert.True(game.Requested("GET /system_voice/v_download_1"));
			// The name is the message on failure, so a missing BGM is named.
			Assert.All(BGMName.names, name => Assert.True(game.Requested("GET /bgm/" + name), name));
		}

		// J08, J58: the bundles downloaded at the first login are kept on the device: the next login goes from the title to the
		// Garden without the download step and without asking for them; after the title's cache clear it downloads again.
		[Fact]
		public void DownloadedBundlesAreKeptUntilTheCacheClear()
		{
			string device;
			using (var first = new TestGame()) {
				first.BootToHome();
				// The folder is kept so the second and third games start on the same device data.
				device = Application.persistentDataPath;
			}
			using (var second = new TestGame(device: device)) {
				second.BootToTitle();
				second.Tap("TapStartSceneController.OnClick");
				bool downloadShown = false;
				// downloadShown is updated on every frame until the Garden is reached, so a
				// download scene shown at any point is caught.
				Assert.True(second.RunUntil(() => (downloadShown |= TestGame.Live<AssetBundleDownloadSceneController>() != null) | SceneLoader.Instance.currentSceneName == "Garden"));
				Assert.False(downloadShown);
				Assert.DoesNotContain(second.requests, r => r.StartsWith("GET /bgm/") || r.StartsWith("GET /system_voice/v_download_1"));
			}
			using var third = new TestGame(device: device);
			third.BootToTitle();
			third.Tap("TapStartSceneController.OnClickCacheClearButton");
			Assert.True(third.RunUntil(() => TestGame.Live<CacheClearWindow>()?.mode == WindowBase.Mode.Opened));
			third.Tap("CacheClearWindow.OnClickYesButton");
			CloseConfirmWindow(third);
			third.Tap("TapStartSceneController.OnClick");
			// After the cache clear the download scene comes back and the BGM is fetched again.
			Assert.True(third.RunUntil(() => TestGame.Live<AssetBundleDownloadSceneController>() != null && third.Requested("GET /bgm/home")));
		}

		// J72: an asset host that does not answer: the prologue's bundles are tried three times, then the download error.
		[Fact]
		public void AnUnreachableAssetHostEndsInTheDownloadError()
		{
			// Only the asset host changes: the API host still answers, so the failure is in the
			// download alone.
			string dir = TestGame.Answers(("access_points.json", "{\"status\": 0, \"api_host\": \"https://api.game.example\", \"asset_host\": \"http://127.0.0.1:9\"}"));
			using var game = new TestGame(dir);
			StartAsNewPlayer(game);
			Assert.True(game.RunUntil(() => TestGame.Text("MainText")?.StartsWith("規定回数以上のダウンロードエラー") == true));
			// No story line shows: the prologue never starts without its bundles.
			Assert.Null(TestGame.Text("_serifText"));
		}

		// J54: a player who has not seen the gacha tutorial opens the gacha menu: the tutorial's story step plays with the
		// player's name, its gifts are added, and the highlight step looks for its modal.
		[Fact]
		public void TheGachaMenuPlaysItsTutorialOnce()
		{
			string players = File.ReadAllText(Path.Combine(GameServer.GameServerStandIn.DefaultDataDir(), "api", "players.json"));
			// Flips tutorial 107 to unseen; Replace finds nothing, and the test then starts with
			// the tutorial seen, if the data file does not hold exactly "\"107\": true".
			using var game = new TestGame(TestGame.Answers(("players.json", players.Replace("\"107\": true", "\"107\": false"))));
			game.BootToHome();
			int point = App.core.playerVO.point, money = App.core.playerVO.money;
			game.Tap("MainOverlayController.OnClickGachaMenuButton");
			Assert.True(game.RunUntil(() => TestGame.Text("_serifText") == "Testerさん、ここでは式姫を召喚できます。"));
			Assert.True(App.core.playerVO.IsUnlockTutorial(107));
			// The tutorial's gifts: 5 point and 1000 money.
			Assert.Equal((point + 5, money + 1000), (App.core.playerVO.point, App.core.playerVO.money));
			Assert.True(game.RunUntil(() => {
				if (Time.frameCount % 20 == 0 && TestGame.Live<StoryPlayer>() != null) game.Tap("StoryPlayer.OnPointerClick");
				// The test ends when the highlight step logs that its modal is missing.
				return game.log.Contains("Modal[TutorialModal] is not found");
			}));
		}

		// The story commands: the first line "/command options" is taken off the message; a case's lines become its options.
		[Theory]
		[InlineData("/effect white_in", "effect", "white_in", "")]
		[InlineData("/sleep 500\n待て", "sleep", "500", "待て")]
		[InlineData("/goto battle", "goto", "battle", "")]
		[InlineData("/case\na:はい\nb:いいえ", "case", "a:はい,b:いいえ", "")]
		[InlineData("ただの台詞 /goto x", null, "", "ただの台詞 /goto x")]
		public void StoryCommandsAreTakenFromTheMessage(string message, string command, string options, string rest)
		{
			var scene = new SceneVO { message = message };
			scene.ExtractCommand();
			Assert.Equal(command, scene.command);
			Assert.Equal(options, string.Join(",", scene.command_option));
			Assert.Equal(rest, scene.message);
			// goto_label is set only for a goto.
			Assert.Equal(command == "goto" ? "battle" : null, scene.goto_label);
		}

		// "(player)" in a story: replaced by the player's name when it is known (name and message), else kept for the input step.
		[Fact]
		public void ThePlayerNameReplacesItsMark()
		{
			// A new AppCore, so the player's name is not known until it is set below.
			App.core = new AppCore();
			var scene = new SceneVO { name = "(player)", message = "(player)さん" };
			scene.ReplacePlayerName();
			Assert.Equal("(player)さん", scene.message);
			var story = new StoryVO { sceneVOs = { scene } };
			// Changes the message only: the name field stays "(player)".
			story.ReplaceWordAll("player", "Taro");
			Assert.Equal(("(player)", "Taroさん"), (scene.name, scene.message));
			App.core.playerVO.name = "Hana";
			scene = new SceneVO { name = "(player)", message = "ようこそ(player)、(player)！" };
			scene.ReplacePlayerName();
			// Every "(player)" is replaced, in both the name and the message.
			Assert.Equal(("Hana", "ようこそHana、Hana！"), (scene.name, scene.message));
		}

		// Asset bundles are loaded in groups of four.
		[Fact]
		public void AssetNamesAreLoadedInGroupsOfFour()
		{
			var names = Enumerable.Range(1, 9).Select(i => "a" + i).ToList();
			// Nine names give 4, 4 and 1; the order is kept, and an empty list gives no groups.
			Assert.Equal(new[] { 4, 4, 1 }, AssetDownloader.DivideAssetNameList(names).Select(g => g.Count));
			Assert.Equal(names, AssetDownloader.DivideAssetNameList(names).SelectMany(g => g));
			Assert.Empty(AssetDownloader.DivideAssetNameList(new List<string>()));
		}
	}
}
