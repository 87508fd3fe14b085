/*
 * Base MonoBehaviour for game screens. Enter and Quit hand off to a transition object, which is
 * built lazily from displayType, and Enter also requests the screen's BGM. The transitions call
 * back into the controller's protected hooks: onBeforeEnter or onBeforeQuit fires when a run
 * starts, and the local completion hook plus onEnterComplete or onQuitComplete fire when it ends,
 * unless invokeCallbacks is false. A static pending-BGM name is shared by every controller, so
 * when BGM loads overlap only the most recent request can start playing. Pausing the application
 * freezes game time and all sound, and resuming restores both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.Sound;
using Jalriren.Effect;
using Jalriren.Battle;

namespace Jalriren.SceneController
{
	/// <summary>
	/// The CanvasGroup required here is the one rootCanvasGroup fetches and the one
	/// DefaultSceneTransition fades through its alpha.
	/// </summary>
	[RequireComponent (typeof (CanvasGroup))]
	public class SceneControllerBase : MonoBehaviour
	{
		/// <summary>
		/// The transition getter maps Main to DefaultSceneTransition, and Fullscreen and Title to
		/// BlackOutInTransition. Battle matches no case there, so the base getter leaves the
		/// transition null.
		/// </summary>
		public enum DisplayType
		{
			Main,
			Fullscreen,
			Battle,
			Title,
		}

		/// <summary>
		/// Main is the base default, so a subclass that does not override this gets the alpha-fade
		/// transition.
		/// </summary>
		public virtual DisplayType displayType
		{
			get { return DisplayType.Main; }
		}

		public virtual bool isTransitionCache
		{
			get { return false;}
		}

		public virtual Action returnThisScene
		{
			get { return null; }
		}

		public virtual bool ableToReturnButton
		{
			get { return false; }
		}

		#region SceneTransitionBase

		/// <summary>
		/// Owns one GoTweenFlow per transition. OnComplete reads the flow's direction to tell an
		/// enter from a quit, so Enter implementations must play forward and Quit implementations
		/// must play backward.
		/// </summary>
		public abstract class SceneTransitionBase
		{
			SceneControllerBase _controller;
			GoTweenFlow _goTweenFlow;

			public SceneTransitionBase(SceneControllerBase controller)
			{
				_controller = controller;

				_goTweenFlow = new GoTweenFlow();
				_goTweenFlow.tag = "System";
			}

			public virtual float duration
			{
				// Seconds. DefaultSceneTransition uses this as the length of its alpha tween.
				get { return 0.2f; }
			}

			protected SceneControllerBase controller
			{
				get { return _controller; }
			}

			protected GoTweenFlow goTweenFlow
			{
				get { return _goTweenFlow; }
			}

			public abstract void Enter(bool invokeCallbacks = true);
			public abstract void Quit(bool invokeCallbacks = true);

			protected virtual void SetOnCompleteHandler()
			{
				goTweenFlow.setOnCompleteHandler(OnComplete);
			}

			/// <summary>
			/// On an enter the controller's local hook runs before the public event. On a quit the
			/// public event runs first and the local hook runs last.
			/// </summary>
			protected virtual void OnComplete(AbstractGoTween tween)
			{
				if(!goTweenFlow.isReversed)
				{
					controller.OnEnterCompleteLocal();
					controller.CallOnEnterComplete();
				}
				else
				{
					controller.CallOnQuitComplete();
					controller.OnQuitCompleteLocal();
				}

				// The handler is removed after a single completion, so a later run started with
				// invokeCallbacks false raises nothing. Every Enter or Quit that wants callbacks
				// installs it again.
				DisposeOnCompleteHandler();
			}

			protected virtual void DisposeOnCompleteHandler()
			{
				// After Dispose the flow is null, and this early return lets clearing the handler
				// still be called safely at that point.
				if(goTweenFlow == null)
				{
					return;
				}
				// A no-op handler is installed instead of leaving OnComplete in place.
				goTweenFlow.setOnCompleteHandler((t)=>{});
			}

			/// <summary>
			/// Destroys the flow and drops the reference. Enter and Quit dereference the flow, so
			/// they must not run after this.
			/// </summary>
			public void Dispose()
			{
				if(_goTweenFlow != null)
				{
					_goTweenFlow.destroy();
					_goTweenFlow = null;
				}
			}
		}

		#endregion

		#region DefaultSceneTransition

		/// <summary>
		/// Fades the root CanvasGroup alpha from 0 to 1 over duration on enter. Quit plays the same
		/// flow in reverse, from the current alpha back down to 0.
		/// </summary>
		public class DefaultSceneTransition : SceneTransitionBase
		{
			Vector3 _headerInitialPosition;
			Vector3 _headerQuitPosition;
			Vector3 _mainInitialPosition;
			Vector3 _mainQuitPosition;

			GoTween _alphaEnterTween;
			GoTween _headerEnterTween;
			GoTween _mainEnterTween;

			public DefaultSceneTransition(SceneControllerBase controller) : base(controller)
			{
				_alphaEnterTween = Go.to(controller.rootCanvasGroup, duration, new GoTweenConfig().floatProp("alpha", 1));
				// The init handler forces alpha to 0 when the tween starts, so every enter fades
				// in from fully transparent, whatever alpha the group had before.
				_alphaEnterTween.setOnInitHandler((tween)=>{controller.rootCanvasGroup.alpha = 0;});
				goTweenFlow.insert(0 ,_alphaEnterTween);
			}

			public override void Enter(bool invokeCallbacks = true)
			{
				if(invokeCallbacks)
				{
					controller.CallOnBeforeEnter();
					SetOnCompleteHandler();
				}
				else
				{
					DisposeOnCompleteHandler();
				}

				// Rewinding to time 0 first makes a repeated or interrupted enter restart the fade
				// from alpha 0 instead of continuing from the middle.
				goTweenFlow.goTo(0f, true);
				goTweenFlow.playForward();
			}

			public override void Quit(bool invokeCallbacks = true)
			{
				if(invokeCallbacks)
				{
					controller.CallOnBeforeQuit();
					SetOnCompleteHandler();
				}
				else
				{
					DisposeOnCompleteHandler();
				}
				// There is no rewind here, so quitting partway through an enter reverses from the
				// current alpha. The reversed flow then makes OnComplete report a quit.
				goTweenFlow.playBackwards();
			}
		}

		#endregion

		#region BlackOutInTransition

		/// <summary>
		/// Fades through the shared BlackOutInLayer owned by SceneLoader instead of playing the
		/// base GoTweenFlow.
		/// </summary>
		public class BlackOutInTransition : SceneTransitionBase
		{
			BlackOutInLayer _fadeLayer;

			public BlackOutInTransition(SceneControllerBase controller) : base(controller)
			{
				_fadeLayer = SceneLoader.Instance.blackOutInLayer;
			}

			public override void Enter(bool invokeCallbacks = true)
			{
				// The screen is activated before the black layer clears so it is visible as the
				// fade-in ends. Quit deactivates it only after the black-out finishes.
				this.controller.gameObject.SetActive(true);
				if(invokeCallbacks)
				{
					this.controller.CallOnBeforeEnter();
				}
				_fadeLayer.BlackIn(() =>
				{
					if(invokeCallbacks)
					{
						this.controller.OnEnterCompleteLocal();
						this.controller.CallOnEnterComplete();
					}
				});
			}

			public override void Quit(bool invokeCallbacks = true)
			{
				if(invokeCallbacks)
				{
					this.controller.CallOnBeforeQuit();
				}
				_fadeLayer.BlackOut(() =>
				{
					if(invokeCallbacks)
					{
						// In this transition the quit order is the local hook followed by the
						// event, which is the opposite of DefaultSceneTransition's quit order.
						this.controller.OnQuitCompleteLocal();
						this.controller.CallOnQuitComplete();
					}
					// Unity's overloaded equality makes a destroyed component compare equal to
					// null. This check skips deactivation if the controller was destroyed before
					// the fade finished.
					if(this.controller != null) { this.controller.gameObject.SetActive(false); }
				});
			}
		}

		#endregion

		#region CallBacks

		/// <summary>
		/// Backing delegates for the four events. The Clear methods and ClearCallbacks assign these
		/// directly, bypassing the compare-and-swap accessors.
		/// </summary>
		private Action _onBeforeEnter;
		private Action _onBeforeQuit;
		private Action _onEnterComplete;
		private Action _onQuitComplete;

		/// <summary>
		/// Each accessor reads the current delegate, builds the combined or reduced delegate, and
		/// stores it only if the field still holds the value that was read. If another thread
		/// changed the field in between, it retries with the new value. Removing a handler that is
		/// not subscribed leaves the delegate unchanged, and removing the last one leaves null.
		/// </summary>
		public virtual event Action onBeforeEnter
		{
			add
			{
				Action beforeEnter = _onBeforeEnter, newBeforeEnter;
				do
				{
					newBeforeEnter = beforeEnter;
					beforeEnter = System.Threading.Interlocked.CompareExchange (ref _onBeforeEnter, newBeforeEnter + value, beforeEnter);
				} while(beforeEnter != newBeforeEnter);
			}
			remove
			{
				Action beforeEnter = _onBeforeEnter, newBeforeEnter;
				do
				{
					newBeforeEnter = beforeEnter;
					beforeEnter = System.Threading.Interlocked.CompareExchange (ref _onBeforeEnter, newBeforeEnter - value, beforeEnter);
				} while(beforeEnter != newBeforeEnter);
			}
		}

		/// <summary>
		/// Uses the same compare-and-swap loop as onBeforeEnter, for the quit-start event.
		/// </summary>
		public virtual event Action onBeforeQuit
		{
			add
			{
				Action beforeQuit = _onBeforeQuit, newBeforeQuit;
				do
				{
					newBeforeQuit = beforeQuit;
					beforeQuit = System.Threading.Interlocked.CompareExchange (ref _onBeforeQuit, newBeforeQuit + value, beforeQuit);
				} while(beforeQuit != newBeforeQuit);
			}
			remove
			{
				Action beforeQuit = _onBeforeQuit, newBeforeQuit;
				do
				{
					newBeforeQuit = beforeQuit;
					beforeQuit = System.Threading.Interlocked.CompareExchange (ref _onBeforeQuit, newBeforeQuit - value, beforeQuit);
				} while(beforeQuit != newBeforeQuit);
			}
		}

		/// <summary>
		/// Uses the same compare-and-swap loop, for the end of an enter.
		/// </summary>
		public virtual event Action onEnterComplete
		{
			add
			{
				Action enterComplete = _onEnterComplete, newEnterComplete;
				do
				{
					newEnterComplete = enterComplete;
					enterComplete = System.Threading.Interlocked.CompareExchange (ref _onEnterComplete, newEnterComplete + value, enterComplete);
				} while(enterComplete != newEnterComplete);
			}
			remove
			{
				Action enterComplete = _onEnterComplete, newEnterComplete;
				do
				{
					newEnterComplete = enterComplete;
					enterComplete = System.Threading.Interlocked.CompareExchange (ref _onEnterComplete, newEnterComplete - value, enterComplete);
				} while(enterComplete != newEnterComplete);
			}
		}

		/// <summary>
		/// Uses the same compare-and-swap loop, for the end of a quit.
		/// </summary>
		public virtual event Action onQuitComplete
		{
			add
			{
				Action quitComplete = _onQuitComplete, newQuitComplete;
				do
				{
					newQuitComplete = quitComplete;
					quitComplete = System.Threading.Interlocked.CompareExchange (ref _onQuitComplete, newQuitComplete + value, quitComplete);
				} while(quitComplete != newQuitComplete);
			}
			remove
			{
				Action quitComplete = _onQuitComplete, newQuitComplete;
				do
				{
					newQuitComplete = quitComplete;
					quitComplete = System.Threading.Interlocked.CompareExchange (ref _onQuitComplete, newQuitComplete - value, quitComplete);
				} while(quitComplete != newQuitComplete);
			}
		}

		/// <summary>
		/// Each Clear method drops all subscribers of one event at once.
		/// </summary>
		public void ClearEventOnBeforeEnter()
		{
			_onBeforeEnter = null;
		}
		public void ClearEventOnBeforeQuit()
		{
			_onBeforeQuit = null;
		}
		public void ClearEventOnEnterComplete()
		{
			_onEnterComplete = null;
		}
		public void ClearEventOnQuitComplete()
		{
			_onQuitComplete = null;
		}

		protected void CallOnBeforeEnter()
		{
			// Subscribers run first. Then, if the shared black layer is still covering the screen,
			// it is faded in with no completion callback so the entering screen is not left
			// hidden.
			if(_onBeforeEnter != null) { _onBeforeEnter(); }

			if(SceneLoader.Instance.blackOutInLayer.IsBlackOut)
			{
				SceneLoader.Instance.blackOutInLayer.BlackIn(null);
			}
		}

		protected void CallOnBeforeQuit()
		{
			if(_onBeforeQuit != null) { _onBeforeQuit(); }
		}

		/// <summary>
		/// Empty by default. Subclasses override this to act when an enter completes, before
		/// onEnterComplete subscribers run.
		/// </summary>
		protected virtual void OnEnterCompleteLocal()
		{
		}

		protected void CallOnEnterComplete()
		{
			if(_onEnterComplete != null) { _onEnterComplete(); }
		}

		/// <summary>
		/// Empty by default. Subclasses override this to act when a quit completes. Where it runs
		/// relative to onQuitComplete depends on the transition type.
		/// </summary>
		protected virtual void OnQuitCompleteLocal()
		{
		}

		protected void CallOnQuitComplete()
		{
			if(_onQuitComplete != null) { _onQuitComplete(); }
		}



		#endregion

		#region TransitionExecute

		private GameObject _rootGO;
		protected GameObject rootGO
		{
			get
			{
				if(_rootGO == null)
				{
					_rootGO = this.gameObject;
				}
				return _rootGO;
			}
		}

		private CanvasGroup _rootCanvasGroup;
		public CanvasGroup rootCanvasGroup
		{
			get
			{
				if(_rootCanvasGroup == null)
				{
					_rootCanvasGroup = rootGO.GetComponent<CanvasGroup>();
				}
				return _rootCanvasGroup;
			}
		}


		private GameObject _mainGO;
		/// <summary>
		/// Found by child name on first access and cached. The lookup is repeated only while the
		/// cached value is null, which also covers a destroyed object.
		/// </summary>
		protected GameObject mainGO
		{
			get
			{
				if(_mainGO == null)
				{
					_mainGO = rootGO.FindDeep("Main", true);
				}
				return _mainGO;
			}
		}

		private GameObject _mainHeaderGO;
		protected GameObject mainHeaderGO
		{
			get
			{
				if(_mainHeaderGO == null)
				{
					_mainHeaderGO = rootGO.FindDeep("MainHeader", true);
				}
				return _mainHeaderGO;
			}
		}

		private GameObject _mainContentGO;
		protected GameObject mainContentGO
		{
			get
			{
				if(_mainContentGO == null)
				{
					_mainContentGO = rootGO.FindDeep("MainContent", true);
				}
				return _mainContentGO;
			}
		}

		private Text _headerText;
		protected Text headerText
		{
			get
			{
				if(_headerText == null)
				{
					// The found child must carry a Text component.
					_headerText = rootGO.FindDeep("HeaderText", true).GetComponent<Text>();
				}
				return _headerText;
			}
		}

		/// <summary>
		/// Exposed in the Inspector. Update polls it, so setting it runs Quit once on the next
		/// frame and then clears it.
		/// </summary>
		[SerializeField] protected bool quit;

		/// <summary>
		/// Built by the transition getter. DisposeTransition destroys and clears it so the next
		/// access builds a fresh one.
		/// </summary>
		private SceneTransitionBase _transition;

		public Dictionary<string, UnityEngine.Object> assetMap
		{
			get
			{
				return SceneLoader.Instance.assetBundleNameToAssetMap;
			}
		}

		/// <summary>
		/// Created on first access from displayType and reused after that. The override lets a
		/// subclass supply its own transition.
		/// </summary>
		protected virtual SceneTransitionBase transition
        {
			get
			{
				if(_transition == null)
				{
					switch (displayType)
                    {
                        case DisplayType.Main:
							_transition = new DefaultSceneTransition(this);
							break;
                        case DisplayType.Fullscreen:
                        case DisplayType.Title:
							_transition = new BlackOutInTransition(this);
							break;
                        default:
							break;
                    }
				}
				return _transition;
			}
		}
		#endregion

		/// <summary>
		/// These names are handled specially by PlayBGM. bgmNone fades out the current BGM over 0.2
		/// seconds, and bgmContinued leaves whatever is playing untouched. Any other name must
		/// appear in BGMName.names.
		/// </summary>
		public const string bgmNone = "bgm_none";
		public const string bgmContinued = "bgm_continued";
		private string _bgmName = "home";
		public virtual string bgmName
		{
			get { return _bgmName; }
			protected set { _bgmName = value; }
		}

		/// <summary>
		/// Static, so it is shared by every controller. It holds the name of the BGM whose load is
		/// still pending, and a newer request overwrites it.
		/// </summary>
		private static string _loadingBGM;

		/// <summary>
		/// Invoked in the load callback just before the old BGM is stopped and the new one starts.
		/// </summary>
		protected System.Action _onLoadBGM;


		#region Initialize

		protected virtual void Awake()
        {
			var ev = FindObjectOfType<EventSystem>();
			var canvas = FindObjectOfType<Canvas>();
			// Sets the drag threshold to 10 pixels scaled by the canvas. For example, a
			// scaleFactor of 1.55 gives 15.5, which the int cast truncates to 15. This needs both
			// an EventSystem and a Canvas in the scene, and when there are several it uses
			// whichever one FindObjectOfType returns.
			ev.pixelDragThreshold = (int) (10 * canvas.scaleFactor);
 			// Renames the GameObject to sceneName, so subclasses override sceneName to give their
 			// screen its name.
 			this.gameObject.name = this.sceneName;
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Update()
        {
			if(quit)
			{
				Quit();
				quit = false;
			}
        }
		
		protected virtual void OnDisable()
        {
        }

        protected virtual void Start()
        {
        }

        // フェードインしてから画面入り
        public virtual void Enter()
        {
			// The BGM request starts at the same time as the transition; it does not wait for the
			// transition to finish. Quit changes no BGM.
			transition.Enter();
			PlayBGM(bgmName);
		}

        // フェードアウトして画面を閉じる
        public virtual void Quit()
        {
			transition.Quit();
        }

        protected virtual void OnApplicationPause(bool pauseStatus)
        {
            _OnApplicationPause(pauseStatus);
        }

        protected virtual void OnApplicationPause(bool pauseStatus, Action ResumeCallback)
        {
            _OnApplicationPause(pauseStatus, ResumeCallback);
        }

        /// <summary>
        /// Pausing sets timeScale to 0 and pauses every BGM and sound-effect player. Resuming sets
        /// timeScale to exactly 1 and unpauses both players.
        /// </summary>
        void _OnApplicationPause(bool pauseStatus, Action ResumeCallback = null)
        {
            Debug.logger.Log("[SceneControllerBase.OnApplicationPause] called");

            if (pauseStatus)
            {
                Debug.logger.Log("applicationWillResignActive or onPause");
                Time.timeScale = 0;
                SoundManager.Instance.bgmPlayer.PauseAll();
                SoundManager.Instance.sePlayer.PauseAll();
            }
            else
            {
                Debug.logger.Log("applicationDidBecomeActive or onResume");
                Time.timeScale = 1;
                SoundManager.Instance.bgmPlayer.UnPauseAll();
                SoundManager.Instance.sePlayer.UnPauseAll();
            }
        }

		/// <summary>
		/// Checks the name in order: empty, bgmNone, bgmContinued, already playing, then a known
		/// name. Only a known name that is not already playing triggers a load. For example, if
		/// "home" is playing and "home" is requested, nothing happens.
		/// </summary>
		private void PlayBGM(string bgm)
		{
			if(string.IsNullOrEmpty(bgm))
			{
				Debug.logger.LogError("Error", "[SceneControllerBase.PlayBGM] bgmName == null");
				return;
			}

			if(bgm == bgmNone)
			{
				// The TapStartSceneController screen is excluded, so requesting bgmNone there
				// leaves the current BGM playing.
				if(!(this is TapStartSceneController))
				{
					SoundManager.Instance.bgmPlayer.FadeOutAll(0.2f);
				}
				return;
			}

			if(bgm == bgmContinued)
			{
				return;
			}

			var bgmPlayer = SoundManager.Instance.bgmPlayer;

			if(bgmPlayer.IsPlaying(bgm))
			{
				return;
			}

			if(BGMName.names.Contains(bgm))
			{
				// A warning means an earlier load is still pending. Its callback will later see a
				// different pending name and do nothing.
				if(!string.IsNullOrEmpty(_loadingBGM))
				{
					Debug.logger.LogWarning("Warning", "conflict SoundManager.LoadBGM bgmName:" + _loadingBGM);
				}

				_loadingBGM = bgm;

				SoundManager.Instance.LoadBGM(bgm, (soundPlayer) =>
				{
					// Suppose A is requested and then B before A finishes loading. The pending
					// name becomes B, so A's callback is skipped and B's callback plays B and
					// clears the name. If B finishes first, the name is already null when A's
					// callback runs, so A is skipped as well.
					if(_loadingBGM != null && bgm == _loadingBGM)
					{
						if(_onLoadBGM != null) { _onLoadBGM(); }

						SoundManager.Instance.StopBGM();

						soundPlayer.Play(bgm);

						_loadingBGM = null;
					}
				});
			}
			else
			{
				Debug.logger.LogError("Error", "[SceneControllerBase.PlayBGM] not found bgmName:" + bgmName);
				// An unknown name stops the current BGM instead of leaving the previous screen's
				// track playing.
				SoundManager.Instance.StopBGM();
			}
		}

		public virtual void Dispose()
		{
			// This cleanup is global: it closes all screens and clears all effects, not only those
			// belonging to this controller.
			ScreenManager.CloseAllScreen();

			EffectManager.ClearAllEffects();
		}

		public void DisposeTransition()
		{
			if(_transition!=null)
			{
				_transition.Dispose();
			}
			_transition = null;
		}

		/// <summary>
		/// Only onQuitComplete is reset, to a no-op delegate. The other three events keep their
		/// subscribers.
		/// </summary>
		public void ClearCallbacks()
        {
			_onQuitComplete = () => {};
        }
		#endregion

		public virtual string sceneName
		{
			get { return "SceneName"; }
		}

	}
}
