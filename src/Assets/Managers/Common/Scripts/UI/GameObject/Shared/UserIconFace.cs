/*
 * Shows a unit's face icon on the RawImage named UnitIcon. It builds an image path and a mask path
 * from the appearance code and loads both asset bundles together. When both arrive, the face
 * becomes the texture and a new material using the UI/GradiateMask shader receives the mask as
 * _MaskTex. The image is hidden while loading, and loads still pending from an earlier call are
 * disposed first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;

namespace Scenes.Shared {
    /// <summary>
    /// ユーザーアイコン
    /// </summary>
    public class ProfileFaceIcon : MonoBehaviour {
        private RawImage _unitIconRawImage;

        private List<IDisposable> _loadSubs;

        private void Awake() {
            var unitIconImageGO = this.FindDeep("UnitIcon", true);
            if (unitIconImageGO != null) {
                _unitIconRawImage = unitIconImageGO.GetComponent<RawImage>();
            }
        }

        public void SetUnitFaceIcon(int appearance_code) {
            // If Awake did not find the UnitIcon child, the call does nothing.
            if (_unitIconRawImage != null) {
                DisposeLoadSubscription();

                // Both paths use the same file name under different roots. The full paths are also
                // the keys used to read the loaded assets back.
                var faceIconName = UnitVO.GetImageNameFromAppearanceCode(appearance_code);
                var face_icon_image_path = AssetBundlePaths.face_icon_path + faceIconName;
                var face_icon_mask_path = AssetBundlePaths.face_icon_mask_path + faceIconName;
                var assetPaths = new List<string>();
                assetPaths.Add(face_icon_image_path);
                assetPaths.Add(face_icon_mask_path);

                _unitIconRawImage.enabled = false;

                _loadSubs = SceneLoader.Instance.LoadAssetBundlesAsync(assetPaths, (assets) => {
                    if (_unitIconRawImage != null) {
                        _unitIconRawImage.texture = assets[face_icon_image_path] as Texture2D;

                        string shaderName = "UI/GradiateMask";
                        Shader shader = Shader.Find(shaderName);
                        // A new material is made on every load. Shader.Find returns null if the
                        // shader is not included in the build.
                        var material = new Material(shader);
                        material.SetTexture("_MaskTex", assets[face_icon_mask_path] as Texture2D);
                        _unitIconRawImage.material = material;

                        _unitIconRawImage.enabled = true;
                    }

                    DisposeLoadSubscription();
                });
            }
        }

        private void DisposeLoadSubscription() {
            if (_loadSubs != null) {
                // Null entries are skipped. The list is then dropped, so the next call starts
                // empty.
                foreach (var loadSub in _loadSubs) {
                    if (loadSub != null) { loadSub.Dispose(); }
                }

                _loadSubs.Clear();
                _loadSubs = null;
            }
        }
    }
}
