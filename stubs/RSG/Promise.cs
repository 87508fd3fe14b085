// Replacement for RSG Promise (C-Sharp-Promise): Promise<T>, resolved or rejected once; handlers added later run at once.
using System;
using System.Collections.Generic;

namespace RSG
{
	public class Promise<T>
	{
		enum State { Pending, Resolved, Rejected }
		State state;
		T value;
		Exception error;
		readonly List<Action<T>> resolved = new List<Action<T>>();
		readonly List<Action<Exception>> rejected = new List<Action<Exception>>();

		public void Resolve(T value)
		{
			Settle(State.Resolved);
			this.value = value;
			foreach (var a in resolved) a(value);
			resolved.Clear();
			rejected.Clear();
		}

		public void Reject(Exception ex)
		{
			Settle(State.Rejected);
			error = ex;
			foreach (var a in rejected) a(ex);
			resolved.Clear();
			rejected.Clear();
		}

		void Settle(State to)
		{
			if (state != State.Pending) throw new InvalidOperationException("The promise is already " + state + ", it cannot become " + to);
			state = to;
		}

		public Promise<T> Done(Action<T> onResolved)
		{
			if (state == State.Resolved) onResolved(value);
			else if (state == State.Pending) resolved.Add(onResolved);
			return this;
		}

		public Promise<T> Done(Action onResolved) { return Done(_ => onResolved()); }

		/// <summary>
		/// Returns this same promise, so later handlers still see the original outcome; RSG's Catch
		/// returns a new promise instead.
		/// </summary>
		public Promise<T> Catch(Action<Exception> onRejected)
		{
			if (state == State.Rejected) onRejected(error);
			else if (state == State.Pending) rejected.Add(onRejected);
			return this;
		}
	}
}
