/*
 * Confirmation dialog for spending speed tickets: it shows the AP cost next to the player's
 * current AP, runs the given action and closes on decision, and just closes on cancel. Disposing
 * also destroys the window's object.
 */
using System;
using Jalriren.Core;
using Jalriren.SceneController;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.WorldMap
{
    public class SpeedTicketUseInfoWindow : WindowBase
    {
        [SerializeField]
        private Text _needCurrencyNum;
        [SerializeField]
        private Text _haveCurrencyNum;
        private System.Action _useSpeedTicket;

        public void Initialize(int needCurrencyNum, System.Action useSpeedTicket)
        {
            this._needCurrencyNum.text = needCurrencyNum.ToString();
            this._haveCurrencyNum.text = App.core.playerVO.ap.ToString();
            this._useSpeedTicket = useSpeedTicket;
        }

        public void OnClickDecisionButton()
        {
            this._useSpeedTicket();
            this.AnimationClose();
        }

        public void OnclickCancelButton()
        {
            this.AnimationClose();
        }

        protected override void Dispose()
        {
            base.Dispose();
            UnityEngine.Object.Destroy(this.gameObject);
        }
    }
}
