/*
 * A dialog with three login choices. Initialize hands it one action per button, and each button
 * closes the window before running its action.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.VO;
using LitJson;

namespace Scenes.Shared
{
    public class BackupLoginWindow : WindowBase
    {
        [SerializeField] Button _TwitterLoginButton;
        [SerializeField] Button _facebookLoginButton;
        [SerializeField] Button _loginButton;

        /// <summary>
        /// Listeners are added, not replaced. A second call on the same window would make each
        /// button run two actions. A null action throws only when its button is clicked.
        /// </summary>
        public void Initialize(
            System.Action TwitterLoginAction,
            System.Action FacebookLoginAction,
            System.Action loginAction)
        {
            _TwitterLoginButton.onClick.AddListener(() => {
                AnimationClose();
                TwitterLoginAction();
            });

            _facebookLoginButton.onClick.AddListener(() => {
                AnimationClose();
                FacebookLoginAction();
            });

            _loginButton.onClick.AddListener(() => {
                AnimationClose();
                loginAction();
            });
        }

        /// <summary>
        /// Destroys the GameObject after the base cleanup, which also drops the button listeners.
        /// </summary>
        protected override void Dispose()
        {
            base.Dispose();

            Destroy(gameObject);
        }
        
    }
}
