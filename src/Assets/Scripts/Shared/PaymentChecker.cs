/*
 * After a store purchase, sends the receipt and the app version to the server and acts on the
 * numeric status it returns. Each status does one of three things: completes the purchase, resends
 * after a confirm, or consumes the product without granting it. Unknown or missing statuses are
 * logged and consumed. Transport errors are retried with the player's consent only while the
 * device has a network, up to MAX_RETRY_COUNT times. The counter lives on this component and goes
 * back to zero only when ResetRetryCount is called.
 */
using System.Collections.Generic;
using UnityEngine;
using Prime31;
using Jalriren.SceneController;
using Jalriren.Core;
using Jalriren.VO;
using LitJson;
using Scenes.Shared;

/// <summary>
/// Ensures the VersionChecker that AfterPayment reads with GetComponent is always present on the
/// same GameObject.
/// </summary>
[RequireComponent(typeof(VersionChecker))]
public class PaymentChecker : MonoBehaviour
{
    /// <summary>
    /// Shared by every AfterPayment call on this component, including resends caused by status
    /// codes, and only the transport error path increments it. Example: failures one to three each
    /// offer a resend, and the fourth shows the restart message.
    /// </summary>
    private int retryCount = 0;
    private const int MAX_RETRY_COUNT = 3;

    public void ResetRetryCount()
    {
        this.retryCount = 0;
    }

    public const int STATUS_RESIST = 0;
    public const int STATUS_LIMIT_PRICE_ERROR = 101;
    public const int STATUS_MAXIMUM_COUNT_ERROR = 102;
    public const int STATUS_OS_TYPE_DIFFERENCE = 201;
    public const int STATUS_OS_TYPE_ERROR = 202;
    public const int STATUS_SHOP_MASTER_CHECK_ERROR = 301;
    public const int STATUS_SHOP_MASTER_CHECK_SUCCESS = 302;
    public const int STATUS_RECIPT_SERVER_ERROR = 303;

    /// <summary>
    /// レシート検証失敗
    /// </summary>
    public const int STATUS_RECIEPT_FAILED = 304;
    public const int STATUS_RECEIPT_SUCCESS = 305;
    public const int STATUS_ADD_POINT_ERROR = 306;
    public const int STATUS_COMPLETE = 400;

    /// <summary>
    /// vos is used only for purchase tracking on the complete path. productID, receipt and
    /// transactionID are passed unchanged to every resend.
    /// </summary>
    public void AfterPayment(List<PaymentShopVO> vos, string productID, string receipt, string transactionID)
    {
        SceneLoader.Instance.ShowHTTPConnectionModal("レシートを送信中");
        string GAVersion = this.gameObject.GetComponent<VersionChecker>().GetVersion();

        App.proxy.paymentShopProxy.AfterPayment(productID, receipt, transactionID, GAVersion, (json) =>
        {
            Debug.logger.Log("response success result:" + json.ToJson());
            // responseの検証
            if (json.Keys.Contains("status"))
            {
                int status = (int)json["status"];
                switch (status)
                {
                    // 購入を完了させたのでリトライは行わない
                    case STATUS_COMPLETE:
                        // The product is consumed before the success dialog appears. After it is
                        // confirmed, the player data reloads, and the shop refreshes only if a
                        // shop window instance exists.
                        this.Complete(productID, transactionID);
                        AppsFlyerManager.Instance.trackPurchase(vos, productID);
                        this.Confirm("課金完了", "購入が完了しました。", () =>
                        {
                            SceneLoader.Instance.HideHTTPConnectionModal();
                            App.proxy.playerProxy.LoadSelf(() =>
                            {
                                var shop = PaymentShopBuyWindow.Instance;
                                if (shop != null)
                                {
                                    shop.UpdateShop();
                                }
                            });
                        });
                        break;

                    // リトライを行うレスポンス
                    case STATUS_SHOP_MASTER_CHECK_SUCCESS:
                    // These statuses resend with no limit and leave retryCount untouched, and the
                    // product stays unconsumed until a later status completes it.
                    case STATUS_RECIPT_SERVER_ERROR:
                    case STATUS_RECEIPT_SUCCESS:
                        this.Confirm("エラー", "購入に失敗したため、再度送信します。" + "\nエラーコード:" + status, () =>
                        {
                            AfterPayment(vos, productID, receipt, transactionID);
                        });
                        break;

                    // 購入処理を行わないレスポンス
                    // Apple/Googleに完了扱いの商品を残して置くと、以降購入できなくなるので完了させる
                    case STATUS_LIMIT_PRICE_ERROR:
                    case STATUS_OS_TYPE_DIFFERENCE:
                    case STATUS_OS_TYPE_ERROR:
                    case STATUS_SHOP_MASTER_CHECK_ERROR:
                    case STATUS_RECIEPT_FAILED:
                    case STATUS_ADD_POINT_ERROR:
                        this.Complete(productID, transactionID);
                        this.Confirm("エラー", "購入に失敗しました。" + "\nエラーコード:" + status, () =>
                        {
                            SceneLoader.Instance.HideHTTPConnectionModal();
                            App.proxy.playerProxy.LoadSelf();
                        });
                        break;

                    // リトライ可能と思われるエラー
                    case STATUS_RESIST:
                        this.Confirm("エラー", "購入に失敗したため、再度送信します。" + "\nエラーコード:" + status, () =>
                        {
                            AfterPayment(vos, productID, receipt, transactionID);
                        });
                        break;
                    // An unknown status is consumed with no dialog shown to the player.
                    default:
                        Debug.logger.LogError("AfterPayment", "unknown status:" + status);
                        this.Complete(productID, transactionID);
                        break;
                }
            }
            else
            {
                Debug.logger.LogError("AfterPayment", "json parse error not found status");
                this.Complete(productID, transactionID);
            }
        }, (error) =>
        {
            Debug.logger.LogWarning("AfterPayment", "response error");

            SceneLoader.Instance.HideHTTPConnectionModal();
            // With no network reachable, no resend is offered and retryCount is not changed.
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                this.retryCount++;
                // The check runs after the increment, so a counter of 3 still gets a prompt and a
                // counter of 4 does not.
                if (this.retryCount <= PaymentChecker.MAX_RETRY_COUNT)
                {
                    this.YesNoConfirm("送信エラー", "エラーが発生しました。\nもう一度、サーバにレシートを送信しますか？", () =>
                    {
                        AfterPayment(vos, productID, receipt, transactionID);
                    });
                }
                else
                {
                    this.Confirm("送信エラー", "エラーが発生しました。アプリの再起動後に再度、商品を購入する画面に移動してください。", null);
                }
            }
            else
            {
                this.Confirm("接続エラー", "ネットワーク接続エラーが発生しました。アプリの再起動後に再度、商品を購入する画面に移動してください。", null);
            }

        });
    }

    private void YesNoConfirm(string title, string message, System.Action yesAction)
    {
        WindowManager.OpenWithModal(YesNoWindow.Build(title, message, yesAction));
    }
    
    private void Confirm(string title, string message, System.Action onConfirm = null)
    {
        WindowManager.OpenWithModal(ConfirmWindow.Build(title, message, onConfirm));
    }

    /// <summary>
    /// Finishing a purchase means consuming it through GoogleIAB by product id, which frees that
    /// product to be bought again.
    /// </summary>
    private void Complete(string productIdentifier, string transactionIdentifier)
    {
        GoogleIAB.consumeProduct(productIdentifier);
    }

}
