/*
 * Overlay shown during HTTP connections, optionally with a tip. Show builds the content only while
 * the object is inactive and then fades it in; Hide fades it out and deactivates it, optionally
 * after a delay. Fades tween a ReactiveProperty that Awake binds to the CanvasGroup alpha. Only
 * one tween and one delay coroutine are kept, so a newer Show or Hide replaces any pending one.
 */
using System.Collections;
using Jalriren.Core;
using Jalriren.SceneController;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;

namespace Jalriren.SceneController{ 
	public class HTTPConnectionModal : MonoBehaviour {

		[SerializeField] GameObject _textTips = null;
		[SerializeField] Text _textTipsText = null;
		[SerializeField] GameObject _imageTips = null;
		[SerializeField] GameObject _textAndImageTips = null;
		[SerializeField] Text _textAndImageTipsText = null;
		[SerializeField] RawImage _textAndImageTipsImage = null;
		[SerializeField] RawImage _backgroundImage = null;
		[SerializeField] CanvasGroup _canvasGroup = null;

		ReactiveProperty<float> _canvasAlpha = new ReactiveProperty<float>(0);
		GoTween _canvasAlphaTween;

		IEnumerator _currentEnumerator;

		void Awake()
		{
			// Every change of _canvasAlpha is copied to the canvas group, so tweening the property
			// fades the whole overlay.
			_canvasAlpha
				.Subscribe(alpha => _canvasGroup.alpha = alpha);
		}

		public void Show(string message, bool isShow, TipsVO tipVO = null)
		{
			// When the overlay is already active, its content is left as it is and only the
			// fade-in restarts.
			if (!gameObject.activeSelf) {

				_textTips.SetActive(false);
				_imageTips.SetActive(false);
				_textAndImageTips.SetActive(false);
				_backgroundImage.color = Color.black;

				if (tipVO != null)
				{
					// A TEXT tip with an empty image_path shows text only, a TEXT tip with an
					// image shows text and image, and any other kind shows the image alone. Images
					// come from SceneLoader's map of loaded assets, keyed by image_path.
					if (tipVO.kind == (int)GameDefine.TIPS_TYPE.TEXT)
					{
						if (tipVO.image_path.Equals(string.Empty))
						{
							_textTips.SetActive(true);
							_textTipsText.text = tipVO.content;
						}
						else
						{
							_textAndImageTips.SetActive(true);
							_textAndImageTipsText.text = tipVO.content;
							_textAndImageTipsImage.texture = (Texture2D)SceneLoader.Instance.assetBundleNameToAssetMap[tipVO.image_path];
						}
					}
					else
					{
						_imageTips.SetActive(true);
						_imageTips.GetComponent<RawImage>().texture = (Texture2D)SceneLoader.Instance.assetBundleNameToAssetMap[tipVO.image_path];
					}
				}
				else
				{
					// With no tip, the background is half-transparent black instead of opaque.
					_backgroundImage.color = new Vector4(0f, 0f, 0f, 0.5f);
				}


				gameObject.SetActive(true);
			}

			// Stops a pending delayed hide so it cannot fade out the overlay that was just shown.
			DisposeEnumerator();
			TweenCanvasAlpha(1, 0.2f);
		}

		public void Hide(bool wait = false)
		{
			DisposeEnumerator();

			// Unity cannot start a coroutine on an inactive object, so the delay is used only
			// while the overlay is active.
			if (wait && gameObject.activeSelf)
			{
				_currentEnumerator = HideModalEnumerator();
				StartCoroutine(_currentEnumerator);
			}
			else
			{
				TweenCanvasAlpha(0, 0.2f, () => gameObject.SetActive(false));
			}

		}

		IEnumerator HideModalEnumerator()
		{
			// The 0.4-second wait plus the 0.2-second fade means a delayed hide ends 0.6 seconds
			// after the call.
			yield return new WaitForSeconds(0.4f);

			TweenCanvasAlpha(0, 0.2f, () => gameObject.SetActive(false));
		}

		void DisposeEnumerator()
		{
			if (_currentEnumerator != null) {  
				StopCoroutine(_currentEnumerator);
				_currentEnumerator = null;
			}
		}

		void DisposeTween()
		{
			if (_canvasAlphaTween != null) {
				// Pausing and then destroying the tween stops it from driving _canvasAlpha any
				// further.
				_canvasAlphaTween.pause();
				_canvasAlphaTween.destroy();
				_canvasAlphaTween = null;
			}
		}

		void TweenCanvasAlpha(float alpha, float duration, System.Action onEnd = null)
		{
			DisposeTween();

			GoTweenConfig config = new GoTweenConfig();
			// The tween animates the ReactiveProperty's Value by property name.
			config.floatProp("Value", alpha);

			_canvasAlphaTween = Go.to(_canvasAlpha, duration, config);
			// A fade that is destroyed early by DisposeTween never reaches this handler, so a
			// replaced fade-out does not deactivate the object.
			_canvasAlphaTween.setOnCompleteHandler(t =>
			{
				if (onEnd != null) onEnd();
				_canvasAlphaTween.destroy();
				_canvasAlphaTween = null;

			});
			_canvasAlphaTween.play();
		}
	}


}
