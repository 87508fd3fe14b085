using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    /// <summary>
    /// Window base.
    /// </summary>
    public abstract class WindowBase : MonoBehaviour
    {
        /// <summary>
        /// The animation sec.
        /// </summary>
        protected float animationSec;

        /// <summary>
        /// The _scale config.
        /// </summary>
        protected GoTweenConfig _scaleConfig;

        /// <summary>
        /// The _alpha config.
        /// </summary>
        protected GoTweenConfig _alphaConfig;

        /// <summary>
        /// The init vec3.
        /// </summary>
        private readonly Vector3 initVec3 = new Vector3(0.8f, 0.8f, 1f);

        /// <summary>
        /// The _title text.
        /// </summary>
		protected Text _titleText;

        /// <summary>
        /// The _main text.
        /// </summary>
		protected Text _mainText;

        /// <summary>
        /// The _canvas group.
        /// </summary>		
		protected CanvasGroup _canvasGroup;

        /// <summary>
        /// The on before open.
        /// </summary>		
        public Action onBeforeOpen = () => { };

        /// <summary>
        /// The on after open.
        /// </summary>		
        public Action onAfterOpen = () => { };

        /// <summary>
        /// The on before close.
        /// </summary>		
        public Action onBeforeClose = () => { };

        #region mode
        /// <summary>
        /// The mode.
        /// </summary>
        public enum Mode
        {
            /// <summary>
            /// Awake sets Closed. Open and the animated paths move the mode forward; Close and
            /// AnimationClose accept only Opened, and AnimationOpen accepts only Closed.
            /// </summary>
            None,
            Closed,
            Opening,
            Opened,
            Closing,
            }

        /// <summary>
        /// Gets or sets the mode.
        /// </summary>
        public Mode mode
        {
            get;
            protected set;
        }
        #endregion

        #region windowType
        /// <summary>
        /// The type of the window.
        /// </summary>
        public enum WindowType
        {
            Default,
            Close,
            Confirm,
            YesNo
        }

        /// <summary>
        /// Gets the type of the window.
        /// </summary>
        /// <value>The type of the window.</value>
        public virtual WindowType windowType
        {
            get {
                return WindowType.Default;
            }
        }
        #endregion

        #region onClickModal
        /// <summary>
        /// Gets the on close.
        /// </summary>
        /// <value>The on close.</value>
        public virtual Action onClickModal
        {
            // By default a click on the modal behind the window plays the close animation. The
            // delegate is built on each read, so a subclass override takes effect at click time.
            get { return () => AnimationClose();}
        }
        #endregion

        #region titleText
        /// <summary>
        /// Sets the title text.
        /// </summary>
        /// <value>The title text.</value>
        protected string titleText
        {
            set
            {
                // The child named "TitleText" is looked up on the first set only and then cached.
                if (_titleText == null)
                {
                    _titleText = this.FindDeep("TitleText", true).GetComponent<Text>();
                }
                _titleText.text = value;
            }
        }
        #endregion

        #region mainText
        /// <summary>
        /// Sets the main text.
        /// </summary>
        /// <value>The main text.</value>
        protected string mainText
        {
            set
            {
                if (_mainText == null)
                {
                    _mainText = this.FindDeep("MainText", true).GetComponent<Text>();
                }
                _mainText.text = value;
            }
        }
        #endregion

        #region canvasGroup
        /// <summary>
        /// Gets the canvas group.
        /// </summary>
        /// <value>The canvas group.</value>
        protected CanvasGroup canvasGroup
        {
            get
            {
                // Looked up once and cached. Every alpha change and alpha tween needs a
                // CanvasGroup on this object.
                if (_canvasGroup == null)
                {
                    _canvasGroup = GetComponent<CanvasGroup>();
                }
                return _canvasGroup;
            }
        }
        #endregion

        #region Built-in methods
        /// <summary>
        /// Awake this instance.
        /// </summary>
        protected virtual void Awake()
        {
            // Both configs are shared by opening and closing. With Go.from they mark the start of
            // the tween (scale 0.8, alpha 0), and with Go.to they mark the end.
            _scaleConfig = new GoTweenConfig();
            _scaleConfig.setEaseType(GoEaseType.Linear);
            _scaleConfig.addTweenProperty(new Vector3TweenProperty("localScale", initVec3, false));

            _alphaConfig = new GoTweenConfig();
            _alphaConfig.setEaseType(GoEaseType.QuintIn);
            _alphaConfig.addTweenProperty(new FloatTweenProperty("alpha", 0f, false));

            // Starting in Closed is what lets the first AnimationOpen pass its guard.
            mode = Mode.Closed;
        }
        #endregion

        #region Public methods
        #region Run Animation
        /// <summary>
        /// Open this instance.
        /// </summary>
        public void Open ()
        {
            // Both open callbacks run at once, before the object is active. Mode goes straight to
            // Opened with no Opening step.
            if (onBeforeOpen != null)
            {
                onBeforeOpen();
            }

            if(onAfterOpen != null)
            {
                onAfterOpen();
            }

            gameObject.SetActive (true);
            canvasGroup.alpha = 1f;
            transform.localScale = new Vector3(1f, 1f, 1f);
            mode = Mode.Opened;
        }
        
        /// <summary>
        /// Close this instance.
        /// </summary>
        public void Close()
        {
            // While Opening or Closing this only logs a warning. onBeforeClose does not run and
            // the window stays as it is.
            if (mode != Mode.Opened)
            {
                Debug.logger.LogWarning("Warning", "should wait open window!");
                return;
            }

            if (onBeforeClose != null)
            {
                onBeforeClose();
            }

            // Dispose runs after onBeforeClose, so handlers added for this opening fire once and
            // do not carry over to the next one.
            Dispose ();

            gameObject.SetActive (false);
            canvasGroup.alpha = 0f;
            mode = Mode.Closed;
        }
        
		/// <summary>
		/// Raises the animation open event.
		/// </summary>
		public virtual void AnimationOpen (float animationSec = WindowManager.DEFAULT_ANIMATION_SEC)
		{
		    // The object is activated even when the guard below rejects the call.
		    gameObject.SetActive(true);

		    if (mode != Mode.Closed)
		    {
		        Debug.logger.LogWarning("Warning", "should wait close window!");
		        return;
		    }

		    if (onBeforeOpen != null)
		    {
		        onBeforeOpen();
		    }

		    // Scale is set to 1 first because Go.from animates from the config's 0.8 back to the
		    // current value. The assignment also stores the duration, and AnimationClose reuses
		    // it.
		    RectTransform rectTransform = this.transform as RectTransform;
		    rectTransform.localScale = new Vector3(1f, 1f, 1f);
		    GoTween output = Go.from(rectTransform, this.animationSec = animationSec, _scaleConfig);

		    // Alpha is set to 1 so the tween runs from the config's 0 up to 1.
		    canvasGroup.alpha = 1;
		    Go.from(canvasGroup, this.animationSec, _alphaConfig);

		    // Only the scale tween drives the mode. Mode stays Closed until the first tween
		    // update, then becomes Opening.
		    output.setOnUpdateHandler((tween) =>
		    {
		        mode = Mode.Opening;
		    });

		    // onAfterOpen runs only once the scale tween has finished.
		    output.setOnCompleteHandler((tween) =>
		    {
		        mode = Mode.Opened;

				if(onAfterOpen != null){
					onAfterOpen();
				}
		    });
		}
        
		/// <summary>
		/// Raises the animation close event.
		/// </summary>
		public virtual void AnimationClose(Jalriren.UI.CutInOut cutInOut = null)
		{
            if (mode != Mode.Opened)
            {
                Debug.logger.LogWarning("Warning", "should wait open window!");
                return;
            }

            if(onBeforeClose != null){
                onBeforeClose();
			}

            if (cutInOut != null)
            {
                // The effect is moved to the window's parent, keeping its world position, so the
                // window's fade does not hide it. It is destroyed just after its fade ends, e.g.
                // 0.15 s gives 0.16 s.
                cutInOut.transform.SetParent(transform.parent, true);
                cutInOut.StartFadeOut(animationSec, new Vector2(-600f, (cutInOut.transform as RectTransform).anchoredPosition.y));
                Destroy(cutInOut.gameObject, animationSec + 0.01f);
            }

            RectTransform rectTransform = this.transform as RectTransform;
            // The duration is the one stored by the last AnimationOpen. It stays 0 if the window
            // was only opened with Open.
            GoTween output = Go.to(rectTransform, animationSec, _scaleConfig);

            Go.to(canvasGroup, animationSec, _alphaConfig);

            output.setOnUpdateHandler((tween) =>
            {
                mode = Mode.Closing;
            });

            output.setOnCompleteHandler((tween) =>
            {
                // The callbacks are reset before the object is deactivated. Returning to Closed
                // allows a reopen unless a subclass's Dispose destroys the object.
                Dispose();
                gameObject.SetActive (false);
                mode = Mode.Closed;
            });
        }
        #endregion
        #endregion

        #region Protected methods
        /// <summary>
        /// Releases all resources used by this <see cref="WindowBase"/> object.
        /// </summary>
        protected virtual void Dispose ()
		{
            // No-op lambdas are used instead of null, so later += subscriptions still combine and
            // the null checks never skip them.
            onBeforeOpen = () => { };
            onBeforeClose = () => { };
            onAfterOpen = () => { };
		}
        #endregion
    }
}
