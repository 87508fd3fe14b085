/*
 * Fills one stone purchase card, showing the campaign badge only for campaign entries, and adds a
 * listener to the card's Button that runs the caller's action; each call adds one more listener.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;

namespace Scenes.PaymentShop
{
    public class PaymentPowerItem : MonoBehaviour
    {
        [SerializeField] private GameObject _campaign;
        [SerializeField]
        private Text _numText;
        [SerializeField]
        private Text _omakeNumText;
        [SerializeField]
        private Text _priceText;

        public void SetData(PaymentShopVO paymentShopVO, System.Action onClick)
        {
            _campaign.SetActive(paymentShopVO.campaign);
            _numText.text = paymentShopVO.add_charge_point.ToString();
            _omakeNumText.text = "＋おまけ " + paymentShopVO.add_free_point.ToString();
            _priceText.text = paymentShopVO.price.ToString() + "円";

            this.GetComponent<Button>().onClick.AddListener(() => {
                onClick();
            });
        }
    }
}
