/*
 * Plays a short reward animation for a key-ring ticket item. Initialize sets the item icon and the
 * job-name texture, spawns a particle burst, starts a delayed fade-out, and loads three key-ring
 * textures that slide into place as they arrive. The fade chain controls the lifetime: after a
 * two-second wait the CanvasGroup alpha tweens to zero over one second. Then the stored callback
 * runs, and Dispose tears down the tweens, the pending loads and the GameObject. Tweens and load
 * handles are collected in lists so that Dispose can reach all of them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Scenes.Shared;

namespace Scenes.Gacha
{
    public class GachaKeyRingTicketEffect : MonoBehaviour
    {
        [SerializeField]
        ItemIcon _itemIcon;
        [SerializeField]
        RawImage _jobKindImage;
        [SerializeField]
        GameObject _particlePrefab;
        [SerializeField]
        RawImage[] _keyRingImages;
        [SerializeField]
        Texture2D[] _jobNameTextures;

        /// <summary>
        /// Invoked once the fade chain completes, just before Dispose.
        /// </summary>
        Action _callback;

        GoTweenChain _alphaFadeChain;

        /// <summary>
        /// Load handles are kept so that Dispose can dispose any that are still pending.
        /// </summary>
        List<IDisposable> _loadSubList = new List<IDisposable>();
        List<GoTween> _tweenList = new List<GoTween>();

        /// <summary>
        /// Kinds other than the six key-ring tickets fall back to job kind 1. The particle is
        /// destroyed after 2 seconds, which matches the delay before the fade begins.
        /// </summary>
        public void Initialize(ItemVO itemVO,Action callback)
        {   
            _callback = callback;
            _itemIcon.Initialize(itemVO.master, null);
            var jobKind = GetJobKind(itemVO.master.kind);
            // The index runs from 1 through 6, so _jobNameTextures needs at least seven entries;
            // slot 0 is never read.
            _jobKindImage.texture = _jobNameTextures[jobKind];
            var particle = Instantiate(_particlePrefab).transform as RectTransform;
            particle.SetParent(this.transform, false);
            particle.anchoredPosition = new Vector2(20, 100);
            Destroy(particle.gameObject, 2.0f);
            PlayAlphaFadeTween();
            PlayAnimation(jobKind);
        }

        int GetJobKind(int itemKind)
        {
            switch ((ItemMasterVO.ITEM_KIND)itemKind)
            {
                case ItemMasterVO.ITEM_KIND.KEY_RING_TICKET_1:
                    return 1;
                case ItemMasterVO.ITEM_KIND.KEY_RING_TICKET_2:
                    return 2;
                case ItemMasterVO.ITEM_KIND.KEY_RING_TICKET_3:
                    return 3;
                case ItemMasterVO.ITEM_KIND.KEY_RING_TICKET_4:
                    return 4;
                case ItemMasterVO.ITEM_KIND.KEY_RING_TICKET_5:
                    return 5;
                case ItemMasterVO.ITEM_KIND.KEY_RING_TICKET_6:
                    return 6;
                default: return 1;

            }
        }

        void PlayAlphaFadeTween()
        {
            var halfSecFadeConfig = new GoTweenConfig()
                .addTweenProperty(new FloatTweenProperty("alpha", 0, false))
                .setEaseType(GoEaseType.CubicIn);
            _alphaFadeChain = new GoTweenChain();
            // The GameObject must carry a CanvasGroup. Its alpha tweens to 0 over 1.0 s with
            // cubic-in easing after a 2.0 s delay, so the whole effect lasts about three seconds.
            _alphaFadeChain.appendDelay(2.0f).append(new GoTween(this.GetComponent<CanvasGroup>(), 1.0f, halfSecFadeConfig));
            _alphaFadeChain.setOnCompleteHandler((t) =>
            {
                _callback();
                Dispose();
            });
            _alphaFadeChain.play();
        }

        void PlayAnimation(int jobKind)
        {
            // An asset name is this base plus the job kind, "0" and a 1-based index. For job kind
            // 3, the loads request keyring_path followed by 30301, 30302 and 30303.
            var basePath = AssetBundlePaths.keyring_path + "30";
            for (int i = 0; i < 3; i++)
            {
                // Copies the loop variable so each callback addresses its own image; otherwise the
                // lambda would capture the shared i.
                var tmpI = i;
                // Hidden until its texture arrives, so no empty image is shown.
                _keyRingImages[tmpI].enabled = false;
                _loadSubList.Add(SceneLoader.Instance.LoadAssetBundleAsync(basePath + jobKind + "0" + (i + 1), (asset) =>
                {
                    _keyRingImages[tmpI].enabled = true;
                    _keyRingImages[tmpI].texture = asset as Texture2D;
                    // Each image moves over 0.5 s toward (0, -160) with quint-out easing. The
                    // tween is stored so that Dispose can destroy it.
                    GoTween tween = (_keyRingImages[tmpI].transform as RectTransform).anchoredPositionTo(0.5f, new Vector2(0, -160.0f), GoEaseType.QuintOut, true);
                    _tweenList.Add(tween);
                    tween.play();
                }));
            }
        }

        /// <summary>
        /// Called by the fade chain after the callback. It destroys the tweens, disposes the load
        /// handles, destroys the chain and then the GameObject. It dereferences _alphaFadeChain, so
        /// it relies on Initialize having run first.
        /// </summary>
        public void Dispose()
        {
            foreach (var tween in _tweenList)
            {
                tween.destroy();
            }
            foreach (var load in _loadSubList)
            {
                if(load!=null) load.Dispose();
            }
            _alphaFadeChain.destroy();
            _alphaFadeChain = null;
            Destroy(this.gameObject);
        }
    }
}
