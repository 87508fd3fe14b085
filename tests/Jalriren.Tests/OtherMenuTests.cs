// Other-menu jobs (J16, J55, J57-J59): the web pages shown in the in-app web view, the links opened outside, the static
// windows, the Utsushiyo inherit and the cache clear, driven through the project's classes as the start does.
using System;
using System.Linq;
using System.Reflection;
using Jalriren.Core;
using Jalriren.SceneController;
using Scenes.Shared;
using Scenes.UnitMenu.UnitsList;
using UnityEngine;
using Xunit;

using static Jalriren.Tests.TestGame;

namespace Jalriren.Tests
{
	public class OtherMenuTests
	{
		// J55, J59: help and contact pages (the player's id and escaped name, the device), the outside links, and each static
		// window opened from the Other window (which closes) and closed again.
		[Fact]
		public void OtherWindowShowsPagesLinksAndStaticWindows()
		{
			using var game = new TestGame();
			game.BootToHome();
			UniWebView.LoadedUrls.Clear();
			UniWebView.ShownUrls.Clear();
			App.core.playerVO.name = "Sei mei";
			OpenOther(game);
			game.Tap("OtherWindow.OnClickHelpButton");
			Assert.True(game.RunUntil(() => UniWebView.ShownUrls.Contains(ServerConfig.SITE_URL + "/help") && Text("HeaderText") == "ヘルプ"));
			game.Tap("OtherWindow.OnClickContactButton");
			string contact = ServerConfig.SITE_URL + "/supports?display_id=123456789&player_name=Sei+mei&device_os="
				+ WWW.EscapeURL(SystemInfo.operatingSystem) + "&device_model=" + WWW.EscapeURL(SystemInfo.deviceModel);
			Assert.True(game.RunUntil(() => UniWebView.ShownUrls.Contains(contact) && Text("HeaderText") == "お問い合わせ"));
			game.Tap("OtherWindow.OnClickUnitEncycl");
			game.Tap("OtherWindow.OnClickOfficialHPBanner");
			Assert.Contains("Application.OpenURL: http://www.encyclopedia.example", game.log);
			Assert.Contains("Application.OpenURL: " + ServerConfig.SITE_URL, game.log);
			game.Tap("OtherWindow.OnClickCloseButton");
			Assert.True(game.RunUntil(() => Live<OtherWindow>() == null));
			OpenAndClose<LicenseWindow>(game, "OnClickLicenseButton", "OnClickCloseButton");
			OpenAndClose<PaymentTermsWindow>(game, "OnClickRuleButton", "OnClickCancelButton");
			OpenAndClose<SCTLWindow>(game, "OnClickSpecificProductButton", "OnClickCancelButton");
			OpenAndClose<PasonalInfoWindow>(game, "OnClickPasonalInfoButton", "OnClickCloseButton");
		}

		// J16: the title's notices and contact page (the device, no player yet), then the Garden's notices; each notice
		// records when the player last saw them.
		[Fact]
		public void NoticeAndContactPagesShowTheSitesPages()
		{
			using var game = new TestGame();
			UniWebView.ShownUrls.Clear();
			game.SaveLogin();
			game.BootToTitle();
			game.Tap("TapStartSceneController.OnClickInformation");
			Assert.True(game.RunUntil(() => UniWebView.ShownUrls.Contains(ServerConfig.SITE_URL + "/informations") && Text("HeaderText") == "お知らせ"));
			var seen = LoginID.Instance.lastSeenInformationAt;
			Assert.True(seen > DateTime.Now.AddMinutes(-1));
			// loaded again from PlayerPrefs (a new start of the app), it still holds when the notices were seen
			typeof(SavableSingleton<LoginID>).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			Assert.Equal(seen, LoginID.Instance.lastSeenInformationAt);
			game.Tap("TapStartSceneController.OnClickContactButton");
			string contact = ServerConfig.SITE_URL + "/supports?device_os=" + WWW.EscapeURL(SystemInfo.operatingSystem) + "&device_model=" + WWW.EscapeURL(SystemInfo.deviceModel);
			Assert.True(game.RunUntil(() => UniWebView.ShownUrls.Contains(contact)));
			game.Tap("TapStartSceneController.OnClick");
			Assert.True(game.RunUntil(() => Live<AssetBundleDownloadSceneController>() is var c && c != null && Field<int>(c, "_loadedCount") == Field<int>(c, "_maxCount")));
			game.Tap("AssetBundleDownloadSceneController._tapScreen");
			Assert.True(game.RunUntil(() => Live<GardenSceneController>() != null));
			var before = LoginID.Instance.lastSeenInformationAt;
			game.Tap("GardenSceneController.OnClickNoticeButton");
			Assert.True(game.RunUntil(() => UniWebView.ShownUrls.Count(u => u == ServerConfig.SITE_URL + "/informations") == 2 && Text("HeaderText") == "お知らせ一覧"));
			Assert.True(LoginID.Instance.lastSeenInformationAt > before);
		}

		// J57: an empty code is refused without a request; a code fetches the units to inherit (job codes 201, 301: the
		// rarity-3 box lists Aoi, not Kuro of rarity 5); Aoi chosen and confirmed posts the code and her shikihime code.
		[Fact]
		public void UtsushiyoInheritPostsTheChosenShikihime()
		{
			using var game = new TestGame();
			game.BootToHome();
			OpenOther(game);
			game.Tap("OtherWindow.OnClickUtsushiyoInherit");
			Assert.True(game.RunUntil(() => Live<InheritWindow>()?.mode == WindowBase.Mode.Opened));
			game.Tap("InheritWindow.OnClickExecutionButton");   // disabled until a code is typed
			Assert.False(game.Requested("GET /api/players/inherit_from_utsushiyo"));
			game.Tap("InheritWindow._inputField=UT12345");
			game.Tap("InheritWindow.OnClickExecutionButton");
			Assert.True(game.RunUntil(() => Live<InheritUnitSelectScreen>() != null));
			Assert.Contains(game.log, l => l.Contains("/api/players/inherit_from_utsushiyo.json?inherit_code=UT12345"));
			game.Tap("InheritUnitSelectScreen.Unit3");
			var cells = UnityEngine.Object.FindObjectsOfType<UnitsListItem>().Where(c => c.unitVO != null).ToList();
			Assert.Equal(new[] { "Aoi" }, cells.Select(c => c.unitVO.shikihime_master.name));
			game.Tap("UnitsListItem[" + UnityEngine.Object.FindObjectsOfType<UnitsListItem>().ToList().FindIndex(c => c.unitVO?.shikihime_master.name == "Aoi") + "]._unitFaceIcon");
			Assert.True(game.RunUntil(() => Text("Name") == "Aoi"));
			game.Tap("InheritUnitSelectScreen.OnClickDecideButton");
			Assert.True(game.RunUntil(() => Live<InheritConfirmWindow>()?.mode == WindowBase.Mode.Opened));
			game.Tap("InheritConfirmWindow.OnClickExecutionButton");
			Assert.True(game.RunUntil(() => Live<InheritUnitSelectScreen>() == null && Live<InheritConfirmWindow>() == null));
			Assert.Contains(game.requests, r => r.StartsWith("POST /api/players/inherit_to_hinemosu {\"inherit_code\":\"UT12345\",\"shikihime_codes\":[2],"));
		}

		// J58: the title's cache clear, confirmed, clears and says so.
		[Fact]
		public void CacheClearSaysTheCacheWasCleared()
		{
			using var game = new TestGame();
			game.BootToTitle();
			game.Tap("TapStartSceneController.OnClickCacheClearButton");
			Assert.True(game.RunUntil(() => Live<CacheClearWindow>()?.mode == WindowBase.Mode.Opened));
			game.Tap("CacheClearWindow.OnClickYesButton");
			Assert.True(game.RunUntil(() => Text("MainText") == "キャッシュクリアしました。"));
		}

		static void OpenOther(TestGame game)
		{
			game.Tap("GardenSceneController.OnClickOtherButton");
			Assert.True(game.RunUntil(() => Live<OtherWindow>()?.mode == WindowBase.Mode.Opened));
		}

		static void OpenAndClose<T>(TestGame game, string button, string close) where T : WindowBase
		{
			OpenOther(game);
			game.Tap("OtherWindow." + button);
			Assert.True(game.RunUntil(() => Live<T>()?.mode == WindowBase.Mode.Opened && Live<OtherWindow>() == null), typeof(T).Name + " did not open");
			game.Tap(typeof(T).Name + "." + close);
			Assert.True(game.RunUntil(() => Live<T>() == null), typeof(T).Name + " did not close");
		}
	}
}
