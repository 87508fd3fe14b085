/*
 * Reusable key ring icon. Awake looks up optional child components by name, and every later step
 * checks whether they were found. One Initialize overload, for an owned ring, shows its level and
 * the face of the unit wearing it. The other, for master data only, hides the face. The texture
 * loads asynchronously with the image disabled until it arrives, and a new load cancels the
 * pending one.
 */
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Shared
{
    public class KeyRingIcon : MonoBehaviour
    {
        /// <summary>
        /// Each of these stays null when the matching child is missing from the prefab.
        /// </summary>
        RawImage _keyRingIconRawImage;
        Text _statusText;
        UnitFaceIcon _equipmentUnitFaceIcon;
        List<System.IDisposable> _loadSubs;
        /// <summary>
        /// Public so list code can read which ring this icon shows.
        /// </summary>
        public KeyRingVO _keyRingVO;
        void Awake()
        {
            var icon = this.FindDeep("Icon", true);
            if (icon != null)
                _keyRingIconRawImage = icon.GetComponent<RawImage>();
            var unitFaceIcon = this.FindDeep("UnitFaceIcon", true);
            if (unitFaceIcon != null)
                _equipmentUnitFaceIcon = unitFaceIcon.GetComponent<UnitFaceIcon>();
            var statusText = this.FindDeep("StatusText", true);
            if (statusText != null)
                _statusText = statusText.GetComponent<Text>();
        }
        public void Initialize(KeyRingVO keyRingVO, bool equipIconOn = true)
        {
            _keyRingVO = keyRingVO;
            SetKeyRingIcon(_keyRingVO.master.asset_bundle_keyring_icon_path);
            if (_statusText != null)
                _statusText.text = "Lv." + _keyRingVO.level;
            if (_equipmentUnitFaceIcon != null) 
            {
                // Resets any gray left by SetShadow when the icon is reused.
                _keyRingIconRawImage.color = Color.white;
                // Linear search by unit_id; no match means the ring is unequipped, so the face is
                // hidden.
                var keyRingUnit = App.core.unitVOs.Find(x => x.id == _keyRingVO.unit_id);
                // equipIconOn false hides the face even when a wearer exists.
                if (keyRingUnit != null && equipIconOn)
                {
                    _equipmentUnitFaceIcon.gameObject.SetActive(true);
                    _equipmentUnitFaceIcon.Initialize(keyRingUnit);
                }
                else
                    _equipmentUnitFaceIcon.gameObject.SetActive(false);
            }
        }

        public void Initialize(KeyRingMasterVO keyRingMasterVO)
        {
            // Master data has no owner, so the face icon is always hidden.
            SetKeyRingIcon(keyRingMasterVO.asset_bundle_keyring_icon_path);
            if (_equipmentUnitFaceIcon != null)
            {
                _equipmentUnitFaceIcon.gameObject.SetActive(false);
            }
        }


        public void SetKeyRingIcon(string keyRingIconPath)
        {
            // Cancels the earlier load first, so only the latest path's texture is applied.
            DisposeLoadSubscription();

            if (_keyRingIconRawImage != null)
            {
                var assetBundleList = new List<string> { keyRingIconPath };
                // Hidden until the texture arrives, so the previous texture is not shown while
                // loading.
                _keyRingIconRawImage.enabled = false;
                _loadSubs = SceneLoader.Instance.LoadAssetBundlesAsync(assetBundleList, assets =>
                {
                    _keyRingIconRawImage.enabled = true;
                    _keyRingIconRawImage.texture = (Texture2D)assets[keyRingIconPath];
                    // Subscriptions are dropped once loading finishes, so a later call has nothing
                    // stale to dispose.
                    DisposeLoadSubscription();
                });
            }
        }
        private void DisposeLoadSubscription()
        {
            if (_loadSubs != null)
            {
                foreach (var loadSub in _loadSubs)
                {
                    if (loadSub != null)
                        loadSub.Dispose();
                }
                _loadSubs.Clear();
                _loadSubs = null;
            }
        }
        public void SetShadow(bool isActive)
        {
            if (isActive)
            {
                // Gray tints the icon as shadowed; white restores normal color.
                _keyRingIconRawImage.color = Color.gray;
            }
            else
            {
                _keyRingIconRawImage.color = Color.white;
            }
        }

        /// <summary>
        /// Each material applies only if its target component was found in Awake.
        /// </summary>
        public void SetMaterial(Material material, Material textMaterial)
        {
            if (_keyRingIconRawImage != null)
            {
                _keyRingIconRawImage.material = material;
            }
            if (_statusText != null)
            {
                _statusText.material = textMaterial;
            }
        }
    }
}
