/*
 * Keeps a static stack of open screens, of which only the top one is visible. Open pushes a
 * screen; when a screen of the same type is already stacked, it instead closes everything above
 * that one and shows it again. Return pops the top screen and reveals the one below. Each opened
 * screen is parented behind or in front of the header, and the header's return button is pointed
 * at the current screen. The stack and the current screen are static, so they outlive any single
 * instance.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.Sound;
using Jalriren.Util;

namespace Jalriren.SceneController
{
	/// <summary>
	/// 画面全体を管理するやつ
	/// </summary>
	public class ScreenManager : MonoBehaviour
	{
		private static List<ScreenBase> _screenStack = new List<ScreenBase> ();

		private static ScreenManager _instance;

		/// <summary>
		/// Found lazily in the scene and kept across scene loads; this assumes a ScreenManager
		/// exists when the property is first read.
		/// </summary>
		public static ScreenManager instance {
			get {
				if (_instance == null) {
					_instance = FindObjectOfType<ScreenManager> ();
					DontDestroyOnLoad (_instance.gameObject);
				}
				return _instance;
			}
		}

		[SerializeField] public Transform _behindHeaderParent;
		[SerializeField] public Transform _infrontHeaderParent;
		[SerializeField] public SEContainer _cancelSE;
		public const float DEFAULT_ANIMATION_SEC = 0.15f;

		// 現在表示するScreen
		private static ScreenBase _currentScreen;
		private static GameObject _screenParentGO;

		/// <summary>
		/// Blocks input with the loading modal while the asset bundles load, then opens the screen
		/// inside the load callback.
		/// </summary>
		public static void LoadAssetAndOpen (List<string> pathList, ScreenBase screen, 
			bool behindHeader = true, bool animation = true)
		{
			// 画面通信ブロックスタート
			SceneLoader.Instance.ShowHTTPConnectionModal ("now Loading");

			SceneLoader.Instance.LoadAssetBundlesAsync (pathList, assets => {
				
				// 画面通信ブロック終了
				SceneLoader.Instance.HideHTTPConnectionModal ();
								
				Open (screen, behindHeader, animation);
			});
		}

		/**
		 * 新しいScreenを管理する
		 * */
		public static void Open (ScreenBase screen, bool behindHeader = true, bool animation = true, bool modalTapToClose = true)
		{
			Type screenType = screen.GetType ();
			// Reopening a stacked type reuses the stacked instance: a different new instance of
			// that type is closed, and every screen above the stacked one is closed and removed;
			// with a stack A,B,C and a new B, C is closed and the stacked B becomes current.
			if (_screenStack.Exists (sc => sc.GetType () == screenType)) {
				int rebirthIndex = _screenStack.IndexOf (_screenStack.FirstOrDefault (sc => sc.GetType () == screenType));
				if (_screenStack [rebirthIndex] != screen) {
					screen.Close ();
				}
				for (int i = rebirthIndex + 1; i < _screenStack.Count; i++) {
					_screenStack [i].Close ();
				}
				_screenStack.RemoveRange (rebirthIndex + 1, _screenStack.Count - rebirthIndex - 1);
				_currentScreen = _screenStack [_screenStack.Count - 1];
				_currentScreen.visible = true;
			} else {
				if (_currentScreen != null) {
					_currentScreen.visible = false;
				}

				_currentScreen = screen;
				// Only newly pushed screens get the modal tap handler, so a reused screen never
				// gets a second Button.
				SetModalAction (screen);
				_screenStack.Add (screen);
			}

			if (behindHeader) {
				_currentScreen.transform.SetParent (instance._behindHeaderParent, false);
			} else {
				_currentScreen.transform.SetParent (instance._infrontHeaderParent, false);
			}

			if (animation) {
				_currentScreen.AnimationOpen ();
			} else {
				_currentScreen.Open ();
			}

			// The lambda reads _currentScreen at click time, so it follows later Open and Return
			// calls.
			SceneLoader.Instance.SetOnClickReturnButtonAction (() => {
				_currentScreen.onReturnClick ();
			});

		}

		/// <summary>
		/// Adds a Button with no visual transition to the Modal child; tapping it plays the cancel
		/// sound and runs the screen's return action.
		/// </summary>
		private static void SetModalAction (ScreenBase screen)
		{
			var modalGO = screen.FindDeep ("Modal", true);
			if (modalGO == null || !screen.tapModalToClose)
				return;

			var button = modalGO.AddComponent<Button> ();
			button.transition = Selectable.Transition.None;
			button.onClick.AddListener (() => {
				instance._cancelSE.PlaySE ();
				screen.onReturnClick ();
			});
		}

		/**
		 * _screenStackに残ったcurrentScreen以外のscreenを返します。
		 * * 引数に指定した数に負けた場合はnullを返します。
		 * */
		public static ScreenBase GetPreScreen (int returnNum = 1)
		{
			
			// A returnNum of 1 gives the screen just under the top; with three stacked screens it
			// returns index 1, and with one or none it returns null.
			if (_screenStack.Count > returnNum) {
				return _screenStack [_screenStack.Count - (returnNum + 1)];
			}
			return null;
		}

		/**
		 * 前の画面に戻る
		 * ・Stackをコントロールして常にそこを参照するようにする
		 * */
		public static void Return ()
		{
			// The closed screen is removed from the stack by reference; when the stack is left
			// empty, the return button action is cleared.
			if (_currentScreen != null) {
				_currentScreen.Close ();
				_screenStack.Remove (_currentScreen);
			}

			if (_screenStack.Count > 0) {
				_screenStack [_screenStack.Count - 1].visible = true;
				_currentScreen = _screenStack [_screenStack.Count - 1];
			} else {
				_currentScreen = null;
				SceneLoader.Instance.SetOnClickReturnButtonAction (null);
			}
		}

		public static bool isOpenAnyScreen {
			get {
				return _screenStack.Count > 0;
			}
		}

		/// <summary>
		/// 開いている画面をすべて閉じる
		/// </summary>
		public static void CloseAllScreen ()
		{
			// Closes every ScreenBase found under either header parent, whether or not it is on
			// the stack, and then empties the stack.
			foreach (Transform child in instance._behindHeaderParent) {
				var screen = child.GetComponent<ScreenBase> ();
				if (screen != null) {
					screen.Close ();
				}
			}
			foreach (Transform child in instance._infrontHeaderParent) {
				var screen = child.GetComponent<ScreenBase> ();
				if (screen != null) {
					screen.Close ();
				}
			}
			
			_screenStack.Clear ();
			_currentScreen = null;
			SceneLoader.Instance.SetOnClickReturnButtonAction (null);
		}
	}
}
