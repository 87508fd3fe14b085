/*
 * Purchase confirmation window for a pack. Initialize sets the question and price, widens the
 * window when the name is long, shows or hides the stone and bonus stone rows, and adds a row for
 * each pack item. OK closes the window and then runs the callback; cancel only closes.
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
    public class PaymentPackConfirmWindow : WindowBase
    {
        [SerializeField]
        private GameObject _itemListPrefab;
        [SerializeField]
        private PaymentConfirmListItem _itemListPower;
        [SerializeField]
        private PaymentConfirmListItem _itemListPowerOmake;
        [SerializeField]
        private Transform _content;
        [SerializeField]
        private Text _confirmText;
        [SerializeField]
        private Text _paymentMoneyNumText;

        /// <summary>
        /// Minimum window width and the horizontal padding added around the question text.
        /// </summary>
        private int DEFAULT_WIDTH = 579;
        private int PADDING_WIDTH = 80;

        private Action _callback;

        public void Initialize(PaymentShopVO paymentShopVO, Action callback)
        {
            _callback = callback;

            _confirmText.text = paymentShopVO.name + "を購入しますか？";

            // 表示テキストの幅が最小ウィンドウの幅より大きくなる場合リサイズを実行
            if (DEFAULT_WIDTH < _confirmText.preferredWidth + PADDING_WIDTH)
            {
                // preferredWidth is read after the text is set above; for a 550 width, 550 + 80 =
                // 630 exceeds 579 and the window becomes 630 wide, while a 450 width gives 530 and
                // the prefab width is kept.
                this.gameObject.GetRectTransform().sizeDelta = new Vector2(_confirmText.preferredWidth + PADDING_WIDTH, gameObject.GetRectTransform().sizeDelta.y);
            }

            _paymentMoneyNumText.text = paymentShopVO.price + "円";

            // 神霊石の表示
            if (paymentShopVO.add_charge_point != 0)
                _itemListPower.SetPowerText(paymentShopVO.add_charge_point, false);
            else
                _itemListPower.gameObject.SetActive(false);

            // おまけ神霊石の表示
            if (paymentShopVO.add_free_point != 0)
                _itemListPowerOmake.SetPowerText(paymentShopVO.add_free_point, true);
            else
                _itemListPowerOmake.gameObject.SetActive(false);

            foreach (ItemVO itemVO in paymentShopVO.pack_items)
            {
                PaymentConfirmListItem item = UnityEngine.Object.Instantiate(_itemListPrefab).GetComponent<PaymentConfirmListItem>();
                // Rows are activated explicitly, so an inactive template still gives visible rows.
                item.gameObject.SetActive(true);
                item.transform.SetParent(_content);
                item.Initialize(itemVO);
            }
        }

        // OKボタンクリック時
        public void OnClickDecideButton()
        {
            // The callback runs right after the close starts, without waiting for the animation;
            // Initialize must have set it first, or this call fails on null.
            AnimationClose();

            _callback();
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
