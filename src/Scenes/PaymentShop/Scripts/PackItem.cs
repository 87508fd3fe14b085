/*
 * Shows one item of a pack: an icon loaded asynchronously from an asset bundle, the item name and
 * the item count.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;

namespace Scenes.PaymentShop
{
    public class PackItem : MonoBehaviour
    {
        [SerializeField]
        private RawImage _icon;
        [SerializeField]
        private Text _nameText;
        [SerializeField]
        private Text _numText;

        public void SetData(ItemVO itemVO)
        {
            string uri = itemVO.master.asset_bundle_icon_path;
            // Items of kind 1 take their texture path from the key ring master entry for kind_code
            // instead of the item's own icon path.
            if (itemVO.master.kind == 1)
                uri = App.core.keyRingMasterDic[itemVO.master.kind_code].asset_bundle_keyring_path;

            SceneLoader.Instance.LoadAssetBundleAsync(uri, asset => _icon.texture = (Texture2D)asset);
            _nameText.text = itemVO.master.name;
            _numText.text = itemVO.num.ToString();
        }
    }
}
