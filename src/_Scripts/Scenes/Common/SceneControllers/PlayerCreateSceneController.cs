/*
 * Scene controller for creating a new player. On entering, it logs in, loads and plays the
 * game-start story, and passes PlayerCreate to the story player. When the story finishes, a flag
 * is set that Update polls. Once that flag is set and the Faye proxy exists, Update loads the
 * first solo battle with party 0. PlayerCreate sends the creation request and then polls the
 * server until the player exists, going back to the title screen if the polling keeps failing.
 */
using System;
using System.Diagnostics;
using Jalriren.Core;
using Jalriren.VO;
using LitJson;
using UniRx;
using Debug = UnityEngine.Debug;

namespace Jalriren.SceneController
{
    /// <summary>
    /// プレイヤー作成シーンのコントローラー
    /// </summary>
    public class PlayerCreateSceneController : SceneControllerBase
    {

        #region プロパティ

        public override string sceneName
        {
            get { return "PlayerCreate"; }
        }

        public override DisplayType displayType
        {
            get { return DisplayType.Fullscreen; }
        }

        public override string bgmName
        {
            get { return bgmNone; }
        }

        /// <summary>
        /// 新規プレイヤーかを示す
        /// </summary>
        public static bool IsNewPlayer = false;

        #endregion


        #region メソッド

        #region MonoBehaviourから継承したメソッド

        /// <summary>
        /// Set when the opening story finishes and cleared by Update, so the battle is loaded only
        /// once.
        /// </summary>
        bool _initialized = false; //!< 初期化が終了している事を示す

        protected override void Awake()
        {
            base.Awake();
            //! 画面の遷移後に呼び出したいメソッドをここに定義する
            onBeforeEnter += () =>
            {
                // Login, story loading and story playback are chained through callbacks, so each
                // starts only after the previous one completes.
                App.proxy.userProxy.Login(() =>
                {
                    // ゲームスタートストーリーをロード
                    App.proxy.storyProxy.LoadGameStartStory(() =>
                    {
                        // ゲームスタートストーリーを再生
                        StoryManager.Instance.storyPlay(App.core.gameStartStoryVO, () =>
                        {
                            _initialized = true;
                        }, PlayerCreate, false);
                    });
                });
            };
        }

        protected override void Update()
        {
            if (_initialized)
            {
                // Both conditions must hold; while the Faye proxy is not created yet, Update
                // checks again every frame.
                if (App.Instance.fayeProxyCreated)
                {
                    // Cleared first so later frames do not load the battle again.
                    _initialized = false;

                    int areaCode = App.core.gameInfoVO.game_start_area_code;
                    int partyIndex = 0;
                    // Always the first party; the same index goes into partyIndices for
                    // SoloBattleScene.Load.
                    var partyVO = App.core.partyVOs[partyIndex];

                    // パーティを選択状態にしておく
                    App.core.selectedPartyVOs.Add(partyVO);

                    // ソロバトルシーンをロードする
                    int[] partyIndices = { partyIndex };
                    SoloBattleScene.Load(areaCode, partyIndices);

                    IsNewPlayer = true;
                }
            }
        }

        /// <summary>
        /// プレイヤーの作成が終了しているかを監視する
        /// </summary>
        IObservable<bool> PlayerCreatedObservable()
        {
            // Each subscription asks the server once. A true reply is emitted as a value; a false
            // reply becomes an error so Retry can ask again. The sequence never completes, and
            // Disposable.Empty means a check already in flight is not cancelled.
            return Observable.Create<bool>(observer =>
            {
                App.proxy.playerProxy.CheckPlayerCreated(isFinished => {
					Debug.logger.Log (isFinished);
                    if (isFinished)
                        observer.OnNext(isFinished);
                    else
                        observer.OnError(new Exception());
                });

                return Disposable.Empty;
            });
        }

        public void PlayerCreate(string name, Action callback)
        {
            // プレイヤー作成パケット送信
            App.proxy.playerProxy.Create(name, _ =>
            {
                // The caller's callback runs before the existence check starts, without waiting
                // for its result.
                callback();

                // Every attempt, retries included, waits 2 seconds before asking; once the retries
                // are used up, the error reaches Catch.
                PlayerCreatedObservable()
                    .DelaySubscription(TimeSpan.FromSeconds(2))
                    .Retry(10)
                    .Catch((Exception ex) =>
                    {
                        Debug.logger.LogWarning("Warning", "Finally");
                        // The stored uuid is cleared and saved before the confirm window's
                        // callback goes back to the title scene.
                        LoginID.Instance.uuid = string.Empty;
                        LoginID.Instance.Save();
                        string mainText = "プレイヤー作成失敗";
                        string subText = "プレイヤー作成に失敗しました。\nタイトル画面に戻ります。";
                        WindowManager.OpenWithModal(ConfirmWindow.Build(mainText, subText, TapStartSceneController.Load), true);
                        // An empty sequence replaces the error, so the Subscribe handler below
                        // does not run.
                        return Observable.Empty<bool>();
                    })
                    .Subscribe(isFinished =>
                    {
                        // Runs once the server reports that the player exists.
                        App.Instance.UuidLoginStart();

						// AppsFlyer計測（新規作成完了）
						AppsFlyerManager.Instance.trackCreatedPlayer ();
                    });

                // Set right after the check starts, not after it succeeds, and only when a player
                // object is already loaded.
                if (App.core.playerVO != null)
                {
                    App.core.playerVO.isFirst = true;
                }
            });
        }

        protected override void OnQuitCompleteLocal()
        {
            Dispose();
        }


        #endregion

        #endregion
    }
}
