/*
 * The first scene. It caps cached asset storage at 512*1024*1000 = 524,288,000 bytes, hides the
 * overlay and loads the tap-start scene.
 */
using UnityEngine;
using Jalriren.Core;
using System;

namespace Jalriren.SceneController {
	public class InitializeSceneController : SceneControllerBase {
		public override string sceneName {
			get {
				return "Initialize";
			}
		}

		public override DisplayType displayType {
			get {
				return DisplayType.Fullscreen;
			}
		}

		public override event Action onBeforeQuit;
		public override event Action onQuitComplete;

		protected override void Start () {
            Caching.maximumAvailableDiskSpace = 512L*1024L*1000L;
            SceneLoader.Instance.QuitOverlay(false);
			TapStartSceneController.Load ();
		}

		public override void Enter () {}

		public override void Quit () {
			// onBeforeQuit is optional here, while onQuitComplete is invoked without a check.
			if (onBeforeQuit != null) onBeforeQuit();
			onQuitComplete();
		}
	}
}
