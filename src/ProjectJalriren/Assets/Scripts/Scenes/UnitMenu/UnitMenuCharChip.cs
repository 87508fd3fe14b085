/*
 * Animates a character sprite in the unit menu: a short hop, then an endless walk back and forth,
 * replaced by an attack motion when clicked. Only one coroutine runs at a time.
 * _currentIEnumerator tracks it, and DisposeIEnumerator stops it and restores the default facing
 * before the next one starts.
 */
using Jalriren.SceneController;
using System.Collections;
using UnityEngine;
using Jalriren.SwfMovieClip;

namespace Scenes.UnitMenu
{
	public class UnitMenuCharChip : MonoBehaviour
	{
		[SerializeField] private ShikihimeMovieClip _mc;
		private IEnumerator _currentIEnumerator;
		
		public void Initialize(MovieClipAsset asset)
		{
			_mc.Clear();
			_mc.Initialize(asset);

			StartPop();
		}

		private void StartPop()
		{
			DisposeIEnumerator();

			_currentIEnumerator = Pop();
			StartCoroutine(_currentIEnumerator);
		}

		private IEnumerator Pop()
		{
			var rt = transform as RectTransform;

			_mc.GotoAndPlay("stay_f");

			for (int i = 0; i <= 3; i++)
			{
				// Rises by 18, 12, 6 and 0 (36 in all); the next loop falls by 0, 6, 12 and 18, so
				// the chip ends where it started.
				rt.anchoredPosition = new Vector2 (rt.anchoredPosition.x, rt.anchoredPosition.y + (18 - 6*i) );
				yield return new WaitForSeconds(0.02f);
			}
			for (int i = 0; i <= 3; i++)
			{
				rt.anchoredPosition = new Vector2 (rt.anchoredPosition.x, rt.anchoredPosition.y - (6 * i) );
				yield return new WaitForSeconds(0.02f);
			}

			// あと0.5秒止まって、歩きモーションをする為にStartWalkingを呼ぶ
			yield return new WaitForSeconds(0.5f);

			StartWalking();
		}


		private void StartWalking()
		{
			DisposeIEnumerator();

			_currentIEnumerator = Walking();
			StartCoroutine(_currentIEnumerator);
		}

		private IEnumerator Walking()
		{
			var currentState = 0;
			var wait = new WaitForSeconds(2f);

			// Cycles four 2-second states: walk_f facing one way, flip, walk_b, flip back, so one
			// full loop takes 8 seconds.
			for (;;)
			{
				switch (currentState)
				{
				case 0:
					ScaleAndFixPos(2f);
					_mc.GotoAndPlay("walk_f");
					yield return wait;
					currentState = 1;
					break;
				case 1:
					ScaleAndFixPos(-2f);
					yield return wait;
					currentState = 2;
					break;
				case 2:
					ScaleAndFixPos(-2f);
					_mc.GotoAndPlay("walk_b");
					yield return wait;
					currentState = 3;
					break;
				case 3:
					ScaleAndFixPos(2f);
					yield return wait;
					currentState = 0;
					break;
				default:
					yield return null;
					break;
				}
			}
		}

		private void DisposeIEnumerator()
		{
			ScaleAndFixPos(2f);
			if (_currentIEnumerator != null)
			{
				StopCoroutine(_currentIEnumerator);
				_currentIEnumerator = null;
			}
		}

		/// <summary>
		/// A negative X scale mirrors the chip, so the anchored X moves from -64 to 64 to keep it
		/// in place; Y scale stays 2.
		/// </summary>
		private void ScaleAndFixPos(float scaleX)
		{
			var rt = transform as RectTransform;
			if (scaleX > 0) {
				(transform as RectTransform).anchoredPosition = new Vector2(-64, 96);
			} else {
				(transform as RectTransform).anchoredPosition = new Vector2(64, 96);
			}
			rt.localScale = new Vector3 (scaleX, 2, 1);
		}


		public void OnClickMotion()
		{
			// Clicks during an attack are ignored; otherwise the current motion stops and attack_f
			// plays with StartWalking as its callback.
			if (_mc.currentLabel !="attack_f") {
				DisposeIEnumerator();

				(transform as RectTransform).localScale = new Vector3(2, 2, 2);
				_mc.GotoAndPlay ("attack_f", false, 1, StartWalking);
			}
		}
	}
}
