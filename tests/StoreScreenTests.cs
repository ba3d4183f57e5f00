/*
 * Integration tests for the store after StartGame: the Google Play purchase platform and its
 * receipt check, push sales and the flash-sale popup, redeem codes, price labels, the coin counter
 * and the update popup. Screens and their private fields are built and set in code, FuzzNetServer
 * handlers answer the requests each test expects, and EngineHost frames let replies arrive before
 * labels, settings and recorded events are checked.
 */
using System.Collections.Generic;
using FuzzNetClient;
using FuzzNetClient.HugoTrollRace2.GameBulletins;
using FuzzNetClient.HugoTrollRace2.StoreItems;
using FuzzNetClient.Localisation.Core;
using FuzzNetClient.SimpleIAP.SimpleVerification;
using FuzzNetClient.Store.Core;
using FuzzNetClient.Store.RewardCode;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The store's screens and purchases, in the started game.
	public class StoreScreenTests : EngineTest
	{
		[Fact]
		public void GooglePlayPurchasesCountOnlyWithASignedReceipt()
		{
			StartGame();
			GooglePlayInAppPurchasePlatform google = new GameObject("GooglePlay").AddComponent<GooglePlayInAppPurchasePlatform>();
			List<string> events = new List<string>();
			google.OnPreparationComplete += () => events.Add("ready");
			google.OnPurchaseFailure += () => events.Add("failed");
			google.OnPurchaseSuccess += (id, currency, price, receipt, signature) => events.Add("paid " + id + " " + receipt);
			InAppPurchaseCost coins = new InAppPurchaseCost { GooglePlay = "coinbag_1" };

			// Before Prepare, a purchase raises no event at all.
			google.PerformPurchase(coins);
			Assert.Empty(events);
			google.Prepare(StoreManager.Instance.StoreFronts);
			// Prepare registers the Google Play ids found in the store fronts, here coinbag_1 and
			// doublecoins, and marks the platform ready; a registered id has an empty price and an
			// unknown one gives ERROR.
			Assert.Equal(new[] { "coinbag_1", "doublecoins" }, System.Array.ConvertAll(Unibiller.AllPurchasableItems, i => i.Id));
			Assert.True(google.CanMakePurchases() && google.preparationIsComplete);
			Assert.Equal("", google.GetCostOfItem(coins));
			Assert.Equal("ERROR", google.GetCostOfItem(new InAppPurchaseCost { GooglePlay = "none" }));

			// With no purchase accepted, and then with an unknown id, both purchases fail. An
			// accepted purchase succeeds only while the verify handler confirms a signed receipt
			// with the expected value; the same purchase with signed false fails.
			google.PerformPurchase(coins);
			google.PerformPurchase(new InAppPurchaseCost { GooglePlay = "none" });
			bool signed = true;
			FuzzNetServer.Handle<VerifyGooglePlayReceipt>(r => new VerifyGooglePlayReceiptResponse { IsConfirmedAndProperlySigned = signed && r.Receipt == "cjE=" });
			Unibiller.AcceptNextPurchase("r1");
			google.PerformPurchase(coins);
			EngineHost.RunFrames(2);
			signed = false;
			Unibiller.AcceptNextPurchase("r1");
			google.PerformPurchase(coins);
			EngineHost.RunFrames(2);
			Assert.Equal(new[] { "ready", "failed", "failed", "paid coinbag_1 cjE=", "failed" }, events);
		}

		static PushSalesBulletin Sale(string id, double hoursLeft)
		{
			// EndTimestamp lies hoursLeft hours from now, so a negative value gives a sale that
			// has already ended.
			return new PushSalesBulletin { Identifier = id, EndTimestamp = FuzzNetTime.DateTimeToEpoch(FuzzNetTime.UtcNow.AddHours(hoursLeft)) };
		}

		static FlashSalePopup SaleScreens()
		{
			FlashSalePopup popup = Screen<FlashSalePopup>("FlashSale");
			popup.TimeLeft = Child<UILabel>(popup, "TimeLeft");
			// Lets PushSale messages open the FlashSale panel on first boot and before the
			// tutorial, while MainMenu is the active screen.
			MessageManager.Instance.MessageTypes.Add(new MessageManager.MessageTypePriority
			{
				typeName = "PushSale", panelName = "FlashSale", allowOnFirstBoot = true, allowBeforeTutorial = true, activeScreens = new List<string> { "MainMenu" }
			});
			return popup;
		}

		[Fact]
		public void PushSalesShowOnceAndAreKeptUntilSeen()
		{
			StartGame();
			FlashSalePopup popup = SaleScreens();
			PushSaleMgr sales = new GameObject("Sales").AddComponent<PushSaleMgr>();
			EngineHost.RunFrame();
			// The ended sale is ignored; the running one becomes active and is shown on the next
			// frame.
			BulletinManager.Instance.HandleBulletins(new FuzzNetClient.Bulletin.Core.Bulletin[] { Sale("old", -1), Sale("spring", 2) });
			Assert.Equal("spring", sales.activeSale.Identifier);
			EngineHost.RunFrame();
			Assert.True(popup.IsScreenActive);

			popup.HideMenu();
			MessageManager.Instance.ResetTriggerEvent();
			// The same sale arriving again does not show it a second time.
			sales.OnBulletin(Sale("spring", 2));
			EngineHost.RunFrame();
			Assert.False(popup.IsScreenActive);
			sales.MarkAsSeen();

			// A fresh manager does not show a sale already marked seen; once LastSeen holds
			// another identifier, a new manager shows spring again and marking it stores spring.
			Object.DestroyImmediate(sales.gameObject);
			sales = new GameObject("Sales").AddComponent<PushSaleMgr>();
			EngineHost.RunFrame();
			Assert.False(popup.IsScreenActive);
			MessageManager.Instance.ResetTriggerEvent();
			sales.OnBulletin(Sale("spring", 2));
			EngineHost.RunFrame();
			Assert.False(popup.IsScreenActive);
			User.Instance.SetSetting("PushSale LastSeen", "winter");
			sales = new GameObject("Sales").AddComponent<PushSaleMgr>();
			EngineHost.RunFrame();
			Assert.True(popup.IsScreenActive);
			sales.MarkAsSeen();
			string seen;
			Assert.True(User.Instance.GetSetting("PushSale LastSeen", out seen) && seen == "spring");
		}

		[Fact]
		public void FlashSaleShowsTheTimeLeftUntilTheSaleEnds()
		{
			StartGame();
			FlashSalePopup popup = SaleScreens();
			// 30.5 minutes left shows as 00:30:29 once a frame has passed, so the seconds are cut
			// down, not rounded; each frame writes the label again.
			MessageManager.Instance.CreateMessage("PushSale", Sale("flash", 1.0 / 60 * 30.5));
			EngineHost.RunFrame();
			Assert.Equal("00:30:29", popup.TimeLeft.text);
			popup.TimeLeft.text = "";
			EngineHost.RunFrame();
			Assert.Equal("00:30:29", popup.TimeLeft.text);
			// Setup with an ended sale closes the popup, and the label is no longer updated.
			popup.MessageSetup(new MessageManager.MessageData { messageData = Sale("flash", -0.1) });
			EngineHost.RunFrame();
			Assert.False(popup.IsScreenActive);
			popup.TimeLeft.text = "";
			EngineHost.RunFrame();
			Assert.Equal("", popup.TimeLeft.text);
		}

		[Fact]
		public void RedeemCodesAreTypedSentAndRemembered()
		{
			StartGame();
			RedeemCodePanel panel = Screen<RedeemCodePanel>("RedeemCodeEntry");
			UIInput input = Child<UIInput>(panel, "Input");
			UILabel label = Child<UILabel>(panel, "Code");
			UIButton submit = Child<UIButton>(panel, "Submit");
			SetField(panel, "p_Input", input);
			SetField(panel, "p_Label", label);
			SetField(panel, "p_Button", submit);
			Child<UIPanel>(UI.Instance, "WaitPanel").gameObject.SetActive(false);
			Child<UILabel>(UI.Instance, "ManagedLabel MainMenuBoards");
			EngineHost.RunFrame();

			panel.ShowMenu();
			// The input is upper-cased, stripped of everything but letters and digits and cut to
			// 12 characters, dropping the trailing 99; the label groups it in fours with hyphens
			// and the submit button is enabled.
			input.Type("ab-cd 12/34efgh99");
			panel.OnInput();
			Assert.Equal("ABCD1234EFGH", input.value);
			Assert.Equal("ABCD-1234-EFGH", label.text);
			Assert.True(submit.isEnabled);

			FuzzNetServer.Handle<RedeemRewardCode>(r => new RedeemRewardCodeResponse
			{
				RewardItems = new[] { new StoreItem { Name = "Gift", Rewards = new Package[] { new CoinPackage { Coins = 500 } } } }
			});
			panel.OnSubmit();
			// The wait panel shows while the request is out; the reward's 500 coins are then
			// granted and the main-menu boards label is updated.
			Assert.True(UI.Instance.GetPanel("WaitPanel").gameObject.activeSelf);
			EngineHost.RunFrames(2);
			int coins;
			User.Instance.GetSetting("Currency_Coins", out coins);
			Assert.Equal(500, coins);
			Assert.Equal("4", UI.Instance.GetLabel("ManagedLabel MainMenuBoards").text);
			Assert.Equal("兑换成功！", Message.Instance.m_Body.text);

			string Submit(string code)
			{
				panel.ShowMenu();
				input.Type(code);
				panel.OnSubmit();
				EngineHost.RunFrames(2);
				return Message.Instance.m_Body.text;
			}
			// The code just redeemed is refused as used even though the handler still succeeds;
			// each server error type then shows its own message.
			Assert.Equal("此兑换码已被使用。", Submit("ABCD1234EFGH"));
			FuzzNetServer.Handle<RedeemRewardCode>(r => { r.fuzznetError = new NoSuchRewardCode(); return null; });
			Assert.Equal("此兑换码不存在。", Submit("AAAA1111BBBB"));
			FuzzNetServer.Handle<RedeemRewardCode>(r => { r.fuzznetError = new DownForMaintenanceError(); return null; });
			Assert.Equal("暂时无法兑换，请稍后再试。", Submit("AAAA1111BBBB"));
			FuzzNetServer.Handle<RedeemRewardCode>(r => { r.fuzznetError = new FuzzNetError("odd"); return null; });
			Assert.Equal("兑换出错。", Submit("AAAA1111BBBB"));

			Message.Instance.m_Body.text = "";
			panel.ShowMenu();
			input.Type("CCCC2222DDDD");
			panel.OnSubmit();
			// Backing out while the request is in flight means no message is shown when the reply
			// comes.
			GameController.Instance.BackButtonFN();
			EngineHost.RunFrames(2);
			Assert.Equal("", Message.Instance.m_Body.text);
		}

		[Fact]
		public void PriceRewardLabelShowsEachKindOfPrice()
		{
			StartGame();
			PriceRewardLabel price = new GameObject("Price").AddComponent<PriceRewardLabel>();
			UISprite sprite = Child<UISprite>(price, "Icon");
			UILabel soft = Child<UILabel>(price, "Soft");
			UILabel iap = Child<UILabel>(price, "IAP");
			SetField(price, "m_Sprite", sprite);
			SetField(price, "m_SoftCurrencyCostLabel", soft);
			SetField(price, "m_IAPLabel", iap);

			// Coin and gem prices set the matching icon and text and hide the IAP label.
			price.Set("99", PriceRewardLabel.PriceRewardType.Coins);
			Assert.Equal(new object[] { "Icon_Graphic_Coin", "99", false }, new object[] { sprite.spriteName, soft.text, iap.gameObject.activeSelf });
			price.Set("5", PriceRewardLabel.PriceRewardType.Gems);
			Assert.Equal("Icon_Graphic_Gem", sprite.spriteName);

			// An in-app cost shows the IAP label in place of the soft price, a token cost uses the
			// Hugo token icon, and a package that is not a cost leaves HasReceivedCosts false.
			price.SetFromItem(new StoreItem { Costs = new Package[] { new InAppPurchaseCost { GooglePlay = "coinbag_1" } } });
			Assert.True(price.HasReceivedCosts && iap.gameObject.activeSelf && !soft.gameObject.activeSelf);
			Assert.Equal("购买", iap.text);
			price.SetFromItem(new StoreItem { Costs = new Package[] { new TokenPackage { Tokens = 3 } } });
			Assert.Equal(new[] { "Icon_Graphic_Token_Hugo", "3" }, new[] { sprite.spriteName, soft.text });
			price.SetFromItem(new StoreItem { Costs = new Package[] { new ObjectTagRewardPackage() } });
			Assert.False(price.HasReceivedCosts);
		}

		[Fact]
		public void CoinsContainerCountsUpAndOpensTheMiniShop()
		{
			StartGame();
			MiniShopPopup shop = Screen<MiniShopPopup>("MiniShop");
			User.Instance.SetSetting("Currency_Coins", 100);
			GameObject go = new GameObject("Coins");
			go.SetActive(false);
			CoinsContainer coins = go.AddComponent<CoinsContainer>();
			coins.m_coins = Child<UILabel>(coins, "Label");
			// Activating shows the stored 100 coins; an increment of 100 then counts up by 25 on
			// each half-second frame.
			go.SetActive(true);
			Assert.Equal("100", coins.m_coins.text);
			coins.IncrementCoinCount(100);
			List<string> shown = new List<string>();
			for (int i = 0; i < 3; i++)
			{
				EngineHost.RunFrame(0.5f);
				shown.Add(coins.m_coins.text);
			}
			Assert.Equal(new[] { "125", "150", "175" }, shown);
			User.Instance.SetSetting("Currency_Coins", 300);
			// UpdateValues leaves the label at 175 while the container is outside UI; once the
			// container is under UI it shows 300, even with its label moved to the root.
			UI.Instance.UpdateValues();
			Assert.Equal("175", coins.m_coins.text);
			coins.m_coins.transform.parent = null;
			go.transform.SetParent(UI.Instance.transform, false);
			UI.Instance.UpdateValues();
			Assert.Equal("300", coins.m_coins.text);
			// The add-coins callback opens the mini shop.
			coins.AddCoinsCallback();
			Assert.True(shop.IsScreenActive);
		}

		[Fact]
		public void UpdatePopupFetchesItsStringsAndOpensTheStore()
		{
			StartGame();
			UpdateAvailablePopup popup = Screen<UpdateAvailablePopup>("UpdateAvailable");
			UILabel[] labels = new UILabel[5];
			string[] fields = { "title", "content1", "content2", "content3", "content4" };
			for (int i = 0; i < 5; i++)
			{
				labels[i] = Child<UILabel>(popup, fields[i]);
				labels[i].text = "old";
				SetField(popup, fields[i], labels[i]);
			}
			Screen<RateMeScreen>("RateMe");
			FuzzNetServer.Handle<GetLocalisedStrings>(r => new GetLocalisedStringsResponse
			{
				StringNames = new[] { "UpdateAvailable_1", "UpdateAvailable_Title" }, Values = new[] { "New tracks!", r.LanguageCode + ": update" }
			});
			// Setup blanks the labels and sends the strings request; only after the reply is the
			// popup ready, with the language code zh in the title and content2 empty because no
			// string was returned for it.
			popup.MessageSetup(null);
			Assert.False(popup.ReadyToDisplayMessage());
			Assert.Equal("", labels[0].text);
			EngineHost.RunFrames(2);
			Assert.True(popup.ReadyToDisplayMessage());
			Assert.Equal(new[] { "zh: update", "New tracks!", "" }, new[] { labels[0].text, labels[1].text, labels[2].text });
			// The update button opens the store page, which the log of Application.OpenURL shows.
			popup.OnUpdateClicked();
			Assert.Contains(EngineHost.Logs, l => l.message == "Application.OpenURL: market://details?id=com.example.trollrace2");

			// If the strings request fails, the popup never becomes ready.
			FuzzNetServer.Handle<GetLocalisedStrings>(r => { r.fuzznetError = new FuzzNetError("down"); return null; });
			popup.MessageSetup(null);
			EngineHost.RunFrames(2);
			Assert.False(popup.ReadyToDisplayMessage());
		}
	}
}
