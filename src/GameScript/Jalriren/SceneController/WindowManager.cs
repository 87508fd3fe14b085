using Jalriren.Sound;
using UnityEngine;

namespace Jalriren.SceneController
{
    /// <summary>
    /// Window manager.
    /// </summary>
    public class WindowManager : MonoBehaviour
	{
		#region Const fields
		/// <summary>
		/// The default animation sec.
		/// </summary>
		public const float DEFAULT_ANIMATION_SEC = 0.15f;
		#endregion
		
        #region Static fields
        /// <summary>
        /// The _instance.
        /// </summary>
        private static WindowManager _instance;

        /// <summary>
        /// The windows parent game object.
        /// </summary>
		private static GameObject _windowsParentGO;
        #endregion
        
        #region SerializeField fields
        /// <summary>
        /// The __standard confirm window prefab.
        /// </summary>
        [SerializeField]
	    private GameObject __confirmWindowPrefab;

        /// <summary>
        /// The _standard confirm window prefab.
        /// </summary>
        private static GameObject _confirmWindowPrefab;

        /// <summary>
        /// The __standard yes no window prefab.
        /// </summary>
        [SerializeField]
        private GameObject __yesNoWindowPrefab;

		/// <summary>
		/// The _standard yes no window prefab.
		/// </summary>
		private static GameObject _yesNoWindowPrefab;

        /// <summary>
        /// The __full screen modal prefab.
        /// </summary>
        [SerializeField]
        private GameObject __fullscreenModalPrefab;

		/// <summary>
		/// The _full screen modal prefab.
		/// </summary>
		private static GameObject _fullscreenModalPrefab;

	    /// <summary>
	    /// The unit sort window prefab.
	    /// </summary>
	    [SerializeField]
	    private GameObject __unitSortWindowPrefab;

	    /// <summary>
	    /// The _unit sort window prefab.
	    /// </summary>
	    private static GameObject _unitSortWindowPrefab;

        /// <summary>
        /// The __cancel se.
        /// </summary>
	    [SerializeField]
	    private SEContainer __cancelSE;

        /// <summary>
        /// The _cancel se.
        /// </summary>
	    private static SEContainer _cancelSE;
	    #endregion

        #region Static properties
        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static WindowManager instance
        {
            get
            {
                // Requires a WindowManager in the loaded scene. DontDestroyOnLoad keeps it, and
                // the windows under it, across scene loads.
                if(_instance == null)
                {
                    _instance = FindObjectOfType<WindowManager>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        /// <summary>
        /// Gets the standard confirm window prefab.
        /// </summary>
        /// <value>The standard confirm window prefab.</value>
	    public static GameObject confirmWindowPrefab {
            get
            {
                return _confirmWindowPrefab;
            }
	    }

        /// <summary>
        /// Gets the standard yes no window prefab.
        /// </summary>
        /// <value>The standard yes no window prefab.</value>
        public static GameObject yesNoWindowPrefab {
            get
            {
				return _yesNoWindowPrefab;
            }
        }

        /// <summary>
        /// Gets the full screen modal prefab.
        /// </summary>
        /// <value>The full screen modal prefab.</value>
        public static GameObject fullscreenModalPrefab {
            get
            {
				return _fullscreenModalPrefab;
            }
        }

	    /// <summary>
	    /// Gets the unit sort window prefab.
	    /// </summary>
	    /// <value>The unit sort window prefab.</value>
	    public static GameObject unitSortWindowPrefab {
	        get
	        {
				return _unitSortWindowPrefab;
	        }
	    }

        /// <summary>
        /// Gets the cancel se.
        /// </summary>
        /// <value>The cancel se.</value>
	    public static SEContainer cancelSE {
	        get
	        {
				return _cancelSE;
	        }
	    }
		#endregion

        #region Built-in methods
        /// <summary>
        /// Awake this instance.
        /// </summary>
        void Awake ()
        {
            // The serialized references are copied into statics for the static getters and Build
            // methods. They stay null until a WindowManager has run Awake, and a later instance's
            // Awake overwrites them.
            _confirmWindowPrefab = __confirmWindowPrefab;
            _yesNoWindowPrefab = __yesNoWindowPrefab;
            _fullscreenModalPrefab = __fullscreenModalPrefab;
            _unitSortWindowPrefab = __unitSortWindowPrefab;
            _cancelSE = __cancelSE;
        }
        #endregion



        #region Public methods
        /// <summary>
        /// Opens the with modal.
        /// </summary>
        public static WindowModal OpenWithModal(WindowBase window, bool animation = true)
        {
            Scenes.Shared.CanvasModal.Instance.raycast = false;
            // Windowは「部屋」、WindowModalはその「部屋にある扉」のようなイメージです。
			WindowModal modal = WindowModal.Build();

			// Windowに「開いた」タイミングで「モーダル」も移動させます。
	        // WindowがVisibleになる前にしたいので先に定義しておきます。
            if(animation){
                // The modal's show takes the same time as the window's open animation.
                // onClickModal is read when the click happens, so a subclass override such as
                // YesNoWindow's is used.
                window.onBeforeOpen += () => {
					// WindowModalをWindowが開き終わるまでに表示し終わるようにします。
					modal.AnimationShow(DEFAULT_ANIMATION_SEC, () => {
                        // The modal attaches this callback only once its fade-in completes, so
                        // clicks during the fade do nothing.
                        if(window.onClickModal != null){
                            cancelSE.PlaySE();
                            window.onClickModal();
                        }
                    });
                };
                // This runs from both Close and AnimationClose. Dispose then clears it, so each
                // modal is hidden at most once.
                window.onBeforeClose += () =>
                {
                    modal.AnimationHide(DEFAULT_ANIMATION_SEC);
                };
            }else{
                window.onBeforeOpen += () => {
                    modal.Show(() => {
                        if(window.onClickModal != null){
                            cancelSE.PlaySE();
                            window.onClickModal();
                        }
                    });
                };
                window.onBeforeClose += () =>
                {
                    modal.Hide();
                };
            }

            // WindowとWindowModalの親をWindowManagerにします。
            modal.transform.SetParent(instance.transform, false);
            // The window is parented after the modal, so it becomes the later sibling and is drawn
            // above it. Passing false keeps the prefab's local layout.
            window.transform.SetParent(instance.transform, false);

            if(animation){
                window.AnimationOpen(DEFAULT_ANIMATION_SEC);
            }else{
                window.Open();
            }

            return modal;
		}

		/// <summary>
		/// Opens with animation but without a modal, so only the window's own buttons can close it.
		/// </summary>
		public static void Open(WindowBase window)
		{
			window.transform.SetParent(instance.transform, false);
            window.AnimationOpen(DEFAULT_ANIMATION_SEC);
		}

		/// <summary>
		/// Closes the all window.
		/// </summary>
        public static void CloseAllWindow()
        {
            // Every child with a WindowBase gets AnimationClose. Children that are not Opened log
            // a warning and stay as they are. Modal objects are hidden through each window's
            // onBeforeClose.
            foreach (Transform t in instance.transform)
            {
                var window = t.GetComponent<WindowBase>();
				if (window != null)
				{
                    window.AnimationClose();
				}
            }
        }

		/// <summary>
		/// Determines whether this instance is open any window.
		/// </summary>
		/// <returns><c>true</c> if this instance is open any window; otherwise, <c>false</c>.</returns>
		public static bool IsOpenAnyWindow()
		{
			foreach (Transform t in instance.transform)
			{
				// A window counts while it is active, including while it is opening or closing.
				// Closed windows are deactivated or destroyed.
				if (t.gameObject.activeSelf && t.GetComponent<WindowBase>() != null)
				{
					return true;
				}
			}
			return false;
		}
        #endregion
    }
}
