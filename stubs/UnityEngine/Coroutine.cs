// Stand-in for the Unity engine: coroutines and the yield instructions they wait on (resumed by EngineHost.Step).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>
	/// WaitWhile and WaitUntil here are plain classes and not enumerators, unlike Unity, where they
	/// derive from CustomYieldInstruction.
	/// </summary>
	public sealed class WaitWhile
	{
		internal readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
	}

	public sealed class WaitUntil
	{
		internal readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		/// <summary>
		/// Progress here is only 0 before the operation is done and 1 after it, unlike Unity, which
		/// reports values in between while loading.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator root;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();   // nested IEnumerators run inside their parent
		Func<bool> ready;      // what the last yield waits for (null: the next frame)
		int yieldFrame;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator root) { this.owner = owner; this.root = root; stack.Push(root); }
		internal void Stop() { done = true; }

		internal bool CanResume()
		{
			try { return !done && Time.frameCount > yieldFrame && (ready == null || ready()); }
			catch (Exception e) { Debug.LogException(e); done = true; return false; }
		}

		internal void Resume()
		{
			while (!done)
			{
				if (owner == null) { done = true; return; }
				var top = stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); done = true; return; }
				if (!moved)
				{
					stack.Pop();
					if (stack.Count == 0) done = true;
					continue;
				}
				var y = top.Current;
				if (y is IEnumerator nested) { stack.Push(nested); continue; }
				yieldFrame = Time.frameCount;
				ready = WaitFor(y);
				return;
			}
		}

		static Func<bool> WaitFor(object y)
		{
			switch (y)
			{
				case WaitForSeconds w: var until = Time.time + w.seconds; return () => Time.time >= until;
				case WaitWhile w: return () => !w.predicate();
				case WaitUntil w: return w.predicate;
				case AsyncOperation op: return () => op.isDone;
				case WWW www: return () => www.isDone;
				case Coroutine co: return () => co.done;
				default: return null;
			}
		}
	}
}
