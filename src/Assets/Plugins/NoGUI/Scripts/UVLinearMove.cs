/*
 * Scrolls a RawImage's texture by shifting the uvRect offset each frame at fixed U and V rates.
 * StartMove resets the rect and subscribes to the transform's per-frame update stream. EndMove
 * resets the rect again and disposes that subscription.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

namespace Jalriren.UI
{
    /// <summary>
    /// UVLinearMove
    /// </summary>
    [RequireComponent(typeof(RawImage))]
	public class UVLinearMove : MonoBehaviour
    {
        [SerializeField] private float _moveUPerSec;
        [SerializeField] private float _moveVPerSec;
        private RawImage _rawImage;
        private System.IDisposable _moveSubscription;
        /// <summary>
        /// Looks up the RawImage on first use, so StartMove works even before Awake-time caching
        /// would have run.
        /// </summary>
        private RawImage rawImage
        {
            get
            {
                if (_rawImage == null)
                {
                    _rawImage = GetComponent<RawImage>();
                }
                return _rawImage;
            }
        }

        public void StartMove()
        {
            rawImage.uvRect = new Rect(0, 0, 1, 1);
            _moveSubscription = this.transform.UpdateAsObservable().Subscribe(_ =>{
                // The offset accumulates rate times frame time while the size stays 1×1. Example:
                // a U rate of 0.5 at 60 fps adds about 0.0083 per frame.
                rawImage.uvRect = new Rect(rawImage.uvRect.x + _moveUPerSec * Time.deltaTime, rawImage.uvRect.y + _moveVPerSec * Time.deltaTime, 1, 1);
            });
        }

        public void EndMove()
        {
            rawImage.uvRect = new Rect(0, 0, 1, 1);
            if (_moveSubscription != null)
            {
                _moveSubscription.Dispose();
                _moveSubscription = null;
            }
        }
	}
}
