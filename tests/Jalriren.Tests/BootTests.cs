using System;
using System.IO;
using System.Linq;
using Jalriren.Core;
using Jalriren.GameServer;
using Jalriren.SceneController;
using LitJson;
using Scenes.Shared;
using Xunit;

namespace Jalriren.Tests
{
	public class BootTests
	{
		// J01: the title shows the version; a first start asks for the terms before anything reaches the server.
		[Fact]
		public void BootsToTheTitleAndAFirstStartAsksForTheTerms()
		{
			using var game = new TestGame();
			game.BootToTitle();
			Assert.NotNull(TestGame.Live<TapStartSceneController>());
			// The version text is shown on the title before any tap.
			Assert.Equal("ver 1.0(1)", TestGame.Text("clientVersion"));

			game.Tap("TapStartSceneController.OnClick");
			Assert.True(game.RunUntil(() => TestGame.Live<TermsWindow>() != null));
			game.Tap("TermsWindow.OnClickAgreeButton");
			Assert.True(game.RunUntil(() => TestGame.Live<BackupLoginWindow>() != null));
			// Nothing reaches the server until the terms are agreed and a login chosen.
			Assert.Empty(game.requests);
		}

		// J02, J03, J10: a saved login goes through the access point and the login to the Garden, with the stand-in's data.
		[Fact]
		public void LogsInToHome()
		{
			using var game = new TestGame();
			game.BootToHome();
			var core = App.core;
			JsonData player = Data("players.json"), units = Data("units.json");
			Assert.Equal((string)player["name"], core.playerVO.name);
			Assert.Equal((int)player["rank"], core.playerVO.rank);
			Assert.Equal(Enumerable.Range(0, units.Count).Select(i => (int)units[i]["id"]), core.unitVOs.Select(u => u.id));
			Assert.Equal(Data("inventories.json").Count, core.items.Count);
			Assert.All(core.items, i => Assert.NotNull(i.master.name));
			// The player's own unit has no shikihime master, so "" stands in for it to pass the
			// null check.
			Assert.All(core.partyVOs[0].unitVOs, u => Assert.NotNull(u.player_unit_flg ? "" : u.shikihime_master.name));
			Assert.Equal(game.server.settings["FAYE_URL"], ServerConfig.Instance.fayeUrl);
			Assert.Equal("stand-in-token", ServerConfig.Instance.authenticityToken);
			Assert.Equal("https://api.game.example", ServerConfig.Instance.apiHost);
			Assert.Contains("Faye: CONNECTION:UP", game.log);
			Assert.Equal(core.playerVO.rank.ToString(), TestGame.Text("_rankText"));
			Assert.True(game.Requested("GET /api/gardens") && game.Requested("GET /api/players/login_bonus"));
		}

		static JsonData Data(string file)
		{
			return JsonMapper.ToObject(File.ReadAllText(Path.Combine(GameServerStandIn.DefaultDataDir(), "api", file)));
		}

		// J02: maintenance (501) and a client too old (500) stop at the title with the server's message; no login is made.
		[Theory]
		[InlineData(501, "Under maintenance until 15:00.")]
		[InlineData(500, "Please update the app.")]
		public void TheAccessPointCanStopTheLogin(int status, string message)
		{
			// The access point answers with the status under test and no hosts.
			using var game = new TestGame(TestGame.Answers(("access_points.json", "{\"status\": " + status + ", \"message\": \"" + message + "\"}")));
			game.SaveLogin();
			game.BootToTitle();
			game.Tap("TapStartSceneController.OnClick");
			Assert.True(game.RunUntil(() => TestGame.Live<ConfirmWindow>() != null && TestGame.Text("MainText") == message));
			// Runs on a little after the message so a late login would still be seen.
			game.RunUntil(() => false, 2);
			Assert.True(game.Requested("GET /api/access_points"));
			Assert.False(game.Requested("POST /api/users/login"));
			Assert.NotNull(TestGame.Live<TapStartSceneController>());
		}
	}
}
