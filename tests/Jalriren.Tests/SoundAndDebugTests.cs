/*
 * Boots a TestGame to the title or home screen for each test, drives it with named taps and
 * RunUntil polling, and checks the sound players, debug screens, debug server calls and analytics
 * calls that result. State lives in shared places: the SoundManager singleton, PlayerPrefs, the
 * static AppsFlyer.Calls list and the request log of the game's server, which Sent reads under a
 * lock. Each test disposes its TestGame through a using declaration. The stalled-download test
 * also runs a raw TCP asset host on a background thread and shuts it down in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Jalriren.Core;
using Jalriren.Effect;
using Jalriren.GameServer;
using Jalriren.LocalDebug;
using Jalriren.Messaging;
using Jalriren.SceneController;
using Jalriren.Sound;
using Jalriren.Start;
using Jalriren.VO;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Jalriren.Tests
{
	// J70 sound engine, J60 sound test, J61 effect test, J62 enemy test, J63 log viewer, J64 FPS meter, J65 save clear,
	// J66 debug server calls, J75 analytics.
	public class SoundAndDebugTests
	{
		/// <summary>
		/// Reads the singleton on every access rather than caching it, so each test sees the
		/// SoundManager of its own TestGame.
		/// </summary>
		static SoundManager Sound { get { return SoundManager.Instance; } }
		/// <summary>
		/// This is the one AudioSource on the BGM player's object, so its clip and volume show
		/// whichever BGM is current.
		/// </summary>
		static AudioSource BgmSource { get { return Sound.bgmPlayer.GetComponent<AudioSource>(); } }

		// the JSON body that the game sent with that request
		static JsonData Sent(TestGame game, string methodAndPath)
		{
			// The list is read under a lock on itself, the same object the server side can lock,
			// so the search never runs over a list in the middle of a change.
			lock (game.server.requests) {
				// Takes the latest matching request, and throws if there is none. The trailing
				// space stops "GET /a" from also matching "GET /ab".
				string r = game.server.requests.Last(x => x.StartsWith(methodAndPath + " "));
				// The body follows the prefix and one space. For "POST /x {\"a\":1}" with prefix
				// "POST /x", it skips 8 characters and parses {"a":1}.
				return JsonMapper.ToObject(r.Substring(methodAndPath.Length + 1));
			}
		}

		/// <summary>
		/// Windows open over several frames, so each step waits until its window is live before
		/// tapping into it.
		/// </summary>
		static void OpenFromOther(TestGame game)
		{
			game.Tap("GardenSceneController.OnClickOtherButton");
			Assert.True(game.RunUntil(() => TestGame.Live<OtherWindow>() != null));
			game.Tap("OtherWindow.OnClickSoundButton");
			Assert.True(game.RunUntil(() => TestGame.Live<SoundWindow>() != null));
		}

		// J70: the Garden's bgmName ("home") is loaded from its bundle and plays on the BGM player's AudioSource.
		[Fact]
		public void TheHomePlaysTheBgmItsSceneNames()
		{
			using var game = new TestGame();
			game.BootToHome();
			// The BGM loads from its bundle asynchronously, so the name is polled instead of read
			// at once.
			Assert.True(game.RunUntil(() => Sound.bgmPlayer.playingBGMName == "home"));
			Assert.True(game.Requested("GET /bgm/home"));
			Assert.Equal("home", BgmSource.clip.name);
			Assert.Equal(1f, BgmSource.volume);
		}

		// J70, J56: the sound window's slider and mute toggle change Settings; the players apply them to what sounds.
		[Fact]
		public void VolumesAndMutesComeFromTheSettings()
		{
			using var game = new TestGame();
			game.BootToHome();
			OpenFromOther(game);
			var window = TestGame.Live<SoundWindow>();
			TestGame.Field<Slider>(window, "_bgmVolumeSlider").value = 0.5f;
			// Setting the slider value alone is not enough here, so the test invokes the handler
			// that copies it into Settings.
			game.Tap("SoundWindow.OnChangedBGMVolume");
			Assert.True(game.RunUntil(() => BgmSource.volume == 0.5f));
			// The toggle's sense is inverted: turning it off sets isMuteBGM to true, which
			// silences the source.
			TestGame.Field<Toggle>(window, "_bgmMuteToggle").isOn = false;
			Assert.True(game.RunUntil(() => BgmSource.volume == 0f));
			Assert.True(SavableSingleton<Settings>.Instance.volumes.isMuteBGM);
			// Settings are saved as JSON in PlayerPrefs under "Settings", so the mute flag
			// survives a restart.
			Assert.Contains("\"isMuteBGM\":true", PlayerPrefs.GetString("Settings"));

			var volumes = SavableSingleton<Settings>.Instance.volumes;
			Sound.LoadSE(SEName.critical);
			Assert.True(game.RunUntil(() => Sound.sePlayer.IsLoaded(SEName.critical)));
			var se = Sound.sePlayer.Play(SEName.critical);
			// No frames run between these changes and the checks, so the played SE's volume
			// follows Settings straight away.
			volumes.se = 0.25f;
			Assert.Equal(0.25f, se.volume);
			volumes.isMuteSE = true;
			Assert.Equal(0f, se.volume);
		}

		// J70: a fade takes its duration, the volume rising (or falling) on the way; a finished fade-out stops the sound.
		[Fact]
		public void FadesTakeTheirTimeAndAFadeOutStops()
		{
			using var game = new TestGame();
			game.BootToHome();
			Assert.True(game.RunUntil(() => Sound.bgmPlayer.playingBGMName == "home"));
			// A wall clock is used because fades are timed in real seconds, not in frames.
			var clock = Stopwatch.StartNew();
			var home = Sound.bgmPlayer.FadeOut("home", 1f);
			// The result is ignored; this only runs frames for half a second of the one-second
			// fade.
			game.RunUntil(() => clock.Elapsed.TotalSeconds > 0.5);
			Assert.True(home.Outfading && home.isPlaying);
			// Halfway through the fade the volume should be near 0.5. The 0.2 to 0.8 range allows
			// for frame timing.
			Assert.InRange(BgmSource.volume, 0.2f, 0.8f);
			Assert.True(game.RunUntil(() => home.isStop, 3));
			Assert.InRange(clock.Elapsed.TotalSeconds, 0.95, 2);
			// A finished fade-out removes the clip and clears the playing name as well as
			// stopping.
			Assert.Null(BgmSource.clip);
			Assert.Equal("", Sound.bgmPlayer.playingBGMName);

			clock.Restart();
			home = Sound.bgmPlayer.FadeIn("home", 1f);
			Assert.True(home.Infading);
			Assert.True(game.RunUntil(() => !home.Infading, 3));
			Assert.InRange(clock.Elapsed.TotalSeconds, 0.95, 2);
			// A condition that never holds simply runs frames for 0.1 s, so the last volume step
			// can land.
			game.RunUntil(() => false, 0.1);
			Assert.Equal(1f, BgmSource.volume);
		}

		// J70: a second BGM pauses the first (one BGM source); stopping it and UnPauseAll resumes the paused one.
		[Fact]
		public void AnotherBgmPausesTheFirstUntilUnPaused()
		{
			using var game = new TestGame();
			game.BootToHome();
			Assert.True(game.RunUntil(() => Sound.bgmPlayer.playingBGMName == "home"));
			Sound.PlayBGM(BGMName.gacha);
			Assert.True(game.RunUntil(() => Sound.bgmPlayer.playingBGMName == "gacha"));
			// With one BGM source, starting gacha pauses home instead of stopping it.
			Assert.True(Sound.bgmPlayer.IsPause("home"));
			Assert.Equal("gacha", BgmSource.clip.name);
			Sound.StopBGM("gacha");
			// These calls take effect at once: no RunUntil is needed before home counts as playing
			// again.
			Sound.bgmPlayer.UnPauseAll();
			Assert.Equal("home", Sound.bgmPlayer.playingBGMName);
			Assert.False(Sound.bgmPlayer.IsPause("home"));
			// With no name given, StopBGM stops whatever is current and clears the name.
			Sound.StopBGM();
			Assert.Equal("", Sound.bgmPlayer.playingBGMName);
		}

		// J70: the expedition button plays a voice that VoiceMasterVO.PickVoice picks from the masters (kind 2).
		[Fact]
		public void TheExpeditionButtonPlaysAPickedVoice()
		{
			using var game = new TestGame();
			game.BootToHome();
			game.Tap("GardenSceneController.OnClickExpeditionButton");
			Assert.True(game.RunUntil(() => Sound.voicePlayer.IsLoaded("v_expedition_1")));
			Assert.True(game.Requested("GET /system_voice/v_expedition_1"));
			// With the test masters, PickVoice(2) returns the same path the button loaded, so the
			// pick is deterministic here.
			Assert.Equal("system_voice/v_expedition_1", VoiceMasterVO.PickVoice(2).voice_path);
		}

		// J60: Other -> Sound -> sound test lists every BGM, SE and jingle; an item loads, fades in, and its player fades it out.
		[Fact]
		public void TheSoundTestListsLoadsPlaysAndStops()
		{
			using var game = new TestGame();
			game.BootToHome();
			OpenFromOther(game);
			game.Tap("SoundWindow.OnClickSoundTestButton");
			// Both the controller and at least one list item must exist before the items are
			// collected.
			Assert.True(game.RunUntil(() => TestGame.Live<SoundTestSceneController>() != null && UnityEngine.Object.FindObjectsOfType<SoundListItem>().Length > 0));
			var items = UnityEngine.Object.FindObjectsOfType<SoundListItem>();
			// The comparison is ordered: BGM names, then SE names, then jingle names.
			Assert.Equal(BGMName.names.Concat(SEName.names).Concat(JingleName.names), items.Select(i => i.soundName));
			// Entering the sound test leaves no BGM playing.
			Assert.True(game.RunUntil(() => Sound.bgmPlayer.playingBGMName == ""));

			// The index found here is also the index the tap path "SoundListItem[n]" addresses.
			int gacha = Array.FindIndex(items, i => i.soundName == BGMName.gacha);
			game.Tap("SoundListItem[" + gacha + "].OnClickLoad");
			Assert.True(game.RunUntil(() => TestGame.Field<Button>(items[gacha], "_playButton").interactable));   // loaded: play enabled
			game.Tap("SoundListItem[" + gacha + "].OnClickPlay");
			var playing = TestGame.Live<TestPlayingSoundListItem>();
			Assert.True(playing.sound.Infading);
			// The volume text reaching "1" marks the end of the fade-in.
			Assert.True(game.RunUntil(() => TestGame.Text("_volumeText") == "1"));
			Assert.Equal("gacha", Sound.bgmPlayer.playingBGMName);
			game.Tap("TestPlayingSoundListItem.OnClickStop");
			Assert.True(playing.sound.Outfading);
			// After its fade-out the playing item removes itself; the wait allows up to 5 s.
			Assert.True(game.RunUntil(() => TestGame.Live<TestPlayingSoundListItem>() == null, 5));
			Assert.Equal("", Sound.bgmPlayer.playingBGMName);
		}

		// J61: the debug login's effect button opens the effect test; its first effect plays under the EffectManager.
		[Fact]
		public void TheEffectTestPlaysAnEffect()
		{
			using var game = new TestGame();
			game.BootToTitle();
			game.Tap("TapStartSceneController.OnClickDebugLogin");
			game.Tap("DebugLogin.OnClickEffectSceneButton");
			Assert.True(game.RunUntil(() => TestGame.Live<EffectTestSceneController>() != null));
			game.Tap("EffectTestSceneController.OnClick0Play");
			// Single() fails on zero or several children, so exactly one effect must sit under the
			// EffectManager.
			var effect = EffectManager.instance.transform.Cast<Transform>().Single();
			Assert.NotNull(effect.GetComponent<Animator>());
			Assert.NotNull(effect.GetComponent<EventRegister>().callback);

			// A tap path ending in "=value" puts that text into the named input field.
			game.Tap("EffectTestSceneController._inputField=no_such_effect");
			game.Tap("EffectTestSceneController.OnClickPlay");
			Assert.Contains("Error: プレハブが存在しません。", game.log);
			// An unknown prefab name only logs the error. The one effect from before is still the
			// only child.
			Assert.Single(EffectManager.instance.transform.Cast<Transform>());
		}

		// J62: the enemy test lists the enemies it holds; a tap shows one; stay and attack play their motions on its "Base".
		[Fact]
		public void TheEnemyTestShowsAnEnemyAndPlaysItsMotions()
		{
			using var game = new TestGame();
			game.BootToTitle();
			// GameStart.Add builds the component by name; the test then gives it a hand-made enemy
			// with a "Base" child holding the Animator.
			var test = (EnemyTest)GameStart.Add("EnemyTest");
			var enemy = new GameObject("enemy_a");
			enemy.transform.SetParent(TestGame.Field<GameObject>(test, "enemy").transform, false);
			new GameObject("Base").transform.SetParent(enemy.transform, false);
			var animator = enemy.transform.Find("Base").gameObject.AddComponent<Animator>();
			// A short run of frames lets the test build its list from the enemies it holds.
			game.RunUntil(() => false, 0.1);
			var list = TestGame.Field<ScrollRect>(test, "scrollRect").content;
			Assert.Equal("enemy_a", list.GetChild(0).Find("Text").GetComponent<Text>().text);
			// Listed enemies start inactive, and tapping a list entry activates that enemy.
			Assert.False(enemy.activeSelf);

			list.GetChild(0).GetComponent<Button>().onClick.Invoke();
			Assert.True(enemy.activeSelf);
			Assert.Equal("enemy_a", TestGame.Field<Text>(test, "currentEnemyName").text);
			game.Tap("EnemyTest.OnClickStayButton");
			// Stay plays the state "astay_f", attack plays "attack_f", both on the Base animator.
			Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("astay_f"));
			game.Tap("EnemyTest.OnClickAttackButton");
			Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("attack_f"));
		}

		// J63: the log viewer shows each message numbered, warnings yellow, errors red, exceptions with their stack, JSON formatted.
		[Fact]
		public void TheLogViewerShowsTheLogColouredByType()
		{
			using var game = new TestGame();
			game.BootToTitle();
			// The full name is needed because UnityEngine also has a Logger type.
			var logger = (Jalriren.LocalDebug.Logger)GameStart.Add("Jalriren.LocalDebug.Logger");
			UnityEngine.Debug.Log("plain line");
			UnityEngine.Debug.LogWarning("careful");
			UnityEngine.Debug.LogError("broken");
			try { throw new InvalidOperationException("thrown"); } catch (Exception e) { UnityEngine.Debug.LogException(e); }
			UnityEngine.Debug.Log("{\"a\":1}");
			game.Tap("Logger.OnClickedOpenButton");
			string text = TestGame.Field<Text>(logger, "_text").text;
			// Each entry is "<number> : message", followed by "\n--\n".
			Assert.Matches(@"\d+ : plain line\n--\n", text);
			Assert.Contains(" : <color=yellow>careful</color>\n--\n", text);
			Assert.Contains(" : <color=red>broken</color>\n--\n", text);
			// An exception's entry shows its type and message in red, with a stack trace that
			// names this test class.
			Assert.Matches(@" : <color=red>InvalidOperationException: thrown</color>\n.*SoundAndDebugTests", text);
			// JSON messages are re-indented by four spaces with Environment.NewLine, but the entry
			// still ends with "\n--\n".
			Assert.Contains(" : {" + Environment.NewLine + "    \"a\": 1" + Environment.NewLine + "}\n--\n", text);
			Assert.True(TestGame.Field<GameObject>(logger, "_logTextPanelGO").activeSelf);
			Assert.False(TestGame.Field<GameObject>(logger, "_openButtonGO").activeSelf);
			game.Tap("Logger.OnClickedLogPanel");
			Assert.False(TestGame.Field<GameObject>(logger, "_logTextPanelGO").activeSelf);
		}

		// J63: on enabling, only the last 100 queued messages are kept; a text past its limit loses its start to a mark.
		[Fact]
		public void TheLogViewerKeepsTheLastHundredAndShortensLongText()
		{
			using var game = new TestGame();
			game.BootToTitle();
			var logger = (Jalriren.LocalDebug.Logger)GameStart.Add("Jalriren.LocalDebug.Logger");
			// The logger is disabled while 150 messages queue up. On enabling it keeps the last
			// 100, m50 to m149.
			logger.gameObject.SetActive(false);
			for (int i = 0; i < 150; i++) UnityEngine.Debug.Log("m" + i);
			logger.gameObject.SetActive(true);
			game.Tap("Logger.OnClickedOpenButton");
			string text = TestGame.Field<Text>(logger, "_text").text;
			Assert.DoesNotContain(" : m49\n", text);
			Assert.Contains(" : m50\n", text);
			Assert.Contains(" : m149\n", text);

			// A 20000-character message pushes the text past its limit. The front is cut and
			// replaced by the mark, leaving 13000 to 14000 characters, so even m149 is dropped.
			UnityEngine.Debug.Log(new string('x', 20000));
			game.Tap("Logger.OnClickedOpenButton");
			text = TestGame.Field<Text>(logger, "_text").text;
			Assert.StartsWith("...(省略されました)...", text);
			Assert.DoesNotContain(" : m149\n", text);
			Assert.InRange(text.Length, 13000, 14000);
		}

		// J64: the FPS meter shows the frames counted in each second and the memory, and asks for 30 frames a second.
		[Fact]
		public void TheFpsMeterCountsTheFramesOfASecond()
		{
			using var game = new TestGame();
			game.BootToTitle();
			GameStart.Add("Jalriren.LocalDebug.FpsMeasure");
			// The text is null until the meter has counted its first second; up to 3 s is allowed.
			Assert.True(game.RunUntil(() => TestGame.Text("FpsMeasure") != null, 3));
			// Expected text: "FPS", two tabs, ": " and the count, then a line of mono memory as
			// used/total kb.
			var fps = System.Text.RegularExpressions.Regex.Match(TestGame.Text("FpsMeasure"), @"^FPS\t\t: (\d+)\nmono\t:\d+/\d+ kb");
			Assert.True(fps.Success);
			// The range is wide because the frame rate depends on the machine running the test.
			Assert.InRange(int.Parse(fps.Groups[1].Value), 10, 400);
			Assert.Equal(30, Application.targetFrameRate);
		}

		// J65: save clear deletes the solo battle's save only; delete-all asks first and keeps everything on "no".
		[Fact]
		public void SaveClearDeletesTheSoloSaveOrAllAfterYes()
		{
			using var game = new TestGame();
			game.SaveLogin();
			game.BootToTitle();
			// A solo battle save is seeded so ClearSave has something to delete. LoginID, written
			// by SaveLogin, must survive it.
			PlayerPrefs.SetString("Jalriren.Battle.Solo.SaveData", "{}");
			GameStart.Add("Jalriren.LocalDebug.SaveClear");
			game.Tap("SaveClear.ClearSave");
			Assert.False(PlayerPrefs.HasKey("Jalriren.Battle.Solo.SaveData"));
			Assert.True(PlayerPrefs.HasKey("LoginID"));

			game.Tap("SaveClear.ClearAllSaveData");
			// ClearAllSaveData deletes nothing yet; it opens a YesNoWindow titled with a warning.
			Assert.True(game.RunUntil(() => TestGame.Live<YesNoWindow>()?.mode == WindowBase.Mode.Opened));
			Assert.Equal("！！！　注意　！！！", TestGame.Text("TitleText"));
			var asked = TestGame.Live<YesNoWindow>();
			game.Tap("YesNoWindow._noButton");
			Assert.True(game.RunUntil(() => asked.mode == WindowBase.Mode.Closed));
			Assert.True(PlayerPrefs.HasKey("LoginID"));
			game.Tap("SaveClear.ClearAllSaveData");
			// The second request must open a new window, not the one just closed.
			Assert.True(game.RunUntil(() => TestGame.Live<YesNoWindow>() != asked && TestGame.Live<YesNoWindow>().mode == WindowBase.Mode.Opened));
			game.Tap("YesNoWindow._yesButton");
			// Yes deletes at once, and the PlayerPrefs file on disk is left as an empty JSON
			// object.
			Assert.False(PlayerPrefs.HasKey("LoginID"));
			Assert.Equal("{}", File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")).Trim());
		}

		// J66: DebugProxy's migrate posts the player and the field; switch home status is a GET without redirect.
		[Fact]
		public void TheDebugProxyCallsTheDebugServer()
		{
			using var game = new TestGame();
			game.BootToHome();
			bool migrated = false;
			JsonData status = null;
			// Both calls are asynchronous; their callbacks set the flags that RunUntil waits for.
			App.proxy.debugProxy.Migrate(() => migrated = true);
			App.proxy.debugProxy.SwitchHomeStatus(json => status = json);
			Assert.True(game.RunUntil(() => migrated && status != null));
			var sent = Sent(game, "POST /debug/fields/migrate.json");
			Assert.Equal(App.core.playerVO.id, (int)sent["player_id"]);
			// The field id and coordinates are the values the proxy puts into the migrate body.
			Assert.Equal(new[] { 83, 7, 8 }, new[] { (int)sent["field_id"], (int)sent["x"], (int)sent["y"] });
			Assert.True((bool)sent["no_redirect"]);
			Assert.True(game.Requested("GET /debug/players/switch_home_status"));
		}

		// J66, J72: when the home's asset bundles stall over 30 s, a debug log naming them is posted and the user is told.
		[Fact]
		public void AStalledAssetLoadPostsADebugLog()
		{
			// Port 0 lets the system choose a free port; the port chosen is read back from
			// LocalEndpoint below.
			var slow = new TcpListener(IPAddress.Loopback, 0);
			slow.Start();
			var held = new List<TcpClient>();
			// A background thread does not keep the test process alive if the host never returns.
			var assets = new System.Threading.Thread(() => SlowAssetHost(slow, held)) { IsBackground = true };
			assets.Start();
			string accessPoint = File.ReadAllText(Path.Combine(GameServerStandIn.DefaultDataDir(), "api", "access_points.json"));
			// The asset URL in the access points is rewritten to the local host, and the rewritten
			// file is served as the answer.
			string dir = TestGame.Answers(("access_points.json", accessPoint.Replace("https://asset.game.example", "http://127.0.0.1:" + ((IPEndPoint)slow.LocalEndpoint).Port)));
			try {
				using var game = new TestGame(dir);
				game.SaveLogin();
				game.BootToTitle();
				game.Tap("TapStartSceneController.OnClick");
				// The download scene must count every bundle as loaded before its screen can be
				// tapped. The chips stall later, in the Garden.
				Assert.True(game.RunUntil(() => TestGame.Live<AssetBundleDownloadSceneController>() is var c && c != null
					&& TestGame.Field<int>(c, "_loadedCount") == TestGame.Field<int>(c, "_maxCount")));
				game.Tap("AssetBundleDownloadSceneController._tapScreen");
				// The wait of 45 s exceeds the 30 s stall threshold.
				Assert.True(game.RunUntil(() => game.Requested("POST /api/debug_logs/create_log.json"), 45));
				var sent = Sent(game, "POST /api/debug_logs/create_log.json");
				Assert.Equal(App.core.playerVO.id, (int)sent["player_id"]);
				Assert.Matches(@"char_chip/\w+: op.request is null. => downloading", (string)sent["message"]);
				Assert.Equal("Garden", (string)sent["scene_name"]);
				Assert.True(game.RunUntil(() => (TestGame.Text("MainText") ?? "").StartsWith("ダウンロード処理で問題が発生しました")));
			} finally {
				// Stopping the listener makes AcceptTcpClient throw, which ends the host thread.
				// Closing the held clients ends the stalled downloads.
				slow.Stop();
				lock (held) held.ForEach(c => c.Close());
			}
		}

		// An asset host that answers every bundle blank, but never the home's character chips.
		static void SlowAssetHost(TcpListener listener, List<TcpClient> held)
		{
			try {
				while (true) {
					// Reads the request line, then skips header lines up to the blank one.
					var client = listener.AcceptTcpClient();
					var reader = new StreamReader(client.GetStream());
					string line = reader.ReadLine() ?? "";
					while (!string.IsNullOrEmpty(reader.ReadLine())) { }
					// Character chip requests are kept open and never answered. Every other
					// request gets an empty 200 and is closed.
					if (line.Contains("/char_chip/")) { lock (held) held.Add(client); continue; }
					var answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
					client.GetStream().Write(answer, 0, answer.Length);
					client.Close();
				}
			} catch (SocketException) { } catch (ObjectDisposedException) { }
		}

		/// <summary>
		/// Returns the values dictionary of the latest trackRichEvent call for the event; Last
		/// throws if there was none.
		/// </summary>
		static Dictionary<string, string> Tracked(string eventName)
		{
			return (Dictionary<string, string>)AppsFlyer.Calls.Last(c => (string)c[0] == "trackRichEvent" && (string)c[1] == eventName)[2];
		}

		// J75: the login reaches AppsFlyer; each track call sends the event name and the values built from the game's state.
		[Fact]
		public void AppsFlyerGetsTheEventsTheCodeBuilds()
		{
			// Calls is static, so it is cleared before the game starts so that calls from earlier
			// tests don't count.
			AppsFlyer.Calls.Clear();
			using var game = new TestGame();
			game.BootToHome();
			Assert.Contains(AppsFlyer.Calls, c => (string)c[0] == "setCustomerUserID");
			// The login event is sent with an empty value dictionary.
			Assert.Empty(Tracked("af_login"));
			var af = AppsFlyerManager.Instance;
			var player = App.core.playerVO;

			af.trackRankUp();
			Assert.Equal(new Dictionary<string, string> { ["af_level"] = player.rank.ToString(), ["af_param_1"] = App.core.unitVOs.Count.ToString(),
				["af_param_2"] = player.current_area_code.ToString() }, Tracked("af_level_achieved"));
			player.UnlockTutorial(PlayerVO.TUTORIAL_HOME);
			// Unlocking the home tutorial reports it as completed, with content id "202".
			Assert.Equal(new Dictionary<string, string> { ["af_success"] = "1", ["af_content_id"] = "202" }, Tracked("af_tutorial_completion"));
			int count = AppsFlyer.Calls.Count;
			player.UnlockTutorial(101);
			// Tutorial 101 sends nothing, so the call count is unchanged.
			Assert.Equal(count, AppsFlyer.Calls.Count);
			af.trackSpentingPower(AppsFlyerManager.SpentPowerType.Gacha, 300);
			Assert.Equal(new Dictionary<string, string> { ["af_price"] = "300", ["af_content_type"] = "power", ["af_content_id"] = "Gacha" }, Tracked("af_spent_credits"));

			var shop = new List<PaymentShopVO> { new PaymentShopVO { android_product_id = "power_10", price = 120 } };
			af.trackPurchase(shop, "power_99");
			// The spent-credits call made count + 1. An unknown product id then adds no call, so
			// the count stays at count + 1.
			Assert.Equal(count + 1, AppsFlyer.Calls.Count);
			af.trackPurchase(shop, "power_10");
			// The matching shop entry's price supplies both af_price and af_revenue, with quantity
			// 1 in JPY.
			Assert.Equal(new Dictionary<string, string> { ["af_content_id"] = "power_10", ["af_content_type"] = "power", ["af_price"] = "120",
				["af_revenue"] = "120", ["af_quantity"] = "1", ["af_currency"] = "JPY" }, Tracked("af_purchase"));

			SavableSingleton<LoginID>.Instance.twitterToken = "token";
			af.trackCreatedPlayer();
			// A stored Twitter token makes the registration method "twitter".
			Assert.Equal("twitter", Tracked("af_complete_registration")["af_registration_method"]);
			// trackCreatedPlayer also sends af_login, after the registration event.
			Assert.Equal("af_login", (string)AppsFlyer.Calls.Last()[1]);
		}
	}
}
