/*
 * Fades a CanvasGroup to full alpha and back with Go tweens lasting 0.3 seconds each. The two
 * tween configs are built once and reused. IsBlackOut changes as soon as BlackOut or BlackIn is
 * called, not when the fade ends.
 */
using UnityEngine;
using System;

namespace Jalriren.SceneController{
	public class BlackOutInLayer : MonoBehaviour
	{

		CanvasGroup _canvasGroup;

		CanvasGroup canvasGroup
		{
			get {
				if (_canvasGroup == null)
				{
					_canvasGroup = GetComponent<CanvasGroup>();
				}
				return _canvasGroup;
			}
		}

		const float DURATION = 0.3f;

		GoTweenConfig _outConfig;

		GoTweenConfig outConfig
		{
			get {
				if (_outConfig == null)
				{
					_outConfig = new GoTweenConfig();
					// Every fade-out starts from alpha 0 and activates the object so the fade is
					// visible.
					_outConfig.onBegin(tween =>
					{
						canvasGroup.alpha = 0;
						canvasGroup.gameObject.SetActive(true);
					});
					_outConfig.floatProp("alpha", 1);
				}
				return _outConfig;
			}
		}

		GoTweenConfig _inConfig;

		GoTweenConfig inConfig
		{
			get {
				if (_inConfig == null)
				{
					_inConfig = new GoTweenConfig();
					// Fade-in starts from the current alpha and does not reset it first.
					_inConfig.floatProp("alpha", 0);
					_inConfig.onBegin(tween =>
					{
						canvasGroup.gameObject.SetActive(true);
					});
				}
				return _inConfig;
			}
		}

		bool _blackOut;

		public bool IsBlackOut
		{
			get { return _blackOut; }
		}

		public void BlackOut(Action onComplete = null)
		{
			_blackOut = true;

			// The config is shared, so the completion handler is set again on every call.
			outConfig.onComplete(tween =>
			{
				if (onComplete != null) onComplete();
			});

			Go.to(canvasGroup, DURATION, outConfig);
		}

		public void BlackOutNowait()
		{
			// Sets alpha directly, without activating the object or changing IsBlackOut.
			canvasGroup.alpha = 1;
		}

		public void BlackIn(Action onComplete = null)
		{
			_blackOut = false;

			inConfig.onComplete(tween =>
			{
				if (onComplete != null) onComplete();

				// Deactivation comes after the caller's callback, so the callback still runs while
				// the layer is active.
				canvasGroup.gameObject.SetActive(false);
			});

			Go.to(canvasGroup, DURATION, inConfig);
		}
	}
}
