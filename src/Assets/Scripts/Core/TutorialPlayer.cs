/*
 * Drives a tutorial as a sequence of steps from a TutorialVO. Init starts PlayNextStep, which
 * tears down the previous step's overlay, waits for network and story playback to settle, and then
 * calls Play. Play runs the step at current_step and advances the index. A story step resumes
 * PlayNextStep from its completion callback. A modal step overlays a prefab and hooks the next
 * step to a named scene button's click, so the two methods alternate until the steps run out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Experimental.Director;
using UnityEngine.UI;
using System.Linq;

using Jalriren.VO;
using Jalriren.SceneController;

namespace Jalriren.Core
{
	public class TutorialPlayer : MonoBehaviour
	{
		public const string GACHA_NAME = "GachaListItemPower";
		/// <summary>
		/// How many consecutive times Play may fail to find a modal step's target; the 51st miss
		/// gives up on that step.
		/// </summary>
		private const int TIMEOUT_NUM = 50;
		/// <summary>
		/// Alpha added per frame by SetCanvasGroupAlpha; starting from 0 it reaches 1 after 25
		/// frames.
		/// </summary>
		private const float CANVASGROUP_ALPHA_INCREMENT_SPEED = 0.04f;

		private TutorialVO _tutorialVO = null;
		private GameObject _nowModal = null;
		private static TutorialPlayer _instance = null;
		[SerializeField] private GameObject _httpConnectionModal = null;
		[SerializeField] private CanvasGroup _canvasGroup = null;
		[SerializeField] private GameObject _notTouchModal = null;
		[SerializeField] private List<GameObject> _modalList = null;

		private GameObject _target = null;
		private int timeout_count = 0;
		private ScrollRect _targetScroll;
		private bool _targetScrollHorizontal;
		private bool _targetScrollVertical;

		/// <summary>
		/// Kept as one delegate instance so that RemoveListener in PlayNextStep detaches exactly
		/// the listener Play added.
		/// </summary>
		private UnityEngine.Events.UnityAction _playNextStepAction = null;

		public static TutorialPlayer Instance
		{
			get
			{
				// Found on first access and cached; the scene must contain an object named
				// TutorialManager carrying this component.
				if (_instance == null)
				{
					_instance = App.Instance.FindDeep("TutorialManager", true).GetComponent<TutorialPlayer>();
				}
				return _instance;
			}
		}

		private void Awake()
		{
			_playNextStepAction = () => {
				StartCoroutine (this.PlayNextStep ());
			};
		}

		public void Init (TutorialVO tutorialVO)
		{
			_tutorialVO = tutorialVO;
			StartCoroutine(PlayNextStep ());
		}

		public IEnumerator PlayNextStep()
		{
			// Hides the overlay and blocks touches while the previous step is torn down and the
			// next one waits.
			_canvasGroup.alpha = 0;
			_notTouchModal.SetActive (true);

			// The previous modal step's overlay is destroyed and its listener removed, so later
			// clicks on that button don't advance the tutorial again.
			if (_nowModal != null) {
				Destroy (_nowModal);
				if(_target != null) 
					_target.GetComponent<Button> ().onClick.RemoveListener(_playNextStepAction);
			}
			// Restores the scroll flags that Play turned off while its target was highlighted.
			if (_targetScroll != null) {
				_targetScroll.horizontal = this._targetScrollHorizontal;
				_targetScroll.vertical   = this._targetScrollVertical;
				_targetScroll = null;
			}

			//ストーリー後に次のストーリーを直接呼び出している場合バグるのでストーリー終了後に少し待つ
			yield return new WaitForSeconds (0.25f);
			//通信中
			yield return new WaitWhile (() => {
				return _httpConnectionModal.activeSelf == true;
			});

			// While a story is playing as a child of MovieManager, touches are let through so it
			// can be advanced; the blocker returns once it ends.
			if (MovieManager.instance.transform.childCount != 0) {
				_notTouchModal.SetActive (false);
			}
			//ストーリー終了まで
			yield return new WaitWhile (() => {
				return !(MovieManager.instance.transform.childCount == 0);
			});
			_notTouchModal.SetActive (true);

			//少し待つ
			yield return new WaitForSeconds (0.25f);
			//通信中
			yield return new WaitWhile (() => {
				return _httpConnectionModal.activeSelf == true;
			});
			// The wait sequence runs a second time, so a request or story that starts during the
			// first round is also waited for.
			if (MovieManager.instance.transform.childCount != 0) {
				_notTouchModal.SetActive (false);
			}
			//ストーリー終了まで
			yield return new WaitWhile (() => {
				return !(MovieManager.instance.transform.childCount == 0);
			});
			_notTouchModal.SetActive (false);

			Play ();
		}

		public void Play ()
		{
			// No steps remain; current_step stays equal to the step count.
			if (_tutorialVO.current_step == _tutorialVO.stepVOs.Count) {
				return;
			}
			StepVO stepVO = _tutorialVO.stepVOs [_tutorialVO.current_step];
			switch (stepVO.step_kind) {
			case 1:
				// A story step without story data returns before current_step++, so the tutorial
				// stays on that step.
				if (stepVO.storyVO == null) {
					return;
				}
				// current_step is incremented below right after this call, so when the story's
				// callback runs PlayNextStep, Play picks the following step.
				StoryManager.Instance.storyPlay (stepVO.storyVO, () => {
					StartCoroutine(PlayNextStep());
				});
				break;
			case 2:
				// Modal step: the prefab is picked by name from _modalList; a missing one is
				// logged, the touch blocker is released and current_step is left unchanged.
				var target = _modalList.Find (x => x.name.Equals (stepVO.modal_name));
				if (target == null) {
					Debug.LogError ("Modal[" + stepVO.modal_name + "] is not found");
					_notTouchModal.SetActive (false);
					return;
				}
				_nowModal = Instantiate (target);
				_nowModal.transform.SetParent (transform, false);

				// GameObject.Find only sees active objects, so a target not yet shown counts as
				// missing; PlayNextStep reruns, with at least half a second from its two waits,
				// and the step is retried without advancing.
				_target = GameObject.Find (stepVO.target_name);
				if (_target == null) {
					timeout_count++;
					if(timeout_count > TIMEOUT_NUM)
					{
						timeout_count = 0;
						Debug.LogError ("Target[" + stepVO.target_name + "] is not found");
						Destroy (_nowModal);
						_notTouchModal.SetActive (false);
						return;
					}
					StartCoroutine (this.PlayNextStep ());
					return;
				}
				timeout_count = 0;
				// The target must carry a Button; clicking it starts PlayNextStep through the
				// shared delegate.
				_target.GetComponent<Button> ().onClick.AddListener(_playNextStepAction);
				StartCoroutine (SetCanvasGroupAlpha());

				// Checks the parent, grandparent and great-grandparent for a ScrollRect; the first
				// one found has both scroll directions saved and disabled, so the target cannot be
				// scrolled away.
				var scrollTarget = this._target.transform.parent;
				for (int i = 0; 3 > i; i++) {
					if (scrollTarget == null) { break; }
					this._targetScroll = scrollTarget.GetComponent<ScrollRect>();
					if (this._targetScroll != null) {
						this._targetScrollHorizontal = this._targetScroll.horizontal;
						this._targetScroll.horizontal = false;
						this._targetScrollVertical = this._targetScroll.vertical;
						this._targetScroll.vertical = false;
						break;
					}
					scrollTarget = scrollTarget.parent;
				}

				break;
			default:
				break;
			}
			// Also reached for unknown step kinds, which are skipped without showing anything.
			_tutorialVO.current_step++;
		}
			
		private IEnumerator SetCanvasGroupAlpha()
		{
			// WaitWhile evaluates the predicate once per frame, so the fade-in adds one increment
			// per frame until alpha reaches 1.
			yield return new WaitWhile(() => {
				_canvasGroup.alpha += CANVASGROUP_ALPHA_INCREMENT_SPEED;
				return _canvasGroup.alpha < 1;
			});
		}

		public void SetNotTouchModal(bool isActive)
		{
			_notTouchModal.SetActive (isActive);
		}
	}
}
