/*
 * Makes a uGUI Button react to its own press state each frame: an Update observable swaps the
 * materials of the collected images (gray-scale when not interactable, bright while held, none
 * otherwise), fires the press and release callbacks once per edge, and plays GoTween scale chains
 * on the chosen RectTransform. Awake gathers the images and the transform to scale, either from a
 * descendant named "Image" or from the button itself, and reads the text outline color that later
 * restores the outline when interactability returns. Only one tween chain lives at a time, because
 * each new press or release destroys the running one first.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using System;

namespace Jalriren.UI
{
	public class ShadingButton : Button {

		List<Image> _buttonImages;
		RectTransform _scaleRT;
		Text _text;
		Color _outlineColor;

		GoTweenChain _currentChain;
		bool _preInteractive = true;

		public Action onPressed;
		public Action onReleased;
		public Action endReleased;

		void Awake()
		{
			_buttonImages = new List<Image>();
			// With an "Image" descendant, that child and its subtree become the visual part and
			// stop taking raycasts, so input is received by the button itself.
			var image = this.transform.FindDeep("Image", true);
			if (image != null) {
				var img = image.GetComponent<Image>();
				if (img != null) {
					img.raycastTarget = false;
					_buttonImages.Add(image.GetComponent<Image>());
				}
				foreach (Image i in image.GetComponentsInChildren(typeof(Image))) {
					i.raycastTarget = false;
					_buttonImages.Add(i);
				}
				_scaleRT = image.transform as RectTransform;
			} else {
				var img = GetComponent<Image>();
				if (img != null) {
					_buttonImages.Add(img);
				}
				_scaleRT = this.transform as RectTransform;
			}

			InitText();
			FixRectTransform();
			// Local flag captured by the Update lambda; it turns each hold into one press edge and
			// one release edge, so callbacks and tweens do not restart every frame.
			bool pressed = false;
			this.UpdateAsObservable().Subscribe(_ =>
			{
				if(interactable && !IsPressed()) {
					foreach (Image img in _buttonImages) {
						img.material = null;
					}
				} else if (!interactable) {
					foreach (Image img in _buttonImages) {
						img.material = Core.SceneLoader.Instance.materials.grayScele;
					}
				}
				if (IsPressed() && !pressed && interactable) {
					foreach (Image img in _buttonImages) {
						img.material = Core.SceneLoader.Instance.materials.bright;
					}
					OnPressedMove();
					pressed = true;
				} else if(!IsPressed()) {
					if (pressed && interactable) {
						foreach (Image img in _buttonImages) {
							img.material = null;
						}
						OnReleaseMove();
						pressed = false;
					}
				}

				// The outline is only touched when interactable changes, not on every frame.
				if(_preInteractive != interactable) {
					SetOutlineColor(interactable);
				}
				_preInteractive = interactable;
			});
		}

		void InitText()
		{
			var textObj = this.transform.FindDeep("Text", true);
			if (textObj != null) {
				_text = textObj.GetComponent<Text>();
			}
			if (_text) {
				var outline = _text.GetComponent<Outline>();
				if (outline != null) {
					_outlineColor = outline.effectColor;
				}
			}
		}

		void SetOutlineColor(bool interactive)
		{
			// Skips when InitText read no Outline color, since _outlineColor then still holds its
			// default.
			if (_text == null || _outlineColor == default(Color)) return;

			var outlines = _text.GetComponents<Outline>();
			if (interactive) {
				foreach (Outline o in outlines) {
					o.effectColor = _outlineColor;
				}
			} else {
				foreach (Outline o in outlines) {
					o.effectColor = new Color(0f, 0f, 0f, 0.5f);
				}
			}
		}

		private void FixRectTransform()
		{
		}

		void OnPressedMove()
		{
			if (onPressed != null) {
				onPressed();
			}

			DisposeCurrentChain();
			_currentChain = new GoTweenChain();

			// Press squashes to 0.85 and then settles at 0.95 over 0.2 s in total, leaving the
			// button slightly shrunk while held.
			GoTween sgt1 = new GoTween(_scaleRT, 0.1f, new GoTweenConfig().scale(0.85f));
			GoTween sgt2 = new GoTween(_scaleRT, 0.1f, new GoTweenConfig().scale(0.95f));

			_currentChain.append(sgt1);
			_currentChain.append(sgt2);

			_currentChain.play();

			_currentChain.setOnCompleteHandler(t =>
			{
				DisposeCurrentChain();
			});
		}

		void OnReleaseMove()
		{
			if (onReleased != null) {
				onReleased();
			}

			DisposeCurrentChain();
			_currentChain = new GoTweenChain();

			// Release overshoots to 1.15, dips to 0.95 and rests at 1 after 0.25 s; endReleased
			// fires from the completion handler once this bounce ends.
			GoTween sgt1 = new GoTween(_scaleRT, 0.1f, new GoTweenConfig().scale(1.15f));
			GoTween sgt2 = new GoTween(_scaleRT, 0.1f, new GoTweenConfig().scale(0.95f));
			GoTween sgt3 = new GoTween(_scaleRT, 0.05f, new GoTweenConfig().scale(1f));

			_currentChain.append(sgt1);
			_currentChain.append(sgt2);
			_currentChain.append(sgt3);

			_currentChain.play();

			_currentChain.setOnCompleteHandler(t =>
			{
				DisposeCurrentChain();
				if(endReleased != null) {
					endReleased();
				}
			});
		}

		void DisposeCurrentChain()
		{
			if (_currentChain != null) {
				_currentChain.destroy();
				_currentChain = null;
			}
		}
	}

}
