/*
 * Draws one equip slot as locked, empty (install button) or holding a key ring whose image is
 * loaded asynchronously from an asset bundle. Initialize hides all three panels and then shows
 * one. A ring image load cancels any earlier pending load, so only the latest callback can set the
 * texture. When the loaded ring's id matches the id passed to Initialize, the image drops in with
 * a bounce tween, and a sound plays after a short wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.Sound;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class KeyRingEquipListItem : MonoBehaviour
    {
        /// <summary>
        /// Public because KeyRingEquipScreen attaches its click listener to this panel's Button.
        /// </summary>
        [SerializeField] public GameObject _install;
        [SerializeField] GameObject _locked;
        /// <summary>
        /// Indexed by slot position, so it needs an entry for every position that can be locked.
        /// </summary>
        [SerializeField] List<Sprite> _lockedIconList;
        [SerializeField] GameObject _equipKeyRing;
        [SerializeField] SEContainer _putSE;
        /// <summary>
        /// -1 unless a ring was just equipped; it is compared with the loaded ring's id to decide
        /// whether to animate.
        /// </summary>
        private int _equipedKeyRingId = -1;
        public Button _unEquipButton;
        public RawImage _keyRingImage;
        public Action<int> onClick;
        List<IDisposable> _loadSubs;

        public void Initialize(KeyRingVO keyRingVO, bool isLock, int position, int equipedKeyRingId)
        {
            // Every panel is reset first, so at most one of the three states is visible after this
            // call.
            _install.SetActive(false);
            _locked.SetActive(false);
            _equipKeyRing.SetActive(false);
            _equipedKeyRingId = equipedKeyRingId;
            // Lock wins over content: a locked position ignores keyRingVO even if it is non-null.
            if (isLock)
            {
                _locked.FindDeep("Icon").GetComponent<Image>().sprite = _lockedIconList[position];
                _locked.SetActive(true);
            }
            else if (keyRingVO == null)
            {
                _install.SetActive(true);
            }
            else
            {
                SetKeyRingIcon(keyRingVO);
            }
        }

        public void SetKeyRingIcon(KeyRingVO keyRingVO)
        {
            // Cancels an earlier load still in flight, so a slower stale load cannot overwrite
            // this ring's texture.
            DisposeLoadSubscription();
            var assetBundleList = new List<string> { keyRingVO.master.asset_bundle_keyring_path };

            _loadSubs = SceneLoader.Instance.LoadAssetBundlesAsync(assetBundleList, assets =>
            {
                _equipKeyRing.SetActive(true);
                // The texture is looked up by the same path that was requested.
                _keyRingImage.texture = (Texture2D)assets[keyRingVO.master.asset_bundle_keyring_path];
                DisposeLoadSubscription();
                // Only the freshly equipped ring animates. For example, after ring 12 is equipped,
                // only the slot holding id 12 drops and plays the sound.
                if (keyRingVO.id == _equipedKeyRingId)
                {
                    PutAnimation();
                    StartCoroutine(PlaySoundAfterWait());
                }
            });
        }

        private void PutAnimation()
        {
            var _rectTransform = _keyRingImage.transform as RectTransform;
            // Starts 50 units up and bounces down to y = -78 over 1 second.
            _rectTransform.anchoredPosition = new Vector2(0, 50);
            var chain = new GoTweenChain();
            chain.append(_rectTransform.anchoredPositionTo(1f, new Vector2(0, -78), GoEaseType.BounceOut));
            // The chain destroys itself when it completes, so nothing keeps a reference to the
            // tween.
            chain.setOnCompleteHandler(t => t.destroy());
            chain.play();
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
        IEnumerator PlaySoundAfterWait()
        {
            // The sound starts 0.4 s into the 1 s drop tween.
            yield return new WaitForSeconds(0.4f);
            _putSE.PlaySE();
        }
    }
}
