/*
 * Detects a press held for holdOnThreshold seconds on this UI element. OnPointerDown records the
 * press position, fires onPress and starts two subscriptions. The timer fires onLongTap and
 * onLongTapScreenPos, then waits for mouse button 0 to come up to fire onRelease. A per-frame
 * check cancels the timer if the button is released first. The subscriptions are kept in fields so
 * the cancel path can dispose them.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
namespace Jalriren.UI
{
	public class LongTap : MonoBehaviour, IPointerDownHandler, IEventSystemHandler
	{
		public static float DEFAULT_HOLD_ON_THRESHOLD = 0.4f;

		[SerializeField]
		float holdOnThreshold = DEFAULT_HOLD_ON_THRESHOLD;

		public Action onLongTap;
		public Action onPress;
		public Action onRelease;
		public Action<float, float> onLongTapScreenPos;

		//タッチしてからの距離でlongTapされたかを判別する
		public static float distanceThreshold = 30.0f;
		// タッチしてスクリーン上の座標
		private Vector2 _touchScreenPos = new Vector2(0, 0);

		IDisposable _pointerDownSubscription;
		IDisposable _pointerUpSubscription;
		IDisposable _longTapCancelSubscription;

		public void OnPointerDown(PointerEventData eventData)
		{
			_touchScreenPos = eventData.position;
			if(onPress != null) onPress();

			// プレスを離してonPointer解除
			_pointerDownSubscription = Observable.Timer(TimeSpan.FromSeconds(holdOnThreshold)).First().Subscribe(_ => {
				if(onLongTap != null) onLongTap();
				if(onLongTapScreenPos != null) onLongTapScreenPos(_touchScreenPos.x, _touchScreenPos.y);

				//onPointerUpされて解除
				_pointerUpSubscription = this.UpdateAsObservable()
					.Where(n => Input.GetMouseButtonUp(0))
					.Take(1)
					.Subscribe(n => OnPointerReleased(), () =>
								{
									_pointerUpSubscription.Dispose();
								});
			}, () => {
				_pointerDownSubscription.Dispose();
				_longTapCancelSubscription.Dispose();
			});

			//LongTap待ちの途中でドラッグされたら解除
			_longTapCancelSubscription = this.UpdateAsObservable()
				.Where(_ => Input.GetMouseButtonUp(0) || distanceThreshold <= Vector2.Distance(_touchScreenPos, eventData.position))
				.First()
				.Subscribe(_ => OnPointerCanceled());
		}

		void OnPointerCanceled()
		{
			if (_pointerDownSubscription != null)
				_pointerDownSubscription.Dispose();

			if (_longTapCancelSubscription != null)
				_longTapCancelSubscription.Dispose();
		}

		void OnPointerReleased()
		{
			if(onRelease != null) onRelease();
		}
	}
}
