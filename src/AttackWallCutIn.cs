/*
 * Plays a unit's face cut-in for a fixed time, then shows the wall result and refreshes the map.
 * Initialize starts two things: an asset load, whose callback parents the loaded face under the
 * cut-in and fades it in, and the Finish coroutine. After SHOW_SEC seconds Finish disposes the
 * load subscription, opens the result window modally, runs the update callback and destroys this
 * object.
 */
using System;
using System.Collections;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;

namespace Scenes.WorldMap {
    // 城壁を攻撃した式姫のカットイン。終わると結果ウィンドウを出して塔マップを更新する
    public class AttackWallCutIn : MonoBehaviour {
        /// <summary>
        /// Seconds Finish waits before the result window replaces the cut-in.
        /// </summary>
        const float SHOW_SEC = 1.5f;
        [SerializeField] CutInOut _cutInOut;
        [SerializeField] GameObject _wallResultWindowPrefab;

        IDisposable _loadSubscription;

        public void Initialize(UnitVO unitVO, AreaMasterVO areaMasterVO, AreaVO areaVO, int totalDamage, Action updateCallback) {
            _loadSubscription = SceneLoader.Instance.LoadAssetBundleAsync (unitVO.face_scene_image_path, asset => {
                Instantiate (asset, _cutInOut.transform, false);
                _cutInOut.StartFadeIn (0.25f, new Vector2 (-300, -200), true);
            });
            StartCoroutine (Finish (areaMasterVO, areaVO, totalDamage, updateCallback));
        }

        IEnumerator Finish(AreaMasterVO areaMasterVO, AreaVO areaVO, int totalDamage, Action updateCallback) {
            yield return new WaitForSeconds (SHOW_SEC);
            _loadSubscription.Dispose ();
            var window = Instantiate (_wallResultWindowPrefab).GetComponent<WallResultWindow> ();
            window.Initialize (areaMasterVO, areaVO, totalDamage);
            WindowManager.OpenWithModal (window);
            updateCallback ();
            Destroy (gameObject);
        }
    }
}
