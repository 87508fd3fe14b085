/*
 * Runs a single-player battle scene. The static Load chains five steps, each started from the
 * previous step's callback: area entry, enemy spawning, opening the battle channel, recording the
 * battle start and loading the scene. Once the scene is running, Update polls the current solo
 * battle every frame unless the battle is suspended. A status other than NOTING either locks the
 * suspend menu (CANNOT_PAUSE) or ends the battle. A win opens the result window; any other ending
 * aborts and returns to the map after one second. Suspend and Resume share _isSuspended and
 * Time.timeScale, and the menu, app pause and surrender all go through them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


using Jalriren.Core;
using Jalriren.Sound;
using Jalriren.VO;

using Jalriren.Battle.UI;
using Jalriren.Battle.Unit;
using Jalriren.Battle;

namespace Jalriren.SceneController
{
	public partial class SoloBattleScene : SceneControllerBase
	{
		[SerializeField] private BattleUIManager uiManager = null;
		[SerializeField] private BattleUnitManager unitManager = null;
		[SerializeField] private Scenes.ExpeditionMenu.Battle.BuffIconAsset iconAsset = null;

		[SerializeField] private SoloSuspendMenu suspendMenu = null;
		[SerializeField] private Scenes.ExpeditionMenu.Result.BattleResultWindow resultWindow = null;
		[SerializeField] private Loading loading = null;

		/// <summary>
		/// Cleared the first time the battle reports CANNOT_PAUSE, after which neither the menu
		/// button nor an app pause can suspend; only OnEnable sets it back to true.
		/// </summary>
		private bool ableToOpenSuspendMenu = true;

		public override string sceneName { get { return "SoloBattle"; } }
		public override string bgmName { get { return bgmNone; } }
		public override DisplayType displayType {
			get {
				return DisplayType.Battle;
			}
		}

		public Scenes.ExpeditionMenu.Battle.BuffIconAsset GetBuffIconAsset()
		{
			return iconAsset;
		}

		/// <summary>
		/// True from OnEnable until the battle ends; once false, Update stops polling, so the
		/// end-of-battle branch runs only once.
		/// </summary>
		private bool inSoloBattle = false;

		/// <summary>
		/// Set by Suspend and cleared by Resume; while true, Update returns before advancing the
		/// battle.
		/// </summary>
		private bool _isSuspended = false;

		protected override void OnEnable()
		{
			base.OnEnable();
			inSoloBattle = true;
			ableToOpenSuspendMenu = true;
		}

		// バトルに入る前に呼ぶ処理
		public static void Load(int areaCode, int[] partyIdexes)
		{
			// Each later step runs inside the previous step's callback, so the scene loads only
			// after the area is entered, enemies are spawned and the start is recorded.
			App.sceneLoader.ClearCachedScenes();
			App.proxy.areaProxy.EnterArea(areaCode, partyIdexes, () =>
			{
				// ローカルでのシングルモードバトル処理にて行う必要。
				App.proxy.battleProxy.EnemyPopSolo (
					areaCode,
					mode => {
						App.proxy.fayeProxy.OpenBattleCh (App.core.currentBattleVO.id, null);

						// 地の文で敵を選出できれば、こっちを使う
						List<int> enemyCodes = App.core.currentBattleVO.iEnemyGroupCodes;

						// 敵が決まった時点でバトル開始情報記録
						App.proxy.areaProxy.SoloBattleStart(areaCode, enemyCodes, (soloBattle) =>
						{
							// コマンド送信に必要
							App.core.currentBattleVO.area_code = areaCode;

							soloBattle.LoadScene();
							// 倍速制御
							Time.timeScale = SavableSingleton<BattleSpeed>.Instance.is_speedx2 ? 2f : 1f;
						});
					}, null
				);
			});
		}

		// Use this for initialization
		protected override void Start()
		{
		}

		public void Initialize()
		{
			// The surrender callback resumes first, so the pause command, _isSuspended and the
			// time scale are restored before Surrender starts its return-to-map flow.
			suspendMenu.Initialize(ResumeAndCloseMenu, () => {
				ResumeAndCloseMenu();
				Surrender();
			});
		}

		// Update is called once per frame
		protected override void Update()
		{
			// While suspended, the battle gets no OnEnterFrame call, so it does not advance.
			if (_isSuspended)
			{
				return;
			}

			if (App.core.currentSoloBattle != null)
			{
				if (inSoloBattle)
				{
					BaseBattle.ReturnStatus status = App.core.currentSoloBattle.OnEnterFrame();

					// BaseBattle.ReturnStatus.NOTING - バトル中
					if (status != BaseBattle.ReturnStatus.NOTING)
					{
						// BaseBattle.ReturnStatus.CANNOT_PAUSE - コマンド設置中
						if (status == BaseBattle.ReturnStatus.CANNOT_PAUSE && ableToOpenSuspendMenu)
						{
							// The ableToOpenSuspendMenu guard makes this block run only for the
							// first CANNOT_PAUSE status; it closes a suspend menu that may be open
							// and locks further suspends.
							ableToOpenSuspendMenu = false;
							App.core.currentBattle.SetIsOpenScreen(false);
							suspendMenu.gameObject.SetActive(false);
							Time.timeScale = 1; // ポーズ中の可能性あり
						}

						// それ以外-結果確認へ
						if (status != BaseBattle.ReturnStatus.CANNOT_PAUSE)
						{
							Time.timeScale = 1; // ポーズ中の可能性
							// Any status other than NOTING or CANNOT_PAUSE ends the battle;
							// clearing inSoloBattle keeps later frames from handling the end
							// again.
							inSoloBattle = false;

							if (status == BaseBattle.ReturnStatus.WON)
							{
								OpenBattleResultWindow();
							}
							else
							{
								// Every non-win ending, such as a loss, aborts the battle and goes
								// back to the map instead of showing results.
								App.core.currentSoloBattle.AbortContinue();
								StartCoroutine(ReturnMapSceneAfterWait());
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the map scene after wait.
		/// </summary>
		/// <returns>The map scene after wait.</returns>
		private IEnumerator ReturnMapSceneAfterWait()
		{
			// WaitForSeconds runs on scaled time and would never finish at timeScale 0.
			// inSoloBattle is cleared here as well because Surrender reaches this coroutine
			// without going through Update.
			Time.timeScale = 1;
			inSoloBattle = false;
			yield return new WaitForSeconds(1f);
			ReturnMapScene();
		}

		private void ReturnMapScene()
		{
			// Stays null except right after player creation; only the MAIN region branch passes it
			// on.
			AreaMasterVO newPlayerFirstAreaMasterVO = null;
			if (PlayerCreateSceneController.IsNewPlayer)
			{
				// 新規プレイヤー作成後であれば、チュートリアルの次から
				PlayerCreateSceneController.IsNewPlayer = false;
				// The first viewable area is the area after the start area: a game_start_area_code
				// of 100 looks up area 101.
				int firstViewableAreaCode = App.core.gameInfoVO.game_start_area_code + 1;
				newPlayerFirstAreaMasterVO = App.core.areaMasterDic[firstViewableAreaCode];
			}

			AreaMasterVO areaMasterVO = App.core.areaMasterDic[App.core.currentBattleVO.area_code];
			var regionMaster = App.core.regionMasterDic[areaMasterVO.region_code];
			// The destination map depends on the region kind of the area that was just fought.
			switch (regionMaster.kind)
			{
				case (int)RegionMasterVO.KIND.MAIN:
					WorldMapSceneController.Load(regionMaster.code, () =>
					{
						SceneLoader.Instance.blackOutInLayer.BlackIn();
						SceneLoader.Instance.EnterOverlay(false);
					}, null, newPlayerFirstAreaMasterVO);
					break;

				case (int)RegionMasterVO.KIND.CHAR:
					CharMapSceneController.Load(regionMaster.required_shikihime_code, () =>
					{
						SceneLoader.Instance.blackOutInLayer.BlackIn();
						SceneLoader.Instance.EnterOverlay(false);
					});
					break;

				case (int)RegionMasterVO.KIND.TOWER:
					// NOTE:ひとまず気力の塔バトル後はダンジョンマップへ
					TowerMasterVO towerMasterVO = null;
					// Passes a null tower master together with the tower chest from the battle
					// result.
					TowerMapSceneController.Load(towerMasterVO, () =>
					{
						SceneLoader.Instance.blackOutInLayer.BlackIn();
						SceneLoader.Instance.EnterOverlay(false);
					},null, App.core.currentBattleVO.battleResultVO.tower_chest);
					break;

				default:
					WorldMapSceneController.Load(regionMaster.code, () =>
					{
						SceneLoader.Instance.blackOutInLayer.BlackIn();
						SceneLoader.Instance.EnterOverlay(false);
					});
					break;
			}
		}

		/// <summary>
		/// Opens the battle result window.
		/// </summary>
		private void OpenBattleResultWindow()
		{
			// Reads the battle result, party, area and region now; the window itself is built only
			// after the win voice has loaded.
			App.core.currentBattle.SetIsOpenScreen(true);
			BattleResultVO battleResultVO = App.core.currentBattleVO.battleResultVO;
			List<BattlePartyVO> partyVOs = App.core.currentBattleVO.battle_partyVOs;
			int gClearAreaCode = App.core.currentBattleVO.area_code;
			var areaMaster = App.core.areaMasterDic[gClearAreaCode];
			var regionMaster = App.core.regionMasterDic[areaMaster.region_code];
			var isInstance = areaMaster.kind == (int)AreaMasterVO.KIND.INSTANT_BATTLE;
			VoiceMasterVO.LoadVoice((int)VoiceMasterVO.KIND_ENUM.WIN_BATTLE, 0, 0, (voice) =>
			{
				SoundManager.Instance.PlayVoice(voice.voice_path);
				// The title is the region name, a space, then the area name. ReturnMapScene is
				// passed in as the window's continuation, and isInstance is true for
				// INSTANT_BATTLE areas.
				resultWindow.Initialize(battleResultVO, partyVOs, regionMaster.name + " " + areaMaster.name, false, ReturnMapScene, isInstance);
				resultWindow.gameObject.SetActive(true);
				resultWindow.AnimationOpen();
			});
		}

		/// <summary>
		/// シングルモードマップシーン　開始時呼び出し
		/// シーン開始時の処理
		/// </summary>
		public override void Enter()
		{
			// Runs the local enter step between the before-enter and enter-complete callbacks.
			CallOnBeforeEnter();
			OnEnterCompleteLocal();
			CallOnEnterComplete();
		}

		/// <summary>
		/// シングルモードマップシーン　終了時呼び出し
		/// シーン終了時の処理
		/// </summary>
		public override void Quit()
		{
			CallOnBeforeQuit();
			CallOnQuitComplete();
			// Disposes the scene only after the base quit callbacks have run.
			OnQuitCompleteLocal();
		}

		/// <summary>
		/// シーン終了時の処理
		/// </summary>
		protected override void OnQuitCompleteLocal()
		{
			Dispose();
		}

		/// <summary>
		/// おすめにゅー
		/// </summary>
		/// <param name="pauseStatus">If set to <c>true</c> pause status.</param>
		protected override void OnApplicationPause(bool pauseStatus)
		{
			// Once the battle has locked the menu, app pauses go to the base handling only.
			if (!ableToOpenSuspendMenu)
			{
				base.OnApplicationPause(pauseStatus);
				return;
			}

			// Only the pause transition opens the menu. When the app comes back (pauseStatus
			// false), nothing happens, so the battle stays suspended until the player resumes from
			// the menu.
			if (pauseStatus)
			{
				suspendMenu.gameObject.SetActive(true);
				App.core.currentBattle.SetIsOpenScreen(true);
				Suspend();
			}
		}

		/// <summary>
		/// Suspend and open the suspend menu
		/// </summary>
		public void SuspendAndOpenMenu()
		{
			// Ignored once the battle has locked the menu.
			if (!ableToOpenSuspendMenu)
			{
				return;
			}
			App.core.currentBattle.SetIsOpenScreen(true);
			suspendMenu.gameObject.SetActive(true);
			Suspend();
		}

		public void ResumeAndCloseMenu()
		{
			App.core.currentBattle.SetIsOpenScreen(false);
			suspendMenu.gameObject.SetActive(false);
			Resume();
		}

		public void Suspend()
		{
			// Sends a pause command to the battle and freezes scaled time with timeScale 0. This
			// is also why the end-of-battle paths force the time scale back to 1.
			App.core.currentBattle.BattlePauseCmd(true);
			SceneLoader.Instance.DisableTapEffect();
			Time.timeScale = 0;
			_isSuspended = true;
			uiManager.targetManager.Suspend();
		}

		public void Resume()
		{
			App.core.currentBattle.BattlePauseCmd(false);
			// Restores the saved speed setting rather than 1, which matches what Load applied.
			Time.timeScale = SavableSingleton<BattleSpeed>.Instance.is_speedx2 ? 2 : 1;
			_isSuspended = false;
			SceneLoader.Instance.EnableTapEffect();
			uiManager.targetManager.Resume();
			// Hides the loading overlay and resets its alpha to fully opaque.
			loading.Hide();
			loading.SetAlphaColor(1f);
		}

		/// <summary>
		/// Surrender this instance.
		/// </summary>
		public void Surrender()
		{
			// The battle is surrendered at once; the lose voice, the one-second wait and the map
			// return follow once the voice has loaded.
			App.core.currentSoloBattle.Surrender();
			VoiceMasterVO.LoadVoice((int)VoiceMasterVO.KIND_ENUM.LOSE_BATTLE, 0, 0, (voice) =>
			{
				SoundManager.Instance.PlayVoice(voice.voice_path);
				StartCoroutine(ReturnMapSceneAfterWait());
			});
		}
	}
}
