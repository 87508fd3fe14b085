/*
 * Runs the Garden scene. Load fetches garden objects and matching data, then has the scene loader
 * queue asset bundles and initialize the scene. The login bonus request runs in parallel with
 * this. Initialize passes non-player units to the GardenManager and waits for the bonus data,
 * after which the bonus window may show, followed by a tutorial or an NPC cut-in. Tapping a chip
 * shows a face cut-in with a comment balloon that hides on a timer. Buttons open windows and
 * scenes and toggle garden edit mode, which saves before it exits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Jalriren.Core;
using Jalriren.UI;
using Scenes.Garden;

namespace Jalriren.SceneController
{
	public class GardenSceneController : SceneControllerBase
	{
		public override string sceneName { get { return "Garden"; } }
		public override Action returnThisScene { get { return () => { Load(); }; } }

		protected override void Awake()
		{
			base.Awake();
			// Before entering, the comment balloon is collapsed so no leftover comment shows.
			onBeforeEnter += () => {
				Core.SceneLoader.Instance.EnterOverlay(false);
				_shikihimeComment.SetLocalScaleZero();
			};
		}

		public static void Load(bool isLogin = false)
		{
			// The flags are static because Load runs before the scene instance exists. The bonus
			// flag is cleared first because the LoginBonus callback sets it independently of the
			// garden load, and OpenLoginBonusWindowAsync waits on it.
			_isLoadLoginBonus = false;
			_isLogin = isLogin;
			// The NPC is picked now and passed through to Initialize for the cut-in after login.
			var pickedNPCVO = VO.VoiceMasterVO.PickVoice(11, 0, 0).npcMaster;
			App.proxy.gardenProxy.Load((gardenObjectVOs, haveAp) => {
				App.proxy.matchingProxy.Load(() => {
					List<VO.UnitVO> unitVOs = PickUnitVOs();
					// One callback queues the bundles for these units and objects, and the other
					// initializes the scene with the same lists.
					SceneLoader.Instance.LoadSceneAsync("Garden", c => {
						(c as GardenSceneController).BuildLoadAsseBundleNameList(unitVOs, gardenObjectVOs);
					}, c => {
						(c as GardenSceneController).Initialize(unitVOs, gardenObjectVOs, pickedNPCVO, haveAp);
					}, true, true);
				}, true);
			}, true);
			App.proxy.playerProxy.LoginBonus(() => {
				_isLoadLoginBonus = true;
			});
		}

		static List<VO.UnitVO> PickUnitVOs()
		{
			// Units come from parties of kind 0. If there are none, one random owned unit is used;
			// the int overload of Range excludes Count, so the index is in range.
			var unitVOs = App.core.partyVOs.Where(a => a.kind == 0).SelectMany(a => a.unitVOs).ToList();
			if(unitVOs.Count == 0) {
				int random = UnityEngine.Random.Range(0, App.core.unitVOs.Count);
				var unitVO = App.core.unitVOs[random];
				unitVOs.Add(unitVO);
			}
			return unitVOs;
		}

		void BuildLoadAsseBundleNameList(List<VO.UnitVO> unitVOs, List<VO.GardenObjectVO> gardenObjectVOs)
		{
			// Each unit queues its chip and face scene bundles, and each garden object queues its
			// item icon bundle.
			unitVOs.ForEach(unitVO => {
				SceneLoader.Instance.loadAssetBundleNameList.Add(unitVO.chip_path);
			});
			unitVOs.ForEach(unitVO => {
				SceneLoader.Instance.loadAssetBundleNameList.Add(unitVO.face_scene_image_path);
			});
			gardenObjectVOs.ForEach(gardenObjectVO => {
				SceneLoader.Instance.loadAssetBundleNameList.Add(gardenObjectVO.itemMaster.asset_bundle_icon_path);
			});
		}

		void Initialize(List<VO.UnitVO> unitVOs, List<VO.GardenObjectVO> gardenObjectVOs, VO.NpcMasterVO pickedNPC, int haveAp)
		{
			// Player units are left out of the garden.
			_gardenManager.Initialize(unitVOs.Where(vo => !vo.player_unit_flg).ToList(), gardenObjectVOs, OnClickCharChip, haveAp);
			_pickedNPC = pickedNPC;
			StartCoroutine(OpenLoginBonusWindowAsync());
		}

		void OnClickCharChip(VO.UnitVO unitVO)
		{
			CutinFaceScene(true, unitVO.job_code, unitVO.face_scene_image_path, unitVO.job_name, unitVO.shikihime_master.message);
		}

		void CutinFaceScene(bool isShikihime, int code, string faceScenePath, string name, string message, float showTime = 6.0f)
		{
			// Tapping the character whose cut-in is already showing does nothing. The flag keeps
			// shikihime and NPC codes from matching each other.
			if(_selectedIsShikihime == isShikihime && code == _selectedCode) return;
			_selectedIsShikihime = isShikihime;
			_selectedCode = code;
			_shikihimeComment.SetLocalScaleZero();
			// The old cut-in snaps off-screen to x -1024 and is cleared before the new face fades
			// in toward (-300, -200).
			_cutInOut.FadeOutNoTime(new Vector2(-1024, (_cutInOut.transform as RectTransform).anchoredPosition.y));
			_cutInOut.ClearChild();
			// The face scene must already be in assetMap. Unit faces are queued by
			// BuildLoadAsseBundleNameList.
			GameObject faceSceneGO = (GameObject)Instantiate(assetMap[faceScenePath]);
			faceSceneGO.transform.SetParent(_cutInOut.transform, false);
			// With raycastTarget off, the face image does not catch pointer events.
			faceSceneGO.GetComponentInChildren<Image>().raycastTarget = false;
			_cutInOut.StartFadeIn(0.25f, new Vector2(-300, -200), true);
			if(isShikihime)
				SetShikihimeComment(name, message.Replace("(player)", Jalriren.Core.App.core.playerVO.name));
			// An earlier timer is disposed so it cannot hide this cut-in early.
			if(_timeSpanSubscription != null) {
				_timeSpanSubscription.Dispose();
			}
			// Interval repeats, so the handler disposes its own subscription on the first tick,
			// making it a one-shot timer. It runs after 6 seconds by default, or 12 for the NPC
			// cut-in.
			_timeSpanSubscription = Observable.Interval(TimeSpan.FromSeconds(showTime)).Subscribe(n => {
				if(_timeSpanSubscription != null) {
					_timeSpanSubscription.Dispose();
					_timeSpanSubscription = null;
				}
				_selectedCode = -1;
				_shikihimeComment.SetLocalScaleZero();
				_cutInOut.StartFadeOut(0.25f, new Vector2(-1024, (_cutInOut.transform as RectTransform).anchoredPosition.y));
			});
		}

		void HideFaceSceneScene()
		{
			// Hides at once without a fade. A value of -1 means nothing is shown.
			if(_selectedCode == -1)
				return;
			_selectedCode = -1;
			_shikihimeComment.SetLocalScaleZero();
			_cutInOut.FadeOutNoTime(new Vector2(-1024, (_cutInOut.transform as RectTransform).anchoredPosition.y));
			_cutInOut.ClearChild();
		}

		void SetShikihimeComment(string name, string message)
		{
			_shikihimeComment.FindDeep("JobNameText").GetComponent<Text>().text = name;
			_shikihimeComment.FindDeep("CommentText").GetComponent<Text>().text = message;
			_shikihimeComment.Open(0.25f, null);
		}

		public void OnClickOtherButton()
  		{
  			OpenOtherWindow();
  		}

  		public void OnClickNoticeButton()
  		{
  			OpenNoticeWindow();
  		}

		public void OnClickExpeditionButton()
		{
			VO.VoiceMasterVO.LoadVoice(2, 0, 0, voice => {
				SoundManager.Instance.PlayVoice(voice.voice_path);
			}, false);
			WorldMapSceneController.Load(-1, null, null, null, false);
		}

		public void OnClickRaidButton()
		{
			MainOverlayController main = SceneLoader.Instance.mainOverlayGO.GetComponent<MainOverlayController>();
			main.OpenRaidMenuScreen(global::Scenes.Matching.RaidMenuScreen.Menu.TODAY_BOSS_LIST);
		}

		public void OnClickTowerButton()
		{
			TowerMapSceneController.Load();
		}

		void OpenOtherWindow()
		{
			var window = Instantiate(_OtherWindowPrefab).GetComponent<OtherWindow>();
			WindowManager.OpenWithModal(window);
		}

		void OpenNoticeWindow()
		{
			// Notices are marked as seen before the list opens in the web view.
			SavableSingleton<LoginID>.Instance.TouchLastSeenInformationAt();
			App.webView.Show(ServerConfig.Instance.siteHost + "/informations", "お知らせ一覧");
		}

		void OpenLoginBonusWindow()
		{
			var vo = Jalriren.Core.App.core.loginBonusVO;
			// The window opens only when the bonus can be received and the list has at least 7
			// entries. Otherwise the NPC cut-in runs directly.
			if(!vo.canReceive || vo.bonus_list.Count < 7) {
				CutinNpcFaceSceneAfterLogin();
				return;
			}
			// Cleared before opening so a later return to the scene does not show the window
			// again.
			vo.canReceive = false;
			LoginBonusWindow window = Instantiate(_loginBonusWindowPrefab).GetComponent<LoginBonusWindow>();
			window.Initialize(Jalriren.Core.App.core.loginBonusVO, () => {
				// After the window closes, tutorial 202 runs if it is not yet unlocked, and then
				// the NPC cut-in is skipped.
				if(!Jalriren.Core.App.core.playerVO.IsUnlockTutorial(202)) {
					TutorialPlayer.Instance.SetNotTouchModal(true);
					AppProxy.Instance.tutorialProxy.Show(202, tutorialVO => {
						TutorialPlayer.Instance.Init(tutorialVO);
					}, () => {
						TutorialPlayer.Instance.SetNotTouchModal(false);
					});
				}
				else {
					CutinNpcFaceSceneAfterLogin();
				}
			});
			WindowManager.OpenWithModal(window);
		}

		void CutinNpcFaceSceneAfterLogin()
		{
			// The NPC cut-in only follows a load made with isLogin.
			if (!_isLogin) return;
			int npc_type = 11;
			int npc_code = _pickedNPC.code;
			Jalriren.VO.VoiceMasterVO.LoadVoiceAndNpcGameObject(npc_type, 0, npc_code, 1, (voice, faceScene) => {
				// Since isShikihime is false, no comment balloon opens, and the cut-in stays for
				// 12 seconds.
				CutinFaceScene(false, _pickedNPC.code, _pickedNPC.FaceScenePath(1), _pickedNPC.name.ToString(), voice.message, 12.0f);
				SoundManager.Instance.PlayVoice(voice.voice_path, -1.0f);
			});
		}

		IEnumerator OpenLoginBonusWindowAsync()
		{
			// Polls once per frame until the LoginBonus callback from Load sets the flag.
			while (!_isLoadLoginBonus) {
				yield return null;
			}
			OpenLoginBonusWindow();
		}

		public void OnClickPresentBoxButton()
		{
			// 受け取っていないプレゼントBOXの中身を読み込み
			App.proxy.presentBoxProxy.UpdatePresentBox(() => {
				// The window is built only after the present box data is refreshed.
				var window = Instantiate(_presentBoxWindowPrefab).GetComponent<PresentBoxWindow>();
				window.Initialize(App.core.presentVOs);
				WindowManager.OpenWithModal(window);
			});
		}

		public void OnClickQuestButton()
		{
			App.proxy.questProxy.Load(questVOs => {
				var _window = Instantiate(_questWindowPreafab).GetComponent<MainQuestWindow>();
				_window.Initialize(questVOs);
				WindowManager.OpenWithModal(_window);
			});
		}

		public void OnClickStartGardenEditButton()
		{
			// Edit mode hides the main overlay and main content to show the edit controls.
			_gardenManager.enableEdit = true;
			_openGardenWindowTabGO.SetActive(true);
			_startEditGardenButtonGO.SetActive(false);
			_endEditGardenButtonGO.SetActive(true);
			Core.SceneLoader.Instance.mainOverlayGO.SetActive(false);
			_mainContentGO.SetActive(false);
		}

		public void OnClickEndGardenEditButton()
		{
			// Building positions are written before Save. The UI leaves edit mode only inside the
			// save callback, so it stays in edit mode until that callback runs.
			_gardenManager.UpdateGardenBuildingPos();
			App.proxy.gardenProxy.Save(() => {
				_gardenManager.CloseHaveBuildingWindow();
				_gardenManager.enableEdit = false;
				_openGardenWindowTabGO.SetActive(false);
				_startEditGardenButtonGO.SetActive(true);
				_endEditGardenButtonGO.SetActive(false);
				_gardenManager.SetAllBuildingUnSelected();
				Core.SceneLoader.Instance.mainOverlayGO.SetActive(true);
				_mainContentGO.SetActive(true);
			});
		}

		protected override void OnQuitCompleteLocal()
		{
			// Scene cleanup runs before the manager's own quit handling.
			Dispose();
			_gardenManager.OnQuitCompleteLocal();
		}

		public override void Dispose()
		{
			base.Dispose();
			// Disposing the timer keeps it from firing on a quit scene.
			if(_timeSpanSubscription != null) {
				_timeSpanSubscription.Dispose();
				_timeSpanSubscription = null;
			}
			_bannerModule.Dispose();
			_selectedCode = -1;
			_shikihimeComment.SetLocalScaleZero();
			_cutInOut.FadeOutNoTime(new Vector2(-1024, (_cutInOut.transform as RectTransform).anchoredPosition.y));
		}

		[SerializeField]	GardenManager			_gardenManager;
		[SerializeField]	CutInOut				_cutInOut;
		[SerializeField]	BalloonMove				_shikihimeComment;
		[SerializeField]	GameObject				_loginBonusWindowPrefab;
		[SerializeField]	GameObject				_presentBoxWindowPrefab;
		[SerializeField]	GameObject				_OtherWindowPrefab;
		[SerializeField]	GameObject				_NoticeWindowPrefab;
		[SerializeField]	GameObject				_questWindowPreafab;
		[SerializeField]	GameObject				_startEditGardenButtonGO;
		[SerializeField]	GameObject				_endEditGardenButtonGO;
		[SerializeField]	GameObject				_mainContentGO;
		[SerializeField]	GameObject				_openGardenWindowTabGO;
		[SerializeField]	BannerModule			_bannerModule;

		/// <summary>
		/// Written by the static Load before the instance exists.
		/// </summary>
		static				bool					_isLoadLoginBonus;
		static				bool					_isLogin;
		/// <summary>
		/// -1 means no cut-in is showing.
		/// </summary>
		int												_selectedCode = -1;
		VO.NpcMasterVO									_pickedNPC;
		IDisposable										_timeSpanSubscription;
		bool											_selectedIsShikihime;
	}
}
