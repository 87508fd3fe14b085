/*
 * Fills one pack card in the payment shop. It applies campaign frames, the name, stone and bonus
 * counts and the price, a remaining-time label and a purchase limit label. It then adds a PackItem
 * row for each pack item and shows either a single-item image or a multi-item image. The caller's
 * action is attached to the card's Button.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;

namespace Scenes.PaymentShop
{
    public class PaymentPackItem : MonoBehaviour
    {
        [SerializeField]
        private GameObject _campaign;
        [SerializeField]
        private Text _titleText;
        [SerializeField]
        private Text _numText;
        [SerializeField]
        private Text _omakeNumText;
        [SerializeField]
        private Text _priceText;
        [SerializeField]
        private Text _remainingTimeText;
        [SerializeField]
        private Text _buyLimitText;
        [SerializeField]
        private GameObject _packItemPrefab;
        [SerializeField]
        private Transform _content;

        [SerializeField]
        private Image _titleFrameImage;
        [SerializeField]
        private Image _mainFrameImage;
        [SerializeField]
        private GameObject _remainingTimeCherry;
        [SerializeField]
        private GameObject _buyLimitCherry;

        /// <summary>
        /// Campaign packs swap in these yellow sprites; other packs keep the sprites set on the
        /// prefab.
        /// </summary>
        [SerializeField]
        private Sprite _titleYellowFrameSprite;
        [SerializeField]
        private Sprite _mainYellowFrameSprite;

        // 割引用
        [SerializeField]
        private GameObject _singleItemImage;
        [SerializeField]
        private GameObject _multiItemImage;
        [SerializeField]
        private GameObject _otokuImage;

        /// <summary>
        /// Meant to be called once per card, since each call adds another click listener and
        /// another set of PackItem children.
        /// </summary>
        public void SetData(PaymentShopVO paymentShopVO, System.Action onClick)
        {
            if (paymentShopVO.campaign)
            {
                _titleFrameImage.sprite = _titleYellowFrameSprite;
                _mainFrameImage.sprite = _mainYellowFrameSprite;
            }

            _titleText.text = paymentShopVO.name;
            _numText.text = "神霊石" + paymentShopVO.add_charge_point.ToString();
            _omakeNumText.text = "＋おまけ " + paymentShopVO.add_free_point.ToString();
            _priceText.text = paymentShopVO.price.ToString() + "円";

            // An end_at equal to default(DateTime) means no end time; any other value shows the
            // deal image and a countdown, otherwise the countdown text and its decoration are
            // hidden.
            if (paymentShopVO.end_at.CompareTo(new System.DateTime()) != 0)
            {
                _otokuImage.SetActive(true);

                // More than 24 hours shows floor(hours/24 + 1) days, so 30 h gives floor(2.25) = 2
                // days. Under 1 hour shows floor(minutes + 1), so 59.5 min gives 60. Otherwise it
                // shows floor(hours + 1) hours, so 5.2 h gives 6 and exactly 24 h gives 25.
                System.TimeSpan timeSpan = paymentShopVO.end_at - System.DateTime.Now;
                if (timeSpan.TotalHours > 24)
                    _remainingTimeText.text = "あと" + Mathf.FloorToInt((float)timeSpan.TotalHours / 24 + 1) + "日";
                else if (timeSpan.TotalHours < 1)
                    _remainingTimeText.text = "あと" + Mathf.FloorToInt((float)timeSpan.TotalMinutes + 1) + "分";
                else
                    _remainingTimeText.text = "あと" + Mathf.FloorToInt((float)timeSpan.TotalHours + 1) + "時間";
            }
            else
            {
                _remainingTimeText.text = string.Empty;
                _remainingTimeCherry.SetActive(false);
            }

            // A maximum_count of 0 means no limit and hides the label. Otherwise the remaining
            // count is the maximum minus the purchases logged under this code, or minus 0 if none
            // are logged; a maximum of 3 with 1 purchase shows 2.
            if (paymentShopVO.maximum_count != 0)
            {
                int count = 0;
                if (App.core.playerVO.paymentLog.ContainsKey(paymentShopVO.code))
                    count = App.core.playerVO.paymentLog[paymentShopVO.code];
                _buyLimitText.text = "購入可能数あと：" + (paymentShopVO.maximum_count - count);
            }
            else
            {
                _buyLimitText.text = string.Empty;
                _buyLimitCherry.SetActive(false);
            }

            foreach (ItemVO item in paymentShopVO.pack_items)
            {
                PackItem packItem = Instantiate(_packItemPrefab).GetComponent<PackItem>();
                packItem.SetData(item);
                // Passing false keeps the prefab's local layout under the content parent.
                packItem.transform.SetParent(_content, false);
            }

            // パックの点数による画像表現の切替
            if (paymentShopVO.pack_items.Count == 1)
            {
                // Exactly one pack item shows the single image with that item's icon, chosen by
                // the same kind-1 rule as PackItem; zero or several items show the multi image.
                _singleItemImage.SetActive(true);
                _multiItemImage.SetActive(false);

                RawImage image = _singleItemImage.FindDeep("ItemImage").GetComponent<RawImage>();
                string uri = paymentShopVO.pack_items[0].master.asset_bundle_icon_path;
                if (paymentShopVO.pack_items[0].master.kind == 1)
                    uri = App.core.keyRingMasterDic[paymentShopVO.pack_items[0].master.kind_code].asset_bundle_keyring_path;

                SceneLoader.Instance.LoadAssetBundleAsync(uri, asset => image.texture = (Texture2D)asset);
            }
            else
            {
                _singleItemImage.SetActive(false);
                _multiItemImage.SetActive(true);
            }

            // Wraps the caller's action in a listener on the card's own Button component.
            this.GetComponent<Button>().onClick.AddListener(() => {
                onClick();
            });
        }
    }
}
