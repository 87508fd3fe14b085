/*
 * Shop category button that loads its icon from an asset bundle. Once the icon has loaded, it
 * shows the owned count of the category's currency and opens the category's shop info on click.
 */
using System;
using Jalriren.Core;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Shop
{
    public class CategoryItem : MonoBehaviour
    {
        [SerializeField]
        RawImage _image;

        [SerializeField]
        Button _button;

		[SerializeField]
		Text _currencyItemNum;

        public void Initialize(ShopCategoryMasterVO category, int ShopMasterCode, Action<ShopCategoryMasterVO> openShopInfo)
        {
            _image.enabled = false;

            var loader = SceneLoader.Instance;
            // Until this callback runs, the image stays hidden, the button has no listener and the
            // count is not filled.
            loader.LoadAssetBundleAsync(category.asset_bundle_icon_path, asset =>
            {
                _image.texture = (Texture2D)asset;
                _image.enabled = true;

				var currencyItemNum = App.core.itemMasters[category.currency_item_code].have_num;
                _currencyItemNum.text = currencyItemNum.ToString();

                _button.onClick.AddListener(() =>
                {
                    openShopInfo(category);
                });
            });
        }
    }
}
