/*
 * Runs a solo battle: it loads the solo scene, creates units and handles leaving. After the scene
 * loads, OnLoadScene loads the effect assets, then always starts the BGM, creates units and plays
 * the start voice, with no owner or join check. StartSyncAll turns off action inquiry before
 * requesting a full sync over the player battle channel. ExitPross releases the assets and the
 * realtime proxy taken in the constructor.
 */
namespace Jalriren.Battle {
    using Jalriren.Core;
    using Jalriren.SceneController;
    using Jalriren.Util;
    using Jalriren.VO;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public class SoloBattle : BaseBattle {

        public List<int> enemy_group_codes;

        public SoloBattle() {
            this._realtimeBattleProxy = App.proxy.realtimeBattleProxy;
        }

        /// <summary>
        /// Leaves the battle with the no-continue mode set before exiting.
        /// </summary>
        public void AbortContinue() {
            this._mode = BaseBattle.BattleMode.SOLO_CONTINUE_NO;
            this.ExitPross();
        }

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
            SceneLoader.Instance.LoadSceneAsync("SoloBattle", new Action<SceneControllerBase>(this.OnLoadScene), false);
            base.LoadScene();
        }

        /// <summary>
        /// Sends the surrender, then exits at once with the same no-continue mode as AbortContinue.
        /// </summary>
        public void Surrender() {
            App.proxy.battleProxy.Surrender(null);
            this._mode = BaseBattle.BattleMode.SOLO_CONTINUE_NO;
            this.ExitPross();
        }

        protected override void OnLoadScene(SceneControllerBase battleScene) {
            base.OnLoadScene(battleScene);
            BattleAssets.Instance.LoadAssetBundle(this.effects, () => {
                this.StartToPlayBGM();
                this.CreateUnits();
                VoiceMasterVO.LoadVoice(3, 0, 0, voice => SoundManager.Instance.PlayVoice(voice.voice_path, -1f), true);
            });
            SoloBattleScene scene = battleScene as SoloBattleScene;
            if (scene == null) {
                throw new Exception("[RaidBattle.OnLoadScene] raidScene == null");
            }
            this._buffIconAsset = scene.GetBuffIconAsset();
            // The scene is initialised only after its buff icon asset has been taken.
            scene.Initialize();
        }

        protected override void StartSyncAll() {
            base.StartSyncAll();
            // Action inquiry is disabled before syncing, so the sync starts with no pending action
            // selections.
            BattlePartyVO.DisableActionInquiry();
            App.proxy.fayeProxy.OpenPlayerBattleCh().Done(() => this._realtimeBattleProxy.BattleSyncAllCmd());
        }
    }
}
