/*
 * Backs the in-battle menu popup: Initialize stores the continue and abort callbacks that the two
 * button handlers forward to, and disables the retire button for new players.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Jalriren.SceneController;

namespace Jalriren.Battle.UI
{
    /// <summary>
    /// 戦闘画面のメニューポップアップ
    /// </summary>
    public class SoloSuspendMenu : MonoBehaviour
    {
        /// <summary>
        /// 打ち切りをした際のコールバック
        /// </summary>
        private Action _onClickAbort;
        /// <summary>
        /// 続行をした際のコールバック
        /// </summary>
        private Action _onClickContinue;

        /// <summary>
        /// 撤退ボタン
        /// </summary>
        [SerializeField]
        Button _retireButton;

        /// <summary>
        /// パラメータを元に初期化を行う
        /// </summary>
        /// <param name="onClickContinue">続行時コールバック</param>
        /// <param name="onClickAbort">打ち切り時コールバック</param>
        public void Initialize( Action onClickContinue, Action onClickAbort )
        {
            _onClickAbort = onClickAbort;
            _onClickContinue = onClickContinue;

            // New players cannot retire; the button stays visible but cannot be pressed.
            _retireButton.interactable = !PlayerCreateSceneController.IsNewPlayer;
        }

        public void OnClickAbort()
        {
            // Before Initialize, or with a null callback, a click does nothing.
            if(_onClickAbort!= null)
            {
                _onClickAbort();
            }
        }

        public void OnClickContinue()
        {
            if (_onClickContinue != null)
            {
                _onClickContinue();
            }
        }
    }
}
