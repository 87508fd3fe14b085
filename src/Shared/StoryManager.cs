/*
 * Plays a story over the current screen. It shows the story overlay, gathers every asset bundle
 * the scenes, voices and faces need, and loads them behind a connection modal. It then activates
 * either the 2D or the other StoryPlayer and hands it the assets. When the story ends or is
 * skipped, the overlay fades away, the skip handler is cleared and the BGM that was playing at the
 * start is restored. The names run the other way from the effect: FadeOut shows the overlay and
 * FadeIn hides it.
 */
using Jalriren.SceneController;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.Core
{
    public class StoryManager : MonoBehaviour
    {
        [SerializeField] GameObject _backgroundPanelGO;
        [SerializeField] GameObject _skipButtonGO;
        [SerializeField] GameObject _skipButton2dGO;
        [SerializeField] StoryPlayer _storyPlayer;
        [SerializeField] StoryPlayer _storyPlayer2d;
        GameObject _storySceneContentGO;
        /// <summary>
        /// Assigned only by the Instance getter, yet FadeIn and FadeOut read it directly, so
        /// Instance must have been accessed before storyPlay runs.
        /// </summary>
        static StoryManager _instance;
        string _cachedBGMName;

        public static StoryManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = App.Instance.FindDeep("StoryManager").GetComponent<StoryManager>();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Looks up the same "StoryManager" object as Instance. Its active state is switched on in
        /// FadeOut and off when FadeIn finishes.
        /// </summary>
        GameObject StorySceneContentGO {
            get
            {
                if(_storySceneContentGO == null)
                {
                    _storySceneContentGO = App.Instance.FindDeep("StoryManager");
                }

                return _storySceneContentGO;
            }
        }

        /// <summary>
        /// Holds the caller's completion callback so SkipAction can run it. Dispose swaps in a
        /// no-op so a later skip calls nothing.
        /// </summary>
        event System.Action onSkipButtonClick;

        public void storyPlay( StoryVO storyVO,System.Action callback = null,System.Action<string,System.Action> inputCallback = null,bool is2d = false){

            FadeOut();

            // This starting value is replaced inside the load callback, once is2d has chosen the
            // player.
            StoryPlayer storyPlayer = _storyPlayer;

            // Remembered so RestoreBGM can resume this track after the story.
            _cachedBGMName = SoundManager.Instance.bgmPlayer.playingBGMName;

            List<string> loadAssetBundleNameList = new List<string>();
            foreach (var sceneVO in storyVO.sceneVOs)
            {
                if (!string.IsNullOrEmpty(sceneVO.background_asset_bundle_path))
                {
                    loadAssetBundleNameList.Add(sceneVO.background_asset_bundle_path);
                }
                if (!string.IsNullOrEmpty(sceneVO.se_asset_bundle_path))
                {
                    loadAssetBundleNameList.Add(sceneVO.se_asset_bundle_path);
                }
                if (!string.IsNullOrEmpty(sceneVO.symbol_asset_bundle_path))
                {
                    loadAssetBundleNameList.Add(sceneVO.symbol_asset_bundle_path);
                }
            }

            var voicePaths = StoryCodeAndSceneIndexToVoiceMap.GetVoicePaths(storyVO.code);
            voicePaths.ForEach(a => loadAssetBundleNameList.Add(a));

            loadAssetBundleNameList.AddRange(FaceScenePathBuilder.Run(storyVO.sceneVOs, is2d));
            // Removes duplicates: two scenes that share one background bundle load it only once.
            loadAssetBundleNameList = loadAssetBundleNameList.Distinct().ToList();

            SceneLoader.Instance.ShowHTTPConnectionModal(" 通信中");
            SceneLoader.Instance.LoadAssetBundlesAsync(loadAssetBundleNameList, asset =>
            {
                SceneLoader.Instance.HideHTTPConnectionModal();

                _storyPlayer.gameObject.SetActive(false);
                // Both players are turned off first, so only the chosen one is active after the
                // branch below.
                _storyPlayer2d.gameObject.SetActive(false);

                if (is2d)
                {
                    storyPlayer = _storyPlayer2d;
                    _storyPlayer2d.gameObject.SetActive(true);
                }
                else
                {
                    storyPlayer = _storyPlayer;
                    _storyPlayer.gameObject.SetActive(true);
                }

                // When the story finishes, the overlay starts hiding, the player and this manager
                // are disposed, which restores the BGM, and only then is the caller's callback
                // run.
                storyPlayer.Initialize(storyVO, asset, is2d, () => {
                    storyVO = null;
                    FadeIn();
                    storyPlayer.Dispose();
                    Dispose();
                    if(callback != null) callback();
                }, inputCallback);
            });

            // The skip buttons are wired at once, before loading ends, so a skip can happen while
            // bundles are still downloading. Both calls store the same callback.
            OnClickSkipButton(callback, storyVO.skip_dialog_flg, _skipButtonGO);
            OnClickSkipButton(callback, storyVO.skip_dialog_flg, _skipButton2dGO);

        }

        protected virtual void Dispose(){
            _skipButtonGO.GetComponent<Button>().onClick.RemoveAllListeners();

            // A no-op rather than null, so SkipAction's null check passes and the call does
            // nothing.
            onSkipButtonClick = () => { };

            RestoreBGM();

            // Cleared after RestoreBGM has used it, so a later RestoreBGM with no new story sees
            // an empty name and stops all BGM.
            _cachedBGMName = string.Empty;
        }

        void OnClickSkipButton(System.Action callback, bool skip_dialog_fig, GameObject go)
        {

            onSkipButtonClick = callback;

            var button = go.GetComponent<Button>();
            // Old listeners are removed first, so repeated plays don't stack skip handlers.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => {
                // With the flag set, the skip waits for Yes in a confirm dialog, and No leaves the
                // story running.
                if (skip_dialog_fig)
                {
                    var confirm = YesNoWindow.Build(
                            title: "確認",
                            message: "新しい機能の説明です。\n説明をスキップしますか？",
                            onYes: () => 
                            {
                                SkipAction();
                            },
                            yesText: "はい",
                            noText: "いいえ"
                        );
                    WindowManager.OpenWithModal(confirm);
                }
                else
                {
                    SkipAction();
                }

                // Voice stops on every click, even while the confirm dialog is still unanswered.
                SoundManager.Instance.StopVoice();

            });
        }

        /// <summary>
        /// Hides the overlay, runs the stored completion callback, then clears the handler and
        /// restores the BGM.
        /// </summary>
        void SkipAction()
        {
            FadeIn();

            if (onSkipButtonClick != null)
            {
                onSkipButtonClick();
            }

            Dispose();
        }

        /// <summary>
        /// Tweens the overlay alpha to 0 over 0.5 seconds. Only when the tween completes are the
        /// content object and both players deactivated, so the fade stays visible.
        /// </summary>
        void FadeIn(){
            var goTweenConfig = new GoTweenConfig();
            var background = _instance.GetComponent<CanvasGroup>();

            goTweenConfig.floatProp("alpha",0);
            goTweenConfig.onComplete(tween=>{
                background.alpha = 0;
                StorySceneContentGO.SetActive(false);
                _storyPlayer2d.gameObject.SetActive(false);
                _storyPlayer.gameObject.SetActive(false);
            });
            Go.to(background,0.5f, goTweenConfig);
        }

        void FadeOut(){
            var goTweenConfig = new GoTweenConfig();
            var background = _instance.GetComponent<CanvasGroup>();
            // Activated before the tween starts; on an inactive object the alpha change would not
            // be seen.
            StorySceneContentGO.SetActive(true);

            // onInit forces alpha to 0, so the fade always starts from fully transparent, whatever
            // the previous alpha was.
            goTweenConfig.onInit(tween=>{
                background.alpha = 0;
            });

            goTweenConfig.floatProp("alpha",1);
            goTweenConfig.onComplete(tween=>{
                background.alpha = 1;
            });
            Go.to(background,0.5f, goTweenConfig);
        }

        void RestoreBGM()
        {
            var soundManager = SoundManager.Instance;
            if (_cachedBGMName == string.Empty )// キャラ挨拶はキャッシュを保持していないため再生を止める
            {
                soundManager.bgmPlayer.StopAll();
                return;
            }

            // The cached track is started only if it is not already playing, so music that was
            // never interrupted does not restart from the beginning.
            if(!soundManager.bgmPlayer.IsPlaying(_cachedBGMName))
            {
                soundManager.PlayBGM(_cachedBGMName);
            }
        }

    }
}
