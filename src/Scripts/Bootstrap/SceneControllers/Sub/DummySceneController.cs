/*
 * Defines a minimal screen loaded as "Dummy". Its BGM name is bgmNone, so entering it fades out
 * the current BGM. Load stores the caller's callback on the loaded controller, and the
 * onEnterComplete subscription added in Awake runs that callback once the entering transition
 * completes.
 */
using System;
using UnityEngine;
using Jalriren.Core;

namespace Jalriren.SceneController
{
    public class DummySceneController : SceneControllerBase
    {
        public override string sceneName { get { return "Dummy"; } }

        public override string bgmName { get { return SceneControllerBase.bgmNone; } }

        protected override void Awake()
        {
            base.Awake();
            onEnterComplete += OnEnterComplete;
        }

        public Action onEnterCompleteCallBack { private get; set; }

        public static void Load(Action callback)
        {
            SceneLoader.Instance.LoadSceneAsync("Dummy", (c) =>
            {
                var controller = c as DummySceneController;
                controller.onEnterCompleteCallBack = callback;
            },false);
        }

        void OnEnterComplete()
        {
            if (onEnterCompleteCallBack != null) { onEnterCompleteCallBack(); }
        }

        /// <summary>
        /// When the quit finishes, the base Dispose runs, which closes all screens and clears all
        /// effects.
        /// </summary>
        protected override void OnQuitCompleteLocal()
        {
            Dispose();
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
