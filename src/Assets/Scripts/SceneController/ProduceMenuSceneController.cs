/*
 * Drives the Produce menu scene. It reports the scene name, the BGM key and that the return button
 * is allowed. On each entry it hides the character cut-in off screen before the transition, then
 * after the transition may slide in an NPC with a voice line and start tutorial 103 if it is still
 * locked. The produce and sell buttons each instantiate a screen prefab, enable the shared mask
 * and hand that mask to the new screen before opening it.
 */
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using Scenes.Produce;

namespace Jalriren.SceneController {
	public class ProduceMenuSceneController : SceneControllerBase {
		[SerializeField]
		private GameObject _selectKeyRingScreenPrefab;
		[SerializeField]
		private GameObject _sellScreenPrefab;
		[SerializeField]
		private Mask _mask;
		[SerializeField]
		private CutInOut _faceSceneCutInOut; //カットインアウト

		public ProduceMenuSceneController() {
		}

		public override string sceneName {
			get {
				return "Produce";
			}
		}

		public override bool ableToReturnButton {
			get {
				return true;
			}
		}

		public override string bgmName {
			get {
				return "shiran";
			}
		}

		protected override void Awake() {
			base.Awake();

			// Runs before entering, so the cut-in starts from a fixed state, (-600, -270) at alpha
			// 0, each time. The fade-in below then moves it to x -378.
			onBeforeEnter += () => {
				// キャラクター位置初期化
				(_faceSceneCutInOut.transform as RectTransform).anchoredPosition = new Vector2(-600, -270);
				_faceSceneCutInOut.GetComponent<CanvasGroup>().alpha = 0;
			};
			onEnterComplete += () => {
				// The NPC only appears when player data allows NPC 4 at home. The voice and the
				// prefab load asynchronously, so the instance is built inside the callback.
				if (App.core.playerVO.npcAbleToApperHome(4)) {
					VoiceMasterVO.LoadVoiceAndNpcGameObject(201, 0, 4, 1, (voice, npcPrefab) => {
						SoundManager.Instance.PlayVoice(voice.voice_path);
						GameObject npcInstance = Instantiate<GameObject>(npcPrefab);
						npcInstance.transform.SetParent(_faceSceneCutInOut.transform, false);
						// Turning off raycastTarget keeps the NPC image from catching clicks meant
						// for the menu buttons under it.
						npcInstance.GetComponentInChildren<Image>().raycastTarget = false;
						_faceSceneCutInOut.StartFadeIn(0.4f, new Vector2(-378, -270), false); // カットイン
					});
				}

				if (!App.core.playerVO.IsUnlockTutorial(103)) {
					// Input is blocked by the non-touch modal while tutorial 103 is shown. The key
					// ring sort is forced to type 0, descending, before the tutorial starts, and
					// the second callback passed to Show lifts the modal.
					TutorialPlayer.Instance.SetNotTouchModal(true);
					AppProxy.Instance.tutorialProxy.Show(103, (tutorialVO) => {
						SavableSingleton<SortStatus>.Instance.keyRing_sort_is_ascending = false;
						SavableSingleton<SortStatus>.Instance.keyRing_sort_type = 0;
						TutorialPlayer.Instance.Init(tutorialVO);
					}, () => {
						TutorialPlayer.Instance.SetNotTouchModal(false);
					});
				}
			};
		}

		public static void Load() {
			SceneLoader.Instance.LoadSceneAsync("Produce", true);
		}

		protected override void OnQuitCompleteLocal() {
			this.Dispose();
		}

		public override void Dispose() {
			base.Dispose();
		}

		public void OnClickProduceButton() {
			// The mask is enabled before the screen opens and passed into it.
			// ProduceSelectKeyRingScreen turns it off again when it is disabled.
			ProduceSelectKeyRingScreen screen = Instantiate<GameObject>(_selectKeyRingScreenPrefab).GetComponent<ProduceSelectKeyRingScreen>();
			_mask.enabled = true;
			screen.Initialize(_mask);
			ScreenManager.Open(screen);
		}

		public void OnClickSellButton() {
			ProduceSellScreen screen = Instantiate<GameObject>(_sellScreenPrefab).GetComponent<ProduceSellScreen>();
			_mask.enabled = true;
			screen.Initialize(_mask);
			ScreenManager.Open(screen);
		}
	}
}
