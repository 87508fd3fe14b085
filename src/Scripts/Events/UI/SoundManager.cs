/*
 * Front door to the game's four sound players: it is found once in the App hierarchy, and it
 * caches each player, looked up by child name, on first use. Load and Play by name start a
 * coroutine that waits out any load already running for that name. It then loads the asset bundle
 * at the category path plus the name when the player lacks it, registers the SoundData, and runs
 * the callback. Voices load through SceneLoader instead and replace whatever voice is playing.
 */
using UnityEngine;
using System.Collections;
using Jalriren.Sound;
using Jalriren.Core.AssetBundle;
using System;

namespace Jalriren.Core {
    public class SoundManager : MonoBehaviour {
        private static SoundManager _instance;

        private BGMPlayer _bgmPlayer;
        private SEPlayer _sePlayer;
        private JinglePlayer _jinglePlayer;
        private VoicePlayer _voicePlayer;

        /// <summary>
        /// Looked up and cached on first access; later calls reuse the cached component.
        /// </summary>
        public static SoundManager Instance {
            get {
                if(_instance == null) {
                    _instance = App.Instance.gameObject.FindDeep("SoundManager", true).GetComponent<SoundManager>();
                }
                return _instance;
            }
        }

        public BGMPlayer bgmPlayer {
            get {
                if(_bgmPlayer == null) {
                    _bgmPlayer = this.FindDeep("BGM", true).GetComponent<BGMPlayer>();
                }
                return _bgmPlayer;
            }
        }
        public SEPlayer sePlayer {
            get {
                if(_sePlayer == null) {
                    _sePlayer = this.FindDeep("SE", true).GetComponent<SEPlayer>();
                }
                return _sePlayer;
            }
        }
        public JinglePlayer jinglePlayer {
            get {
                if(_jinglePlayer == null) {
                    _jinglePlayer = this.FindDeep("Jingle", true).GetComponent<JinglePlayer>();
                }
                return _jinglePlayer;
            }
        }
        public VoicePlayer voicePlayer {
            get {
                if(_voicePlayer == null) {
                    _voicePlayer = this.FindDeep("Voice", true).GetComponent<VoicePlayer>();
                }
                return _voicePlayer;
            }
        }

        /// <summary>
        /// The callback gets the BGM player once the clip is registered, or right away if it
        /// already was.
        /// </summary>
        public void LoadBGM(string name, Action<SoundPlayer> callback = null) {
            StartCoroutine(LoadCoroutine(name, bgmPlayer, AssetBundlePaths.bgm_path, callback));
        }
        public void LoadSE(string name) {
            StartCoroutine(LoadCoroutine(name, sePlayer, AssetBundlePaths.se_path));
        }
        public void LoadJingle(string name) {
            StartCoroutine(LoadCoroutine(name, jinglePlayer, AssetBundlePaths.jingle_path));
        }

        public void PlayBGM(string name) {
            StartCoroutine(LoadCoroutine(name, bgmPlayer, AssetBundlePaths.bgm_path, (SoundPlayer soundPlayer) =>
            {
                soundPlayer.Play(name);
                
            }));
        }
        /// <summary>
        /// Registers the given data directly, with no bundle load, then fades it in over 0.2
        /// seconds.
        /// </summary>
        public void PlayBGM(BGMData bgmData) {
            this.bgmPlayer.AddSoundData(bgmData);
            this.bgmPlayer.FadeIn(bgmData.audioClip.name, 0.2f);
        }
        public void PlaySE(string name) {
            StartCoroutine(LoadCoroutine(name, sePlayer, AssetBundlePaths.se_path, (SoundPlayer soundPlayer) =>
            {
                soundPlayer.Play(name);
                
            }));
        }
        public void PlayJingle(string name) {
            StartCoroutine(LoadCoroutine(name, jinglePlayer, AssetBundlePaths.jingle_path, (SoundPlayer soundPlayer) =>
            {
                soundPlayer.Play(name);
                
            }));
        }

        /// <summary>
        /// Stops every voice before registering the new one, so this path plays one voice at a
        /// time; the -1 default makes the player start at full volume instead of fading.
        /// </summary>
        public void PlayVoice(string asset_bundle_name, float fadein = -1.0f)
        {
            SceneLoader.Instance.LoadAssetBundleAsync(asset_bundle_name, (asset) =>
            {
                var voice_player = this.voicePlayer;
                voice_player.StopAll();

                var voice_data = (asset as GameObject).GetComponent<SoundData>();
                voice_player.AddSoundData(voice_data);

                voice_player.FadeIn(voice_data.audioClip.name, fadein);
            });
        }

        /// <summary>
        /// A null name ends without calling back; because StartCoroutine runs up to the first yield
        /// at once, an already loaded name calls back within the same call.
        /// </summary>
        private IEnumerator LoadCoroutine(string name, SoundPlayer soundPlayer, string assetBundlePath, Action<SoundPlayer> callback = null) {
            if(name == null) {
                yield break;
            }
            // Polls each frame, so a second request for a name that is loading waits instead of
            // starting a duplicate load.
            while(soundPlayer.IsLoading(name)) {
                yield return null;
            }
            if(!soundPlayer.IsLoaded(name)) {
                // Marked before the first yield so concurrent requests see the load in progress.
                soundPlayer.AddLoading (name);
                Debug.logger.LogWarning("Warning", "not loaded : " + name);

                var operation = AssetBundleManager.LoadAssetAsync(assetBundlePath + name);
                yield return StartCoroutine (operation);

                var soundData = operation.GetAsset<GameObject>().GetComponent<SoundData>();

                //BGM以外はここでアセットバンドルを解放する
                if(assetBundlePath != AssetBundlePaths.bgm_path) {
                    AssetBundleManager.UnloadAssetBundle(assetBundlePath + name);
                }

                // Registered under the clip name while IsLoaded checks the requested name, so the
                // two must match for later calls to see the sound as loaded.
                soundPlayer.AddSoundData(soundData);
                soundPlayer.RemoveLoading (name);
            }
            else {
                Debug.logger.LogWarning("Warning", "has been loaded : " + name);
            }
            // Runs in both branches, so callers play whether the clip was just loaded or was
            // already present.
            if(callback != null) {
                callback(soundPlayer);
            }
        }

        public void StopBGM(string name) {
            bgmPlayer.Stop(name);
        }
        public void StopBGM() {
            bgmPlayer.StopAll();
        }
        public void StopSE(string name) {
            sePlayer.Stop(name);
        }
        public void StopSE() {
            sePlayer.StopAll();
        }
        public void StopJingle(string name) {
            jinglePlayer.Stop(name);
        }
        public void StopJingle() {
            jinglePlayer.StopAll();
        }
        public void StopVoice() {
            voicePlayer.StopAll();
        }

        /// <summary>
        /// Leaves voices playing; StopVoice stops those.
        /// </summary>
        public void Stop() {
            bgmPlayer.StopAll();
            sePlayer.StopAll();
            jinglePlayer.StopAll();
        }
    }

}
