/*
 * Downloads the voice and BGM asset bundles behind a progress bar while rotating through NPC
 * figures. The static Load stores the bundle paths and a completion callback in static fields,
 * then either opens this scene or, when nothing needs downloading, calls the callback at once.
 * After the scene has entered, it starts all loads, and each finished load raises the count that
 * Update turns into the bar and percentage every frame. When all loads are done, the tap-screen
 * button becomes interactable and a tap runs the stored callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using UnityEngine.UI;
using Jalriren.Core.AssetBundle;
using Jalriren.VO;

namespace Jalriren.SceneController
{
    public class AssetBundleDownloadSceneController : SceneControllerBase
    {
        #region SerializeField

        /// <summary>
        /// 声を出すキャラクター
        /// </summary>
        [SerializeField]
        GameObject[] _npcs;

        [SerializeField]
        RectTransform _barScale;

        [SerializeField]
        Text _progressText;

        [SerializeField]
        Button _tapScreen;

        [SerializeField]
        GameObject _progressGroupGO;

        [SerializeField]
        Text _completeText;

        #endregion SerializeField

        #region 定数

        /// <summary>バーの幅</summary>
        const int BAR_WIDTH = 684;

        #endregion 定数

        /// <summary>アセットダウンロードパス</summary>
        static List<string> _assetsPathList = new List<string>();

        /// <summary>初回かどうか</summary>
        static bool _isFirst;

        /// <summary>ロード処理完了時の処理</summary>
        static Action _onCompleteCallback;

        /// <summary>ロード済みの数</summary>
        int _loadedCount;

        /// <summary>ロード対象の数</summary>
        int _maxCount;

        /// <summary>NPCの経過時間</summary>
        float _time;

        /// <summary>NPCのインデックス</summary>
        int _npcIndex;

        NpcMasterVO _npcMasterVO;
        
        /// <summary>シーン名</summary>
        public override string sceneName { get { return "AssetBundleDownload"; } }

        public override DisplayType displayType
        {
            get { return DisplayType.Fullscreen; }
        }

        public override string bgmName
        {
            get { return bgmNone; }
        }

        #region MonoBehaviourイベント

        /// <summary>
        /// Starting at 0 of 1 keeps SetProgress from dividing by zero before the loads begin. The
        /// first NPC is shown here because SetNpcInfo hides the current one before showing the
        /// next.
        /// </summary>
        protected override void Awake()
        {
            _loadedCount = 0;
            _maxCount = 1;
            this._npcIndex = 0;
            this._npcs[this._npcIndex].SetActive( true );

            // Loading waits for onEnterComplete, so the static list and callback set by Load must
            // be in place before the scene opens.
            onEnterComplete += () => {
                this.SetNpcInfo( this._npcIndex );

                this.LoadAssetBundlesAsync(_assetsPathList, (dic) => {
                    this._tapScreen.interactable = true;
                });

                this._tapScreen.onClick.AddListener (() => {
                    _onCompleteCallback();
                });
            };
        }

        protected override void Update()
        {
            SetProgress();
            // After 12 seconds on one NPC it advances to the next. SetNpcInfo resets _time to 0,
            // so this fires once per interval.
            if( _time > 12f )
            {
                this.SetNpcInfo( this._npcIndex + 1 );
            }
            this._time += Time.deltaTime;
        }

        #endregion MonoBehaviourイベント

        #region パブリックメソッド

        /// <summary>
        /// ロードのインスタンス生成
        /// </summary>
        /// <param name="onCompleteCallback">ロード処理が終了した時の処理</param>
        /// <param name="isFirst">初回かどうか(NPCの声を流すかどうか)</param>
        public static void Load (Action onCompleteCallback, bool isFirst = false)
        {
            _assetsPathList = App.core.voiceMasterDic.Values.Where (a => a.kind == 14 && a.kind_value == 1).Select(a => a.voice_path).ToList();
            _assetsPathList.AddRange( BGMName.names.Select( name => {
                return AssetBundlePaths.bgm_path + name;
            }));

            _onCompleteCallback = onCompleteCallback;
            _isFirst = isFirst;

            // On the first run the scene always opens, so PlayVoice, which acts only when _isFirst
            // is set, plays NPC voices even if every bundle is cached.
            if(_isFirst)
            {
                SceneLoader.Instance.LoadSceneAsync("AssetBundleDownload");
                return;
            }

            // Otherwise the scene opens as soon as one bundle's manifest hash is not cached. If
            // all are cached, the callback runs right away with no scene change.
            foreach (var assetName in _assetsPathList)
            {
                var assetHash = AssetBundleManager.AssetBundleManifest.GetAssetBundleHash(assetName);
                if (!Caching.IsVersionCached(assetName, assetHash))
                {
                    SceneLoader.Instance.LoadSceneAsync("AssetBundleDownload");
                    return;
                }
            }
            
            onCompleteCallback();
        }

        #endregion パブリックメソッド

        #region 非パブリックメソッド

        /// <summary>
        /// The index wraps in both directions: with three NPCs, -1 becomes 2 and 3 becomes 0.
        /// </summary>
        public void SetNpcInfo( int index )
        {
            this._npcs[this._npcIndex].SetActive( false );

            this._npcIndex = index;
            if( this._npcIndex < 0 )
            {
                this._npcIndex = this._npcs.Count() - 1;
            }
            else if( this._npcIndex >= this._npcs.Count() )
            {
                this._npcIndex = 0;
            }

            this._npcs[this._npcIndex].SetActive( true );

            // Resetting the timer restarts the 12-second interval, whether the switch came from a
            // tap or from Update.
            this._time = 0;

            this.PlayVoice();
        }

        void PlayVoice()
        {
            if (!_isFirst)
                return;
            // Picks a voice by the fixed kind values 14 and 1 and a one-based NPC number, hence
            // _npcIndex + 1. It then loads that voice by the NPC master's code and plays it.
            VoiceMasterVO voiceVO = VoiceMasterVO.PickVoice (14, 1, _npcIndex + 1);

            this._npcMasterVO = voiceVO.npcMaster;

            int kind = voiceVO.kind;
            int kind_value = voiceVO.kind_value;
            int npc_code = _npcMasterVO.code;
            VoiceMasterVO.LoadVoice( kind, kind_value, npc_code, ( voice ) => {
                SoundManager.Instance.PlayVoice( voice.voice_path );
            },false);
        }

        void SetProgress()
        {
            // Example: 3 of 8 loaded gives 0.375, shown as 37% after flooring, with a bar 256.5
            // units wide out of 684.
            float progress = (float)_loadedCount / (float)_maxCount;
            int percent = Mathf.FloorToInt(progress * 100);
            
            // The button turns interactable only in the all-loaded callback, so its state chooses
            // between the progress view and the completion text.
            if( this._tapScreen.IsInteractable() )
            {
                this._progressGroupGO.SetActive( false );
                this._completeText.gameObject.SetActive( true );
            }
            else
            {
                this._progressGroupGO.SetActive( true );
                this._completeText.gameObject.SetActive( false );

                this._progressText.text = "ダウンロード中..." + (percent) + "%";
            }
            
            this._barScale.sizeDelta = new Vector2( progress * BAR_WIDTH, this._barScale.sizeDelta.y );
        }

        public void OnClickRight()
        {
            this.SetNpcInfo( this._npcIndex + 1 );
        }

        public void OnClickLeft()
        {
            this.SetNpcInfo( this._npcIndex - 1 );
        }

        #endregion 非パブリックメソッド

        #region アセットバンドルのロード

        private List<IDisposable> LoadAssetBundlesAsync(List<string> names, Action<Dictionary<string, UnityEngine.Object>> OnAllAssetLoadEnd)
        {
            Dictionary<string, UnityEngine.Object> loadedAsset = new Dictionary<string, UnityEngine.Object>();
            _maxCount = names.Count;
            
            var disposableList = new List<IDisposable>();

            if (names.Count > 0)
            {
                _loadedCount = 0;
                for (int i = 0; i < names.Count; i++)
                {
                    string loadName = names[i];
                    // loadName is declared inside the loop so that each callback keeps its own
                    // name. Duplicate names add their asset only once but still count every load,
                    // so the total still reaches names.Count.
                    IDisposable disposable = SceneLoader.Instance.LoadAssetBundleAsync(loadName, (asset) =>
                    {
                        if (!loadedAsset.Keys.Contains(loadName))
                        {
                            loadedAsset.Add(loadName, asset);
                        }
                        _loadedCount++;
                        if (_loadedCount == names.Count)
                        {
                            OnAllAssetLoadEnd(loadedAsset);
                        }
                    });
                    
                    disposableList.Add(disposable);
                }
            }
            else
            {
                // With nothing to load, the bar shows full and the callback runs at once, which
                // makes the tap screen usable immediately.
                _loadedCount = 1;
                _maxCount = 1;
                OnAllAssetLoadEnd(loadedAsset);
            }
            
            return disposableList;
        }

        #endregion

        #region オーバーライドメソッド

        public override void Dispose ()
        {
            base.Dispose ();
        }

        #endregion オーバーライドメソッド
    }
}
