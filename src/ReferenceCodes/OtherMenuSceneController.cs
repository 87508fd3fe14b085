/*
 * Menu scene whose buttons open site pages in the in-app web view, load the purchase information
 * scene, issue a transfer code, or open the wallpaper page in an external handler.
 */
using Jalriren.Core;
using Jalriren.VO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
	public class OtherMenuSceneController : SceneControllerBase
	{
		public override string sceneName
		{
			get { return "OtherMenu"; }
		}

		protected override void Awake()
		{
			base.Awake();
		}

		public void OnClickSupportButton()
		{
			// Each parameter is appended as key=value& and the trailing '&' is trimmed. With
			// display_id 123 alone, the URL would end in supports?display_id=123.
			string targetUrl = ServerConfig.Instance.siteHost + "/supports?";
			PlayerVO playerVO = App.core.playerVO;

			// The name, OS and model are URL-escaped because they can hold spaces or symbols.
			// display_id is a number turned into text.
			Dictionary<string, string> paramsDictionary = new Dictionary<string, string>
			{
				{ "display_id", playerVO.display_id.ToString() },
				{ "player_name", WWW.EscapeURL(playerVO.name) },
				{ "device_os", WWW.EscapeURL(SystemInfo.operatingSystem) },
				{ "device_model", WWW.EscapeURL(App.deviceModel)}
			};
			foreach (KeyValuePair<string, string> params_ in paramsDictionary)
			{
				targetUrl += params_.Key + "=" + params_.Value + "&";
			}
			targetUrl = targetUrl.TrimEnd(new[] { '&' });

			App.webView.Show(targetUrl, "お問い合わせ");
		}

		public void OnClickTermsOfServiceButton()
		{
			App.webView.Show(ServerConfig.Instance.siteHost + "/terms", "利用規約");
		}

		public void OnClickSpecifiedCommercialTransactionsLawButton()
		{
			App.webView.Show(ServerConfig.Instance.siteHost + "/trade", "特定商取引法");
		}

		public void OnClickPrivacyPolicyButton()
		{
			App.webView.Show(ServerConfig.Instance.siteHost + "/privacy", "個人情報保護方針");
		}

		public void OnClickLicenseButton()
		{
			App.webView.Show(ServerConfig.Instance.siteHost + "/licenses", "ライセンス");
		}

		public void OnClickBuyInformationButton()
		{
			BuyInformationSceneController.Load();
		}

		public void OnClickHangOverButton()
		{
			// The proxy returns a code and a password, which are shown in a modal confirm window.
			App.proxy.userProxy.GetTransferCode((code, pass) =>
			{
				var window = ConfirmWindow.Build("引き継ぎコードを発行しました", "コード: " + code + "\nパスワード: " + pass + "\n\n引き継ぎコードはメモをして\n大切に保管して下さい。");
				WindowManager.OpenWithModal(window, true);
			});
		}

		public void OnclickWallpaperButton()
		{
			// Unlike the other pages, this one uses ServerConfig.ACCESS_POINT_URL and opens
			// through Application.OpenURL rather than the in-app web view.
			string targetUrl = ServerConfig.ACCESS_POINT_URL + "/wallpaper";
			Application.OpenURL(targetUrl);
		}
	}
}
