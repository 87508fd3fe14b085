/*
 * Base class for full screens that tracks an open/close mode and finds its "SubWindows" and
 * "Modal" children by name on first use. It opens or closes them either at once or with Go tweens.
 * The mode becomes Opened or Closed only when the tweens finish, so code that polls mode sees
 * Opening or Closing in between. A finished close ends in Dispose, which by default destroys the
 * GameObject. ScreenManager drives these methods and uses visible to hide screens that sit under a
 * newer one.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Util;

namespace Jalriren.SceneController
{
	/**
	 * モーダルで表示される画面
	 * */
	public abstract class ScreenBase : MonoBehaviour
	{
		// 画面の状態
		public enum Mode
		{
			None,		// 生成されていない
			Closed,
			Opening,
			Opened,
			Closing,
		}

		/// <summary>
		/// None is the first enum member and so the default; mode reads None until an open method
		/// runs.
		/// </summary>
		public Mode mode {
			get;
			protected set;
		}

		protected CanvasGroup _windowCanvasGroup;

		protected CanvasGroup windowCanvasGroup {
			get {
				if (_windowCanvasGroup == null) {
					_windowCanvasGroup = transform.FindDeep ("SubWindows").GetComponent<CanvasGroup> ();
				}
				return _windowCanvasGroup;
			}
		}

		protected GameObject _modalGO;

		protected GameObject modalGO {
			get {
				if (_modalGO == null) {
					_modalGO = transform.FindDeep ("Modal");
				}
				return _modalGO;
			}
		}

		/// <summary>
		/// Hides or shows the screen without closing it, by setting the alpha of the SubWindows
		/// group and the Modal object's active state.
		/// </summary>
		public bool visible {
			set {
				if (value) {
					windowCanvasGroup.alpha = 1;
					modalGO.SetActive (true);
				} else {
					windowCanvasGroup.alpha = 0;
					modalGO.SetActive (false);
				}
			}
		}

		/// <summary>
		/// When this is false, ScreenManager adds no tap-to-close button to the Modal object.
		/// </summary>
		public virtual bool tapModalToClose {
			get {				
				return true;
			}
		}

		/**子ウィンドウリスト*/
		protected List<RectTransform> _subWindows;
		/// <summary>
		/// Built once from the direct children of SubWindows; children added later are not picked
		/// up.
		/// </summary>
		protected List<RectTransform> subWindows {
			get {
				if (_subWindows == null) {
					_subWindows = new List<RectTransform> ();
					var subWindowsGO = transform.FindDeep ("SubWindows");
					foreach (Transform subWindow in subWindowsGO.transform) {
						_subWindows.Add (subWindow as RectTransform);
					}
				}
				return _subWindows;
			}

		}

		/// <summary>
		/// Set to 0.15 by AnimationOpen and to -1 by Open; Close animates only when the value is
		/// positive, so a screen never opened with animation closes at once.
		/// </summary>
		private float _animationSec;

		public virtual void AnimationOpen ()
		{
			// アニメーション用デフォルトの秒数設定
			_animationSec = 0.15f;

			GoTweenConfig subWindowScaleConfig = new GoTweenConfig ();
			subWindowScaleConfig.setEaseType (GoEaseType.Linear);
			subWindowScaleConfig.addTweenProperty (new Vector3TweenProperty ("localScale", new Vector3 (1, 1, 1), false));
		
			GoTweenConfig windowAlphaConfig = new GoTweenConfig ();
			windowAlphaConfig.setEaseType (GoEaseType.QuintIn);
			windowAlphaConfig.addTweenProperty (new FloatTweenProperty ("alpha", 1, false));

			// 画面表示
			gameObject.SetActive (true);

			List<GoTween> tweens = new List<GoTween> ();
			// Each sub-window starts at 0.8 scale and grows to 1; tweens[0] is read below, so
			// SubWindows needs at least one child.
			foreach (RectTransform subWindow in subWindows) {
				subWindow.localScale = initVec3;

				tweens.Add (Go.to (subWindow, _animationSec, subWindowScaleConfig));
			}
			windowCanvasGroup.alpha = 1;
			Go.from (windowCanvasGroup, _animationSec, windowAlphaConfig);

			// Mode follows only the first sub-window's tween.
			tweens [0].setOnUpdateHandler (tween => {
				mode = Mode.Opening;				
			});

			tweens [0].setOnCompleteHandler (tween => {				
				mode = Mode.Opened;				
			});

		}

		public virtual void Open ()
		{
			// アニメーション用デフォルトの秒数設定
			_animationSec = -1f;

			// 画面表示
			gameObject.SetActive (true);
				
			windowCanvasGroup.alpha = 1;
			mode = Mode.Opened;
		}

		public virtual void Close ()
		{
			if (_animationSec > 0f) {
				GoTweenConfig subWindowScaleConfig = new GoTweenConfig ();
				subWindowScaleConfig.setEaseType (GoEaseType.Linear);
				subWindowScaleConfig.addTweenProperty (new Vector3TweenProperty ("localScale", new Vector3 (initVec3.x, initVec3.y, 1), false));

				GoTweenConfig windowAlphaConfig = new GoTweenConfig ();
				windowAlphaConfig.setEaseType (GoEaseType.QuintIn);
				windowAlphaConfig.addTweenProperty (new FloatTweenProperty ("alpha", 0, false));
				GoTweenFlow flow = new GoTweenFlow ();

				foreach (RectTransform subWindow in subWindows) {
					flow.insert (0, Go.to (subWindow, _animationSec, subWindowScaleConfig));
				}

				flow.insert (0, Go.to (windowCanvasGroup, _animationSec, windowAlphaConfig));

				flow.play ();

				flow.setOnUpdateHandler (tween => {
					mode = Mode.Closing;
				});

				// When the fade finishes, the flow is destroyed, the object is hidden and Dispose
				// is called, in that order.
				flow.setOnCompleteHandler (tween => {
					mode = Mode.Closed;
					flow.destroy ();

					gameObject.SetActive (false);

					Dispose ();
				});
				
			} else {
				mode = Mode.Closed;
				
				gameObject.SetActive (false);
			
				Dispose ();
			}
		}

		/**
		 * インスタンス削除時の処理を書く
		 * */
		protected virtual void Dispose ()
		{
			Destroy (gameObject);
		}
				
		private readonly Vector3 initVec3 = new Vector3 (0.8f, 0.8f, 1);

		#region ボタンクリック時の挙動

		#region 汎用ボタン

		#region 前の画面へ戻る

		/// <summary>
		/// The default return action pops the screen stack; ScreenManager calls it from both the
		/// header return button and the modal tap.
		/// </summary>
		public virtual Action onReturnClick {
			get {
				return ScreenManager.Return;
			}
		}

		#endregion 前の画面へ戻る

		#region 前の画面へ戻る(時間指定)

		public Action onBeforeReturn = () => {
		};
		
		#endregion 前の画面へ戻る(時間指定)
		#endregion 汎用ボタン

		#endregion ボタンクリック時の挙動
	}
}
