// Stand-in for the Unity engine: the frame loop (the host's part), Time, and the MonoBehaviour life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static double FrameSeconds = 1.0 / 60;                 // Step sleeps so a frame lasts at least this (0 = no sleep)
		public static Func<string, GameObject> SceneBuilder;          // what scene N holds: returns its root (or null = empty scene)
		public static string ClipEndEvent;                            // the function that the game's clips call at their end (an animation event), if any

		// One frame: pending Start(), FixedUpdate() (once a frame), trigger messages, Update(), Invoke timers, coroutines, animation events, LateUpdate, scene loads, destroys.
		public static void Step()
		{
			var begin = Time.realtimeSinceStartup;
			Time.Advance();
			var list = Frame.behaviours.ToArray();
			foreach (var b in list) if (!b.started && Frame.Runs(b)) { b.started = true; Frame.Call(b, "Start"); }
			foreach (var b in list) if (b.started && Frame.Runs(b)) Frame.Call(b, "FixedUpdate");
			Physics.Step();
			foreach (var b in list) if (b.started && Frame.Runs(b)) Frame.Call(b, "Update");
			foreach (var i in Frame.invokes.Where(i => i.Item3 <= Time.time).ToList())
				if (Frame.invokes.Remove(i) && i.Item1 != null) Frame.Call(i.Item1, i.Item2);
			foreach (var co in Frame.coroutines.ToArray()) if (co.CanResume()) co.Resume();
			Frame.coroutines.RemoveAll(c => c.done);
			Animator.EndStates();
			foreach (var b in list) if (b.started && Frame.Runs(b)) Frame.Call(b, "LateUpdate");
			SceneManager.LoadPending();
			foreach (var d in Frame.destroyQueue.Where(d => d.Item2 <= Time.time).ToList()) { Frame.destroyQueue.Remove(d); Frame.DestroyNow(d.Item1); }
			Frame.behaviours.RemoveAll(b => b.destroyed);
			var rest = FrameSeconds - (Time.realtimeSinceStartup - begin);
			if (rest > 0) Thread.Sleep(TimeSpan.FromSeconds(rest));
		}

		public static void RunFrames(int n) { for (var i = 0; i < n; i++) Step(); }
		public static bool RunUntil(Func<bool> done, int maxFrames)
		{
			for (var i = 0; i < maxFrames && !done(); i++) Step();
			return done();
		}

		// true while an HTTP request or a scene load is under way (the host waits for the frames to settle)
		public static bool Busy { get { return WWW.inFlight > 0 || SceneManager.loading; } }

		public static void MapHost(string hostPattern, string baseUrl) { WWW.hostMap[hostPattern] = baseUrl; }

		// Destroys every object, clears scenes, coroutines, timers and the PlayerPrefs cache; the data path setting is read again (tests).
		public static void Reset()
		{
			foreach (var g in GameObject.all.Where(g => g.transform.parent == null).ToList()) Frame.DestroyNow(g);
			GameObject.all.Clear();
			Frame.behaviours.Clear(); Frame.coroutines.Clear(); Frame.invokes.Clear(); Frame.destroyQueue.Clear(); Frame.repeats.Clear(); Placeholders.fieldBlanks.Clear();
			Physics.boxes.Clear(); Physics.touching.Clear();
			SceneManager.Reset();
			PlayerPrefs.cache = null;
			Application.dataPath = null;
			Time.Reset();
		}

		// A blank placeholder: GetComponent<T> (and Find) add what it lacks; serialized fields of its components are filled.
		public static void MarkPlaceholder(GameObject go) { MarkPlaceholder(go, 0); }
		internal static void MarkPlaceholder(GameObject go, int depth)
		{
			if (go.placeholderDepth >= 0) return;
			go.placeholderDepth = depth;
			foreach (var c in go.components.ToArray()) Placeholders.Fill(c, go, depth);
		}
		public static void FillSerializedFields(Component c) { Placeholders.Fill(c, c.gameObject, Math.Max(0, c.gameObject.placeholderDepth)); }
	}

	public static class Time
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static double last;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
		internal static double frameRealtime { get { return last; } }   // the clock when this frame began: the same all through it

		internal static void Advance()
		{
			var now = clock.Elapsed.TotalSeconds;
			deltaTime = (float)Math.Min(now - last, 0.1) * timeScale;
			last = now;
			time += deltaTime;
			frameCount++;
		}
		internal static void Reset() { time = deltaTime = 0; timeScale = 1; frameCount = 0; last = clock.Elapsed.TotalSeconds; }
	}

	// The engine's bookkeeping: live behaviours, coroutines, Invoke timers, pending destroys; life-cycle calls by reflection.
	internal static class Frame
	{
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Tuple<MonoBehaviour, string, float>> invokes = new List<Tuple<MonoBehaviour, string, float>>();
		internal static readonly List<Tuple<Object, float>> destroyQueue = new List<Tuple<Object, float>>();
		static readonly Dictionary<Tuple<Type, string>, MethodInfo> methods = new Dictionary<Tuple<Type, string>, MethodInfo>();

		internal static bool Runs(MonoBehaviour b) { return !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy; }

		internal static MethodInfo FindMethod(Type type, string name)
		{
			var key = Tuple.Create(type, name);
			if (methods.TryGetValue(key, out var m)) return m;
			for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			return methods[key] = m;
		}

		internal static void Call(MonoBehaviour b, string name)
		{
			var m = FindMethod(b.GetType(), name);
			if (m == null) return;
			var outer = waking;
			waking = name == "Awake" || name == "Start" ? b : null;
			try
			{
				var r = m.Invoke(b, null);
				if (name == "Start" && r is IEnumerator e) b.StartCoroutine(e);
			}
			catch (TargetInvocationException e)
			{
				// an exception that a behaviour's Update throws again each frame is logged once (the console's Collapse)
				var at = e.InnerException.GetType() + e.InnerException.StackTrace?.Split('\n')[0];
				if (repeats.Add(Tuple.Create(b, name, at))) Debug.LogException(e.InnerException);
			}
			finally { waking = outer; }
		}
		internal static MonoBehaviour waking;   // the behaviour whose Awake or Start runs now (GameObject.Find)
		internal static readonly HashSet<Tuple<MonoBehaviour, string, string>> repeats = new HashSet<Tuple<MonoBehaviour, string, string>>();

		internal static void Wake(MonoBehaviour b)
		{
			if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
			if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
		}

		internal static void Added(Component c)
		{
			if (!(c is MonoBehaviour b)) return;
			behaviours.Add(b);
			if (b.gameObject.activeInHierarchy) Wake(b);
		}

		// Runs 'change' (activity or parent) and calls Awake/OnEnable/OnDisable where activeInHierarchy changed.
		internal static void ChangeActivity(GameObject root, Action change)
		{
			var nodes = root.Subtree(true).ToList();
			var before = nodes.Select(n => n.activeInHierarchy).ToList();
			change();
			for (var i = 0; i < nodes.Count; i++)
			{
				var now = nodes[i].activeInHierarchy;
				if (now == before[i]) continue;
				foreach (var b in nodes[i].components.OfType<MonoBehaviour>().ToArray())
				{
					if (now) Wake(b);
					else { if (b.awoken && b.enabled) Call(b, "OnDisable"); b.StopAllCoroutines(); }
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject g)
			{
				var nodes = g.Subtree(true).ToList();
				var bs = nodes.SelectMany(n => n.components.OfType<MonoBehaviour>()).ToList();
				foreach (var b in bs) if (b.awoken && b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
				foreach (var b in bs) if (b.awoken) Call(b, "OnDestroy");
				foreach (var b in bs) b.StopAllCoroutines();
				foreach (var n in nodes) { n.destroyed = true; n.components.ForEach(c => c.destroyed = true); GameObject.all.Remove(n); }
				g.transform._parent?.children.Remove(g.transform);
			}
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
			else if (obj is Component c)
			{
				if (c is MonoBehaviour b)
				{
					if (b.awoken && b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
					if (b.awoken) Call(b, "OnDestroy");
					b.StopAllCoroutines();
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}
	}
}
