/*
 * Handles account endpoints: login, debug login, transfer-code retrieval and device transfer.
 * Login keeps a persisted LoginID, creates its uuid on first run and sends it with the two stored
 * social tokens. It then applies the returned server config and saves the uuid the server answers
 * with. If login fails, it closes every window and shows a modal that returns to the tap-start
 * scene, using the server's message when one can be read. The login and transfer calls hand the
 * configured API host to the loader explicitly.
 */
using System;
using Jalriren.Core;
using Jalriren.SceneController;
using LitJson;

namespace Jalriren.Proxy {
    public class UserProxy : BaseProxy {
        public UserProxy () {
        }

        /// <summary>ログイン<summary>
        public void Login (Action callback = null) {
            var loginID = SavableSingleton<LoginID>.Instance;

            // 持っていない端末であれば生成して保存
            if (string.IsNullOrEmpty (loginID.uuid)) {
                loginID.uuid = Guid.NewGuid ().ToString ();
            }

            var json = new JsonData ();

            json ["uuid"] = loginID.uuid;
            json ["facebook_token"] = loginID.facebookToken;
            json ["twitter_token"] = loginID.twitterToken;

            loader.PostJSON ("/api/users/login", json, (results) => {
                var serverConfig = App.serverConfig;
                serverConfig.SetConfig (results);

                // The server's uuid overwrites the local one before Save, so whatever the server
                // returns becomes the device's persisted identity.
                loginID.uuid = (string)results ["uuid"];
                loginID.Save ();

                // AppsFlyer に uuid を送る
                AppsFlyer.setCustomerUserID (loginID.uuid);
                if (callback != null) {
                    callback ();
                }
            }, (www) => {
                // Closing all windows first leaves the confirm modal as the only window shown.
                WindowManager.CloseAllWindow ();
                string errorMessage = null;
                // The raw body is parsed here; a body that is not JSON or lacks response.head
                // throws and is swallowed, leaving errorMessage null so the generic failure text
                // is used.
                try {
                    LitJson.JsonData response = LitJson.JsonMapper.ToObject (www.text);
                    LitJson.JsonData head = response ["response"] ["head"];
                    if (head.Keys.Contains ("message")) {
                        errorMessage = (string)head ["message"];
                    }
                } catch (Exception) {
                }
                if (errorMessage != null) {
                    // Both branches load the tap-start scene when the player confirms.
                    WindowManager.OpenWithModal (ConfirmWindow.Build ("確認", errorMessage, TapStartSceneController.Load), true);
                } else {
                    WindowManager.OpenWithModal (ConfirmWindow.Build ("ログイン失敗", "ログインできませんでした。\nタイトル画面に戻ります。", TapStartSceneController.Load), true);
                }
            }, false, App.serverConfig.apiHost);
        }

        /// <summary>デバッグログイン</summary>
        public void DebugLogin (int user_id, Action callback) {
            var json = new JsonData ();

            // user_id is sent as a string, unlike the integer fields in the other requests.
            json ["user_id"] = user_id.ToString ();

            // Only applies the server config; unlike Login it neither stores a uuid nor passes its
            // own error handler.
            loader.PostJSON ("/api/users/debug_login", json, (results) => {
                var serverConfig = App.serverConfig;
                serverConfig.SetConfig (results);

                if (callback != null) {
                    callback ();
                }
            }, null, false, App.serverConfig.apiHost);
        }

        /// <summary>引継ぎコード、パスワード取得</summary>
        public void GetTransferCode (Action<string, string> callback) {
            loader.GetJSON ("/api/users/transfer_code.json", null, (results) => {
                callback ((string)results ["code"], (string)results ["pass"]);
            });
        }

        /// <summary>引継ぎ</summary>
        public void Transfer (string code, string pass, string uuid, int osType, bool retryFlag, Action<LitJson.JsonData> callback) {
            var json = new LitJson.JsonData ();

            json ["code"] = code;
            json ["password"] = pass;
            json ["uuid"] = uuid;
            json ["os_type"] = osType;
            json ["retry_flag"] = retryFlag;

            // The raw response is passed through unchanged, so the caller interprets it.
            loader.PostJSON ("/api/users/transfer.json", json, (results) => {
                callback (results);
            }, null, false, ServerConfig.Instance.apiHost);
        }
    }
}
