/*
 * Gives lazy access to the CanvasModal object found by name under the App object, and lets callers
 * switch its Image on or off, which decides whether it catches raycasts.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;

namespace Scenes.Shared
{
    public class CanvasModal : MonoBehaviour
    {
        static CanvasModal _instance;

        Image _image;

        #region プロパティ

        public bool raycast {
            // Relies on Awake having already cached the Image.
            set { this._image.enabled = value; }
        }

        #endregion プロパティ

        #region Awake

        void Awake ()
        {
            this._image = this.GetComponent<Image> ();
        }

        /// <summary>シングルトンインスタンス</summary>	
        public static CanvasModal Instance {
            get {
                if (_instance == null) {
                    _instance = App.Instance.gameObject.FindDeep ("CanvasModal", true).GetComponent<CanvasModal> ();
                }
                return _instance;
            }
        }

        #endregion Awake

    }
}
