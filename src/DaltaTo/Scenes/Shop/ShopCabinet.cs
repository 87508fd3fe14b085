/*
 * Displays the goods of one shop category: ViewShopItems replaces the item list, the currency
 * icon, the currency count and the title. Each item's buttons open either a buy confirmation
 * window or a key ring info window. Confirming a purchase calls the shop proxy, adjusts the
 * player's local balance for two category codes and reloads the inventory. It then refreshes the
 * shop, reports the purchase and plays a voice through the actions given to Initialize, so
 * Initialize must run before any purchase.
 */
using System;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.VO;
using Scenes.Shared;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Shop
{
    public class ShopCabinet : MonoBehaviour
    {
        [SerializeField] private Transform _shopItemParent;
        [SerializeField] private ItemIcon _currencyItemIcon;
        [SerializeField] private Text _shopTitleText;
        [SerializeField] private Text _refreshTime;
        [SerializeField] private Text _currencyItemNum;
        [SerializeField] private GameObject _isNoneShopItemText;
        [SerializeField] private GameObject _keyRingInfoWindowPrefab;
        [SerializeField] private GameObject _shopitemPrefab;
        [SerializeField] private GameObject _buyWindowPrefab;


        private Action _refreshShop;
        private Action _playBuyVoice;
        /// <summary>
        /// Holds the items currently shown, so ClearShopItems can destroy them before a new list is
        /// drawn.
        /// </summary>
        private List<ShopItem> _shopItems = new List<ShopItem>();

        public void Initialize(Action refreshShop, Action playBuyVoice)
        {
            _refreshShop = refreshShop;
            _playBuyVoice = playBuyVoice;
        }

        public void ViewShopItems(List<ShopItemVO> shopItemVOs, ShopCategoryMasterVO category)
        {
            // Old items are destroyed and the content is moved back to anchored position zero, so
            // a newly chosen category starts from its beginning.
            ClearShopItems();
            (_shopItemParent as RectTransform).anchoredPosition = Vector2.zero;

            if (shopItemVOs.Count <= 0)
            {
                if (_isNoneShopItemText != null)
                {
                    _isNoneShopItemText.SetActive(true);
                }
            }
            else
            {
                if (_isNoneShopItemText != null)
                {
                    _isNoneShopItemText.SetActive(false);
                }
                foreach (var itemVO in shopItemVOs)
                {
                    var shopitem = Instantiate(_shopitemPrefab).GetComponent<ShopItem>();
                    // Each lambda captures its own itemVO from the foreach variable, so every buy
                    // button buys the item it was built for.
                    shopitem.Initialize(itemVO, category, () => { OpenBuyWindow(category, itemVO); },
                        OpenKeyRingInfoWindow);
                    shopitem.transform.SetParent(_shopItemParent, false);
                    _shopItems.Add(shopitem);
                }
            }


            // The currency figures come from the category's currency item rather than from the
            // listed items, so they are set even when the list is empty.
            SetCurrencyItemNumText(App.core.itemMasters[category.currency_item_code].have_num);
            _currencyItemIcon.SetItemIcon(App.core.itemMasters[category.currency_item_code]);

            _shopTitleText.text = GetShopName(category);
        }

        private string GetShopName(ShopCategoryMasterVO category)
        {
            // Falls back to the owning shop's name when the category has no name of its own.
            return !string.IsNullOrEmpty(category.name) ? category.name : category.FindShopMaster().name;
        }

        public void OpenKeyRingInfoWindow(ItemMasterVO itemMasterVO)
        {
            var keyRingWindow = Instantiate(_keyRingInfoWindowPrefab).GetComponent<KeyRingInfoWindow>();
            keyRingWindow.Initialize(itemMasterVO);
            WindowManager.OpenWithModal(keyRingWindow);
        }

        public void OpenBuyWindow(ShopCategoryMasterVO category, ShopItemVO item)
        {
            var window = Instantiate(_buyWindowPrefab).GetComponent<BuyConfirmationWindow>();
            var currencyItemMaster = App.core.itemMasters[category.currency_item_code];
            var ItemMasterVO = App.core.itemMasters[item.item_code];
            window.Initialize(currencyItemMaster, item, () => { BuyItem(category, item, ItemMasterVO); });

            WindowManager.OpenWithModal(window);
        }

        public void SetRefreshTime(ShopMasterVO select_item)
        {
            var now = DateTime.Now;
            // Builds the current time as an HHMM-style integer. At 9:05 the minute becomes "05"
            // and the result is 905.
            var nowTime = now.Minute < 10 ? "0" + now.Minute.ToString() : now.Minute.ToString();
            var ntime = int.Parse(now.Hour.ToString() + nowTime);

            foreach (var s in select_item.update_times)
            {
                var tmp = s.Split(':');
                // Each update time "H:MM" is read the same way, so "12:00" becomes 1200. The first
                // entry later than now is shown, which relies on update_times being in ascending
                // order.
                var parseInt = int.Parse(tmp[0] + tmp[1]);
                if (ntime < parseInt)
                {
                    _refreshTime.text = s;
                    return;
                }
            }

            // When no update time remains later today, the first entry is shown as the next
            // refresh.
            _refreshTime.text = select_item.update_times[0];
        }

        public void SetCurrencyItemNumText(int num)
        {
            _currencyItemNum.text = num.ToString();
        }


        private void ClearShopItems()
        {
            foreach (var shopitem in _shopItems)
            {
                Destroy(shopitem.gameObject);
            }

            _shopItems.Clear();
        }

        void BuyItem(ShopCategoryMasterVO category, ShopItemVO item, ItemMasterVO itemMasterVO)
        {
            App.proxy.shopProxy.Buy(category.code, item.item_code, () =>
            {
                // Category code 201 deducts the price from the player's money and code 101 deducts
                // it from points; the points case is also reported as spending to
                // AppsFlyerManager. Other categories change no local balance here.
                if (category.code == 201)
                {
                    App.core.playerVO.money -= item.price;
                }
                else if (category.code == 101)
                {
                    App.core.playerVO.point -= item.price;

                    AppsFlyerManager.Instance.trackSpentingPower(AppsFlyerManager.SpentPowerType.Shop, item.price);
                }

                // The shop refresh and the purchase message wait for the inventory reload, so both
                // reflect the new holdings.
                App.proxy.inventoryProxy.LoadInventory(() =>
                {
                    _refreshShop();
                    WindowManager.OpenWithModal(ConfirmWindow.Build("確認",
                        itemMasterVO.name + "×" + item.quantity + "を購入しました", null));
                    _playBuyVoice();
                });
            });
        }
    }
}
