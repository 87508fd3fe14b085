// Replacement for UniRx: its Unity parts (uGUI extensions, ObservableWWW, the Update/OnDestroy/drag triggers).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UniRx
{
	public static class UnityUIComponentExtensions
	{
		public static IDisposable SubscribeToText<T>(this IObservable<T> source, Text text)
		{
			return source.Subscribe(x => text.text = x?.ToString());
		}

		// Publishes isOn at once, then every change.
		public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle)
		{
			return Observable.Create<bool>(o =>
			{
				o.OnNext(toggle.isOn);
				UnityAction<bool> listener = o.OnNext;
				toggle.onValueChanged.AddListener(listener);
				return Disposable.Create(() => toggle.onValueChanged.RemoveListener(listener));
			});
		}
	}

	public static class ObservableWWW
	{
		// Fetches on subscribe (on the engine's frames); publishes the WWW, or an error when www.error is set.
		// `progress` is not reported to (src passes a ScheduledNotifier nobody observes).
		public static IObservable<WWW> GetWWW(string url, Dictionary<string, string> headers, IProgress<float> progress)
		{
			return Observable.Create<WWW>(o =>
			{
				bool off = false;
				MainThreadDispatcher.Run(Fetch(url, headers, o, () => off));
				return Disposable.Create(() => off = true);
			});
		}

		static IEnumerator Fetch(string url, Dictionary<string, string> headers, IObserver<WWW> observer, Func<bool> cancelled)
		{
			var www = new WWW(url, null, headers);
			yield return www;
			if (cancelled()) yield break;
			if (!string.IsNullOrEmpty(www.error)) { observer.OnError(new Exception(url + ": " + www.error)); yield break; }
			observer.OnNext(www);
			observer.OnCompleted();
		}
	}
}

namespace UniRx.Triggers
{
	public static class ObservableTriggerExtensions
	{
		// Publishes in every Update of the component's GameObject; completes when it is destroyed.
		public static IObservable<Unit> UpdateAsObservable(this Component component)
		{
			return component == null ? Observable.Empty<Unit>() : Trigger<ObservableUpdateTrigger>(component).update;
		}

		// Publishes once when the component's GameObject is destroyed (at once if it already is).
		public static IObservable<Unit> OnDestroyAsObservable(this Component component)
		{
			return component == null ? Observable.Return(default(Unit)) : Trigger<ObservableDestroyTrigger>(component).OnDestroyAsObservable();
		}

		static T Trigger<T>(Component component) where T : Component
		{
			var trigger = component.gameObject.GetComponent<T>();
			return trigger != null ? trigger : component.gameObject.AddComponent<T>();
		}
	}

	sealed class ObservableUpdateTrigger : MonoBehaviour
	{
		internal readonly Subject<Unit> update = new Subject<Unit>();
		void Update() { update.OnNext(default(Unit)); }
		void OnDestroy() { update.OnCompleted(); }
	}

	sealed class ObservableDestroyTrigger : MonoBehaviour
	{
		readonly Subject<Unit> destroy = new Subject<Unit>();
		bool calledDestroy;

		internal IObservable<Unit> OnDestroyAsObservable() { return calledDestroy ? Observable.Return(default(Unit)) : destroy; }

		void OnDestroy()
		{
			calledDestroy = true;
			destroy.OnNext(default(Unit));
			destroy.OnCompleted();
		}
	}

	public class ObservableBeginDragTrigger : MonoBehaviour, IBeginDragHandler
	{
		readonly Subject<PointerEventData> beginDrag = new Subject<PointerEventData>();

		void IBeginDragHandler.OnBeginDrag(PointerEventData eventData) { beginDrag.OnNext(eventData); }

		public IObservable<PointerEventData> OnBeginDragAsObservable() { return beginDrag; }

		void OnDestroy() { beginDrag.OnCompleted(); }
	}

	// src only adds it: being an IDragHandler makes its GameObject a drag target for the event system.
	public class ObservableDragTrigger : MonoBehaviour, IDragHandler
	{
		void IDragHandler.OnDrag(PointerEventData eventData) { }
	}
}
