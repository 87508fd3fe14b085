// The start: does the engine's part for the game. It builds the root objects that the first scene
// ("Initialize") holds, with the game's own components, answers scene loads with the generic scene rule,
// points the client at the local servers and runs frames.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Jalriren.Core;
using Jalriren.GameServer;
using Jalriren.SceneController;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalriren.Start
{
	public static class GameStart
	{
		static readonly Assembly game = typeof(App).Assembly;

		// The first scene's objects that the code finds by name, each with the components it carries (JOBS.md 1.3).
		// Every object that carries components is a blank placeholder: the scene's data is not on this machine.
		static readonly string[][] firstScene = {
			new[] { "App", "Jalriren.Core.App" },
			new[] { "App/SceneLoader", "Jalriren.Core.SceneLoader" },
			new[] { "App/SceneLoader/MenuCamera", "UnityEngine.Camera" },
			new[] { "App/SceneLoader/MainCamera", "UnityEngine.Camera" },
			new[] { "App/SceneLoader/HTTPConnectionModal", "Jalriren.SceneController.HTTPConnectionModal" },
			new[] { "App/SceneLoader/CachedScenes" },
			new[] { "App/SceneLoader/MainCanvas", "UnityEngine.Canvas" },
			new[] { "App/SceneLoader/MainCanvas/MainContent" },
			new[] { "App/SceneLoader/MainCanvas/MainOverlay", "Jalriren.SceneController.MainOverlayController" },
			new[] { "App/SceneLoader/MainCanvas/MainOverlay/ChatWindow", "Jalriren.SceneController.ChatWindow" },
			new[] { "App/SceneLoader/MainCanvas/MainOverlay/Header" },
			new[] { "App/SceneLoader/MainCanvas/MainOverlay/Footer" },
			new[] { "App/SceneLoader/FullscreenCanvas", "UnityEngine.Canvas" },
			new[] { "App/SceneLoader/FullscreenCanvas/BackgroundImage" },
			new[] { "App/SceneLoader/FullscreenCanvas/FullscreenContent" },
			new[] { "App/SceneLoader/BlackOutInLayer", "Jalriren.SceneController.BlackOutInLayer", "UnityEngine.CanvasGroup" },
			new[] { "App/SceneLoader/CutInLayer" },
			new[] { "App/SoundManager", "Jalriren.Sound.SoundManager" },
			new[] { "App/SoundManager/BGM", "Jalriren.Sound.BGMPlayer" },
			new[] { "App/SoundManager/SE", "Jalriren.Sound.SEPlayer" },
			new[] { "App/SoundManager/Jingle", "Jalriren.Sound.JinglePlayer" },
			new[] { "App/SoundManager/Voice", "Jalriren.Sound.VoicePlayer" },
			new[] { "App/CanvasModal", "Jalriren.SceneController.CanvasModal", "UnityEngine.UI.Image" },
			new[] { "App/TutorialManager", "Jalriren.SceneController.TutorialPlayer" },
			new[] { "App/StoryManager", "Jalriren.SceneController.StoryManager" },
			new[] { "App/BadgeManager", "Scenes.Shared.BadgeManager" },
			new[] { "App/ButtonGroupManager", "Jalriren.UI.ButtonGroupManager" },
			new[] { "App/InAppBilling", "Prime31.AppIABEventListener", "Shared.PaymentChecker", "Jalriren.SceneController.VersionChecker" },
			new[] { "App/WindowManager", "Jalriren.SceneController.WindowManager" },
			new[] { "App/ScreenManager", "Jalriren.SceneController.ScreenManager" },
			new[] { "App/ScreenManager/Modal" },
			new[] { "App/EffectManager", "Jalriren.Effect.EffectManager" },
			new[] { "App/MovieManager", "Jalriren.SceneController.MovieManager" },
			new[] { "App/WebViewManager", "Shared.WebViewManager" },
			new[] { "EventSystem", "UnityEngine.EventSystems.EventSystem" },
		};

		public static Type GameType(string name)
		{
			Type t = game.GetType(name) ?? typeof(GameObject).Assembly.GetType(name);
			if (t == null) t = game.GetTypes().Concat(typeof(GameObject).Assembly.GetTypes()).FirstOrDefault(x => x.Name == name.Split('.').Last());
			if (t == null) throw new ArgumentException("no class " + name);
			return t;
		}

		// Builds the first scene's objects (inactive), adds their components, then activates them as a scene load does.
		public static GameObject BuildFirstScene()
		{
			var made = new Dictionary<string, GameObject>();
			var roots = new List<GameObject>();
			foreach (string[] entry in firstScene) {
				string path = entry[0];
				int slash = path.LastIndexOf('/');
				var go = new GameObject(path.Substring(slash + 1));
				if (slash < 0) { go.SetActive(false); roots.Add(go); }
				else go.transform.SetParent(made[path.Substring(0, slash)].transform, false);
				if (entry.Length > 1) EngineHost.MarkPlaceholder(go);
				foreach (string component in entry.Skip(1)) go.AddComponent(GameType(component));
				made[path] = go;
			}
			made["App/SceneLoader/MainCamera"].tag = "MainCamera";
			// a reference between the first scene's objects: the tutorial player waits while the connection modal shows
			typeof(TutorialPlayer).GetField("_httpConnectionModal", BindingFlags.NonPublic | BindingFlags.Instance)
				.SetValue(made["App/TutorialManager"].GetComponent<TutorialPlayer>(), made["App/SceneLoader/HTTPConnectionModal"]);
			foreach (var root in roots) { UnityEngine.Object.DontDestroyOnLoad(root); root.SetActive(true); }
			return made["App"];
		}

		// The generic scene rule: scene N holds a root object N carrying the SceneControllerBase subclass whose sceneName is N.
		public static GameObject BuildScene(string sceneName)
		{
			Type controller = SceneControllers().FirstOrDefault(t => SceneNameOf(t) == sceneName);
			if (controller == null) return null;
			var root = new GameObject(sceneName);
			root.SetActive(false);
			EngineHost.MarkPlaceholder(root);
			root.AddComponent(controller);
			foreach (var garden in root.GetComponentsInChildren<Scenes.Garden.GardenManager>(true)) AddBuildingParts(garden);
			root.SetActive(true);
			return root;
		}

		// What the garden's missing 3D building prefab held that the code reads and never sets (as the first scene's camera
		// tag): a trigger box on a kinematic body, tagged "GardenBuilding", whose overlaps GardenBuilding3d hears; the box is
		// tall, so the drop animation's lift (2) keeps a building over the one it stands on.
		static void AddBuildingParts(Scenes.Garden.GardenManager garden)
		{
			var building = (GameObject)typeof(Scenes.Garden.GardenManager).GetField("_building3dPrefab", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(garden);
			building.tag = "GardenBuilding";
			var box = building.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(1, 10, 1);
			building.AddComponent<Rigidbody>().isKinematic = true;
		}

		static IEnumerable<Type> SceneControllers()
		{
			return game.GetTypes().Where(t => t.IsSubclassOf(typeof(SceneControllerBase)) && !t.IsAbstract);
		}

		static string SceneNameOf(Type t)
		{
			try { return (string)t.GetProperty("sceneName").GetValue(RuntimeHelpers.GetUninitializedObject(t)); }
			catch (Exception) { return null; }
		}

		// true when the component a tap needs ("Class[i].Member") is live
		static bool IsLive(string tap)
		{
			string[] cls = tap.Split('=')[0].Substring(0, MemberDot(tap.Split('=')[0])).TrimEnd(']').Split('[');
			var live = (object[])typeof(UnityEngine.Object).GetMethod("FindObjectsOfType").MakeGenericMethod(GameType(cls[0])).Invoke(null, null);
			return live.Length > (cls.Length > 1 ? int.Parse(cls[1]) : 0);
		}

		// What a tap on a button wired in a scene's prefab does: calls that public method on the live component
		// (or, for a Button field whose listener the code adds, clicks that button).
		// "Class.field=text" types text into an InputField field and ends the edit, as the user's keyboard does; "=0.5" moves
		// a Slider field, "=false" switches a Toggle field. A button that is not interactable does nothing.
		public static void Tap(string classDotMethod)
		{
			int eq = classDotMethod.IndexOf('=');
			string typed = eq < 0 ? null : classDotMethod.Substring(eq + 1);
			if (eq >= 0) classDotMethod = classDotMethod.Substring(0, eq);
			int dot = MemberDot(classDotMethod);
			string[] cls = classDotMethod.Substring(0, dot).TrimEnd(']').Split('[');   // "Class[i].Method": the i-th live one (list items)
			Type type = GameType(cls[0]);
			// the newest live one: a window opened from a prefab is newer than the blank prefab reference
			var find = typeof(UnityEngine.Object).GetMethod("FindObjectsOfType");
			var live = (object[])find.MakeGenericMethod(type).Invoke(null, null);
			var target = cls.Length > 1 ? live.ElementAtOrDefault(int.Parse(cls[1])) : live.LastOrDefault();
			if (target == null) throw new InvalidOperationException("no live " + type.Name + " for --tap " + classDotMethod);
			Console.WriteLine("[start] tap " + classDotMethod);
			string member = classDotMethod.Substring(dot + 1);
			string[] callArgs = null;   // "Method(a,b)": a button's persistent call with arguments set in the prefab
			if (member.EndsWith(")") && type.GetMethods().Any(m => m.Name == member.Substring(0, member.IndexOf('(')))) { callArgs = member.Substring(member.IndexOf('(') + 1).TrimEnd(')').Split(','); member = member.Substring(0, member.IndexOf('(')); }
			// the user's finger on the component itself: a pointer handler (OnPointerDown/Up/Click, OnBeginDrag, OnDrag(x,y) ...)
			var pointerHandler = type.GetMethod(member, new[] { typeof(PointerEventData) });
			var button = ButtonWiredTo(target, member);
			if (button != null && !button.IsInteractable()) { Console.WriteLine("[start] " + classDotMethod + ": its button is disabled"); return; }
			int index = member.EndsWith("]") ? int.Parse(member.Substring(member.IndexOf('[') + 1).TrimEnd(']')) : -1;   // "_list[i]": element i
			if (index >= 0) member = member.Substring(0, member.IndexOf('['));
			try {
				// a Button whose listener the code adds: click it; else the public method the prefab's button calls
				// a tap on the component itself (IPointerClickHandler); a Button on a child object of that name
				// (a field of a base class too; Unity's persistent calls reach private methods as well)
				FieldInfo field = null;
				for (var t = type; field == null && t != null; t = t.BaseType) field = t.GetField(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				var method = type.GetMethod(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
				if (pointerHandler != null) pointerHandler.Invoke(target, new object[] { Pointer(callArgs) });
				else if (callArgs != null) {
					var call = type.GetMethods(BindingFlags.Public | BindingFlags.Instance).First(m => m.Name == member && m.GetParameters().Length == callArgs.Length);
					call.Invoke(target, call.GetParameters().Select((p, i) => Convert.ChangeType(callArgs[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
				}
				else if (typed != null) {
					// a slider moved, a toggle switched (their listeners run), or text typed into an InputField
					object control = field.GetValue(target);
					if (control is UnityEngine.UI.Slider slider) slider.value = float.Parse(typed, CultureInfo.InvariantCulture);
					else if (control is UnityEngine.UI.Toggle toggle) toggle.isOn = bool.Parse(typed);
					else {
						var input = (UnityEngine.UI.InputField)control;
						input.text = typed;
						input.onEndEdit.Invoke(typed);
					}
				}
				else if (field != null) {
					object v = index < 0 ? field.GetValue(target) : ((System.Collections.IList)field.GetValue(target))[index];
					Click((v as UnityEngine.UI.Button) ?? (v as GameObject ?? ((Component)v).gameObject).GetComponent<UnityEngine.UI.Button>(), classDotMethod);   // an object, a cell: its Button
				}
				else if (method != null) method.Invoke(target, null);
				else Click(((Component)target).GetComponentsInChildren<Transform>(true).First(t => t.name == member).GetComponent<UnityEngine.UI.Button>(), classDotMethod);
			} catch (TargetInvocationException e) {
				UnityEngine.Debug.LogException(e.InnerException);
			}
		}

		// "Class.Method(args)": the dot before the member (an argument may hold one: "0.5")
		static int MemberDot(string tap)
		{
			int paren = tap.IndexOf('(');
			return tap.LastIndexOf('.', paren < 0 ? tap.Length - 1 : paren);
		}

		// A user cannot press a button that is not interactable: the tap does nothing.
		static void Click(UnityEngine.UI.Button button, string tap)
		{
			if (button.IsInteractable()) button.onClick.Invoke();
			else Console.WriteLine("[start] " + tap + ": its button is disabled");
		}

		// The Button field that the prefab wires to "OnClickX": "_x" or "_xButton" (the project's naming), else null; null too
		// when another Button field holds the same blank (two buttons of the missing prefab: its state tells neither).
		static UnityEngine.UI.Button ButtonWiredTo(object target, string method)
		{
			if (!method.StartsWith("OnClick")) return null;
			string name = method.Substring("OnClick".Length).ToLowerInvariant();
			var buttons = new List<(string, UnityEngine.UI.Button)>();
			for (var t = target.GetType(); t != null; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
					if (typeof(UnityEngine.UI.Button).IsAssignableFrom(f.FieldType)) buttons.Add((f.Name.TrimStart('_').ToLowerInvariant(), (UnityEngine.UI.Button)f.GetValue(target)));
			var wired = buttons.FirstOrDefault(b => b.Item1 == name || b.Item1 == name + "button" || b.Item1 + "button" == name).Item2;
			return buttons.Count(b => b.Item2 == wired) == 1 ? wired : null;
		}

		// Where the user's finger is: a pointer event at (x,y) on the screen, or where the finger was; delta is the move since the last one.
		static Vector2 finger;
		static PointerEventData Pointer(string[] at)
		{
			var to = at == null ? finger : new Vector2(float.Parse(at[0], CultureInfo.InvariantCulture), float.Parse(at[1], CultureInfo.InvariantCulture));
			var data = new PointerEventData { position = to, delta = to - finger };
			finger = to;
			return data;
		}

		// Points the client at this machine: the example hosts and the debug tools' LAN servers go to the game-server stand-in.
		public static void PointAtLocalServers(int gameServerPort)
		{
			foreach (string host in new[] { "*.game.example", "cdn.example", "192.168.13.19", "192.168.15.33" })
				EngineHost.MapHost(host, "http://127.0.0.1:" + gameServerPort);
			EngineHost.SceneBuilder = BuildScene;
		}

		// Starts the game: the first scene is built and its InitializeSceneController takes over.
		public static void Boot()
		{
			// the end event that the game's effect and motion clips carry (EventRegister.OnMotionFinish, with the state's name)
			EngineHost.ClipEndEvent = nameof(EventRegister.OnMotionFinish);
			BuildFirstScene();
			BuildScene("Initialize");
		}

		// Starts the Faye server (node stubs/faye/server.js) on FAYE_PORT (or 'port'); data files name its URL as ${FAYE_URL}.
		public static Process StartFayeServer(string repoRoot, int port = 0)
		{
			string dir = Path.Combine(repoRoot, "stubs", "faye");
			var info = new ProcessStartInfo("node", "server.js") { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
			if (port > 0) info.Environment["FAYE_PORT"] = port.ToString();
			var process = Process.Start(info);
			// node ended before it listened (no `npm ci` in stubs/faye yet, a port in use): its reason, at once
			if (process.StandardOutput.ReadLine() == null)
				throw new InvalidOperationException("the Faye server did not start (node server.js in " + dir + "): " + process.StandardError.ReadToEnd().Trim());
			process.ErrorDataReceived += (sender, e) => { if (e.Data != null) Console.Error.WriteLine(e.Data); };
			process.BeginErrorReadLine();
			return process;
		}

		public static string RepoRoot()
		{
			foreach (string start in new[] { Environment.CurrentDirectory, AppContext.BaseDirectory }) {
				string dir = start;
				while (dir != null && !File.Exists(Path.Combine(dir, "Jalriren.sln"))) dir = Path.GetDirectoryName(dir);
				if (dir != null) return dir;
			}
			throw new DirectoryNotFoundException("run from within the repository");
		}

		static int unpublished;   // --publish messages that the Faye server did not acknowledge: the run exits non-zero

		// --publish /channel={json}: a message the game's server would publish, sent on the local Faye server by a second client.
		static int Publish(string channelAndJson)
		{
			int eq = channelAndJson.IndexOf('=');
			var data = LitJson.JsonMapper.ToObject(channelAndJson.Substring(eq + 1));
			var message = new Faye.Message();
			foreach (string key in data.Keys) message[key] = data[key];
			var client = new Faye.Client("http://127.0.0.1:" + (Environment.GetEnvironmentVariable("FAYE_PORT") ?? "8301") + "/faye", null);
			bool done = false;
			string refused = null;
			client.Publish(channelAndJson.Substring(0, eq), message).Done(_ => done = true).Catch(e => refused = e.Message);
			int n = 0;
			for (; !done && refused == null && n < 600; n++) { client.HandleMessage(); EngineHost.Step(); }
			client.Disconnect();
			if (done) Console.WriteLine("[start] published " + channelAndJson);
			else { unpublished++; Console.WriteLine("[start] NOT published (" + (refused ?? "no answer in " + n + " frames") + "): " + channelAndJson); }
			return n;
		}

		public static int Main(string[] args)
		{
			int frames = 1800;
			var taps = new List<string>();
			var server = new GameServerStandIn();
			for (int i = 0; i + 1 < args.Length; i++) {
				if (args[i] == "--frames") frames = int.Parse(args[++i]);
				else if (args[i] == "--tap") taps.Add(args[++i]);
				else if (args[i] == "--add") taps.Add("+" + args[++i]);
				else if (args[i] == "--wait") taps.Add("~" + args[++i]);   // --wait N: the user waits N frames (a movie plays) before the next tap
				else if (args[i] == "--publish") taps.Add("!" + args[++i]);   // --publish /channel={json}: what the game's server publishes
				else if (args[i] == "--data") server.dataDirs.Add(args[++i]);   // --data DIR: the player's own answers, searched first
			}
			using var started = server.Start(GameServerStandIn.PortFromSetting());
			Process faye = StartFayeServer(RepoRoot());
			try {
				PointAtLocalServers(server.port);
				Boot();
				int frame = 0;
				foreach (string tap in taps) {
					frame += Settle(frames - frame);
					if (tap.StartsWith("!")) { frame += Publish(tap.Substring(1)); continue; }
					if (tap.StartsWith("~")) { for (int n = int.Parse(tap.Substring(1)); n > 0 && frame < frames; n--, frame++) EngineHost.Step(); continue; }
					while (frame < frames && !tap.StartsWith("+") && !IsLive(tap)) { EngineHost.Step(); frame++; }   // the button shows up
					if (frame >= frames) break;
					PrintScreen();
					if (tap.StartsWith("+")) Add(tap.Substring(1)); else Tap(tap);
				}
				while (frame++ < frames) EngineHost.Step();
				PrintScreen();
			} finally {
				faye.Kill();
			}
			if (unpublished > 0) Console.WriteLine("[start] " + unpublished + " --publish message(s) not published");
			return unpublished > 0 ? 1 : 0;
		}

		// What a user would see: the active scene's controller and the texts of the labels shown (the start's "screenshot").
		public static void PrintScreen()
		{
			var scene = UnityEngine.Object.FindObjectsOfType<SceneControllerBase>().Select(c => c.GetType().Name);
			Console.WriteLine("[start] frame " + Time.frameCount + ", scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + " (" + string.Join(", ", scene) + ")");
			foreach (var text in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Where(t => !string.IsNullOrEmpty(t.text)))
				Console.WriteLine("[start]   " + text.name + ": " + text.text.Replace("\n", " "));
			// what a user would hear: each audio source that holds a clip, with its volume
			foreach (var source in UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.clip != null))
				Console.WriteLine("[start]   audio " + source.name + ": " + source.clip.name + " (volume " + source.volume.ToString("0.##") + ")");
		}

		// --add Class: a debug tool that a scene of the debug build holds and no code creates (log viewer, FPS meter,
		// save clear): a blank placeholder object carrying that component.
		public static Component Add(string className)
		{
			Console.WriteLine("[start] add " + className);
			var go = new GameObject(className.Substring(className.LastIndexOf('.') + 1));
			EngineHost.MarkPlaceholder(go);
			return go.AddComponent(GameType(className));
		}

		// Runs frames until no scene load, HTTP request or tween is pending for a while (at most 'limit' frames).
		public static int Settle(int limit)
		{
			int quiet = 0, n = 0;
			while (n < limit && quiet < 90) {
				EngineHost.Step();
				n++;
				quiet = EngineHost.Busy || Go.tweening ? 0 : quiet + 1;
			}
			return n;
		}
	}
}
