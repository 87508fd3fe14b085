/*
 * Window that offers to restore stamina with paid stones. Initialze fills the labels from the
 * player and game info and stores a callback. The yes button runs that callback only after the
 * purchase request reports success. Every button closes the window through AnimationClose, and
 * Dispose destroys the window object.
 */
using System;
using UnityEngine;
using Jalriren.Core;
using UnityEngine.UI;
using Jalriren.SceneController;
using Scenes.Shared;

namespace Scenes.WorldMap
{
    public class BuyApWindow : WindowBase
    {
        [SerializeField]
        private Text _nowApText;
        [SerializeField]
        private Text _nowPowerText;
        [SerializeField]
        private Text _payPowerText;
        [SerializeField]
        private Text _rewardApText;
        [SerializeField]
        private GameObject _paymentShopWindowPrefab;

        private Action _onClickYesCallBack;

        /// <summary>
        /// Must run before OnClickYesButton, because the stored callback is invoked there without a
        /// null check. The texts are set only here and are not refreshed after a purchase.
        /// </summary>
        public void Initialze(Action onClickYesCallBack)
        {
            _nowApText.text = App.core.playerVO.ap + "／" + App.core.playerVO.max_ap;
            _nowPowerText.text = App.core.playerVO.point.ToString();
            _onClickYesCallBack = onClickYesCallBack;
            _payPowerText.text = "神霊石を" + App.core.gameInfoVO.paid_ap_power + "個使用して";
            _rewardApText.text = "スタミナを" + App.core.gameInfoVO.paid_ap + "回復しますか？";
        }

        public void OnClickYesButton()
        {
            // Everything in the lambda runs only on the success path; null is passed as the second
            // callback.
            App.proxy.paymentShopProxy.BuyAP
                (()=>
                 {                     
                    AnimationClose();
                    _onClickYesCallBack();    
                    var window = ConfirmWindow.Build("確認","神霊石でスタミナを回復しました",null);
                    WindowManager.OpenWithModal(window);
                },null);
            
        }

        public void OnClickNoButton()
        {
            AnimationClose();
        }

        protected override void Dispose()
        {
            base.Dispose();
            Destroy(gameObject);
        }

        public void OnClickGoShop()
        {
            AnimationClose();

            var shopWindow = Instantiate(_paymentShopWindowPrefab).GetComponent<PaymentShopAgeWindow>();
            WindowManager.OpenWithModal(shopWindow);
        }

    }
}
