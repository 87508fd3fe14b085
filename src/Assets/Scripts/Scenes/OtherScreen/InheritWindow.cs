/*
 * Window where the player types a code; it requests the inherit data for that code and opens the
 * unit selection screen when the reply arrives. The execute button stays disabled until editing
 * ends with non-empty text. This window closes only inside the reply callback, and Dispose
 * destroys its GameObject.
 */
using System;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class InheritWindow : WindowBase
    {
        [SerializeField]
        private InputField _inputField;
        [SerializeField]
        private ShadingButton _executionButton;
        [SerializeField]
        private GameObject _inheritUnitSelectScreenPrefab;

        protected override void Awake()
        {
            base.Awake();

            // onEndEdit fires when editing finishes, not on each keystroke, so the button reflects
            // the text as of the last finished edit.
            _executionButton.interactable = false;
            _inputField.onEndEdit.AddListener((str) =>
            {
                _executionButton.interactable = !string.IsNullOrEmpty(str);
            });
        }

        public void OnClickExecutionButton()
        {
            string code = _inputField.text;

            // Checked again here because the button state follows only onEndEdit.
            if (string.IsNullOrEmpty(code))
            {
                WindowManager.OpenWithModal(ConfirmWindow.Build("確認", "入力が不正です"));
                return;
            }

			// 移し代引継ぎ情報取得
			App.proxy.inheritProxy.GetInheritUnits(code, vo =>
			{
				// 式姫選択画面に遷移
				InheritUnitSelectScreen screen = UnityEngine.Object.Instantiate(_inheritUnitSelectScreenPrefab).GetComponent<InheritUnitSelectScreen>();
				// Initialize runs before Open, so the screen already has its VO and slot wiring
				// when it is shown.
				screen.Initialize(vo);
				ScreenManager.Open(screen);

                // Closing waits for the reply, so if the callback never runs this window stays
                // open.
                AnimationClose();
			});
        }

        public void OnClickCloseButton()
        {
            AnimationClose();
        }

        protected override void Dispose()
        {
            base.Dispose();
            UnityEngine.Object.Destroy(gameObject);
        }
    }
}
