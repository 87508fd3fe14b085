using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
	/// <summary>
	/// Yes no window.
	/// </summary>
	public class YesNoWindow : WindowBase
	{
		/// <summary>
		/// The _title label.
		/// </summary>
		private Text _titleLabel;

		/// <summary>
		/// The _yes button.
		/// </summary>
		private Button _yesButton;

		/// <summary>
		/// The _no button.
		/// </summary>
		private Button _noButton;

		/// <summary>
		/// The _yes button label.
		/// </summary>
		private Text _yesButtonLabel;

		/// <summary>
		/// The _no button label.
		/// </summary>
		private Text _noButtonLabel;

		/// <summary>
		/// The _animation.
		/// </summary>
		private bool _animation = true;

		/// <summary>
		/// The on yes click.
		/// </summary>
		protected Action onYesClick = () => { };

		/// <summary>
		/// The on no click.
		/// </summary>
		protected Action onNoClick = () => { };

        /// <summary>
        /// Root size is the text size plus the margins, floored at the minimums. Text 300×40 gives
        /// 400×296, floored to 432×320. Text 500×200 gives 600×456.
        /// </summary>
        int _minX = 432;
        int _minY = 320;

        int _difX = 100;
        int _difY = 256;

        #region windowType
        public override WindowBase.WindowType windowType
		{
			get {
				return WindowBase.WindowType.YesNo;
			}
		}
        #endregion

        #region onClose
		/// <summary>
		/// Gets the on close.
		/// </summary>
		/// <value>The on close.</value>
		public override Action onClickModal
		{
            // A click on the modal counts as No. It always closes with animation, whatever
            // _animation holds.
            get {
                return () => {
                    if (onNoClick != null)
                    {
                        onNoClick();
                    }
                    AnimationClose();
                };
            }
		}
        #endregion

		#region TitleLabel
		/// <summary>
		/// Gets the title label.
		/// </summary>
		/// <value>The title label.</value>
        protected Text titleLabel
		{
			get
			{
				if (_titleLabel == null)
				{
					_titleLabel = this.FindDeep("TitleText", true).GetComponent<Text>();
				}
				return _titleLabel;
			}
		}
		#endregion

		#region yesButton
		/// <summary>
		/// Gets the yes button.
		/// </summary>
		/// <value>The yes button.</value>
        protected Button yesButton
		{
			get
			{
				if (_yesButton == null)
				{
					_yesButton = this.FindDeep("YesButton", true).GetComponent<Button>();
				}
				return _yesButton;
			}
		}
		#endregion
		
		#region noButton
		/// <summary>
		/// Gets the no button.
		/// </summary>
		/// <value>The no button.</value>
        protected Button noButton
		{
			get
			{
				if (_noButton == null)
				{
					_noButton = this.FindDeep("NoButton", true).GetComponent<Button>();
				}
				return _noButton;
			}
		}
		#endregion

		#region yesButtonLabel
		/// <summary>
		/// Sets the yes button label.
		/// </summary>
		/// <value>The yes button label.</value>
        public string yesButtonLabel
		{
			set
			{
				if (_yesButtonLabel == null)
				{
					_yesButtonLabel = yesButton.FindDeep("Text", true).GetComponent<Text>();
				}
				_yesButtonLabel.text = value;
			}
		}
        #endregion

        #region noButtonLabel
        /// <summary>
        /// Sets the no button label.
        /// </summary>
        /// <value>The no button label.</value>
        public string noButtonLabel
        {
            set
            {
                if (_noButtonLabel == null)
                {
                    _noButtonLabel = noButton.FindDeep("Text", true).GetComponent<Text>();
                }
                _noButtonLabel.text = value;
            }
        }
		#endregion

		#region Built-in methods
		/// <summary>
		/// Awake this instance.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			// Clicks are ignored unless the window is Opened, so presses during the open or close
			// animation do nothing.
			yesButton.onClick.AddListener(() =>
			{
				if (mode != WindowBase.Mode.Opened)
                {
					return;
				}

				// The callback must run before closing, because Dispose resets it to a no-op.
				if (onYesClick != null)
				{
					onYesClick();
				}

				if (_animation)
				{
					AnimationClose();
				}else{
					Close();
				}
			});

			noButton.onClick.AddListener(() =>
			{
				if (mode != WindowBase.Mode.Opened)
                {
					return;
				}

                if (onNoClick != null)
                {
                    onNoClick();
                }

                if (_animation)
                {                    
					AnimationClose();
                }
                else
                {
                    Close();
                }
            });
		}
		#endregion

        /// <summary>
        /// Build the specified titleStr, mainStr, onYesClick, onNoClick, yesButtonLabel, noButtonLabel and animation.
        /// </summary>
        /// <param name="titleStr">Title string.</param>
        /// <param name="mainStr">Main string.</param>
        /// <param name="onYesClick">On yes click.</param>
        /// <param name="onNoClick">On no click.</param>
        /// <param name="yesButtonLabel">Yes button label.</param>
        /// <param name="noButtonLabel">No button label.</param>
        /// <param name="animation">If set to <c>true</c> animation.</param>
		public static YesNoWindow Build(string title, string message, Action onYes, Action onNo = null, string yesText = "はい", string noText = "いいえ", bool animation = true)
        {
			// Requires the prefab static set by WindowManager.Awake. Instantiate has already run
			// Awake, so the button listeners exist before Initialize.
			var window = Instantiate(WindowManager.yesNoWindowPrefab).GetComponent<YesNoWindow>();
			window.Initialize(title, message, onYes, onNo, yesText, noText, animation);
            return window;
        }

        #region Public methods
        /// <summary>
        /// Initialize the specified titleStr, mainStr, onYesClick, onNoClick, yesButtonLabel, noButtonLabel and animation.
        /// </summary>
        /// <param name="titleStr">Title string.</param>
        /// <param name="mainStr">Main string.</param>
        /// <param name="onYesClick">On yes click.</param>
        /// <param name="onNoClick">On no click.</param>
        /// <param name="yesButtonLabel">Yes button label.</param>
        /// <param name="noButtonLabel">No button label.</param>
        /// <param name="animation">If set to <c>true</c> animation.</param>
		public void Initialize(string titleStr, string mainStr, Action onYesClick, Action onNoClick = null, string yesButtonLabel = "はい", string noButtonLabel = "いいえ", bool animation = true)
		{
            titleText = titleStr;
			mainText = mainStr;
			this.yesButtonLabel = yesButtonLabel;
			this.noButtonLabel = noButtonLabel;

			// Adding to the no-op defaults means a null argument simply adds nothing.
			this.onYesClick += onYesClick;
			this.onNoClick += onNoClick;

            _animation = animation;

            // Polls the text's sizeDelta each frame and resizes the window whenever the text grows
            // or shrinks.
            RectTransform textRectTransform = this.FindDeep("MainText", true).transform as RectTransform;
            RectTransform rootRectTransform = this.transform as RectTransform;
            textRectTransform
                .ObserveEveryValueChanged(a => a.sizeDelta)
                .Subscribe(sizeDelta =>
            {
                var scaleDeltaY = sizeDelta.y + _difY;
                var scaleDeltaX = sizeDelta.x + _difX;

                if (scaleDeltaY < _minY){
                    scaleDeltaY = _minY;
                }

                if (scaleDeltaX < _minX){
                    scaleDeltaX = _minX;
                }

                rootRectTransform.sizeDelta = new Vector2(scaleDeltaX, scaleDeltaY);
            });
        }

        public void EnableWarningFrame()
        {
            // Tints the window frame and the title for warnings. Call after Initialize or Build.
            GetComponent<Image>().color = new Color(1f, 0.5f, 0.5f);
            titleLabel.color = new Color(1f, 0f, 0f);
        }
        #endregion

        /// <summary>
        /// Destroy makes each instance single-use. It is deferred to the end of the frame, so the
        /// caller's SetActive and mode change still run.
        /// </summary>
        protected override void Dispose()
        {
			onYesClick = () => {};
            onNoClick = () => {};
            base.Dispose();
            Destroy (gameObject);
		}
	}
}
