/*
 * Plays the evolution sequence and then opens the status screen. Initialize hides the main
 * overlay, loads the face-scene image into the cut-in, spawns the katagami controller for the
 * evolved rarity and wires two callbacks: the blast starts rotating the background icon, and the
 * end shows the star module. The star module's close callback plays a sound and slides the evolve
 * text in, and that coroutine then fades the stars and calls OnClickScreen itself. OnClickScreen
 * can also be reached directly, so it stops every coroutine and forces the final state before
 * spawning EvolveStatusModule with the same unit pair and voice path.
 */
using System.Collections;
using Jalriren.Core;
using Jalriren.Sound;
using Jalriren.UI;
using Jalriren.VO;
using Scenes.Shared;
using UnityEngine;
using LitJson;
using Scenes.UnitMenu;

namespace Jalriren.SceneController
{
    public class EvolveAnimationScreen : ScreenBase
    {
        [SerializeField] CutInOut _faceSceneCutinout;
        [SerializeField] GameObject _evolveStatusScreenPrefab;
        [SerializeField] GameObject _evolveKatagamiAnimationPrefab;
        EvolveKatagamiController _evolveKatagamiController;
        [SerializeField] StarModule _starModule;

        string _loadedVoicePath;

        const float MOVE_UNIT_TIME = 0.5f;

        public GameObject _bgIcon;
        [SerializeField] GameObject _evolveText;
        /// <summary>
        /// The text slides horizontally from x -1300 to x -247 at a fixed y of 237.
        /// </summary>
        Vector2 _evolveTextStartPoint = new Vector3(-1300, 237);
        Vector2 _evolveTextEndPoint = new Vector2(-247, 237);
        const float MOVE_EVOLVETEXT_TIME = 0.5f;
        const float STAR_MODULE_FADEOUT_TIME = 0.3f;
        const float FACE_SCENE_MOVE_DISTANCE = 277.6f;

        UnitVO _unitVO;
        UnitVO _afterUnitVO;
        [SerializeField]
        SEContainer _evolveSE1;
        [SerializeField]
        SEContainer _evolveSE3;

        public void Initialize(UnitVO unitVO, UnitVO afterUnitVO, string loadedVoicePath)
        {
            App.sceneLoader.mainOverlayGO.SetActive(false);

            _unitVO = unitVO;
            _afterUnitVO = afterUnitVO;
            _loadedVoicePath = loadedVoicePath;

            //背景画像
            SceneLoader.Instance.LoadAssetBundleAsync(unitVO.face_scene_image_path
            , (asset) =>
            {
                // The asset arrives asynchronously, so the image may be parented after the rest of
                // Initialize has run.
                GameObject faceSceneImage = (GameObject)Instantiate(asset);
                faceSceneImage.transform.SetParent(_faceSceneCutinout.transform, false);

            });

            //型紙アニメーション
            var katagamiAnimation = Instantiate(_evolveKatagamiAnimationPrefab);
            // Parented keeping its world position, then its anchored position is reset to zero so
            // it sits at its anchor.
            katagamiAnimation.transform.SetParent(transform);
            katagamiAnimation.GetRectTransform().anchoredPosition = Vector3.zero;
            _evolveKatagamiController = katagamiAnimation.GetComponent<EvolveKatagamiController>();
            _evolveSE1.PlaySE();

            // The evolved rarity selects the animation variant; the controller treats it as
            // 1-based and indexes rarity minus one.
            _evolveKatagamiController.Init(
                afterUnitVO.rarity,
                //アニメーション ： 閃光弾
                () =>
                {
                    _bgIcon.AddComponent<RotationObject>();
                },
                //アニメーション終了
                () =>
                {
                    _starModule.gameObject.SetActive(false);
                    SetStar();
                }
            );
        }

        private void SetStar()
        {
            _starModule.gameObject.SetActive(true);

            // One star charge is started per rarity point; this callback runs after the last star
            // has lit.
            _starModule.Initialize(_afterUnitVO.rarity, () =>
            {
                _evolveSE3.PlaySE();
                StartMoveEvolveText();
            });
        }

        public void StartMoveEvolveText()
        {
            StartCoroutine("MoveEvolveText");
        }

        IEnumerator MoveEvolveText()
        {
            float time = 0f;

            yield return new WaitWhile(() =>
            {
                // time / MOVE_EVOLVETEXT_TIME runs from 0 to 1 over 0.5 s, and Vector2.Lerp clamps
                // it, so a last frame past 0.5 s still lands on the end point.
                _evolveText.GetRectTransform().anchoredPosition = Vector2.Lerp(_evolveTextStartPoint, _evolveTextEndPoint, time / MOVE_EVOLVETEXT_TIME);
                time += Time.deltaTime;

                return time < MOVE_EVOLVETEXT_TIME;
            });

            // After the text arrives, waits 0.5 s, starts a 0.3 s star fade, then waits 0.6 s (the
            // fade plus 0.3) before finishing.
            yield return new WaitForSeconds(MOVE_EVOLVETEXT_TIME);
            StartCoroutine(_starModule.FadeOut(STAR_MODULE_FADEOUT_TIME));
            yield return new WaitForSeconds(STAR_MODULE_FADEOUT_TIME + 0.3f);


            OnClickScreen();
        }

        IEnumerator MoveUnit()
        {
            // Slides the cut-in left by 277.6 units from its current local position over 0.5 s.
            _faceSceneCutinout.StartFadeIn(0.5f, _faceSceneCutinout.transform.localPosition + Vector3.left * FACE_SCENE_MOVE_DISTANCE);

            yield return null;
        }

        public void OnClickScreen()
        {
            SoundManager.Instance.StopSE();
            _evolveSE3.PlaySE();

            // Stops MoveEvolveText so it cannot call this method again after a tap, and also the
            // star fade, which was started on this object.
            StopAllCoroutines();
            _starModule.gameObject.SetActive(false);
            _evolveKatagamiController.gameObject.SetActive(false);
            // Snaps the text to its end point in case the slide was cut short.
            _evolveText.GetRectTransform().anchoredPosition = _evolveTextEndPoint;
            StartCoroutine(MoveUnit());
            App.sceneLoader.mainOverlayGO.SetActive(true);

            var statusModule = Instantiate(_evolveStatusScreenPrefab);
            // The status module goes under the descendant named SubWindows, at its anchor.
            statusModule.transform.SetParent(this.FindDeep("SubWindows").transform, false);
            statusModule.GetRectTransform().anchoredPosition = Vector3.zero;
            statusModule.GetComponent<EvolveStatusModule>().Initialize(_unitVO, _afterUnitVO, _loadedVoicePath);

        }
    }
}
