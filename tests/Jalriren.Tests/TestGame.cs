// The game for a test, started the way the start (start/Start.cs) starts it: the game-server stand-in in-process on a
// free port (a test's own data folder searched first), the Faye server by node on a free port, a fresh data folder.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Runtime.CompilerServices;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Jalriren.GameServer;
using Jalriren.SceneController;
using Jalriren.Start;
using Jalriren.VO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Jalriren.Tests
{
	public sealed class TestGame : IDisposable
	{
		// the player's uuid in stubs/GameServer/data/api/users/login.json
		public const string Uuid = "00000000-0000-4000-8000-000000000001";
		public readonly GameServerStandIn server = new GameServerStandIn();
		public readonly List<string> log = new List<string>();
		readonly Process faye;

		// 'device': the data folder of an earlier game (the same device started again), else a fresh one
		public TestGame(string dataDir = null, string device = null)
		{
			// A new GUID folder per game keeps anything saved by an earlier test out of this one;
			// passing an earlier game's folder as 'device' keeps what that game saved.
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", device ?? Path.Combine(Path.GetTempPath(), "jalriren-test-" + Guid.NewGuid()));
			EngineHost.Reset();
			EngineHost.FrameSeconds = 1.0 / 240;
			// Statics are cleared before the servers start and before anything boots, so the game
			// starts with none of the state a previous test left behind.
			FreshProcess();
			// Dispose removes this handler; otherwise handlers from earlier games would keep
			// adding to their own lists.
			Application.logMessageReceivedThreaded += OnLog;
			if (dataDir != null) server.dataDirs.Add(dataDir);
			int fayePort = FreePort();
			server.settings["FAYE_URL"] = "http://127.0.0.1:" + fayePort + "/faye";
			server.Start(FreePort());
			faye = GameStart.StartFayeServer(RepoRoot(), fayePort);
			GameStart.PointAtLocalServers(server.port);
		}

		// A login saved on this device by an earlier login (LoginID in PlayerPrefs).
		public void SaveLogin()
		{
			var loginID = SavableSingleton<LoginID>.Instance;
			loginID.uuid = Uuid;
			loginID.Save();
		}

		// The first scene, then the title (J01).
		public void BootToTitle()
		{
			GameStart.Boot();
			Assert.True(RunUntil(() => Text("clientVersion") != null), "the title did not start");
		}

		// A saved login, a tap on the title, the asset download step tapped through, the Garden entered (J02, J03, J10).
		public void BootToHome()
		{
			SaveLogin();
			BootToTitle();
			Tap("TapStartSceneController.OnClick");
			Assert.True(RunUntil(() => Live<AssetBundleDownloadSceneController>() is var c && c != null
				&& Field<int>(c, "_loadedCount") == Field<int>(c, "_maxCount")), "the asset download step did not finish");
			Tap("AssetBundleDownloadSceneController._tapScreen");
			// entered: the loader has made it the current scene (its root faded out) and its enter transition faded it in
			Assert.True(RunUntil(() => SceneLoader.Instance.currentSceneName == "Garden" && Live<GardenSceneController>().rootCanvasGroup.alpha >= 1),
				"the Garden was not entered");
		}

		// a game booted to the Garden, with a test's own answers searched first
		public static TestGame Home(string dataDir = null)
		{
			var game = new TestGame(dataDir);
			game.BootToHome();
			return game;
		}

		public void Tap(string classDotMember) { GameStart.Tap(classDotMember); }

		// A message the game's server would publish, sent from a second client on the local Faye server.
		public void Publish(string channel, string json)
		{
			var data = LitJson.JsonMapper.ToObject(json);
			var message = new Faye.Message();
			foreach (string key in data.Keys) message[key] = data[key];
			var other = new Faye.Client(server.settings["FAYE_URL"], null);
			bool done = false, failed = false;
			other.Publish(channel, message).Done(_ => done = true).Catch(_ => failed = true);
			// The second client gets no messages unless HandleMessage is pumped every frame. If
			// neither flag is set within 10 seconds, 'done' stays false and the assert fails.
			RunUntil(() => { other.HandleMessage(); return done || failed; }, 10);
			other.Disconnect();
			Assert.True(done, "publish on " + channel);
		}

		// Runs frames until done() or the time is up (the game's waits are real time).
		public bool RunUntil(Func<bool> done, double seconds = 60)
		{
			// The time limit is a real-time Stopwatch, not a frame count. 'done' is checked before
			// the first step, so a condition that is already true returns at once with no frame
			// run. RunUntil(() => false, 1) runs frames for about a second and returns false, and
			// the tests use it as a plain wait.
			var clock = Stopwatch.StartNew();
			while (!done()) {
				if (clock.Elapsed.TotalSeconds > seconds) return false;
				EngineHost.Step();
			}
			return true;
		}

		// whether 'then' was requested after the newest 'first'
		public static bool Sent(TestGame game, string first, string then)
		{
			lock (game.server.requests) {
				// Matching is by prefix. Example: with requests [A, B, A], Sent(game, "A", "B") is
				// false, because nothing follows the newest A.
				int i = game.server.requests.FindLastIndex(r => r.StartsWith(first));
				return i >= 0 && game.server.requests.Skip(i + 1).Any(r => r.StartsWith(then));
			}
		}

		// a data file of the game-server stand-in, to change for a test's own answers
		public static JsonNode Json(string file)
		{
			return JsonNode.Parse(File.ReadAllText(Path.Combine(GameServerStandIn.DefaultDataDir(), "api", file)));
		}

		// the body of the newest request "METHOD /path"
		public static JsonNode Body(TestGame game, string request)
		{
			lock (game.server.requests) {
				// Each entry is "METHOD /path body", so the path must match exactly up to the
				// space. Last throws when no such request was made.
				string r = game.server.requests.Last(x => x.StartsWith(request + " "));
				return JsonNode.Parse(r.Substring(request.Length + 1));
			}
		}

		// a data folder of a test's own answers (searched before the stand-in's): each file under api/, a JsonNode or JSON text
		public static string Answers(params (string file, object json)[] files)
		{
			string dir = Path.Combine(Path.GetTempPath(), "jalriren-answers-" + Guid.NewGuid());
			Directory.CreateDirectory(dir);
			// A JsonNode's ToString gives its JSON text, and a string passes through as it is.
			foreach (var f in files) Write(dir, f.file, f.json.ToString());
			return dir;
		}

		public static void Write(string dir, string file, string json)
		{
			string path = Path.Combine(dir, "api", file);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, json);
		}

		public static T Live<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault(); }

		// The text of the shown label of that name (null when none shows text).
		public static string Text(string name)
		{
			// A label whose text is empty counts as not shown.
			return UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().LastOrDefault(t => t.name == name && !string.IsNullOrEmpty(t.text))?.text;
		}

		public static T Field<T>(object target, string name)
		{
			// Only fields found on the runtime type are seen here. A private field declared on a
			// base class gives null, and GetValue then throws.
			return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
		}

		// what the game has requested so far (a copy: the stand-in's thread adds to the list)
		public List<string> requests { get { lock (server.requests) return server.requests.ToList(); } }

		public bool Requested(string methodAndPath)
		{
			lock (server.requests) return server.requests.Any(r => r.StartsWith(methodAndPath));
		}

		public void Dispose()
		{
			// The game's own Faye connection is closed before the Faye server is killed.
			// WaitForExit makes sure the process is gone before the next game starts.
			App.proxy.fayeProxy.Disconnect();
			Application.logMessageReceivedThreaded -= OnLog;
			faye.Kill();
			faye.WaitForExit();
			server.Dispose();
			EngineHost.Reset();
		}

		/// <summary>
		/// The lock is needed because this handler is registered on the threaded log event.
		/// </summary>
		void OnLog(string message, string stackTrace, LogType type) { lock (log) log.Add(message); }

		// The statics a new process would start without: the game's state, the server settings, the loaded battle assets and
		// asset bundles, the screen stack, the saved singletons.
		static void FreshProcess()
		{
			App.core = new AppCore();
			MasterVO.Instance = null;
			AssetBundleManager.ResetAssetBundleLoader();
			((System.Collections.IDictionary)typeof(AssetBundleManager).GetField("_loadedAssetBundles", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
			typeof(AssetBundleManager).GetProperty("AssetBundleManifest").SetValue(null, null);
			foreach (var type in new[] { typeof(ServerConfig), typeof(AppLoader), typeof(AppProxy), typeof(Jalriren.Battle.BattleAssets) })
				type.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			typeof(ScreenManager).GetField("_screenStack", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new List<ScreenBase>());
			typeof(ScreenManager).GetField("_currentScreen", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			// Every type whose direct base is SavableSingleton<T> is matched. A generic type's
			// static field exists once per closed type, so each type's own _instance is reset.
			// Types that derive from such a type only indirectly are not matched.
			foreach (var type in typeof(App).Assembly.GetTypes().Where(t => t.BaseType != null && t.BaseType.IsGenericType
				&& t.BaseType.GetGenericTypeDefinition() == typeof(SavableSingleton<>)))
				type.BaseType.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		}

		// the repository this file was compiled from (the build's output may lie outside it)
		static string RepoRoot([CallerFilePath] string here = null)
		{
			// Three levels up from this file: tests/Jalriren.Tests/TestGame.cs gives the
			// repository root.
			return Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(here)));
		}

		static int FreePort()
		{
			// Port 0 lets the system choose a free port. The listener is stopped before the port
			// is used, so the port is only free at the moment it is picked.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}
	}

	// the game's server's side of a battle: the client's commands heard on the battle's command channel
	public sealed class ServerSide : IDisposable
	{
		public readonly List<string> commands = new List<string>();
		readonly Faye.Client client;
		readonly TestGame game;
		public ServerSide(TestGame game, string commandChannel)
		{
			this.game = game;
			client = new Faye.Client(game.server.settings["FAYE_URL"], null);
			bool subscribed = false;
			client.Subscribe(commandChannel, json => { lock (commands) commands.Add((string)json["data"]["command_type"]); }, () => subscribed = true);
			// Commands published before the subscription is confirmed would not be heard, so this
			// waits for the confirmation first.
			Assert.True(Until(() => subscribed));
		}
		/// <summary>
		/// The client's messages are handled only while this pumps it, once per frame.
		/// </summary>
		public bool Until(Func<bool> done) { return game.RunUntil(() => { client.HandleMessage(); return done(); }); }
		public bool Sent(string command) { lock (commands) return commands.Contains(command); }
		public void Dispose() { client.Disconnect(); }
	}
}
