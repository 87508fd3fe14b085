using System;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;

namespace Scenes.Shared {
    /// <summary>
    /// Shows a stamp image loaded asynchronously from the stamp's asset_path, and can wire a click
    /// callback that receives the same stamp. Awake looks up the Image child and the Button. If
    /// either is missing, Initialize skips the image load or the click wiring.
    /// </summary>
    public class StampIcon : MonoBehaviour {
        private RawImage _stampRawImage;
        private Button _button;

        private StampMasterVO _stampMasterVO;

        private IDisposable _loadSub;

        private void Awake() {
            var rawImageGO = this.FindDeep("Image", true);
            if (rawImageGO != null) {
                _stampRawImage = rawImageGO.GetComponent<RawImage>();
            }

            _button = GetComponent<Button>();
        }

        public void Initialize(StampMasterVO stampMasterVO, Action<StampMasterVO> onClick = null) {
            _stampMasterVO = stampMasterVO;

            DisposeLoadSubscription();

            if (_stampRawImage != null) {
                // The image stays hidden until its texture arrives.
                _stampRawImage.enabled = false;

                _loadSub = SceneLoader.Instance.LoadAssetBundleAsync(_stampMasterVO.asset_path, (asset) => {
                    if (_stampRawImage != null) {
                        _stampRawImage.enabled = true;

                        _stampRawImage.texture = asset as Texture2D;
                    }

                    // The subscription is released once it has delivered, so a later Initialize
                    // has nothing left to dispose.
                    DisposeLoadSubscription();
                });
            }

            if (_button != null && onClick != null) {
                // Old listeners are cleared so a reused icon fires only the newest callback. When
                // onClick is null, earlier listeners are left in place.
                _button.onClick.RemoveAllListeners();
                _button.onClick.AddListener(() => onClick(_stampMasterVO));
            }
        }

        public void SetMaterial(Material material) {
            // This needs the Image child found in Awake.
            _stampRawImage.material = material;
        }

        private void DisposeLoadSubscription() {
            if (_loadSub != null) {
                _loadSub.Dispose();
                _loadSub = null;
            }
        }
    }
}
