// Stand-in for the Unity engine: SceneManagement (a scene's content comes from EngineHost.SceneBuilder; loads finish within frames).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		static Scene active = new Scene { name = "" };
		static readonly List<Tuple<string, AsyncOperation, int>> pending = new List<Tuple<string, AsyncOperation, int>>();
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		internal static bool loading { get { return pending.Count > 0; } }

		public static Scene GetActiveScene() { return active; }

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation();
			pending.Add(Tuple.Create(sceneName, op, Time.frameCount));
			return op;
		}

		// At the end of a later frame: the old scene's objects go (except DontDestroyOnLoad), the builder makes the new one.
		internal static void LoadPending()
		{
			foreach (var load in pending.Where(p => p.Item3 < Time.frameCount).ToList())
			{
				pending.Remove(load);
				foreach (var g in GameObject.all.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList()) Frame.DestroyNow(g);
				active = new Scene { name = load.Item1 };
				load.Item2.isDone = true;
				try { EngineHost.SceneBuilder?.Invoke(load.Item1); sceneLoaded?.Invoke(active, LoadSceneMode.Single); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		internal static void Reset() { pending.Clear(); active = new Scene { name = "" }; }
	}
}
