/*
 * Full-screen overlay that sits behind a window and turns clicks on it into a callback.
 * WindowManager.OpenWithModal builds one per window and calls AnimationShow/AnimationHide or
 * Show/Hide from that window's open and close hooks. The animated pair fades the Image between
 * clear and half-transparent black. Both hide paths drop the click handlers and destroy the
 * object, so an instance is used once.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    /// <summary>
    /// Window modal.
    /// </summary>
    public class WindowModal : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Built in Awake; AnimationShow tweens towards its half-black color and AnimationHide
        /// tweens back from it.
        /// </summary>
        private GoTweenConfig _config;

        public bool modaling
        {
            get;
            private set;
        } 

		private Action _onClick = () => { };
        public event Action onClick
        {
            add { _onClick += value; }
            remove { _onClick -= value; }
        }

        public static WindowModal Build()
        {
			var windowModal = WindowManager.fullscreenModalPrefab;
            var output = Instantiate(windowModal).GetComponent<WindowModal>();
            return output;
        }

        void Awake()
        {
            _config = new GoTweenConfig();
            _config.setEaseType(GoEaseType.QuintOut);
            _config.colorProp("color", new Color(0f, 0f, 0f, 0.5f));
        }

		public void OnPointerClick(PointerEventData eventData)
		{
			if (_onClick != null)
			{
				_onClick();
			}
		}

        public void AnimationShow(float animationSec, Action onClickCallback = null)
        {
            var image = GetComponent<Image>();
            var output = Go.to(image, animationSec, _config);
            // The init handler sets the color to clear first, so the fade always starts from
            // transparent.
            output.setOnInitHandler((tween) =>
            {
                gameObject.SetActive(true);
                image.color = Color.clear;
                modaling = true;
            });
            // The callback is attached only after the fade ends, so clicks during the fade reach
            // no handler.
            output.setOnCompleteHandler((tween) =>
            {
                onClick += onClickCallback;
            });
        }

        public void AnimationHide(float animationSec)
        {
            var image = GetComponent<Image>();

            // Go.from runs from the config's half-black color to the current value, so setting
            // clear here makes the fade end transparent.
            image.color = Color.clear;
            var output = Go.from(image, animationSec, _config);
            output.setOnCompleteHandler((tween) =>
            {
                modaling = false;
                Destroy (gameObject);
            });
            // Handlers are dropped at once, so clicks during the fade-out do nothing.
            _onClick = () => {};
        }

        public void Show(Action onClickCallback = null)
        {
            modaling = true;
            onClick += onClickCallback;
        }
            
        public void Hide()
        {
            _onClick = () => {};
            modaling = false;
            Destroy(gameObject);
        }
    }
}
