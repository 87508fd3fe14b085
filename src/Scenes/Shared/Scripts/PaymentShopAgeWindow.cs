/*
 * Two-step age check before purchase: an age button records its age type and swaps the selection
 * group for the confirm group, and the buy button then closes this window and opens the buy window
 * with that age type. Both groups are toggled through CanvasGroup alpha and raycast blocking.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Jalriren.SceneController;
using Jalriren.Core;
using Jalriren.VO;
using Scenes.Shared;

namespace Scenes.Shared
{
	public class PaymentShopAgeWindow : WindowBase
	{
        [SerializeField]
        private CanvasGroup _selectAgeGroup;
        [SerializeField]
        private CanvasGroup _confirmGroup;
        [SerializeField]
        private GameObject _paymentShopBuyWindowPrefab;

        private const int AGE_TYPE_NO_RESTRICTED = 0; // 制限なし
        private const int AGE_TYPE_UNDER16 = 1;       // 16歳未満
        private const int AGE_TYPE_UNDER20 = 2;       // 20歳未満

        /// <summary>
        /// Stays 0, the value of AGE_TYPE_NO_RESTRICTED, until OnClickChildButton sets it.
        /// </summary>
        private int _ageType;

        // 購入ボタンクリック時
        public void OnClickOpenBuyWindowButton()
        {
            // This window starts closing before the buy window opens, and hands over the stored
            // age type.
            AnimationClose();

            PaymentShopBuyWindow window = UnityEngine.Object.Instantiate(_paymentShopBuyWindowPrefab).GetComponent<PaymentShopBuyWindow>();
            window.Initialize(_ageType);
            WindowManager.OpenWithModal(window);
        }

        public void OnClickChildButton(int ageType)
        {
            _ageType = ageType;

            // Raycasts are turned off along with alpha, so the hidden age buttons cannot be tapped
            // through the confirm group.
            _selectAgeGroup.alpha = 0;
            _selectAgeGroup.blocksRaycasts = false;
            _confirmGroup.alpha = 1;
            _confirmGroup.blocksRaycasts = true;
        }

        // キャンセルボタンクリック時
        public void OnClickCancelButton()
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
