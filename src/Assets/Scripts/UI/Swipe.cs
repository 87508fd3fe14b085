/*
 * Classifies a finished drag as a swipe in one of four directions and calls the matching delegate.
 * Begin-drag stores the time and the press position; end-drag rejects gestures slower than
 * maxSwipeTime or shorter than minSwipeDist and then picks the dominant axis.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalriren.UI
{
	public class Swipe : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {

		const float MAX_SWIPE_TIME = 0.5f;
		const float MIN_SWIPE_DIST = 50.0f;

		Vector2 _fingerStartPos = Vector2.zero;
		float _fingerStartTime = 0.0f;

		public float maxSwipeTime = MAX_SWIPE_TIME;
		public float minSwipeDist = MIN_SWIPE_DIST;

		public delegate void OnSwipe();

		public OnSwipe onSwipeUp;
		public OnSwipe onSwipeDown;
		public OnSwipe onSwipeLeft;
		public OnSwipe onSwipeRight;

		protected override void Awake()
		{

		}

		protected override void Start()
		{

		}

		void Update()
		{

		}

		void IBeginDragHandler.OnBeginDrag (PointerEventData eventData)
		{
			_fingerStartTime = Time.time;
			// The start point is where the pointer went down, while the clock starts only when the
			// drag begins.
			_fingerStartPos = eventData.pressPosition;

		}

		void IDragHandler.OnDrag (PointerEventData eventData)
		{

		}
		
		void IEndDragHandler.OnEndDrag (PointerEventData eventData)
		{
			float gestureTime = Time.time - _fingerStartTime;
			float gestureDist = (eventData.position - _fingerStartPos).magnitude;

			// スワイプ時間オーバー
			if(gestureTime > maxSwipeTime) {
				return;
			}

			// スワイプ距離不足
			if(gestureDist < minSwipeDist) {
				return;
			}

			// Equal x and y travel counts as vertical. For a drag from (100,100) to (160,120) the
			// distance is about 63, x wins 60 to 20, and its sign gives a right swipe.
			Vector2 direction = (eventData.position - _fingerStartPos);
			Vector2 swipeType = Vector2.zero;

			//横方向の移動距離が、縦方向の移動距離より多ければ
			if(Mathf.Abs(direction.x) > Mathf.Abs(direction.y)) {
				//x方向にスワイプしたことにする
				swipeType = Vector2.right * Mathf.Sign(direction.x);
			} else {
				//y方向にスワイプしたことにする
				swipeType = Vector2.up * Mathf.Sign(direction.y);
			}

			//横スワイプ
			if(swipeType.x != 0.0f) {
				//右スワイプ
				if(swipeType.x > 0.0f) {
					if(onSwipeRight != null) {
						onSwipeRight();
					}
				//左スワイプ
				} else {
					if(onSwipeLeft != null) {
						onSwipeLeft();
					}
				}
			}

			//縦スワイプ
			if(swipeType.y != 0.0f) {
				//上スワイプ
				if(swipeType.y > 0.0f) {
					if(onSwipeUp != null) {
						onSwipeUp();
					}
				//下スワイプ
				} else {
					if(onSwipeDown != null) {
						onSwipeDown();
					}
				}
			}
		}

	}
}
