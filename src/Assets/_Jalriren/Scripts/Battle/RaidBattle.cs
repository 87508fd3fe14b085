/*
 * Runs one raid battle: it loads the raid scene, creates units or waits for a start command, joins
 * the match and watches for a silent server. LoadScene or TryLoadScene loads the scene, and
 * OnLoadScene then loads the effect assets. The battle owner, or a restarted battle, creates units
 * right away. Every other player goes to WAIT_BATTLE_START and later joins through
 * StartBattleJoin. The shared realtime proxy is cached at construction and released in ExitPross.
 * _nores_time is reset by StartSyncAll and UpdateNoResTime, and NoResponse measures against it.
 */
namespace Jalriren.Battle {
    using Jalriren.Core;
    using Jalriren.SceneController;
    using Jalriren.Util;
    using Jalriren.VO;
    using System;
    using System.Runtime.CompilerServices;
    using UniRx;
    using UnityEngine;

    public class RaidBattle : BaseBattle {

        /// <summary>
        /// Timer value of the last sign of life. NoResponse measures elapsed time from here, and
        /// StartSyncAll and UpdateNoResTime reset it.
        /// </summary>
        private int _nores_time;
        public const int NO_RESPONSE_TIME = 200000;
        /// <summary>
        /// Stays -1 when no matching was current at construction.
        /// </summary>
        private int _matchingId = -1;
        public bool isBattleStarted;
        public bool isBattleRestarted;
        /// <summary>
        /// Timer value taken when the battle entered WAIT_BATTLE_START, read through
        /// waitingBattleStartCmdTime.
        /// </summary>
        private int _waitingBattleStartCmdTime;

        public RaidBattle() {
            this._realtimeBattleProxy = App.proxy.realtimeBattleProxy;
            if (App.core.currentMatchingVO != null) {
                this._matchingId = App.core.currentMatchingVO.id;
            }
        }

        public override void BattleResult(bool a_isWon, bool a_fromFaye) {
            // Open windows are closed before the base class shows the result.
            WindowManager.CloseAllWindow();
            base.BattleResult(a_isWon, a_fromFaye);
        }

        public void ExitWithLost() {
            // Setting the mode before ExitPross lets the base exit logic treat this as a loss with
            // no continue.
            this._mode = BaseBattle.BattleMode.SOLO_CONTINUE_NO;
            this.ExitPross();
        }

        /// <summary>
        /// The base exit runs first, then the assets are cleared and the battle channel is closed.
        /// The proxy is nulled, so a second call skips CloseBattleCh.
        /// </summary>
        public override void ExitPross() {
            base.ExitPross();
            BattleAssets.Instance.Clear();
            if (this._realtimeBattleProxy != null) {
                this._realtimeBattleProxy.CloseBattleCh();
            }
            this._realtimeBattleProxy = null;
        }

        public override void LoadScene() {
            SoundManager.Instance.bgmPlayer.FadeOutAll(2f);
            Utils.Log("RaidBattle.LoadScene()", Utils.LogLevel.INFO, false);
            SceneLoader.Instance.LoadSceneAsync("RaidBattle", new Action<SceneControllerBase>(this.OnLoadScene), false);
            base.LoadScene();
        }

        /// <summary>
        /// Runs once the raid scene has loaded. It clears cached scenes, picks up the buff icon
        /// asset from the raid controller and opens the battle channel for the current battle id.
        /// </summary>
        protected override void OnLoadScene(SceneControllerBase battleScene) {
            SceneLoader.Instance.ClearCachedScenes();
            Utils.Log("RaidBattle.OnLoadScene(SceneControllerBase battleScene)", Utils.LogLevel.INFO, false);
            base.OnLoadScene(battleScene);
            // Once the effect bundle is ready, the owner, or a restarted battle, creates units,
            // starts the sounds and counts as joined. Any other player only enters the waiting
            // mode.
            BattleAssets.Instance.LoadAssetBundle(this.effects, () => {
                if (App.core.currentBattleVO.owner_id == App.core.playerVO.id || App.core.currentRaidBattle.isBattleRestarted) {
                    this.CreateUnits();
                    this.PlayStartSouds();
                    this.isBattleJoined = true;
                }
                else {
                    this.OnLoadSceneFinish();
                }
            });
            RaidBattleSceneController controller = battleScene as RaidBattleSceneController;
            if (controller == null) {
                // Any scene controller other than RaidBattleSceneController aborts the load here.
                throw new Exception("[RaidBattle.OnLoadScene] raidScene == null");
            }
            this._buffIconAsset = controller.GetBuffIconAsset();
            App.proxy.fayeProxy.OpenBattleCh(App.core.currentBattleVO.id, null);
        }

        private void OnLoadSceneFinish() {
            this._mode = BaseBattle.BattleMode.WAIT_BATTLE_START;
            this._waitingBattleStartCmdTime = Utils.GetTimer();
        }

        protected override bool NoResponse() {
            int currentTime = Utils.GetTimer();
            // With _nores_time at 1000 and the timer at 201000, the gap is 200000, so this fires.
            // The mode switches to JOIN_FAILD, and the timestamp is reset so the next check starts
            // a fresh window.
            if ((currentTime - this._nores_time) >= NO_RESPONSE_TIME) {
                Debug.logger.LogError("Error", "[RaidBattle.NoResponse] NoResponse occured");
                this._nores_time = currentTime;
                this._mode = BaseBattle.BattleMode.JOIN_FAILD;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Joins the match, then plays the start sounds and creates the units. The order here is
        /// sounds before units, the reverse of the owner path in OnLoadScene.
        /// </summary>
        public void StartBattleJoin() {
            Utils.Log("RaidBattle.StartBattleJoin", Utils.LogLevel.INFO, false);
            this.StartJoin(delegate {
                this.PlayStartSouds();
                this.CreateUnits();
            });
        }

        private void PlayStartSouds() {
            base.StartToPlayBGM();
            VoiceMasterVO.LoadVoice(3, 0, 0, voice => SoundManager.Instance.PlayVoice(voice.voice_path, -1f), true);
        }

        private void StartJoin(Action onFinished) {
            // The owner is already in the match, so the callback runs at once and isBattleJoined
            // is left unchanged. Other players join through MatchJoin first, and only then are
            // marked joined.
            if (App.core.currentBattleVO.owner_id == App.core.playerVO.id) {
                if (onFinished != null) {
                    onFinished();
                }
            }
            else {
                App.proxy.battleProxy.MatchJoin(delegate {
                    if (onFinished != null) {
                        onFinished();
                    }
                    this.isBattleJoined = true;
                });
            }
        }

        protected override void StartSyncAll() {
            base.StartSyncAll();
            // The sync-all command is sent only after the player battle channel has opened.
            App.proxy.fayeProxy.OpenPlayerBattleCh().Done(() => this._realtimeBattleProxy.BattleSyncAllCmd());
            // Starts the no-response window that NoResponse checks.
            this._nores_time = Utils.GetTimer();
        }

        public void Surrender() {
            // The surrender request passes no callback, and the exit as a loss happens at once
            // without waiting for a reply.
            App.proxy.battleProxy.Surrender(null);
            this.ExitWithLost();
        }

        public void TryLoadScene() {
            Utils.Log("RaidBattle.TryLoadScene1", Utils.LogLevel.INFO, false);
            // Each true value from isJoinRoomSceneLoaded triggers the scene load. A false value
            // does nothing.
            Observable.Where<bool>(App.core.currentMatchingVO.isJoinRoomSceneLoaded, b => b).Subscribe(_ => {
                SoundManager.Instance.bgmPlayer.FadeOutAll(2f);
                Utils.Log("RaidBattle.TryLoadScene2", Utils.LogLevel.INFO, false);
                SceneLoader.Instance.LoadSceneAsync("RaidBattle", null, new Action<SceneControllerBase>(this.OnLoadScene), true, true);
                base.LoadScene();
            });
        }

        public override void UpdateBattle() {
            base.UpdateBattle();
        }

        public void UpdateNoResTime() {
            this._nores_time = Utils.GetTimer();
        }

        public int matchingId {
            get {
                return this._matchingId;
            }
        }

        /// <summary>
        /// Set to true only by the join paths in this class.
        /// </summary>
        public bool isBattleJoined { get; private set; }

        public int waitingBattleStartCmdTime {
            get {
                return this._waitingBattleStartCmdTime;
            }
        }
    }
}
