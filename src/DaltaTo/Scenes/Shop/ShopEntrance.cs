/*
 * Builds one shop's button in the shop list and loads the shop icon asynchronously. When the shop
 * has several categories, the button toggles a panel of category buttons; when it has one, the
 * button opens that category directly. The shown currency count is the sum over all categories, is
 * replaced by one category's count once that category is picked, and is restored by
 * ResetCurrencyItemNum. A shop with zero categories leaves the button without a listener.
 */
using System;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.VO;
using Scenes.Matching;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Shop
{
    public class ShopEntrance : MonoBehaviour
    {
        [SerializeField] private RawImage _image;
        [SerializeField] private GameObject _shopCategoriesItem;
        [SerializeField] private Transform _categoriesParentBack;
        [SerializeField] private Transform _categoriesParent;
        [SerializeField] private Button _shopButton;
        [SerializeField] private Text _currencyItemNumText;
        [SerializeField] private GameObject _cursorGO;

        private ShopMasterVO _shopMasterVO;
        private int _totalCurrencyItemNum;

        public void Initialize(ShopMasterVO shopMasterVO, Action<ShopMasterVO> setCurrentShop, Action<ShopCategoryMasterVO> openShopInfo)
        {
            // The image stays hidden until the icon texture arrives, so no empty texture is
            // displayed.
            _image.enabled = false;
            SceneLoader.Instance.LoadAssetBundleAsync(shopMasterVO.asset_bundle_icon_path, asset =>
            {
                _image.texture = asset as Texture2D;

                _image.enabled = true;
            });

            if (shopMasterVO.categories.Count > 1)
            {
                foreach (var category in shopMasterVO.categories)
                {
                    var item = Instantiate(_shopCategoriesItem).GetComponent<CategoryItem>();
                    item.Initialize(category, shopMasterVO.code, (a) => {
                        // The handlers read _shopMasterVO at click time, which comes after
                        // Initialize assigns it at its end.
                        setCurrentShop(_shopMasterVO);
                        CloseCategories();
                        openShopInfo(a);
                        // After a category is chosen, the count switches to that category's
                        // currency alone.
                        _currencyItemNumText.text = string.Format("{0:#,0}", App.core.itemMasters[category.currency_item_code].have_num);
                    });
                    // The total is a snapshot of have_num taken here. For example, two categories
                    // holding 120 and 30 show "150", and "{0:#,0}" adds group separators as in
                    // 1,200.
                    _totalCurrencyItemNum += App.core.itemMasters[category.currency_item_code].have_num;
                    item.transform.SetParent(_categoriesParent, false);
                }

                _shopButton.onClick.AddListener(() =>
                {
                    // Each press toggles the category panel open or closed.
                    _categoriesParentBack.gameObject.SetActive(!_categoriesParentBack.gameObject.activeSelf);
                    setCurrentShop(_shopMasterVO);
                });
            }
            else if (shopMasterVO.categories.Count == 1)
            {
                _shopButton.onClick.AddListener(() =>
                {
                    setCurrentShop(_shopMasterVO);
                    CloseCategories();
                    openShopInfo(shopMasterVO.firstCategory);
                });
                _totalCurrencyItemNum += App.core.itemMasters[shopMasterVO.firstCategory.currency_item_code].have_num;
            }

            _currencyItemNumText.text = string.Format("{0:#,0}", _totalCurrencyItemNum);

            _shopMasterVO = shopMasterVO;
        }

        public void CloseCategories()
        {
            _categoriesParentBack.gameObject.SetActive(false);
        }

        public void ResetCurrencyItemNum()
        {
            _currencyItemNumText.text = string.Format("{0:#,0}", _totalCurrencyItemNum);
        }

        public ShopMasterVO GetShopMasterVO()
        {
            return _shopMasterVO;
        }

        public void SetSelectCursor(bool active)
        {
            _cursorGO.SetActive(active);
        }
    }
}
