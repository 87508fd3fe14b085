// Replacement for UniRx: ReactiveProperty, ReactiveCollection, ScheduledNotifier.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UniRx
{
	// Publishes its current value on subscribe and every later change (equal values are not published).
	public class ReactiveProperty<T> : IObservable<T>
	{
		readonly Subject<T> changed = new Subject<T>();
		T value;

		public ReactiveProperty() { }
		public ReactiveProperty(T initialValue) { value = initialValue; }

		public T Value
		{
			get { return value; }
			set
			{
				if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
				this.value = value;
				changed.OnNext(value);
			}
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			observer.OnNext(value);
			return changed.Subscribe(observer);
		}
	}

	public class ReactiveCollection<T> : Collection<T>
	{
		readonly Subject<int> countChanged = new Subject<int>();

		protected override void InsertItem(int index, T item) { base.InsertItem(index, item); countChanged.OnNext(Count); }
		protected override void RemoveItem(int index) { base.RemoveItem(index); countChanged.OnNext(Count); }

		protected override void ClearItems()
		{
			int before = Count;
			base.ClearItems();
			if (before > 0) countChanged.OnNext(Count);
		}

		public IObservable<int> ObserveCountChanged(bool notifyCurrentCount = false)
		{
			return !notifyCurrentCount ? countChanged : Observable.Create<int>(o => { o.OnNext(Count); return countChanged.Subscribe(o); });
		}
	}

	// Progress sink handed to ObservableWWW.GetWWW; nothing in src subscribes to it, so reports go nowhere.
	public class ScheduledNotifier<T> : IProgress<T>
	{
		public void Report(T value) { }
	}
}
