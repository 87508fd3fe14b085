/*
 * A yes/no dialog that reads a transfer code and a password from two input fields and, on Yes,
 * asks the server to move that account onto this device. A device id is first kept in
 * TemporaryLoginID, so a repeated attempt sends the same id with isReentry set. Only the server's
 * success callback copies it to LoginID, resets the temporary one and shows a notice whose confirm
 * runs the caller's onComplete. Both buttons act only while the window is Opened, then close it
 * with or without animation.
 */
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.VO;
using LitJson;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class InputHangOverCodeWindow : WindowBase
    {
        private Button _yesButton;
        private Button _noButton;
        public static bool isFromPlayerCreate = true;

        public Action onComplete;
        /// <summary>
        /// Chooses between AnimationClose and Close for both buttons; nothing shown here sets it to
        /// false.
        /// </summary>
        bool _animation = true;
        private InputField codeInputField;
        private InputField passInputField;

        /// <summary>
        /// Receives the window's onComplete as an argument at click time, because a field
        /// initializer cannot read instance fields.
        /// </summary>
        Action<string, string, Action> onYesClick = (code, pass, onComplete) =>
        {
            var uuid = string.Empty;
            bool isReentry = false;
            // An empty temporary id means no earlier attempt. A new GUID is saved before the
            // request, so if this transfer never completes, the next try takes the else branch and
            // resends the same id with isReentry true.
            if (TemporaryLoginID.Instance.uuid == string.Empty)
            {
                uuid = System.Guid.NewGuid().ToString();
                TemporaryLoginID.Instance.uuid = uuid;
                TemporaryLoginID.Instance.Save();
            }
            else
            {
                uuid = TemporaryLoginID.Instance.uuid;
                isReentry = true;
            }

            // Only a success handler is passed. The window has already closed by the time it runs,
            // so the notice opens as its own modal.
            App.proxy.userProxy.Transfer(code, pass, uuid, (int)PlayerVO.osType, isReentry, json =>
            {
                LoginID.Instance.uuid = uuid;
                LoginID.Instance.Save();
                // Reset runs only after the id has been copied into LoginID and saved, so the id
                // is never left stored in neither place.
                TemporaryLoginID.Instance.Reset();

                WindowManager.OpenWithModal(ConfirmWindow.Build(
                    title: "お知らせ",
                    message: "機種変更が完了しました。",
                    onConfirm: () => {
                        if (onComplete != null)
                        {
                            onComplete();
                        }
                    }));

            });

        };


        public override WindowType windowType
        {
            get { return WindowType.YesNo; }
        }
        public override Action onClickModal
        {
            get { return null; }
        }
        private Button yesButton
        {
            get
            {
                if (_yesButton == null)
                {
                    _yesButton = this.FindDeep("YesButton").GetComponent<Button>();
                }

                return _yesButton;
            }
        }
        private Button noButton
        {
            get
            {
                if (_noButton == null)
                {
                    _noButton = this.FindDeep("NoButton").GetComponent<Button>();
                }

                return _noButton;
            }
        }

        protected override void Awake()
        {
            base.Awake();


            codeInputField = this.FindDeep("HangOverCodeInputField").GetComponent<InputField>();
            passInputField = this.FindDeep("HangOverPasswordInputField").GetComponent<InputField>();

            // The mode check drops clicks that arrive in any mode but Opened, for example a second
            // tap while the close animation is running, so the transfer cannot be sent twice from
            // one window.
            yesButton.onClick.AddListener(() => {
                if (mode != Mode.Opened)
                {
                    return;
                }
                // The request starts and the window closes at once, without waiting for the reply.
                onYesClick(codeInputField.text, passInputField.text, onComplete);
                if (_animation)
                {
                    AnimationClose();
                }
                else
                {
                    Close();
                }
            });

            noButton.onClick.AddListener(() => {
                if (mode != Mode.Opened)
                {
                    return;
                }
                if (_animation)
                {
                    AnimationClose();
                }
                else
                {
                    Close();
                }
            });
        }

        protected override void Dispose()
        {

            // Listeners are removed before the base Dispose and the GameObject destroy, so no
            // button callback still points at this window.
            yesButton.onClick.RemoveAllListeners();
            noButton.onClick.RemoveAllListeners();

            base.Dispose();

            Destroy(gameObject);
        }
    }
}
