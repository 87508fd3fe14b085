/*
 * Slides and fades a panel in or out with GoKit tweens. Position is tweened through a
 * ReactiveProperty whose subscription writes every value into anchoredPosition, and alpha is
 * tweened on the CanvasGroup. The NoTime variants stop both tweens and set the end values at once.
 * A fade-in can also spawn four afterimages: clones placed behind their siblings at half alpha
 * that fade out in place and then destroy themselves.
 */
using System;
using UniRx;
using UnityEngine;

namespace Jalriren.UI
{
	[RequireComponent(typeof(CanvasGroup))]
	public class CutInOut : MonoBehaviour
	{
		const float FADE_IN_ANCHORED_POSX = -300f;
		const float FADE_OUT_ANCHORED_POSX = -1024f;

		GoTween _posTween;
		GoTween _alphaTween;
		CanvasGroup _canvasGroup;

		IDisposable _afterImageSubscrption;

		/// <summary>
		/// GoKit tweens this property's "Value" member, since anchoredPosition itself is set only
		/// by the subscription in Awake.
		/// </summary>
		ReactiveProperty<Vector2> _anchoredPos = new ReactiveProperty<Vector2>();

		CanvasGroup canvasGroup
		{
			get
			{
				if (_canvasGroup == null)
				{
					_canvasGroup = transform.GetComponent<CanvasGroup>();
				}
				return _canvasGroup;
			}
		}

		RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		void Awake()
		{
            // Seeded with the current position before subscribing, so the value emitted on
            // subscribe leaves the rect where it is.
            _anchoredPos.Value = rectTransform.anchoredPosition;
            _anchoredPos.Subscribe (a => {
                rectTransform.anchoredPosition = a;
            });
		}

		/// <summary>
		/// カットインを実行する。
		/// </summary>
		/// <param name="to">終了位置</param>
		public void StartFadeIn(float duration, Vector2 to, bool createAfterImage = false)
		{
			// Position and alpha run over the same duration, so the slide and the fade finish
			// together.
			anchoredPosTo(duration, to).play();
			alphaTo(duration, 1f).play();

			if (createAfterImage)
			{
				CreateAfterImagesSubscription(duration);
			}
		}

		/// <summary>
		/// カットインを時間で動かさない
		/// </summary>
		/// <param name="to">終了位置</param>
		public void FadeInNoTime(Vector2 to)
		{
			DisposePosTween();
			DisposeAlphaTween();
			_anchoredPos.Value = to;
			canvasGroup.alpha = 1;
		}

		/// <summary>
		/// カットアウトを実行する。
		/// </summary>
		/// <param name="duration">Duration.</param>
		/// <param name="to">To.</param>
		public void StartFadeOut(float duration, Vector2 to)
		{
			anchoredPosTo(duration, to).play();
			alphaTo(duration, 0f).play();
		}

		/// <summary>
		/// カットアウトを時間で動かさない
		/// </summary>
		/// <param name="to">終了位置</param>
		public void FadeOutNoTime(Vector2 to)
		{
			DisposePosTween();
			DisposeAlphaTween();
			_anchoredPos.Value = to;
			canvasGroup.alpha = 0;
		}

		/// <summary>
		/// 所属しているUIオブジェクトを削除する
		/// </summary>
		public void ClearChild()
		{
			// Destroy is deferred until the end of the frame, so the children can be iterated
			// while they are marked.
			foreach (Transform transform in this.transform)
			{
				GameObject.Destroy(transform.gameObject);
			}
		}

		private GoTween anchoredPosTo(float duration, Vector2 pos)
		{
			// A previous position tween is destroyed first so two tweens never drive Value at
			// once.
			DisposePosTween();

			var config = new GoTweenConfig();
			config.easeType = GoEaseType.CubicOut;
			// ここだけ依存している
			config.vector2Prop ("Value", pos);
            // Resyncs Value from the actual anchored position so the tween starts from where the
            // rect really is.
            _anchoredPos.Value = (transform as RectTransform).anchoredPosition;
			_posTween = Go.to (_anchoredPos, duration, config);
			_posTween.setOnCompleteHandler (t => {
				_posTween.destroy ();
			});
			_posTween.play ();

			return _posTween;
		}

		private GoTween alphaTo(float duration, float alpha)
		{
			DisposeAlphaTween();

			var config = new GoTweenConfig ();
			config.floatProp ("alpha", alpha);
			_alphaTween = Go.to (canvasGroup, duration, config);
			_alphaTween.setOnCompleteHandler (t => {
				_alphaTween.destroy ();
			});
			_alphaTween.play ();

			return _alphaTween;
		}

		private void CreateAfterImagesSubscription(float duration)
		{
			if (_afterImageSubscrption != null)
			{
				_afterImageSubscrption.Dispose();
				_afterImageSubscrption = null;
			}

			// Fires every duration/4 for four ticks; with duration 0.4 the clones appear at 0.1,
			// 0.2, 0.3 and 0.4 s. AddTo ties the subscription to this GameObject's lifetime.
			_afterImageSubscrption = Observable.Interval(TimeSpan.FromSeconds(duration / 4))
				.Take(4)
				.Subscribe(_ =>
				{
					CreateAfterImage();
				})
                .AddTo(this);
		}

		private void CreateAfterImage()
		{
			// The clone copies this GameObject with its children and this component; its own Awake
			// seeds its ReactiveProperty from the copied position.
			var go = GameObject.Instantiate(gameObject) as GameObject;
			go.transform.SetParent(transform.parent, false);

			(go.transform as RectTransform).anchoredPosition =
				(transform as RectTransform).anchoredPosition;
			go.GetComponent<CanvasGroup>().alpha = 0.5f;
			// First sibling renders behind the others under the same parent.
			go.transform.SetAsFirstSibling ();

			// The target is the clone's own position, so only alpha moves, from 0.5 to 0 over 0.5
			// s; the clone is destroyed just after, at 0.51 s.
			go.GetComponent<CutInOut>().StartFadeOut(
				0.5f,
				(go.transform as RectTransform).anchoredPosition);

			GameObject.Destroy (go.gameObject, 0.51f);
		}

		private void DisposePosTween()
		{
			if (_posTween != null)
			{
				_posTween.destroy();
				_posTween = null;
			}
		}

		private void DisposeAlphaTween()
		{
			if (_alphaTween != null)
			{
				_alphaTween.destroy();
				_alphaTween = null;
			}
		}
	}
}
