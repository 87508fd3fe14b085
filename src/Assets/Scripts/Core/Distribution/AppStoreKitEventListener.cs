/*
 * Keeps an Apple product id and a shop product list that are set from outside; the code here only
 * stores them and logs once on Start.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.VO;
using Prime31;


namespace Prime31 {
    public class AppStoreKitEventListener : MonoBehaviour
    {
        void Start () {
			Debug.logger.Log ("AppStoreKitEventListener.Start");
        }

        /// <summary>
        /// Set through SetPurchaseProduct; nothing in this class reads it.
        /// </summary>
        private string _purchaseProductID;
        public void SetPurchaseProduct(string apple_product_id) {
            this._purchaseProductID = apple_product_id;
        }

        private List<PaymentShopVO> _powerItemVOList;
        public void SetPowerItemVOList(List<PaymentShopVO> vos) {
            this._powerItemVOList = vos;
        }
    }
}
