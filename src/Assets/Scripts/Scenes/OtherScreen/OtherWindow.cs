/*
 * Settings menu that opens each sub-window from a prefab as a modal and then closes itself. Help
 * and contact pages open in the in-app web view, built from the site host. The encyclopedia and
 * official site open through Application.OpenURL, which leaves this window open. Dispose runs the
 * base cleanup and then destroys the GameObject.
 */
using System;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;

namespace Jalriren.SceneController
{
    public class OtherWindow : WindowBase
    {
        [SerializeField]
        private GameObject _soundWindowPrefab;
        [SerializeField]
        private GameObject _licenseWindowPrefab;
        [SerializeField]
        private GameObject _pasonalInfoWindowPrefab;
        [SerializeField]
        private GameObject _inheritWindowPrefab;
        [SerializeField]
        private GameObject _SCTLWindowPrefab;
        [SerializeField]
        private GameObject _paymentTermsWindowPrefab;

        /// <summary>
        /// The sound window is initialized before it opens; this menu closes right after, as the
        /// other sub-window buttons do.
        /// </summary>
        public void OnClickSoundButton()
        {
            SoundWindow window = UnityEngine.Object.Instantiate(_soundWindowPrefab).GetComponent<SoundWindow>();
            window.Initialize();
            WindowManager.OpenWithModal(window);

            Close();
        }

        public void OnClickHelpButton()
        {
            App.webView.Show(ServerConfig.Instance.siteHost + "/help", "ヘルプ");
        }

        /// <summary>
        /// Builds host + "/supports?" followed by key=value pairs joined with "&amp;". The player
        /// name, OS and device model are URL-escaped; the numeric display id is not.
        /// </summary>
        public void OnClickContactButton()
        {
            string url = ServerConfig.Instance.siteHost + "/supports?";
            PlayerVO vo = App.core.playerVO;

            Dictionary<string, string> queries = new Dictionary<string, string>
            {
                { "display_id", vo.display_id.ToString() },
                { "player_name", WWW.EscapeURL(vo.name) },
                { "device_os", WWW.EscapeURL(SystemInfo.operatingSystem) },
                { "device_model", WWW.EscapeURL(App.deviceModel) },
            };

            foreach (var pair in queries)
            {
                // Each pair gets a trailing "&"; for two pairs this yields "a=1&b=2&".
                url += pair.Key + "=" + pair.Value + "&";
            }

            // Removes the trailing separator, turning "a=1&b=2&" into "a=1&b=2".
            url = url.TrimEnd('&');

            App.webView.Show(url, "お問い合わせ");
        }

        public void OnClickLicenseButton()
        {
            LicenseWindow window = UnityEngine.Object.Instantiate(_licenseWindowPrefab).GetComponent<LicenseWindow>();
            WindowManager.OpenWithModal(window);

            Close();
        }

        public void OnClickRuleButton()
        {
            Scenes.Shared.PaymentTermsWindow window = UnityEngine.Object.Instantiate(_paymentTermsWindowPrefab).GetComponent<Scenes.Shared.PaymentTermsWindow>();
            WindowManager.OpenWithModal(window);

            Close();
        }

        public void OnClickSpecificProductButton()
        {
            Scenes.Shared.SCTLWindow window = UnityEngine.Object.Instantiate(_SCTLWindowPrefab).GetComponent<Scenes.Shared.SCTLWindow>();
            WindowManager.OpenWithModal(window);

            Close();
        }

        public void OnClickPasonalInfoButton()
        {
            PasonalInfoWindow window = UnityEngine.Object.Instantiate(_pasonalInfoWindowPrefab).GetComponent<PasonalInfoWindow>();
            WindowManager.OpenWithModal(window);

            Close();
        }

        /// <summary>
        /// Opens outside the app and leaves this window open.
        /// </summary>
        public void OnClickUnitEncycl()
        {
            Application.OpenURL(ServerConfig.ENCYCLOPEDIA_URL);
        }

        public void OnClickOfficialHPBanner()
        {
            Application.OpenURL(ServerConfig.SITE_URL);
        }

        /// <summary>
        /// Opens the code entry window that leads to the inherit unit selection screen.
        /// </summary>
        public void OnClickUtsushiyoInherit()
        {
            InheritWindow window = UnityEngine.Object.Instantiate(_inheritWindowPrefab).GetComponent<InheritWindow>();
            WindowManager.OpenWithModal(window);

            Close();
        }

        public void OnClickCloseButton()
        {
            Close();
        }

        protected override void Dispose()
        {
            base.Dispose();
            UnityEngine.Object.Destroy(gameObject);
        }
    }
}
