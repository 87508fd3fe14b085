// Replacement for UniRx: Observable operators, Subscribe, Disposable, Unit, Subject and the frame pump behind the timed operators.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx.Triggers;

namespace UniRx
{
	public struct Unit { }

	public static class Observable
	{
		public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) { return new AnonymousObservable<T>(subscribe); }

		public static IObservable<T> Empty<T>() { return Create<T>(o => { o.OnCompleted(); return Disposable.Empty; }); }

		internal static IObservable<T> Return<T>(T value) { return Create<T>(o => { o.OnNext(value); o.OnCompleted(); return Disposable.Empty; }); }

		public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
		{
			// An exception thrown by the predicate escapes through the source's OnNext in this
			// stub; UniRx's Where catches it and passes it to the observer's OnError.
			return Create<T>(o => source.Subscribe(x => { if (predicate(x)) o.OnNext(x); }, o.OnError, o.OnCompleted));
		}

		public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector)
		{
			// Likewise, an exception from the selector is not turned into OnError here, unlike
			// UniRx's Select.
			return Create<TR>(o => source.Subscribe(x => o.OnNext(selector(x)), o.OnError, o.OnCompleted));
		}

		public static IObservable<T> First<T>(this IObservable<T> source)
		{
			return Create<T>(o => source.Subscribe(x => { o.OnNext(x); o.OnCompleted(); }, o.OnError,
				() => o.OnError(new InvalidOperationException("sequence is empty"))));
		}

		public static IObservable<T> Take<T>(this IObservable<T> source, int count)
		{
			return Create<T>(o =>
			{
				int left = count;
				// With a count of zero this stub still subscribes and stays silent until the
				// source ends; UniRx's Take returns an empty sequence for zero, completing at once
				// without subscribing.
				return source.Subscribe(x => { if (left-- <= 0) return; o.OnNext(x); if (left == 0) o.OnCompleted(); }, o.OnError, o.OnCompleted);
			});
		}

		// Subscribes `retryCount` times at most while the source fails.
		public static IObservable<T> Retry<T>(this IObservable<T> source, int retryCount)
		{
			return Create<T>(o => { int left = retryCount; return source.Continue(e => --left > 0 ? source : null).Subscribe(o); });
		}

		public static IObservable<T> Catch<T, TException>(this IObservable<T> source, Func<TException, IObservable<T>> errorHandler) where TException : Exception
		{
			return Create<T>(o =>
			{
				bool caught = false;
				return source.Continue(e =>
				{
					var ex = e as TException;
					if (caught || ex == null) return null;
					caught = true;
					return errorHandler(ex);
				}).Subscribe(o);
			});
		}

		// Goes on with next(error) whenever the current sequence fails (null: the error passes on).
		static IObservable<T> Continue<T>(this IObservable<T> source, Func<Exception, IObservable<T>> next)
		{
			return Create<T>(o =>
			{
				IDisposable current = null;
				int generation = 0;
				Action<IObservable<T>> run = null;
				run = s =>
				{
					int g = ++generation;
					var d = s.Subscribe(o.OnNext, e => { var n = next(e); if (n == null) o.OnError(e); else run(n); }, o.OnCompleted);
					if (g == generation) current = d;
				};
				run(source);
				return Disposable.Create(() => current.Dispose());
			});
		}

		// Timed operators run on the engine's frames (scaled Time.deltaTime), like UniRx's MainThread scheduler.
		public static IObservable<long> Timer(TimeSpan dueTime) { return Ticks(dueTime, false); }

		public static IObservable<long> Interval(TimeSpan period) { return Ticks(period, true); }

		static IObservable<long> Ticks(TimeSpan period, bool repeat)
		{
			return Create<long>(o =>
			{
				float elapsed = 0, seconds = (float)period.TotalSeconds;
				long n = 0;
				return MainThreadDispatcher.EveryFrame(() =>
				{
					elapsed += Time.deltaTime;
					if (elapsed < seconds) return true;
					elapsed = 0;
					o.OnNext(n++);
					if (repeat) return true;
					o.OnCompleted();
					return false;
				});
			});
		}

		public static IObservable<T> DelaySubscription<T>(this IObservable<T> source, TimeSpan dueTime)
		{
			return Create<T>(o =>
			{
				IDisposable inner = Disposable.Empty;
				var timer = Timer(dueTime).Subscribe(_ => inner = source.Subscribe(o));
				return Disposable.Create(() => { timer.Dispose(); inner.Dispose(); });
			});
		}

		// Publishes the current value at once, then every frame in which it differs; completes when the
		// source is destroyed (Unity object) or collected.
		public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector)
			where TSource : class
		{
			var weak = new WeakReference<TSource>(source);
			return Create<TProperty>(o =>
			{
				TSource s;
				if (!weak.TryGetTarget(out s)) { o.OnCompleted(); return Disposable.Empty; }
				var last = propertySelector(s);
				o.OnNext(last);
				return MainThreadDispatcher.EveryFrame(() =>
				{
					TSource target;
					if (!weak.TryGetTarget(out target) || (target is UnityEngine.Object u && u == null)) { o.OnCompleted(); return false; }
					var value = propertySelector(target);
					if (!EqualityComparer<TProperty>.Default.Equals(value, last)) { last = value; o.OnNext(value); }
					return true;
				});
			});
		}

		sealed class AnonymousObservable<T> : IObservable<T>
		{
			readonly Func<IObserver<T>, IDisposable> subscribe;
			public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }
			public IDisposable Subscribe(IObserver<T> observer) { return subscribe(observer); }
		}
	}

	public static class ObservableExtensions
	{
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) { return Subscribe(source, onNext, Rethrow, Nothing); }

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) { return Subscribe(source, onNext, onError, Nothing); }

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted) { return Subscribe(source, onNext, Rethrow, onCompleted); }

		internal static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
		{
			var observer = new Observer<T>(onNext, onError, onCompleted);
			return observer.Attach(source.Subscribe(observer));
		}

		static void Rethrow(Exception e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw(); }
		static void Nothing() { }
	}

	// Observer with callbacks: stops at the first OnError/OnCompleted and then drops its subscription.
	sealed class Observer<T> : IObserver<T>, IDisposable
	{
		readonly Action<T> onNext;
		readonly Action<Exception> onError;
		readonly Action onCompleted;
		IDisposable upstream;
		bool stopped;

		public Observer(Action<T> onNext, Action<Exception> onError, Action onCompleted) { this.onNext = onNext; this.onError = onError; this.onCompleted = onCompleted; }

		public IDisposable Attach(IDisposable subscription)
		{
			if (stopped) subscription.Dispose(); else upstream = subscription;
			return this;
		}

		public void OnNext(T value) { if (!stopped) onNext(value); }
		public void OnError(Exception error) { if (stopped) return; Dispose(); onError(error); }
		public void OnCompleted() { if (stopped) return; Dispose(); onCompleted(); }

		public void Dispose()
		{
			stopped = true;
			var u = upstream;
			upstream = null;
			if (u != null) u.Dispose();
		}
	}

	// Multicast to the current observers (UniRx's Subject; the triggers, ReactiveProperty and ReactiveCollection use it).
	sealed class Subject<T> : IObservable<T>, IObserver<T>
	{
		List<IObserver<T>> observers = new List<IObserver<T>>();
		bool done;

		public IDisposable Subscribe(IObserver<T> observer)
		{
			// A late subscriber always gets OnCompleted here, even when the subject ended with an
			// error; UniRx's Subject keeps that error and sends it to such a subscriber through
			// OnError.
			if (done) { observer.OnCompleted(); return Disposable.Empty; }
			observers = new List<IObserver<T>>(observers) { observer };
			return Disposable.Create(() => { var l = new List<IObserver<T>>(observers); l.Remove(observer); observers = l; });
		}

		public void OnNext(T value) { foreach (var o in observers) o.OnNext(value); }
		public void OnError(Exception error) { foreach (var o in Stop()) o.OnError(error); }
		public void OnCompleted() { foreach (var o in Stop()) o.OnCompleted(); }

		List<IObserver<T>> Stop()
		{
			var l = done ? new List<IObserver<T>>() : observers;
			done = true;
			observers = new List<IObserver<T>>();
			return l;
		}
	}

	public static class Disposable
	{
		public static readonly IDisposable Empty = Create(null);

		internal static IDisposable Create(Action dispose) { return new AnonymousDisposable { dispose = dispose }; }

		sealed class AnonymousDisposable : IDisposable
		{
			internal Action dispose;
			public void Dispose() { var d = dispose; dispose = null; if (d != null) d(); }
		}
	}

	public static class DisposableExtensions
	{
		// Disposes when the component's GameObject is destroyed.
		public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
		{
			if (gameObjectComponent == null) disposable.Dispose();
			else gameObjectComponent.OnDestroyAsObservable().Subscribe(_ => disposable.Dispose());
			return disposable;
		}
	}

	// Hidden runner on the engine stand-in's frames (UniRx's MainThreadDispatcher): coroutines of the timed operators.
	sealed class MainThreadDispatcher : MonoBehaviour
	{
		static MainThreadDispatcher instance;

		internal static void Run(IEnumerator routine)
		{
			if (instance == null)
			{
				var go = new GameObject("MainThreadDispatcher");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<MainThreadDispatcher>();
			}
			instance.StartCoroutine(routine);
		}

		// Calls step() once a frame from the next frame on, until it returns false or the result is disposed.
		internal static IDisposable EveryFrame(Func<bool> step)
		{
			bool off = false;
			Run(Loop(() => !off && step()));
			return Disposable.Create(() => off = true);
		}

		static IEnumerator Loop(Func<bool> step)
		{
			do yield return null; while (step());
		}
	}
}
