/*
 * A yes/no prompt for clearing the cache. Yes closes it and opens a new progress window as a
 * modal, and No just closes it.
 */
using UnityEngine;
using Jalriren.Core;
using Jalriren.SceneController;

namespace Scenes.Shared
{
    public class CacheClearWindow : WindowBase
    {
        [SerializeField]
        GameObject _nowCacheClearingWindowPrefab;

        /// <summary>
        /// The prefab must carry a NowCacheClearingWindow component. Otherwise GetComponent returns
        /// null, which is then passed to OpenWithModal.
        /// </summary>
        public void OnClickYesButton()
        {
            AnimationClose();
            var nowCacheClearingWindow = Instantiate(_nowCacheClearingWindowPrefab).GetComponent<NowCacheClearingWindow>();
            WindowManager.OpenWithModal(nowCacheClearingWindow);
        }

        public void OnClickNoButton()
        {
            AnimationClose();
        }

        protected override void Dispose()
        {
            base.Dispose();

            Destroy(gameObject);
        }
    }
}
