/*
 * Drives the raid battle scene: each frame it advances the current raid battle and acts on the
 * status it returns, opening the result window on a win and treating every other final status as a
 * loss that heads back to the garden scene. The retire menu and its button let the battle's owner
 * surrender, and both menu callbacks clear the battle's open-screen flag before hiding the menu.
 * inRaidBattle gates the per-frame loop and is cleared once a final status arrives or a return is
 * scheduled, so the ending runs once. The win, loss and surrender exits all finish in
 * ReturnGardenScene, which clears the core's raid battle before loading the garden.
 */
using System;
using System.Collections;
using Jalriren.Battle.UI;
using Jalriren.Core;
using Jalriren.Proxy;
using Jalriren.Util;
using Jalriren.VO;
using Scenes.ExpeditionMenu.Battle;
using Scenes.ExpeditionMenu.Result;
using UniLinq;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class RaidBattleSceneController : SceneControllerBase
    {
        [SerializeField]
        private BuffIconAsset iconAsset;
        [SerializeField]
        private BattleResultWindow _resultWindow;
        [SerializeField]
        private RaidRetireMenu _raidRetireMenu;
        [SerializeField]
        private Button _raidRetireButton;
        /// <summary>
        /// Set in OnEnable and cleared when the battle reaches a final status or a return to the
        /// garden is scheduled; Update does nothing while it is false.
        /// </summary>
        private bool inRaidBattle;
        /// <summary>
        /// Starts true and is turned off for good the first time the battle reports CANNOT_PAUSE,
        /// after which OnClickRaidRetireMenu ignores clicks.
        /// </summary>
        private bool ableToOpenRetireMenu = true;

        public override string sceneName
        {
            get
            {
                return "RaidBattle";
            }
        }

        public override SceneControllerBase.DisplayType displayType
        {
            get
            {
                return SceneControllerBase.DisplayType.Battle;
            }
        }

        public BuffIconAsset GetBuffIconAsset()
        {
            return this.iconAsset;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            this.inRaidBattle = true;
            // Only the player who owns the battle can press the retire button; for anyone else it
            // stays non-interactable.
            this._raidRetireButton.interactable = App.core.currentBattleVO.owner_id == App.core.playerVO.id;
            // The first callback just closes the menu and the second closes it and surrenders;
            // both clear the open-screen flag that OnClickRaidRetireMenu set.
            this._raidRetireMenu.Initialize(() => {
                App.core.currentBattle.SetIsOpenScreen(false);
                this._raidRetireMenu.gameObject.SetActive(false);
            }, () =>
            {
                App.core.currentBattle.SetIsOpenScreen(false);
                this._raidRetireMenu.gameObject.SetActive(false);
                this.Surrender();
            });
        }

        /// <summary>
        /// Left empty, so the base Start never runs for this scene.
        /// </summary>
        protected override void Start()
        {
        }

        protected override void Update()
        {
            // With no raid battle, or once the battle has finished, the frame is skipped.
            if (App.core.currentRaidBattle == null || !this.inRaidBattle)
                return;
            Battle.BaseBattle.ReturnStatus status = App.core.currentRaidBattle.OnEnterFrame();
            // The enum's zero value means there is nothing to act on this frame.
            if (status == default(Battle.BaseBattle.ReturnStatus))
                return;
            // CANNOT_PAUSE closes any open retire menu once and blocks reopening it; it does not
            // end the battle, so the next check lets the frame stop there.
            if (status == Battle.BaseBattle.ReturnStatus.CANNOT_PAUSE && this.ableToOpenRetireMenu)
            {
                this.ableToOpenRetireMenu = false;
                App.core.currentBattle.SetIsOpenScreen(false);
                this._raidRetireMenu.gameObject.SetActive(false);
            }
            // Any other status is final: the loop is stopped first so this branch runs only once,
            // then a win shows results and every other status is handled as a loss.
            if (status != Battle.BaseBattle.ReturnStatus.CANNOT_PAUSE)
            {
                this.inRaidBattle = false;
                if (status == Battle.BaseBattle.ReturnStatus.WON)
                {
                    this.OpenBattleResultWindow();
                }
                else
                {
                    App.core.currentRaidBattle.ExitWithLost();
                    // The loss path leaves after the one-second wait in
                    // ReturnGardenSceneAfterWait.
                    this.StartCoroutine(this.ReturnGardenSceneAfterWait());
                }
            }
        }

        protected override void OnApplicationPause(bool pauseStatus)
        {
            // The base overload gets a callback that goes to the garden when there is no current
            // battle; otherwise it reopens the player battle channel, then the battle channel,
            // then requests a full sync, each step started from the previous step's completion.
            this.OnApplicationPause(pauseStatus, (() =>
            {
                if (App.core.currentBattleVO == null)
                    GardenSceneController.Load(false);
                else
                    App.proxy.fayeProxy.OpenPlayerBattleCh().Done((System.Action<int>)
                        (i => App.proxy.fayeProxy.OpenBattleCh(App.core.currentBattleVO.id, () => App.proxy.fayeProxy.BattleSyncAllCmd())));
            }));
            // Only a resume, not a pause, asks the server for the battle mode.
            if (pauseStatus)
                return;
            App.proxy.battleProxy.BattleMode((mode_num =>
            {
                // Modes 0 and 1 only log; 3 and 10 log and then load the result, or go straight to
                // the garden when no raid battle is held; any other mode does nothing.
                switch (mode_num)
                {
                    case 0:
                    case 1:
                        Utils.Log("ResumeRaidBattle: Started", Utils.LogLevel.INFO, false);
                        break;
                    case 3:
                    case 10:
                        Utils.Log("ResumeRaidBattle: Finish", Utils.LogLevel.INFO, false);
                        if (App.core.currentRaidBattle == null)
                        {
                            GardenSceneController.Load(false);
                            break;
                        }
                        App.core.currentRaidBattle.StartLoadResult();
                        break;
                }
            }));
        }

        private void OpenBattleResultWindow()
        {
            App.core.currentBattle.SetIsOpenScreen(true);
            BattleVO battleVO = App.core.currentBattleVO;
            BattleResultVO battleResultVo = battleVO.battleResultVO;
            System.Collections.Generic.List<BattlePartyVO> battlePartyVO = App.core.currentBattleVO.battle_partyVOs;
            // The window is filled and opened only inside the voice callback, after the voice
            // starts; it gets the last enemy unit's master name, and its close action returns to
            // the garden.
            VoiceMasterVO.LoadVoice(4, 0, 0, voice =>
            {
                SoundManager.Instance.PlayVoice(voice.voice_path, -1f);
                this._resultWindow.Initialize(battleResultVo, battlePartyVO, battleVO.enemy_unitVOs.Last().master.name, true, new System.Action(this.ReturnGardenScene), false);
                this._resultWindow.gameObject.SetActive(true);
                this._resultWindow.AnimationOpen(0.15f);
            }, true);
        }

        private void ReturnGardenScene()
        {
            Debug.Log("ReturnGarden");
            // Blacks out and enters the overlay before clearing the raid battle, so Update finds
            // no battle to advance while the garden loads.
            SceneLoader.Instance.blackOutInLayer.BlackOut(null);
            SceneLoader.Instance.EnterOverlay(false);
            App.core.currentRaidBattle = null;
            GardenSceneController.Load(false);
        }

        public void OnClickRaidRetireMenu()
        {
            // Refused once CANNOT_PAUSE has been seen.
            if (!this.ableToOpenRetireMenu)
                return;
            App.core.currentBattle.SetIsOpenScreen(true);
            this._raidRetireMenu.gameObject.SetActive(true);
        }

        public void Surrender()
        {
            // Surrender is sent first; the return then waits for the voice to load and one more
            // second.
            App.core.currentRaidBattle.Surrender();
            VoiceMasterVO.LoadVoice(6, 0, 0, voice =>
            {
                SoundManager.Instance.PlayVoice(voice.voice_path, -1f);
                this.StartCoroutine(this.ReturnGardenSceneAfterWait());
            }, true);
        }

        private IEnumerator ReturnGardenSceneAfterWait()
        {
            // WaitForSeconds counts scaled time, so resetting timeScale to 1 makes the wait one
            // second; the loop is stopped before waiting.
            Time.timeScale = 1f;
            this.inRaidBattle = false;
            yield return (object)new WaitForSeconds(1f);
            this.ReturnGardenScene();
        }

        protected override void OnQuitCompleteLocal()
        {
            this.Dispose();
        }

        /// <summary>
        /// Runs the before and complete hooks back to back with no transition.
        /// </summary>
        public override void Enter()
        {
            this.CallOnBeforeEnter();
            this.OnEnterCompleteLocal();
            this.CallOnEnterComplete();
        }

        /// <summary>
        /// Both quit hooks fire before OnQuitCompleteLocal disposes the controller.
        /// </summary>
        public override void Quit()
        {
            this.CallOnBeforeQuit();
            this.CallOnQuitComplete();
            this.OnQuitCompleteLocal();
        }
    }
}
