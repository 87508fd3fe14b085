// Stand-in for the Unity engine: Animator (Unity 5: a DirectorPlayer), AnimatorStateInfo, ParticleSystem.
// No clips or particle data exist here: a state lasts one second, a particle system plays once for Unity's default 5 s.
// Both run on Time (scaled game time), counted from the first time the code touches them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Experimental.Director
{
	public class DirectorPlayer : Behaviour
	{
		internal bool stopped;
		public void Stop() { stopped = true; }
	}
}

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		public float normalizedTime { get; internal set; }
		internal string name;
		public bool IsName(string name) { return this.name == name; }
	}

	public class Animator : Experimental.Director.DirectorPlayer
	{
		float stateTime, last = -1, spd = 1f;
		string state = "";
		// states played on blank placeholders that have not reached their clip's end
		static readonly List<Animator> ending = new List<Animator>();
		void Advance()
		{
			float now = Time.time;
			if (last >= 0 && !stopped) stateTime += (now - last) * spd;
			last = now;
		}
		public float speed { get { return spd; } set { Advance(); spd = value; } }
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { state = stateName; Restart(normalizedTime); }
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { Restart(normalizedTime); }   // 0: the current state
		void Restart(float normalizedTime)
		{
			Advance();
			stopped = false;
			stateTime = float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime;
			if (gameObject.placeholderDepth >= 0 && EngineHost.ClipEndEvent != null && !ending.Contains(this)) ending.Add(this);
		}

		// Each frame: a state played on a blank placeholder ends when its clip's length (one second) has passed, and the clip's
		// end event (the host's EngineHost.ClipEndEvent, with the state's name) calls that function on the object's behaviours,
		// as Unity's animation events do.
		internal static void EndStates()
		{
			foreach (var a in ending.ToArray())
			{
				if (a.destroyed) { ending.Remove(a); continue; }
				if (!a.enabled || !a.gameObject.activeInHierarchy || a.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f) continue;
				ending.Remove(a);
				foreach (var b in a.gameObject.components.OfType<MonoBehaviour>().ToArray())
				{
					var m = b.GetType().GetMethod(EngineHost.ClipEndEvent, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(string) }, null);
					try { if (m != null && !b.destroyed) m.Invoke(b, new object[] { a.state }); }
					catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
				}
			}
		}
		public void SetTime(double time) { Advance(); stateTime = (float)time; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Advance();
			return new AnimatorStateInfo { normalizedTime = stateTime, name = state };
		}
	}

	public sealed class ParticleSystem : Component
	{
		const float Duration = 5f;
		bool playing = true, paused;
		float t, last = -1;
		void Advance()
		{
			float now = Time.time;
			if (last >= 0 && playing && !paused) t = Math.Min(Duration, t + now - last);
			last = now;
			if (t >= Duration) playing = false;
		}
		public bool isPlaying { get { Advance(); return playing && !paused; } }
		public bool isPaused { get { Advance(); return paused; } }
		public bool isStopped { get { Advance(); return !playing && !paused; } }
		public float time { get { Advance(); return t; } }
		public void Play()
		{
			Advance();
			if (!paused && !playing) t = 0;
			playing = true; paused = false;
		}
		public void Stop() { Advance(); playing = paused = false; t = 0; }
		public void Pause() { Advance(); if (playing) paused = true; }
	}
}
