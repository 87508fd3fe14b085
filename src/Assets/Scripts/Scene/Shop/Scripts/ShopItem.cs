/*
 * Sets up one shop entry from its ShopItemVO and the category's currency. It looks up the
 * purchased item's master, then sets up the detail button, the icon, the name, the currency icon
 * and the price. A sold-out entry gets a disabled button, an overlay and a grayscale background,
 * and no click handler. Otherwise a click compares the price with the currency count and either
 * opens the buy window or shows how much is missing.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.SceneController;
using Scenes.Shared;
using UnityEngine.EventSystems;

///<summary>
///ショップ画面で表示する商品のスクリプト
///各商品でのイベントを管理する
///</summary>
namespace Scenes.Shop {
    public class ShopItem : ItemIcon {
        // NOTE: ラベル名
        [SerializeField]
        private Text _mainText;
        // NOTE: 必要石アイコン
        [SerializeField]
        private ItemIcon _needCurrencyIcon;
        // NOTE: 必要石テキスト
        [SerializeField]
        private Text _needCurrencyNum;
        // NOTE: 商品ボタン
        [SerializeField]
        private Button _itemButton;
        // NOTE: Sold out modal
        [SerializeField]
        private GameObject _modal;
        // NOTE: Detail boutton
        [SerializeField]
        private Button _detailButton;
        // NOTE: 商品アイコン
        [SerializeField]
        private ShopItemIcon _shopItemIcon;
        // NOTE: Sold out画像用（グレースケール）
        [SerializeField]
        private Material _grayScale;
        // NOTE: ショップの商品データ
        private ShopItemVO _shopItemVO;
        // NOTE: 支払商品情報
        private ItemMasterVO _currencyItemMaster;

        /// <summary>
        /// Initialize is meant to run once per entry, because each call adds another click
        /// listener. If item_code is not in itemMasters, it logs the code and returns with nothing
        /// set up. The currency count is read into currencyItemNum here, so later clicks check the
        /// count from initialization time, not the current one.
        /// </summary>
        public void Initialize(ShopItemVO shopItemVO, ShopCategoryMasterVO category, Action OpenBuyWindow, Action<ItemMasterVO> OpenKeyRingInfoWindow) {
            _shopItemVO = shopItemVO;
            // NOTE: 購入賞品マスタを取得
            ItemMasterVO buyItemMaster = null;
            if (App.core.itemMasters.Keys.Contains(_shopItemVO.item_code)) {
                buyItemMaster = App.core.itemMasters [_shopItemVO.item_code];
            }
            if(buyItemMaster == null) {
                Debug.Log(_shopItemVO.item_code);
                return;
            }
            //　NOTE: 詳細ボタンの設定
            SetDetailButton(buyItemMaster, OpenKeyRingInfoWindow);

            //NOTE: 商品のアイコンをショップ商品情報から生成
            _shopItemIcon.Initialize(shopItemVO);
            _mainText.text = buyItemMaster.name;

            // NOTE: 支払商品情報を取得し、アイコンとテキストのセット
            _currencyItemMaster = App.core.itemMasters [category.currency_item_code];
            _needCurrencyIcon.SetItemIcon(_currencyItemMaster);
            _needCurrencyNum.text = _shopItemVO.price.ToString ();
            int currencyItemNum = _currencyItemMaster.have_num;
            // NOTE: SOLDOUTだった時の挙動
            if (_shopItemVO.sold_at != null) {
                _itemButton.interactable = false;
                _modal.SetActive (true);
                base.gameObject.FindDeep ("Bg").GetComponent<Image>().material = _grayScale;
                return;
            }

            // The listener closes over currencyItemNum and the two callbacks passed to Initialize.
            _itemButton.onClick.AddListener (delegate {
                // NOTE: アイテムを買えるか判別
                if (CheckCanBuyItem(currencyItemNum)) {
                    OpenBuyWindow();
                } else {
                    // Shortfall shown to the player: with a price of 30 and 20 held, needNum is
                    // 10.
                    int needNum = _shopItemVO.price - currencyItemNum;
                    var shortStr = "足りません";
                    // The counter suffix is added only when the currency is not kind 6 or kind 3.
                    if (CurrencyIsItem()) {
                        shortStr = "個" + shortStr;
                    }
                    WindowManager.OpenWithModal(ConfirmWindow.Build("確認", _currencyItemMaster.name + "が" + needNum + shortStr, null));
                }
            });
        }

        /// <summary>
        /// Only purchased items of kind 1 get a visible detail button wired to the callback; for
        /// other kinds the button keeps its prefab state.
        /// </summary>
        private void SetDetailButton(ItemMasterVO buyItemMaster, Action<ItemMasterVO> OpenDetailWindow) {
            // NOTE: 詳細ボタンの設定
            if (buyItemMaster.kind == 1) {
                _detailButton.gameObject.SetActive(true);
                _detailButton.onClick.AddListener (delegate {
                    OpenDetailWindow(buyItemMaster);
                });
            }
        }

        /// <summary>
        /// Buying is allowed when the held count equals the price, e.g. 30 held for a price of 30.
        /// </summary>
        private bool CheckCanBuyItem(int currencyItemNum)
        {
            return currencyItemNum >= _shopItemVO.price;
        }

        /// <summary>
        /// Returns false only for currency kinds 6 and 3; every other kind counts as an item.
        /// </summary>
        private bool CurrencyIsItem()
        {
            if(_currencyItemMaster.kind == 6 || _currencyItemMaster.kind == 3)
                return false;
            return true;
        }

        /// <summary>
        /// True only for currency kind 3.
        /// </summary>
        private bool CurrencyIsPoint()
        {
            if(_currencyItemMaster.kind != 3)
                return false;
            return true;
        }
    }
}
