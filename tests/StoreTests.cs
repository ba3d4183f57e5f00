/*
 * Tests the store code through the engine test harness. It covers token purchases, the store-data
 * cache, the StoreItem extension helpers that read character and device-tier tags, and two in-app
 * purchase platforms. The cache reads from shipped files, from PlayerPrefs or from a FuzzNetServer
 * handler. Fetch runs the asynchronous cache call for three frames and returns whatever its
 * callback delivered. Within a test, later steps depend on the PlayerPrefs keys
 * "CachedStoreData_Version" and "CachedStoreData_GetStoreFrontsResponse" left by earlier ones.
 */
using System.Collections.Generic;
using FuzzNetClient;
using FuzzNetClient.HugoTrollRace2.StoreItems;
using FuzzNetClient.Store.Core;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StoreTests : EngineTest
	{
		static StoreFront Front(string name, params StoreItem[] items)
		{
			return new StoreFront { Name = name, Items = items };
		}

		static GetStoreFrontsResponse Fetch(BasicFuzzNetter client)
		{
			// Stays null if the cache callback has not fired within the three frames run below, so
			// callers dereferencing the result fail loudly instead of silently passing.
			GetStoreFrontsResponse result = null;
			StoreDataCacheManager.GetCachedStoreData(client, r => result = r);
			// The cache call may answer on a later frame, so frames are pumped before the captured
			// result is read.
			EngineHost.RunFrames(3);
			return result;
		}

		[Fact]
		public void ATokenPriceIsTakenFromTheCurrentCharactersTokens()
		{
			StartGame();
			User.Instance.SetSetting("Tokens_Hugo", 5);
			StoreItem cap = new StoreItem { ItemId = 40, Name = "Cap", Costs = new Package[] { new TokenPackage { Tokens = 3 } } };
			// Five tokens minus the cap's cost of three should leave two under the same
			// "Tokens_Hugo" key, and the item id 40 should be recorded as purchased.
			Assert.True(StoreManager.Instance.Purchase(cap, null));
			int tokens;
			User.Instance.GetSetting("Tokens_Hugo", out tokens);
			Assert.Equal(2, tokens);
			Assert.True(User.Instance.CheckPurchase(40));
		}

		[Fact]
		public void CachedStoreDataComesFromTheShippedFilesWithoutAClient()
		{
			// A null client means no server is asked, so the data comes from the shipped files and
			// version 1 is written to PlayerPrefs.
			GetStoreFrontsResponse shipped = Fetch(null);
			Assert.Equal(new[] { "Coins", "PowerUps", "Skateboard" }, System.Array.ConvertAll(shipped.StoreFronts, s => s.Name));
			InAppPurchaseCost cost = (InAppPurchaseCost)shipped.StoreFronts[0].Items[0].Costs[0];
			Assert.Equal("coinbag_1", cost.GooglePlay);
			Assert.Equal(5000, ((CoinPackage)shipped.StoreFronts[0].Items[0].Rewards[0]).Coins);
			Assert.Equal(1, PlayerPrefs.GetInt("CachedStoreData_Version"));

			// A newer cache is kept over the shipped files.
			PlayerPrefs.SetInt("CachedStoreData_Version", 4);
			// Version 4 is above the shipped version 1, so this single "Gear" front replaces the
			// three shipped fronts on the next fetch.
			PlayerPrefs.SetString("CachedStoreData_GetStoreFrontsResponse", new GetStoreFrontsResponse { StoreFronts = new[] { Front("Gear") } }.Serialise());
			Assert.Equal("Gear", Assert.Single(Fetch(null).StoreFronts).Name);
		}

		[Fact]
		public void CachedStoreDataDownloadsOnlyANewerAcceptableRevision()
		{
			BasicFuzzNetter client = new BasicFuzzNetter();
			// No handlers are registered yet, so the first fetch still yields the three shipped
			// fronts.
			Assert.Equal(3, Fetch(client).StoreFronts.Length);

			int critical = 1;
			// The lambda captures the local critical, so changing critical below changes what the
			// version request answers without re-registering the handler.
			FuzzNetServer.Handle<GetStoreDataVersion>(r => new GetStoreDataVersionResponse { RevisionNumber = 7, CriticalVersion = critical });
			FuzzNetServer.Handle<GetStoreFronts>(r => new GetStoreFrontsResponse { StoreFronts = new[] { Front("Sale", new StoreItem { ItemId = 5, Name = "Hat_01" }) } });
			critical = 2;
			// With critical version 2 the revision 7 is refused: the shipped data stays and the
			// stored version remains 1.
			Assert.Equal(3, Fetch(client).StoreFronts.Length);
			Assert.Equal(1, PlayerPrefs.GetInt("CachedStoreData_Version"));

			critical = 1;
			// With critical version 1 the revision 7 is accepted, downloaded and stored, and a
			// later fetch with no client reads that stored copy.
			GetStoreFrontsResponse fetched = Fetch(client);
			Assert.Equal("Hat_01", fetched.StoreFronts[0].Items[0].Name);
			Assert.Equal(7, PlayerPrefs.GetInt("CachedStoreData_Version"));
			Assert.Equal("Sale", Fetch(null).StoreFronts[0].Name);

			// The fronts request now fails with an error and no response.
			FuzzNetServer.Handle<GetStoreFronts>(r => { r.fuzznetError = new FuzzNetError("busy"); return null; });
			// Lowering the stored version to 6 makes revision 7 newer again, so a download is
			// tried; its failure must leave the cached "Sale" data in place.
			PlayerPrefs.SetInt("CachedStoreData_Version", 6);
			Assert.Equal("Sale", Fetch(client).StoreFronts[0].Name);
		}

		static StoreItem Tagged(int id, string name, params Package[] rewards)
		{
			return new StoreItem { ItemId = id, Name = name, Rewards = rewards };
		}

		[Fact]
		public void StoreItemExtensionsReadCharactersFromTagsAndReferences()
		{
			// Three characters, with Rat disabled, and Hugolina already holding the MaxTokens
			// value of 10.
			CharacterManager characters = new GameObject("Characters").AddComponent<CharacterManager>();
			characters.CharacterNames = new[] { "Hugo", "Hugolina", "Rat" };
			characters.CharacterEnabled = new[] { true, true, false };
			characters.MaxTokens = 10;
			MakeUser().SetSetting("Tokens_Hugolina", 10);
			StoreItem outfit = Tagged(1, "Outfit_1", new ObjectTagRewardPackage { Tag = "Hugolina" }, new ObjectTagRewardPackage { Tag = "Rat" });
			StoreItem bundle = Tagged(2, "Bundle_1", new ItemReferenceReward { ItemId = 1 }, new ObjectTagRewardPackage { Tag = "Hugo" }, new ObjectTagRewardPackage { Tag = "Hugolina" });
			new GameObject("Store").AddComponent<StoreManager>().StoreFronts = new[] { Front("Gear", outfit, bundle) };

			Assert.True(outfit.CheckCharacter("Rat"));
			Assert.False(outfit.CheckCharacter("Hugo"));
			Assert.True(new StoreItem().CheckCharacter("Hugo"));
			// The referenced item 1 contributes its tags first (Hugolina, Rat), then the bundle's
			// own Hugo tag; the repeated Hugolina tag does not appear twice.
			Assert.Equal(new[] { (eAvatar)1, (eAvatar)2, eAvatar.Hugo }, bundle.GetCharacters());
			Assert.True(bundle.HasKnownCharacters());
			// "Low" is not among CharacterNames, so an item tagged only with it has no known
			// characters.
			Assert.False(Tagged(3, "Magnet_1", new ObjectTagRewardPackage { Tag = "Low" }).HasKnownCharacters());

			Assert.Equal((eAvatar)1, outfit.GetRandomCharacter(true));
			// An item whose only tag is the disabled Rat gives no character when the flag is
			// false.
			Assert.Null(Tagged(4, "Cap_1", new ObjectTagRewardPackage { Tag = "Rat" }).GetRandomCharacter(false));
			Assert.Equal((eAvatar)1, bundle.GetRandomCharacter(false));
			Assert.Equal(eAvatar.Hugo, Tagged(5, "Hat_1", new ObjectTagRewardPackage { Tag = "Hugo" }).GetRandomCharacter(true));
		}

		[Fact]
		public void StoreItemExtensionsFilterByDeviceTier()
		{
			PerformanceDetector detector = new GameObject("Performance").AddComponent<PerformanceDetector>();
			StoreItem low = Tagged(1, "Trail_1", new ObjectTagRewardPackage { Tag = "Low" });
			StoreItem medium = Tagged(2, "Trail_2", new ObjectTagRewardPackage { Tag = "Medium" });
			StoreItem high = Tagged(3, "Trail_3", new ObjectTagRewardPackage { Tag = "Other" }, new ObjectTagRewardPackage { Tag = "High" });
			// Re-reads all four items after each tier change; the last item has no tags at all.
			bool[] Check() { return new[] { low.CheckPerformance(), medium.CheckPerformance(), high.CheckPerformance(), new StoreItem().CheckPerformance() }; }

			detector.performanceLevel = PerformanceDetector.PerformanceLevel.LOW;
			// Results are in the order low, medium, high, untagged; the untagged item passes at
			// every level.
			Assert.Equal(new[] { false, true, false, true }, Check());
			detector.performanceLevel = PerformanceDetector.PerformanceLevel.MEDIUM;
			Assert.Equal(new[] { true, false, false, true }, Check());
			detector.performanceLevel = PerformanceDetector.PerformanceLevel.HIGH;
			Assert.Equal(new[] { true, true, true, true }, Check());
		}

		[Fact]
		public void StoreItemExtensionsNameSpritesTexturesAndTexts()
		{
			new GameObject("Characters").AddComponent<CharacterManager>().CharacterNames = new[] { "Hugo" };
			// A numbered generic item maps to a shared graphic, while an item with an in-app
			// purchase cost keeps its own name.
			Assert.Equal("Icon_Graphic_Magnet", new StoreItem { Name = "Magnet_3" }.GetSpriteName());
			Assert.Equal("Icon_Hat_01", new StoreItem { Name = "Hat_01", Costs = new Package[] { new InAppPurchaseCost() } }.GetSpriteName());
			Assert.Equal("Icon_Graphic_DoubleCoins", new StoreItem { Name = "DoubleCoins" }.GetSpriteName());
			Assert.Equal("Icon_coins_stack", new StoreItem { Name = "IAP_FreeChinaCoins" }.GetSpriteName());
			Assert.Equal("Icon_Hat_01", new StoreItem { Name = "Hat_01" }.GetGenericItemSpriteName());
			// With CharacterManager naming "Hugo" at index 0, clothing thumbnails are looked up
			// under that character's folder, whereas skateboards use the shared Thumbnails folder.
			Assert.Equal("Characters/Hugo/Thumbnails/Hat_01", new StoreItem { Name = "Hat_01" }.GetClothingItemTexturePath(0));
			Assert.Equal("Thumbnails/Skateboard_Red", new StoreItem { Name = "Skateboard_Red" }.GetClothingItemTexturePath(0));
			Assert.Equal("Hat", new StoreItem { Name = "Hat_01" }.GetLocaleId());
			Assert.Equal("Skateboard_Red", StoreItemExtensions.GetLocalisedId("Skateboard_Red"));
		}

		[Fact]
		public void ClothingStoreFrontsAndIOSProductIds()
		{
			Assert.True(Front("Headgear").IsClothing());
			// The lowercase name "gear" is expected not to count as clothing.
			Assert.False(Front("gear").IsClothing());
			IOSInAppPurchasePlatform ios = new GameObject("IOS").AddComponent<IOSInAppPurchasePlatform>();
			// Only the iOS id is compared; a match on the GooglePlay id alone is rejected.
			Assert.True(ios.MatchesProductId("coins", new InAppPurchaseCost { iOS = "coins", GooglePlay = "other" }));
			Assert.False(ios.MatchesProductId("other", new InAppPurchaseCost { iOS = "coins", GooglePlay = "other" }));
		}

		[Fact]
		public void WelsaNoPricesFromTheBillingFileAndUnpaidPurchasesFail()
		{
			// The billing singleton's operator is set before the platform exists.
			MySDKCaller.Billing.Instance.Operator = "Evaluation";
			new GameObject("Localisation").AddComponent<LocalisationManager>();
			WelsaNoInAppPurchasePlatform platform = new GameObject("WelsaNo").AddComponent<WelsaNoInAppPurchasePlatform>();
			List<string> events = new List<string>();
			platform.OnPreparationComplete += () => events.Add("ready");
			platform.OnPurchaseFailure += () => events.Add("failed");
			platform.OnPurchaseSuccess += (id, currency, price, receipt, signature) => events.Add("paid " + id + " " + currency);
			InAppPurchaseCost coins = new InAppPurchaseCost { GooglePlay = "coinbag_1" };

			// Preparation is not finished synchronously; it completes after one engine frame.
			platform.Prepare(new StoreFront[0]);
			Assert.False(platform.preparationIsComplete);
			EngineHost.RunFrame();
			Assert.True(platform.preparationIsComplete);
			// Prices come from the billing file by GooglePlay id, and an unknown id falls back to
			// the text "Buy".
			Assert.Equal("6", platform.GetCostOfItem(coins));
			Assert.Equal("Buy", platform.GetCostOfItem(new InAppPurchaseCost { GooglePlay = "unknown" }));
			string asked = null;
			platform.GetCostOfItem(new InAppPurchaseCost { GooglePlay = "doublecoins" }, price => asked = price);
			Assert.Equal("12", asked);

			// This first purchase runs without AcceptNextPayment and so is expected to fail; only
			// the second one, after acceptance, is paid.
			platform.PerformPurchase(coins);
			EngineHost.RunFrames(2);
			MySDKCaller.Billing.Instance.AcceptNextPayment();
			platform.PerformPurchase(coins);
			EngineHost.RunFrames(2);
			// The success event reports the GooglePlay id and the currency "zh_CN".
			Assert.Equal(new[] { "ready", "failed", "paid coinbag_1 zh_CN" }, events);
		}
	}
}
