/*
 * A purchase window for the paid shop: it lists shop entries, confirms a choice with the server,
 * then hands the purchase to Google Play in-app billing through the Prime31 plugin. Initialize
 * fetches the entries asynchronously and builds one row per entry. A row's button opens a
 * confirmation window, and its decide button goes to OnClickDecideButton. That asks the server to
 * prepare the payment, and OnPreparePayment either shows an error dialog or starts the billing
 * coroutine. _ageType and _packList are filled by Initialize and reused by every later purchase
 * and by UpdateShop.
 */
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.VO;
using LitJson;
using Prime31;
using Scenes.PaymentShop;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

namespace Scenes.Shared
{
    public class PaymentShopBuyWindow : WindowBase
    {
        [SerializeField] GameObject _SCTLWindowPrefab;
        [SerializeField] GameObject _termsWindowPrefab;
        [SerializeField] GameObject _paymentItemPackPrefab;
        [SerializeField] Transform _itemPackContent;
        [SerializeField] GameObject _paymentPowerItemPrefab;
        [SerializeField] Transform _powerContent;
        [SerializeField] GameObject _paymentPackConfirmWindowPrefab;

        int _ageType;
        List<PaymentPackItem> _paymentPackItemList = new List<PaymentPackItem>();
        List<PaymentPowerItem> _paymentPowerItemList = new List<PaymentPowerItem>();
        List<PaymentShopVO> _packList = new List<PaymentShopVO>();

        /// <summary>
        /// Searches the App hierarchy by the instantiated clone name on every access, so it returns
        /// null when no shop window is open. The search can also find a different object if two
        /// copies exist.
        /// </summary>
        public static PaymentShopBuyWindow Instance
        {
            get
            {
                var go = App.Instance.gameObject.FindDeep("PaymentShopBuyWindow(Clone)", true);
                if (go != null)
                {
                    return go.GetComponent<PaymentShopBuyWindow>();
                }
                return null;
            }
        }

        /// <summary>
        /// The age type is stored before the asynchronous load so that later PreparePayment calls
        /// and UpdateShop reuse it. Rows are created only when the load callback runs, not when
        /// this method returns.
        /// </summary>
        public void Initialize(int ageType)
        {
            _ageType = ageType;

            App.proxy.paymentShopProxy.Load((packList) =>
            {
                // Replacing _packList here means the list sent to billing is always the latest
                // loaded list, not the one from an earlier Initialize.
                _packList = packList;
                foreach (PaymentShopVO vo in packList)
                {
                    // An entry with no pack_items goes to the power list under _powerContent. Any
                    // entry with one or more pack_items goes to the pack list under
                    // _itemPackContent.
                    if (vo.pack_items.Count == 0)
                    {
                        PaymentPowerItem paymentPowerItem = Instantiate(_paymentPowerItemPrefab).GetComponent<PaymentPowerItem>();
                        paymentPowerItem.SetData(vo, () =>
                        {
                            OpenConfirmWindow(vo);
                        });
                        // Passing false keeps the prefab's local layout values, so the row is
                        // placed by the content container's layout instead of keeping its world
                        // position.
                        paymentPowerItem.transform.SetParent(_powerContent, false);
                        _paymentPowerItemList.Add(paymentPowerItem);
                    }
                    else
                    {
                        PaymentPackItem paymentPackItem = Instantiate(_paymentItemPackPrefab).GetComponent<PaymentPackItem>();
                        paymentPackItem.SetData(vo, () =>
                        {
                            OpenConfirmWindow(vo);
                        });
                        paymentPackItem.transform.SetParent(_itemPackContent, false);
                        _paymentPackItemList.Add(paymentPackItem);
                    }
                }
            });
        }

        /// <summary>
        /// Each call builds a new confirmation window, so opening it twice makes two windows. The
        /// decide callback captures the chosen entry for OnClickDecideButton.
        /// </summary>
        public void OpenConfirmWindow(PaymentShopVO vo)
        {
            PaymentPackConfirmWindow confirmWindow = Instantiate(_paymentPackConfirmWindowPrefab).GetComponent<PaymentPackConfirmWindow>();
            confirmWindow.Initialize(vo, () => OnClickDecideButton(vo));
            WindowManager.OpenWithModal(confirmWindow, true);
        }

        public void OnClickSCTLWindowButton()
        {
            var window = Instantiate(_SCTLWindowPrefab).GetComponent<SCTLWindow>();
            WindowManager.OpenWithModal(window, true);
        }

        public void OnClickTermsWindowButton()
        {
            var window = Instantiate(_termsWindowPrefab).GetComponent<PaymentTermsWindow>();
            WindowManager.OpenWithModal(window, true);
        }

        public void OnClickCancelButton()
        {
            this.AnimationClose();
        }

        void OnClickDecideButton(PaymentShopVO vo)
        {
            // The server gets the entry's code together with the stored age type. The callback
            // passes _packList as it is when the response arrives.
            App.proxy.paymentShopProxy.PreparePayment(vo.code, _ageType, (json) => OnPreparePayment(json, _packList, vo));
        }

        void OnPreparePayment(JsonData json, List<PaymentShopVO> vos, PaymentShopVO vo)
        {
            ConfirmWindow confirmWindow;
            // A response with no "status" key is logged and shown as a generic server error
            // dialog. Returning here keeps the cast below from reading a missing key.
            if (!json.Keys.Contains("status"))
            {
                Debug.logger.LogError("PowerItem", "preparePayment result is error ");
                confirmWindow = ConfirmWindow.Build("エラー", "サーバからの応答が正しくありません。運営サポートに問い合わせてください。");
                WindowManager.OpenWithModal(confirmWindow, true);
                return;
            }

            var status = (int)json["status"];
            switch (status)
            {
                // Status 101 shows the age-restriction message and status 102 shows the
                // purchase-count-limit message. Neither status starts a purchase.
                case 101:
                    confirmWindow = ConfirmWindow.Build("エラー", "年齢制限のため、このアイテムを購入できません。");
                    WindowManager.OpenWithModal(confirmWindow, true);
                    break;
                case 102:
                    confirmWindow = ConfirmWindow.Build("エラー", "購入回数の上限を超えているため、このアイテムを購入できません。");
                    WindowManager.OpenWithModal(confirmWindow, true);
                    break;
                // Only status 0 continues to billing. Any other code is logged and shown as the
                // generic error.
                case 0:
                    StartPayment(vos, vo);
                    break;
                default:
                    Debug.logger.LogError("PowerItem", "status is error: " + status);
                    confirmWindow = ConfirmWindow.Build("エラー", "サーバからの応答が正しくありません。運営サポートに問い合わせてください。");
                    WindowManager.OpenWithModal(confirmWindow, true);
                    break;
            }
        }

        void StartPayment(List<PaymentShopVO> vos, PaymentShopVO vo)
        {
            StartCoroutine(InitAndStartForAndroid(vos, vo));
        }

        /// <summary>
        /// Runs as a coroutine so the plugin can be set up across frames before the purchase
        /// starts.
        /// </summary>
        IEnumerator InitAndStartForAndroid(List<PaymentShopVO> vos, PaymentShopVO vo)
        {
            var key = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

            var InAppBillingGO = App.Instance.FindDeep("InAppBilling", true);
            // The listener gets the full entry list, not just the chosen entry, before any billing
            // call is made.
            InAppBillingGO.GetComponent<AppIABEventListener>().SetPowerItemVOList(vos);

            // 初めて起動するときは過去に購入したアイテムがあるか確認するためにアクティベートする
            if (!InAppBillingGO.activeSelf)
            {
                // Keeps the Prime31 manager object alive across scene loads so that billing
                // callbacks still arrive after a scene change.
                DontDestroyOnLoad(AbstractManager.getPrime31ManagerGameObject());
                InAppBillingGO.SetActive(true);
                // Each yield waits one frame. This gives the newly active object a frame before
                // init, and init a frame before the purchase request.
                yield return null;
                GoogleIAB.init(key);
                yield return null;
            }
            else
            {
                // Queries every loaded entry's Android product id, not only the one being bought.
                GoogleIAB.queryInventory(vos.Select(a => a.android_product_id).ToArray());
            }

            StartPaymentForAndroid(vos, vo);
        }

        void StartPaymentForAndroid(List<PaymentShopVO> vos, PaymentShopVO vo)
        {
            Debug.Log("課金開始 name:" + vo.name + " productID:" + vo.android_product_id);
            // The connection modal is shown here, and nothing in this window closes it. Closing it
            // depends on the billing result handling.
            SceneLoader.Instance.ShowHTTPConnectionModal("通信中", true);
            // The player id, converted to a string, goes with the purchase as its developer
            // payload.
            GoogleIAB.purchaseProduct(vo.android_product_id, App.core.playerVO.id.ToString());
        }

        /// <summary>
        /// Removes every existing row and then loads the list again with the stored age type.
        /// </summary>
        public void UpdateShop()
        {
            foreach (var item in _paymentPackItemList)
            {
                // DestroyImmediate removes the rows in the same frame, so the rows built by
                // Initialize do not appear next to the old ones even for a frame.
                DestroyImmediate(item.gameObject);
            }
            _paymentPackItemList.Clear();
            foreach (var item in _paymentPowerItemList)
            {
                DestroyImmediate(item.gameObject);
            }
            _paymentPowerItemList.Clear();
            Initialize(_ageType);
        }

        /// <summary>
        /// Runs the base cleanup first, then destroys the window's GameObject.
        /// </summary>
        protected override void Dispose()
		{
			base.Dispose();
            Destroy(this.gameObject);
		}
    }
}
