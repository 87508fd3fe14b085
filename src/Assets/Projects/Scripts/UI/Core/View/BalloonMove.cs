/*
 * Opens a balloon by tweening its scale up to one with a quint ease-out and closes it by tweening
 * linearly to zero, holding at most one tween at a time.
 */
using System;
using UnityEngine;
namespace Jalriren.UI
{
	/// <summary>
	/// 吹き出しを拡大して開き、縮小して閉じる
	/// </summary>
	public class BalloonMove : MonoBehaviour {

		GoTween _tween;

		public void Open(float duration, Action onComplete) {
			ScaleTo(duration, Vector3.one, GoEaseType.QuintOut, onComplete);
		}

		public void Close(float duration, Action onComplete) {
			ScaleTo(duration, Vector3.zero, GoEaseType.Linear, onComplete);
		}

		// 閉じた状態に即座にする
		public void SetLocalScaleZero() {
			DisposeTween();
			transform.localScale = Vector3.zero;
		}

		void ScaleTo(float duration, Vector3 scale, GoEaseType easeType, Action onComplete) {
			// Destroying the running tween first lets a new Open or Close take over mid-animation
			// instead of two tweens driving localScale.
			DisposeTween();
			_tween = transform.scaleTo(duration, scale, easeType);
			_tween.setOnCompleteHandler(t => {
				DisposeTween();
				if (onComplete != null) {
					onComplete();
				}
			});
		}

		void DisposeTween() {
			if (_tween != null) {
				_tween.destroy();
				_tween = null;
			}
		}
	}
}
