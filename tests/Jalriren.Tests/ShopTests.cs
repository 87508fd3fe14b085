// Gacha, shop, exchange and payment jobs (J43-J49), driven from the Garden home through the project's classes as the start
// does, against the game-server stand-in's data (a test's own answers first where a case needs other ones).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Jalriren.Core;
using Jalriren.GameServer;
using Jalriren.SceneController;
using Jalriren.VO;
using Prime31;
using Scenes.Gacha;
using Scenes.PaymentShop;
using Scenes.Shared;
using Scenes.Shop;
using UnityEngine.UI;
using Xunit;

using static Jalriren.Tests.TestGame;

namespace Jalriren.Tests
{
	public class ShopTests
	{
		/// <summary>
		/// Tap path of the first spirit-stone item's prefab clone; Buy always starts a purchase
		/// from it.
		/// </summary>
		const string BuyPower = "PaymentPowerItem[0]._paymentPowerItemPrefab(Clone)";

		// J43: the free single of a player who never drew: a yes/no confirmation, then the drawn unit joins App.core and the
		// result shows.
		[Fact]
		public void FreeSingleGachaAddsTheDrawnUnit()
		{
			var player = Json("players.json");
			// An empty gacha list makes the player one who never drew, so the single is free and
			// one turn is shown as left.
			player["gachas"] = new JsonArray();
			// These answers come before the default data, so the boot and the draw both see the
			// emptied gacha list.
			using var game = Home(Answers(("players.json", player)));
			OpenGacha(game);
			Assert.Equal("残り1回", TestGame.Text("Count"));
			game.Tap("GachaMenuSceneController.OnClickSingleGachaButton");
			Assert.Equal("Mon summonを行います。\nよろしいですか？", Shown<YesNoWindow>(game));
			game.Tap("YesNoWindow._yesButton");
			// The drawn unit joins App.core from the draw's own answer, before the result screen
			// shows.
			Assert.True(game.RunUntil(() => App.core.unitVOs.Any(u => u.id == 101)));
			Assert.Equal(1, (int)Body(game, "POST /api/gachas.json")["gacha_code"]);
			// After the free draw, free_count is 1. With free_count 1, the rules test shows the
			// free turn as used up.
			Assert.Equal(1, App.core.playerVO.gachas[1].free_count);
			Assert.True(game.RunUntil(() => TestGame.Live<GachaResultListItem>() != null), "the result did not show");
			game.Tap("GachaMovie.OnClickCloseButton");
			// Closing the movie is what leads to the player reload after the draw's POST.
			Assert.True(game.RunUntil(() => TestGame.Live<GachaMovie>() == null && Sent(game, "POST /api/gachas.json", "GET /api/players.json")));
			// The rarity checked here is the value held once that reload has come in.
			Assert.Equal(5, App.core.unitVOs.Single(u => u.id == 101).rarity);
		}

		// J43: the ten-shot paid with money: units join App.core at once, key rings and items through the inventory and
		// player reloads that follow the draw (here the server's state after it).
		[Fact]
		public void TenShotGachaAddsUnitsKeyRingsAndItems()
		{
			using var game = Home();
			OpenGacha(game);
			// These answers are inserted after the home has loaded, so the boot used the defaults
			// and only the reloads after the draw see them.
			var player = Json("players.json");
			player["money"] = 2000;
			var tenShot = Json("gachas/ten_shot.post.json");
			// The draw's answer and the reloaded player carry the same money, 2000, so the money
			// check holds whichever of them is applied.
			tenShot["money"] = 2000;
			// Key ring 501 exists only in the reloaded player, so seeing it proves the player
			// reload happened.
			player["key_rings"].AsArray().Add(JsonNode.Parse("{\"id\": 501, \"key_ring_code\": 4301, \"level\": 1, \"passive_ability_codes\": []}"));
			var items = Json("inventories.json");
			// Bond souls (item_code 21) are set to 13, so the count changes only through the
			// inventory reload.
			items.AsArray().First(i => (int)i["item_code"] == 21)["num"] = 13;
			// Index 0 puts this test's answers ahead of the defaults.
			game.server.dataDirs.Insert(0, Answers(("players.json", player), ("inventories.json", items), ("gachas/ten_shot.post.json", tenShot)));

			game.Tap("GachaMenuSceneController.OnClickChainGachaButton");
			Assert.Equal("Mon summonを10回行います。\nよろしいですか？", Shown<YesNoWindow>(game));
			game.Tap("YesNoWindow._yesButton");
			Assert.True(game.RunUntil(() => App.core.unitVOs.Any(u => u.id == 102)));
			Assert.Equal(2000, App.core.playerVO.money);
			Assert.True(game.RunUntil(() => App.core.playerVO.keyRings.Any(k => k.id == 501)));
			Assert.Equal(13, App.core.items.Single(i => i.item_code == 21).num);
			Assert.True(Sent(game, "POST /api/gachas/ten_shot.json", "GET /api/inventories.json"));
		}

		// J43 rules: a draw reaches the yes/no confirmation only with enough of the gacha's currency (1 money, 2 spirit stones,
		// 3 bond souls = item kind 13) or, for the single, a free turn left whose timer (10 minutes) has passed; else the
		// missing currency's message.
		[Fact]
		public void GachaAsksOnlyWithTheCurrencyOrAFreeTurn()
		{
			using var game = Home();
			OpenGacha(game);
			// have -1 means no bond-soul row at all. freeUsed -1 means no GachaVO record, i.e.
			// never drawn. Spirit stones cost 30 a single and 300 a ten-shot, so 29 and 299 are
			// refused. Bond souls cost 5 and 50.
			var cases = new (int gacha, bool ten, int have, int freeUsed, int minutesAgo, string message)[] {
				(1, false, 0, -1, 0, null),                   // never drawn: free
				(1, false, 0, 0, 60, null),                   // timer passed: free
				(1, false, 0, 0, 5, "文が不足しています。"),     // timer running
				(1, false, 0, 1, 60, "文が不足しています。"),     // free turns used up
				(1, false, 1000, 1, 60, null),
				(1, true, 9999, -1, 0, "文が不足しています。"),   // no free ten-shot
				(2, false, 30, -1, 0, null),
				(2, false, 29, -1, 0, "神霊石が不足しています。"),
				(2, true, 299, -1, 0, "神霊石が不足しています。"),
				(3, false, 5, -1, 0, null),
				(3, false, 4, -1, 0, "絆魂が不足しています。"),
				(3, true, 50, -1, 0, null),
				(3, false, -1, -1, 0, "絆魂が不足しています。"),  // no bond souls at all
			};
			foreach (var c in cases) {
				var player = App.core.playerVO;
				// Each case zeroes the currencies it does not test, so only the selected gacha's
				// currency can pass.
				player.money = c.gacha == 1 ? c.have : 0;
				player.point = c.gacha == 2 ? c.have : 0;
				// The bond-soul row is rebuilt every case so that a previous case's count cannot
				// carry over.
				App.core.items.RemoveAll(i => i.item_code == 21);
				if (c.gacha == 3 && c.have >= 0) App.core.items.Add(new ItemVO { item_code = 21, num = c.have });
				// Removing the record first, with no re-add for freeUsed -1, leaves the gacha as
				// never drawn.
				player.gachas.Remove(c.gacha);
				// last_free_at is relative to now. 5 minutes ago is still inside the 10-minute
				// timer; 60 minutes ago is past it.
				if (c.freeUsed >= 0) player.gachas[c.gacha] = new GachaVO { gacha_code = c.gacha, free_count = c.freeUsed, last_free_at = DateTime.Now.AddMinutes(-c.minutesAgo) };
				// The gacha is selected directly on the controller; only the draw buttons are
				// tapped.
				TestGame.Live<GachaMenuSceneController>().OnClickGachaListItem(c.gacha, "");
				game.Tap(c.ten ? "GachaMenuSceneController.OnClickChainGachaButton" : "GachaMenuSceneController.OnClickSingleGachaButton");
				if (c.message == null) {
					Assert.EndsWith("よろしいですか？", Shown<YesNoWindow>(game));
					// Answering no means a passing case never posts a draw. The final assertion
					// relies on this.
					Close<YesNoWindow>(game, "YesNoWindow._noButton");
				} else {
					Assert.Equal(c.message, Shown<ConfirmWindow>(game));
					Close<ConfirmWindow>(game, "ConfirmWindow._closeButton");
				}
			}
			// Neither a refusal nor a "no" may reach the server.
			Assert.DoesNotContain(game.requests, r => r.StartsWith("POST /api/gachas"));
		}

		// J44: the catalog of the selected gacha: its steps' rates by kind (tabs) and the step arrows.
		[Fact]
		public void GachaCatalogShowsTheStepsRates()
		{
			using var game = Home();
			OpenGacha(game);
			game.Tap("GachaMenuSceneController.OnClickGachaCatalogButton");
			Assert.True(game.RunUntil(() => TestGame.Live<GachaCatalogWindow>() != null));
			Assert.True(game.Requested("GET /api/gachas/1.json"));
			game.Tap("GachaCatalogWindow.OnClickKeyRingButton");
			// The key-ring tab of step 1 shows one entry at 30.0 %.
			Assert.Contains("ステップ1", Labels(TestGame.Live<GachaCatalogWindow>(), "Text"));
			Assert.Contains("30.0 %", Labels(TestGame.Live<GachaCatalogWindow>(), "Value"));
			Assert.True(game.RunUntil(() => TestGame.Live<GachaCatalogWindow>().GetComponentsInChildren<GachaCatalogListItem>().Length == 1), "not the one key ring");
			// The right arrow moves to step 2, whose rate is 50.0 %.
			game.Tap("GachaCatalogWindow.OnClickRightButton");
			Assert.Contains("ステップ2", Labels(TestGame.Live<GachaCatalogWindow>(), "Text"));
			Assert.Contains("50.0 %", Labels(TestGame.Live<GachaCatalogWindow>(), "Value"));
		}

		// J45: an item bought with money after the confirmation: the price is deducted and the purchase reported.
		[Fact]
		public void ShopBuysAnItemWithMoney()
		{
			using var game = Home();
			OpenShop(game);
			// The default player holds gold coins, so the exchange window opens on entry and must
			// be dismissed before buying.
			Close<ExchangeGoldWindow>(game, "ExchangeGoldWindow.OnClickCancelButton");
			game.Tap("ShopItem[0]._itemButton");
			Assert.True(game.RunUntil(() => TestGame.Live<BuyConfirmationWindow>()?.mode == WindowBase.Mode.Opened));
			Assert.Equal("Quest ticket×3", TestGame.Text("_itemTextName"));
			game.Tap("BuyConfirmationWindow.OnClickBuyButton");
			Assert.Equal("Quest ticket×3を購入しました", Shown<ConfirmWindow>(game));
			var body = Body(game, "POST /api/shops.json");
			Assert.Equal((201, 11), ((int)body["shop_category_code"], (int)body["item_code"]));
			// 12000 held minus a price of 500.
			Assert.Equal(12000 - 500, App.core.playerVO.money);
		}

		// J45 rules: spirit stones (category 101) are deducted and reported as spent; an item dearer than what is held
		// shows the shortfall and opens no confirmation.
		[Fact]
		public void ShopDeductsStonesAndRefusesWhatCannotBePaid()
		{
			using var game = Home();
			OpenShop(game);
			Close<ExchangeGoldWindow>(game, "ExchangeGoldWindow.OnClickCancelButton");
			game.Tap("ShopItem[2]._itemButton");
			// This item costs 8000 more money than is held, so only the shortfall message opens.
			Assert.Equal("Monが8000足りません", Shown<ConfirmWindow>(game));
			Close<ConfirmWindow>(game, "ConfirmWindow._closeButton");

			// Entrance 0 is the spirit-stone shop (category 101).
			game.Tap("ShopEntrance[0]._shopButton");
			Assert.True(game.RunUntil(() => TestGame.Text("_shopTitleText") == "Spirit stones"));
			game.Tap("ShopItem[1]._itemButton");
			Assert.True(game.RunUntil(() => TestGame.Live<BuyConfirmationWindow>()?.mode == WindowBase.Mode.Opened));
			game.Tap("BuyConfirmationWindow.OnClickBuyButton");
			Assert.Equal("Bond soul×1を購入しました", Shown<ConfirmWindow>(game));
			Assert.Equal(101, (int)Body(game, "POST /api/shops.json")["shop_category_code"]);
			// 50 stones held minus a price of 30.
			Assert.Equal(50 - 30, App.core.playerVO.point);
			Assert.Contains("AppsFlyer.trackRichEvent af_spent_credits {af_price=30, af_content_type=power, af_content_id=Shop}", game.log);
		}

		// J46: gold coins held open the exchange on entering the money shop (each coin worth its kind_code in money);
		// a rarity 5 shikihime's katagami open the soul exchange in the soul shop.
		[Fact]
		public void ExchangesGoldCoinsAndKatagami()
		{
			var units = Json("units.json");
			// Unit 2 is raised to rarity 5 so that the soul shop has katagami to exchange.
			units.AsArray().First(u => (int)u["id"] == 2)["rarity"] = 5;
			using var game = Home(Answers(("units.json", units)));
			OpenShop(game);
			// 2500 is the money all held coins are worth, each counted at its kind_code. The
			// exchange adds exactly this to the 12000 held.
			Assert.Equal("2500", TestGame.Text("_exchangeGoldNum"));
			game.Tap("ExchangeGoldWindow.OnClickExchangeButton");
			Assert.True(game.RunUntil(() => App.core.playerVO.money == 12000 + 2500 && TestGame.Live<ExchangeGoldWindow>() == null));
			Assert.True(game.Requested("POST /api/shops/exchange_gold_coins.json"));
			// After the exchange, both coin items (31, 32) are left at zero.
			Assert.All(App.core.items.Where(i => i.item_code == 31 || i.item_code == 32), i => Assert.Equal(0, i.num));

			game.Tap("ShopEntrance[2]._shopButton");
			Assert.True(game.RunUntil(() => TestGame.Live<ExchangeKatagamiWindow>()?.mode == WindowBase.Mode.Opened));
			Assert.Equal("2", TestGame.Text("_exchageKatagamiNum"));
			game.Tap("ExchangeKatagamiWindow.OnClickExchangeButton");
			Assert.True(game.RunUntil(() => TestGame.Live<ExchangeKatagamiWindow>() == null && Sent(game, "POST /api/shops/exchange_souls.json", "GET /api/inventories.json")));
		}

		// J47: the NPC exchange list and an exchange parse their answers (no screen calls ExchangeProxy).
		[Fact]
		public void NpcExchangeLoadsAndExchanges()
		{
			using var game = Home();
			List<ExchangeItemVO> list = null;
			App.proxy.exchangeProxy.Load(3, l => list = l);
			Assert.True(game.RunUntil(() => list != null));
			var item = list.Single();
			Assert.Equal(("Tickets for souls", 2, 3, true), (item.exchangeItemMasterVO.title, item.exchangeItemMasterVO.reward_item_count, item.tradeAvailableNum, item.achived));
			int got = -1;
			App.proxy.exchangeProxy.Exchange(1, 2, n => got = n);
			Assert.True(game.RunUntil(() => got >= 0));
			Assert.Equal(4, got);
			Assert.True(Sent(game, "GET /api/item_exchanges/exchange_item.json", "GET /api/inventories.json"));
		}

		// J48: the age window's choice goes to prepare_payment; the billing stand-in answers unpaid, so the purchase ends
		// with the failure message and nothing is sent or credited.
		[Fact]
		public void PaymentGoesThroughTheAgeWindowAndFailsUnpaid()
		{
			using var game = Home();
			OpenPaymentShop(game, 1);
			Buy(game);
			Assert.Equal("現在商品を購入することができません。\n時間をおいて再度お試しください。", Shown<ConfirmWindow>(game));
			var body = Body(game, "POST /api/payment_shops/prepare_payment.json");
			// Age type 1 is the child button tapped in OpenPaymentShop.
			Assert.Equal((1, 1, 2), ((int)body["shop_code"], (int)body["age_type"], (int)body["os_type"]));
			Assert.False(game.Requested("POST /api/payment_shops/after_payment.json"));
			// The unpaid purchase leaves the 50 stones untouched.
			Assert.Equal(50, App.core.playerVO.point);
		}

		// J48 rules: the age type sent (0 when no age was chosen) and prepare_payment's refusals: 101 age limit, 102 purchase
		// count limit, any other status an error; none of them starts a purchase.
		[Fact]
		public void PreparePaymentRefusalsShowTheirMessages()
		{
			// One answers directory serves every case; Write replaces prepare_payment's answer
			// before each purchase.
			string dir = Answers();
			using var game = Home(dir);
			var cases = new (int age, int status, string message)[] {
				(-1, 101, "年齢制限のため、このアイテムを購入できません。"),
				(2, 102, "購入回数の上限を超えているため、このアイテムを購入できません。"),
				(1, 7, "サーバからの応答が正しくありません。運営サポートに問い合わせてください。"),
			};
			foreach (var c in cases) {
				Write(dir, "payment_shops/prepare_payment.post.json", "{\"status\": " + c.status + "}");
				OpenPaymentShop(game, c.age);
				Buy(game);
				Assert.Equal(c.message, Shown<ConfirmWindow>(game));
				// Age -1 taps no child button, and 0 is sent in its place.
				Assert.Equal(Math.Max(c.age, 0), (int)Body(game, "POST /api/payment_shops/prepare_payment.json")["age_type"]);
				Close<ConfirmWindow>(game, "ConfirmWindow._closeButton");
				// The buy window is closed too, so the next case reopens the shop through the age
				// window.
				Close<PaymentShopBuyWindow>(game, "PaymentShopBuyWindow.OnClickCancelButton");
			}
			Assert.DoesNotContain(game.log, l => l.StartsWith("課金開始"));
		}

		// J48 receipt rules (PaymentChecker.AfterPayment), with purchases that only this test makes the billing stand-in
		// report: 400 completes (consumed, reported, player reloaded); 302/303/305/0 send the receipt again (here then
		// answered 400); 101/201/202/301/304/306 consume the purchase and fail.
		[Fact]
		public void ReceiptStatusesCompleteResendOrConsumeAndFail()
		{
			string dir = Answers();
			using var game = Home(dir);
			OpenPaymentShop(game, 0);
			// 400 completes. 302, 303, 305 and 0 are sent again. All the rest consume the purchase
			// and fail.
			foreach (int status in new[] { 400, 302, 303, 305, 0, 101, 201, 202, 301, 304, 306 }) {
				Write(dir, "payment_shops/after_payment.post.json", "{\"status\": " + status + "}");
				// The counts accumulate across statuses, so each one is compared with its own
				// starting point.
				int sent = Count(game, "POST /api/payment_shops/after_payment.json"), consumed = game.log.Count(l => l.StartsWith("consumePurchaseSucceededEvent"));
				// The order id and token carry the status, so each body can be matched to its own
				// purchase.
				GoogleIAB.TestSucceedNextPurchase(new GooglePurchase { orderId = "GPA." + status, purchaseToken = "token-" + status, purchaseState = GooglePurchaseState.Purchased });
				Buy(game);
				if (UnityEngine.Debug.isDebugBuild) {   // a debug build asks before sending the receipt
					Assert.Equal("サーバにレシートを送信しますか？", Shown<YesNoWindow>(game));
					Close<YesNoWindow>(game, "YesNoWindow._yesButton");
				}
				string message = Shown<ConfirmWindow>(game);
				var body = Body(game, "POST /api/payment_shops/after_payment.json");
				Assert.Equal(("token-" + status, "jp.example.jalriren.power60", 2), ((string)body["purchase_token"], (string)body["product_id"], (int)body["os_type"]));
				Assert.Equal("GPA." + status, (string)JsonNode.Parse((string)body["receipt_data"])["orderId"]);
				// Statuses that are not resent end at once and consume the purchase, whether
				// completed or failed.
				if (!new[] { 302, 303, 305, 0 }.Contains(status)) {
					Assert.Equal(status == 400 ? "購入が完了しました。" : "購入に失敗しました。\nエラーコード:" + status, message);
					Assert.Equal(consumed + 1, game.log.Count(l => l.StartsWith("consumePurchaseSucceededEvent")));
				} else {
					Assert.Equal("購入に失敗したため、再度送信します。\nエラーコード:" + status, message);
					// A resent receipt is not consumed until the server answers 400.
					Assert.Equal(consumed, game.log.Count(l => l.StartsWith("consumePurchaseSucceededEvent")));
					// The answer is switched to 400 before the close, because closing is what
					// triggers the resend.
					Write(dir, "payment_shops/after_payment.post.json", "{\"status\": 400}");
					Close<ConfirmWindow>(game, "ConfirmWindow._closeButton");
					Assert.Equal("購入が完了しました。", Shown<ConfirmWindow>(game));
					// Two posts in total: the first receipt and its resend.
					Assert.Equal(sent + 2, Count(game, "POST /api/payment_shops/after_payment.json"));
				}
				// Closing the final message reloads the player exactly once, for success and
				// failure alike.
				int players = Count(game, "GET /api/players.json");
				Close<ConfirmWindow>(game, "ConfirmWindow._closeButton");
				Assert.True(game.RunUntil(() => Count(game, "GET /api/players.json") == players + 1), "the player was not reloaded");
				// Back at the shop list, ready for the next status.
				Assert.True(game.RunUntil(() => TestGame.Live<PaymentPowerItem>() != null));
			}
			// 5 = the direct 400 plus the four resent statuses, each of which ends in 400.
			// Failures are not reported.
			Assert.Equal(5, game.log.Count(l => l.StartsWith("AppsFlyer.trackRichEvent af_purchase")));
		}

		// J48 receipt rule: a receipt the server fails to take is offered again three times (yes/no), then the user is told
		// to restart; nothing is consumed meanwhile, and the next visit to the shop sends it again.
		[Fact]
		public void ReceiptSendErrorsAreOfferedAgainThreeTimes()
		{
			string dir = Answers();
			// An envelope with head status 1 counts as a failed send rather than a receipt status.
			Write(dir, "payment_shops/after_payment.post.json", "{\"response\":{\"head\":{\"status\":1,\"message\":\"busy\"},\"body\":{}}}");
			using var game = Home(dir);
			OpenPaymentShop(game, 0);
			GoogleIAB.TestSucceedNextPurchase(new GooglePurchase { orderId = "GPA.9", purchaseToken = "token-9" });
			Buy(game);
			if (UnityEngine.Debug.isDebugBuild) Close<YesNoWindow>(game, "YesNoWindow._yesButton");
			// Each of the three yes answers posts the receipt again.
			for (int i = 1; i <= 3; i++) {
				Assert.Equal("エラーが発生しました。\nもう一度、サーバにレシートを送信しますか？", Shown<YesNoWindow>(game));
				Close<YesNoWindow>(game, "YesNoWindow._yesButton");
			}
			Assert.Equal("エラーが発生しました。アプリの再起動後に再度、商品を購入する画面に移動してください。", Shown<ConfirmWindow>(game));
			// 4 = the first send plus three retries.
			Assert.Equal(4, Count(game, "POST /api/payment_shops/after_payment.json"));
			Assert.DoesNotContain(game.log, l => l.StartsWith("consumePurchaseSucceededEvent"));
			// back in the shop, the inventory query finds the purchase not yet credited and sends its receipt (taken: consumed)
			Write(dir, "payment_shops/after_payment.post.json", "{\"status\": 400}");
			Close<ConfirmWindow>(game, "ConfirmWindow._closeButton");
			Buy(game);
			Assert.True(game.RunUntil(() => game.log.Any(l => l.StartsWith("consumePurchaseSucceededEvent"))), "the earlier purchase was not credited");
			// 5 = the four earlier posts plus the resend of the pending purchase.
			Assert.Equal(5, Count(game, "POST /api/payment_shops/after_payment.json"));
		}

		// J49: the buy-information page (legacy, no screen opens it) shows the free and paid spirit stones.
		[Fact]
		public void BuyInformationShowsTheStones()
		{
			using var game = Home();
			BuyInformationSceneController.Load();
			// 30 charged plus 20 free stones make the 50 the default player holds.
			Assert.True(game.RunUntil(() => TestGame.Text("_chargePointText") == "30"));
			Assert.Equal("20", TestGame.Text("_freePointText"));
		}

		static void OpenGacha(TestGame game)
		{
			game.Tap("MainOverlayController.OnClickGachaMenuButton");
			Assert.True(game.RunUntil(() => TestGame.Live<GachaListItem>() != null), "the gacha menu did not show");
		}

		static void OpenShop(TestGame game)
		{
			game.Tap("MainOverlayController.OnClickShopButton");
			// Entering the shop always opens the gold exchange with the default data, so the shop
			// counts as shown only once that window has opened.
			Assert.True(game.RunUntil(() => TestGame.Live<ExchangeGoldWindow>()?.mode == WindowBase.Mode.Opened && TestGame.Live<ShopItem>() != null), "the shop did not show");
		}

		// the payment shop through the age window (age -1: no age chosen)
		static void OpenPaymentShop(TestGame game, int age)
		{
			game.Tap("MainOverlayController.OnClickPowerConfirmButton");
			Assert.True(game.RunUntil(() => TestGame.Live<PaymentShopAgeWindow>()?.mode == WindowBase.Mode.Opened));
			// Age -1 leaves every child button untapped.
			if (age >= 0) game.Tap("PaymentShopAgeWindow.OnClickChildButton(" + age + ")");
			game.Tap("PaymentShopAgeWindow.OnClickOpenBuyWindowButton");
			Assert.True(game.RunUntil(() => TestGame.Live<PaymentPowerItem>() != null && TestGame.Live<PaymentShopBuyWindow>().mode == WindowBase.Mode.Opened));
		}

		// the first spirit-stone item, then the decision in its confirmation
		static void Buy(TestGame game)
		{
			game.Tap(BuyPower);
			Assert.True(game.RunUntil(() => TestGame.Live<PaymentPackConfirmWindow>()?.mode == WindowBase.Mode.Opened));
			game.Tap("PaymentPackConfirmWindow.OnClickDecideButton");
		}

		// the message of the newest window of that kind once it has opened
		static string Shown<T>(TestGame game) where T : WindowBase
		{
			Assert.True(game.RunUntil(() => TestGame.Live<T>()?.mode == WindowBase.Mode.Opened), "no " + typeof(T).Name + " opened");
			// Single requires exactly one MainText label in the window.
			return Labels(TestGame.Live<T>(), "MainText").Single();
		}

		static void Close<T>(TestGame game, string tap) where T : WindowBase
		{
			Assert.True(game.RunUntil(() => TestGame.Live<T>()?.mode == WindowBase.Mode.Opened), "no " + typeof(T).Name + " opened");
			// The window is captured before the tap. Once Unity destroys it, the reference
			// compares equal to null.
			var window = TestGame.Live<T>();
			game.Tap(tap);
			Assert.True(game.RunUntil(() => window == null), typeof(T).Name + " did not close");
		}

		static string[] Labels(UnityEngine.Component root, params string[] names)
		{
			// Inactive labels are searched too (true), so hidden parts of a window can be read.
			return root.GetComponentsInChildren<Text>(true).Where(t => names.Contains(t.name)).Select(t => t.text).ToArray();
		}

		static int Count(TestGame game, string request)
		{
			// The request list is shared with the server, so every read holds its lock.
			lock (game.server.requests) return game.server.requests.Count(r => r.StartsWith(request));
		}
	}
}
