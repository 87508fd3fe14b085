/*
 * Manages the row of shop entrances and the item lists of the selected category. Initialize sets
 * the current category, an empty per-category cache of item lists, and a subscription that reports
 * changes in that category's currency count. CreateShopEntrance then builds one entrance per shop
 * master in position order and marks the current shop. Choosing a category goes through
 * OpenShopInfo, which loads each category's items once from the shop proxy and later serves them
 * from the cache until ClearCache empties it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.VO;
using UniRx;
using UnityEngine;

namespace Scenes.Shop
{
    public class ShopEntrances : MonoBehaviour
    {
        [SerializeField] private GameObject _shopEntrancePrefab;
        [SerializeField] private Transform _shopEntranceParent;

        private Dictionary<int, List<ShopItemVO>> _shopItemsCache; //<category_code,ShopItemVOs>
        private List<ShopEntrance> _shopEntrances = new List<ShopEntrance>();

        public int currentCategoryCode
        {
            get { return _currentCategoryCode; }
        }

        private int _currentCategoryCode;
        private IDisposable _currencyItemNumSubscription;
        private Action<List<ShopItemVO>, ShopCategoryMasterVO> _viewShopItems;
        private Action<int> _checkExchange;

        public void Initialize(int currentCategoryCode, Action<int> setCurrentItemNum,
            Action<List<ShopItemVO>, ShopCategoryMasterVO> viewShopItems, Action<int> checkExchange)
        {
            _shopItemsCache = new Dictionary<int, List<ShopItemVO>>();

            // Disposing the previous subscription stops repeated Initialize calls from also
            // reporting counts for an earlier category.
            if (_currencyItemNumSubscription != null)
            {
                _currencyItemNumSubscription.Dispose();
                _currencyItemNumSubscription = null;
            }

            _currentCategoryCode = currentCategoryCode;
            _checkExchange = checkExchange;

            var category = ShopCategoryMasterVO.FindByCode(_currentCategoryCode);
            var currencyMaster = category.currencyItemMaster;

            // ObserveEveryValueChanged checks have_num each frame and passes the first value and
            // each later change to setCurrentItemNum.
            _currencyItemNumSubscription = currencyMaster.ObserveEveryValueChanged(a => a.have_num)
                .Subscribe(setCurrentItemNum);
            _viewShopItems = viewShopItems;
        }

        public void CreateShopEntrance(Action<ShopMasterVO> setRefreshTime)
        {
            ResetShopEntrance();

            var shopMasters = App.core.shopMasterDic.Values.ToList();
            // Entrances appear in ascending position order.
            shopMasters = shopMasters.OrderBy(a => a.position).ToList();

            foreach (var shopMasterVO in shopMasters)
            {
                var shopEntrance = Instantiate(_shopEntrancePrefab).GetComponent<ShopEntrance>();
                // Selecting any shop updates the refresh time display and moves the cursor to that
                // shop, closing the other shops' category panels.
                Action<ShopMasterVO> setCurrentShop = a =>
                {
                    setRefreshTime(a);
                    CloseOtherCategories(a);
                };

                shopEntrance.Initialize(shopMasterVO, setCurrentShop, OpenShopInfo);
                shopEntrance.transform.SetParent(_shopEntranceParent, false);
                _shopEntrances.Add(shopEntrance);
            }

            // After building the entrances, the shop that owns the current category is marked as
            // selected.
            var showRefreshMaster = ShopCategoryMasterVO.FindByCode(_currentCategoryCode).FindShopMaster();
            CloseOtherCategories(showRefreshMaster);
        }

        public void CloseOtherCategories(ShopMasterVO select_item)
        {
            foreach (var shopEntrance in _shopEntrances)
            {
                // Shops other than the selected one lose the cursor, close their category panel
                // and revert to their total currency count.
                if (shopEntrance.GetShopMasterVO().code != select_item.code)
                {
                    shopEntrance.SetSelectCursor(false);
                    shopEntrance.CloseCategories();
                    shopEntrance.ResetCurrencyItemNum();
                    continue;
                }

                shopEntrance.SetSelectCursor(true);
            }
        }

        public void ClearCache()
        {
            _shopItemsCache.Clear();
        }

        public void AddCache(int currentCategoryCode, List<ShopItemVO> shopItemVOs)
        {
            // Dictionary.Add throws if the category is already cached, so callers must add each
            // code only once.
            _shopItemsCache.Add(currentCategoryCode, shopItemVOs);
        }


        public void OpenShopInfo(ShopCategoryMasterVO category)
        {
            // The exchange check runs on every selection, before any items are shown.
            if (_checkExchange != null)
            {
                _checkExchange(category.code);
            }

            if (!_shopItemsCache.ContainsKey(category.code))
            {
                // On the first visit the list is fetched, and it is shown and cached only when the
                // callback arrives.
                App.proxy.shopProxy.Load(category.code, (shopItemVOs) =>
                {
                    _viewShopItems(shopItemVOs, category);
                    _shopItemsCache.Add(category.code, shopItemVOs);
                });
            }
            else if (_currentCategoryCode != category.code)
            {
                // A cached category is redrawn only when it differs from the current one, so
                // reselecting the current category changes nothing.
                _viewShopItems(_shopItemsCache[category.code], category);
            }

            // The current code changes at once, even while a fetch is still pending.
            _currentCategoryCode = category.code;
        }

        private void ResetShopEntrance()
        {
            foreach (var shopEntrance in _shopEntrances)
            {
                Destroy(shopEntrance.gameObject);
            }

            _shopEntrances.Clear();
        }

        public void Dispose()
        {
            // Removes every child under the parent, not only the children listed in
            // _shopEntrances.
            foreach (Transform shopEntrance in _shopEntranceParent)
            {
                Destroy(shopEntrance.gameObject);
            }
        }
    }
}
