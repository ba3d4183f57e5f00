/*
 * Starts the game scene and checks the services it sets up through the state they leave behind.
 * The message queue must choose and open panels by priority and timing rules. Badge paths must
 * mark and clear a menu button, and mystery box prizes must be rolled and written into the user's
 * settings. Metrics must land in the analytics tracker's hit list, and advert requests must answer
 * through callbacks, with flags sent by the server stored as settings. Panel and Type build the
 * hidden panels and message types that the message manager pairs by name.
 */
using System.Collections.Generic;
using System.Linq;
using BrivaRo.Adverts;
using FuzzNetClient.AdPriority;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The services the game controller holds together: messages, badges, mystery boxes, analytics and adverts.
	public class GameServicesTests : EngineTest
	{
		/// <summary>
		/// Created inactive under the given parent, so the panel counts as shown only once
		/// something activates it.
		/// </summary>
		static UIPanel Panel(string name, Transform parent)
		{
			UIPanel panel = new GameObject(name).AddComponent<UIPanel>();
			panel.transform.parent = parent;
			panel.gameObject.SetActive(false);
			return panel;
		}

		/// <summary>
		/// A message type whose panel shares its name, allowed on first boot and active only on the
		/// main menu; blackout, runs and delay feed displayBlackout, firstShownRuns and showDelay,
		/// all zero unless given.
		/// </summary>
		static MessageManager.MessageTypePriority Type(string name, float blackout = 0f, float runs = 0f, float delay = 0f)
		{
			return new MessageManager.MessageTypePriority { typeName = name, panelName = name, allowOnFirstBoot = true, displayBlackout = blackout, firstShownRuns = runs, showDelay = delay, activeScreens = new List<string> { "MainMenu" } };
		}

		[Fact]
		public void MessageManagerShowsQueuedMessagesByPriority()
		{
			GameController game = StartGame();
			User.Instance.SetSetting("PurchaseTutorialComplete", true);
			MessageManager messages = MessageManager.Instance;
			foreach (string name in new[] { "Sale", "Promo", "Veteran", "Later" })
				Panel(name, UI.Instance.transform);
			// The first listed type is the interstitial; marking it removeIfNotReady lets the
			// interstitial message queued below drop out instead of holding the queue.
			MessageManager.MessageTypePriority interstitial = messages.MessageTypes[0];
			interstitial.removeIfNotReady = true;
			// Appended after the existing types in this order; Sale has a blackout of 24, Veteran
			// needs 2 runs first, Later waits a delay of 1.
			messages.MessageTypes.AddRange(new[] { Type("Sale", 24f), Type("Promo"), Type("Veteran", 0f, 2f), Type("Later", 0f, 0f, 1f) });
			List<string> displayed = new List<string>();
			messages.OnMessageDisplayed += m => displayed.Add(m.messageTypeName);

			// With the interstitial, Promo, Sale and Veteran queued in that order, Sale is shown:
			// the choice follows position in MessageTypes, where Sale comes before Promo, and
			// Veteran is held back by its run count.
			InterstitialBuletinPanel.CreateMessage();
			foreach (string name in new[] { "Promo", "Sale", "Veteran" })
				messages.CreateMessage(name);
			EngineHost.RunFrame();
			Assert.Equal("Sale", messages.GetActiveMessage().panelName);
			Assert.True(UI.Instance.GetPanel("Sale").gameObject.activeSelf);
			Assert.DoesNotContain(EngineHost.Logs, l => l.type == LogType.Exception);

			// Closing Sale's panel leaves no active message; after the trigger reset, a fresh Sale
			// request is passed over and the still queued Promo shows.
			UI.Instance.DisplayPanel("Sale", false);
			EngineHost.RunFrame();
			Assert.Null(messages.GetActiveMessage());
			messages.ResetTriggerEvent();
			messages.CreateMessage("Sale");
			EngineHost.RunFrame();
			Assert.Equal("Promo", messages.GetActiveMessage().panelName);

			UI.Instance.DisplayPanel("Promo", false);
			messages.ResetTriggerEvent();
			// Later becomes the active message at once, but its panel stays hidden until 70 more
			// frames have passed.
			messages.CreateMessage("Later");
			EngineHost.RunFrame();
			Assert.Equal("Later", messages.GetActiveMessage().panelName);
			Assert.False(UI.Instance.GetPanel("Later").gameObject.activeSelf);
			EngineHost.RunFrames(70);
			Assert.True(UI.Instance.GetPanel("Later").gameObject.activeSelf);
			// Only messages actually opened reach the event, so Veteran is absent.
			Assert.Equal(new[] { "Sale", "Promo", "Later" }, displayed);

			UI.Instance.DisplayPanel("Later", false);
			game.tutorialComplete = true;
			game.StartCoroutine(game.FinishInitialisingTrack());
			EngineHost.RunFrames(10);
			// Two runs started and exited meet Veteran's two-run requirement, and it is the active
			// message one frame after the last exit.
			for (int run = 0; run < 2; run++)
			{
				game.GameIntro();
				game.StartEndless();
				game.ExitGame(null);
			}
			EngineHost.RunFrame();
			Assert.Equal("Veteran", messages.GetActiveMessage().panelName);
		}

		[Fact]
		public void MessageHoursCountFromTheFirstPlayOnADeviceAheadOfUtc()
		{
			// TZ is moved to a zone ahead of UTC and the time zone cache cleared so local
			// conversions use it; the finally block restores both for later tests.
			string zone = System.Environment.GetEnvironmentVariable("TZ");
			System.Environment.SetEnvironmentVariable("TZ", "Asia/Shanghai");
			System.TimeZoneInfo.ClearCachedData();
			try
			{
				StartGame();
				User.Instance.SetSetting("PurchaseTutorialComplete", true);
				// First play is recorded 20 hours ago, so Daily's 24-hour wait is not yet met
				// while Soon's 12-hour wait is.
				User.Instance.SetSetting("FirstPlayedDate", FuzzNetTime.DateTimeToEpoch(System.DateTime.UtcNow.AddHours(-20), false));
				MessageManager messages = MessageManager.Instance;
				foreach (string name in new[] { "Daily", "Soon" })
				{
					Panel(name, UI.Instance.transform);
					messages.MessageTypes.Add(Type(name));
					messages.CreateMessage(name);
				}
				// Indices 1 and 2 are Daily and Soon, after the type already at index 0.
				messages.MessageTypes[1].firstShownHours = 24f;
				messages.MessageTypes[2].firstShownHours = 12f;
				EngineHost.RunFrame();
				Assert.Equal("Soon", messages.GetActiveMessage().panelName);
			}
			finally
			{
				System.Environment.SetEnvironmentVariable("TZ", zone);
				System.TimeZoneInfo.ClearCachedData();
			}
		}

		[Fact]
		public void BadgesFollowTheirPathsAndClearOnClick()
		{
			StartGame();
			UIPanel menu = UI.Instance.GetPanel("MainMenu");
			GameObject button = new GameObject("Leaderboards");
			button.transform.parent = menu.transform;
			button.AddComponent<UIWidget>();
			// The scale tween is assigned to the badge, so its enabled flag shows whether the
			// badge is animating.
			BadgeComponent badge = button.AddComponent<BadgeComponent>();
			badge.m_scaleComponent = button.AddComponent<TweenScale>();
			// The same path is added twice, yet the count shown later is one.
			BadgeManager.Instance.AddPath("MainMenu", "Leaderboards", BadgeManager.EBadgeType.BasicBadge).FinalizePath();
			BadgeManager.Instance.AddPath("MainMenu", "Leaderboards", BadgeManager.EBadgeType.BasicBadge).FinalizePath();

			UI.Instance.DisplayPanel("MainMenu", true);
			EngineHost.RunFrames(2);
			Assert.True(badge.HasBadge());
			Assert.Equal(1, badge.BadgeCount);
			// The count is shown by a label the test never added to the button.
			Assert.Equal("1", button.GetComponentInChildren<UILabel>().text);
			Assert.True(badge.m_scaleComponent.enabled);

			// A click clears the count and disables the scale tween.
			badge.OnClick();
			EngineHost.RunFrames(2);
			Assert.Equal(0, badge.BadgeCount);
			Assert.False(badge.HasBadge());
			Assert.False(badge.m_scaleComponent.enabled);
		}

		[Fact]
		public void MysteryBoxesAwardPrizesIntoTheSettings()
		{
			StartGame();
			MysteryBoxManager boxes = MysteryBoxManager.Instance;
			// Checks the default box's first prize probability before rolling; seed 3 fixes the
			// random sequence so the twenty rolls repeat from run to run.
			Assert.Equal(0.75f, boxes.mysteryBoxPrizes.m_rarities[0].prizes[0].probability);
			Random.seed = 3;
			for (int i = 0; i < 20; i++)
			{
				MysteryBoxPrizeDistribution.MysteryBoxPrize prize = boxes.GenerateRandomPrize();
				// Each award lies within its prize's range and adds exactly that amount to coins
				// for a coin prize, otherwise to gems.
				Assert.InRange(prize.quantityAwarded, prize.quantityMin, prize.quantityMax);
				int before, after;
				string setting = prize.m_Id == "MysteryBox_Coin" ? "Currency_Coins" : "Currency_Gems";
				User.Instance.GetSetting(setting, out before);
				boxes.RewardPlayerForPrize(prize);
				User.Instance.GetSetting(setting, out after);
				Assert.Equal(before + prize.quantityAwarded, after);
			}

			// Token rewards are capped: with 8 held, an award of 5 leaves 10, not 13.
			User.Instance.SetSetting("Tokens_Hugo", 8);
			boxes.RewardPlayerForPrize(new MysteryBoxPrizeDistribution.MysteryBoxPrize { m_Id = "MysteryBox_Token", quantityAwarded = 5 });
			int tokens;
			User.Instance.GetSetting("Tokens_Hugo", out tokens);
			Assert.Equal(10, tokens);
			// A token for a character that has them all is rolled again from the same box.
			boxes.superMysteryBox.m_rarities[0].prizes.Insert(0, new MysteryBoxPrizeDistribution.MysteryBoxPrize { m_Id = "MysteryBox_Token", probability = 0.5f, quantityMin = 1, quantityMax = 1 });
			// With a 0.5-probability token placed first in the super box's first rarity, every one
			// of ten rolls must still end as the jackpot.
			for (int i = 0; i < 10; i++)
				Assert.Equal("MysteryBox_Jackpot", boxes.GenerateRandomPrize(MysteryBoxManager.EMysteryBoxType.Super).m_Id);

			int gems, afterVideo;
			User.Instance.GetSetting("Currency_Gems", out gems);
			// The first daily video pays 2 gems and opens the message whose title is checked
			// below.
			boxes.RewardDailyVideoAd();
			User.Instance.GetSetting("Currency_Gems", out afterVideo);
			Assert.Equal(gems + 2, afterVideo);
			Assert.Equal("恭喜！", Message.Instance.m_Title.text);
			// Later videos that day open a Mini box, whose prize the player gets.
			string[] prizeSettings = { "Currency_Coins", "Currency_Gems", "Boost_Skateboard", "Boost_BoostStart" };
			// Totals the four settings a Mini box prize can raise, so any single prize shows up as
			// a rise in the sum.
			System.Func<int> owned = () => prizeSettings.Sum(setting => { int value; User.Instance.GetSetting(setting, out value); return value; });
			int ownedBefore = owned();
			boxes.RewardDailyVideoAd();
			Assert.True(MysteryBoxRewardsPage.Instance.IsScreenActive);
			Assert.True(owned() > ownedBefore);
			// A mystery box reward can still be displayed after this.
			Assert.True(boxes.CanDisplayMysteryBoxReward());
		}

		[Fact]
		public void MetricsReachTheAnalyticsTracker()
		{
			StartGame();
			GoogleAnalyticsV3 tracker = Object.FindObjectsOfType<GoogleAnalyticsV3>()[0];
			Assert.True(tracker.SessionActive);
			Assert.Equal("UA-00000000-1", tracker.androidTrackingCode);
			// Hits logged during start-up are cleared so indices 0 to 2 refer only to the calls
			// below.
			tracker.Hits.Clear();

			MetricsManager.LogEvent("RunStarted");
			// Starting a timed event adds no hit; ending it adds one timing hit that carries the
			// parameter as name and label.
			MetricsManager.LogEvent("Shop", true);
			MetricsManager.EndTimedEvent("Shop", new Dictionary<string, string> { { "Tab", "Coins" } });
			// A store purchase becomes a Purchase_IAP event with the product as its action and a
			// value of 1, not the price.
			MetricsManager.LogStorePurchase("coinbag_1", "CNY", 6.0);
			Assert.Equal("RunStarted", ((EventHitBuilder)tracker.Hits[0]).Category);
			TimingHitBuilder timing = (TimingHitBuilder)tracker.Hits[1];
			Assert.Equal(new[] { "Shop", "Tab", "Coins" }, new[] { timing.Category, timing.Name, timing.Label });
			EventHitBuilder purchase = (EventHitBuilder)tracker.Hits[2];
			Assert.Equal(new object[] { "Purchase_IAP", "coinbag_1", 1L }, new object[] { purchase.Category, purchase.Action, purchase.Value });

			Dictionary<string, string> many = new Dictionary<string, string>();
			// Eleven parameters, and separately one 256-character value, must each log one error
			// that mentions parameters, two errors in all.
			for (int i = 0; i < 11; i++)
				many["p" + i] = "v";
			MetricsManager.LogEventWithParameters("TooMany", many);
			MetricsManager.LogEventWithParameters("Long", new Dictionary<string, string> { { "p", new string('x', 256) } });
			Assert.Equal(2, EngineHost.Logs.FindAll(l => l.type == LogType.Error && l.message.Contains("parameter")).Count);

			// Pausing the application ends the tracker's session and resuming starts it again.
			EngineHost.SetApplicationPaused(true);
			Assert.False(tracker.SessionActive);
			EngineHost.SetApplicationPaused(false);
			Assert.True(tracker.SessionActive);
		}

		[Fact]
		public void AdvertsAnswerThroughTheAdManagerAndTakeServerFlags()
		{
			// Registered before StartGame so the sector list and flags arrive during start-up.
			FuzzNetClient.FuzzNetServer.Handle<AdPriority>(r => new AdPriorityResponse
			{
				ServerFlags = new[] { "REDUCED_ANALYTICS_IDX=2" },
				Sectors = new[]
				{
					new AdPriority.AdSectorMetaData { sectorName = "GeneralInterstitial", additionalMisc = "IGNORE_FIRST_REQUEST", isVideo = true },
					new AdPriority.AdSectorMetaData { sectorName = "SaveMe", isVideo = true }
				}
			});
			StartGame();
			HugoAdverts adverts = HugoAdverts.Instance;
			int index;
			bool reduced;
			// The flag REDUCED_ANALYTICS_IDX=2 is stored as ReducedAnalyticsIdx 2, while
			// ReducedAnalytics stays false.
			Assert.True(User.Instance.GetSetting("ReducedAnalyticsIdx", out index) && index == 2);
			Assert.True(User.Instance.GetSetting("ReducedAnalytics", out reduced) && !reduced);
			Assert.NotNull(adverts.GetSector(HugoAdverts.AdSector.SAVE_ME));

			List<AdvertDisplayResult> results = new List<AdvertDisplayResult>();
			// The first interstitial, whose sector is marked IGNORE_FIRST_REQUEST, and the SaveMe
			// request both answer NotReady.
			adverts.DisplayAdvert(HugoAdverts.AdSector.INTERSTITIAL, results.Add);
			adverts.DisplayAdvert(HugoAdverts.AdSector.SAVE_ME, results.Add);
			// The second interstitial reaches the ad manager, which has no ad ready to show: the music plays on.
			adverts.DisplayAdvert(HugoAdverts.AdSector.INTERSTITIAL, results.Add);
			Assert.False(adverts.isTakeoverAdActive);
			Assert.False(MusicBehaviour.Instance.IsPaused);
			// A HugoAdverts that was never started answers Failed instead of NotReady.
			new GameObject("Unstarted").AddComponent<HugoAdverts>().DisplayAdvert(HugoAdverts.AdSector.SAVE_ME, results.Add);
			Assert.Equal(new[] { AdvertDisplayResult.NotReady, AdvertDisplayResult.NotReady, AdvertDisplayResult.NotReady, AdvertDisplayResult.Failed }, results);
			// A sector that is not in the server's list still has a name.
			Assert.Equal("SkateboardOffer", adverts.GetSectorName(HugoAdverts.AdSector.SKATEBOARD_OFFER));

			FFAchievementManager achievements = FFAchievementManager.Instance;
			// The best-score leaderboard maps to its fixed identifier.
			Assert.Equal("leaderboard_best", achievements.GetLeaderboardId(FuzzNetClient.HugoTrollRace2.Leaderboard.LeaderboardType.BestScore));
		}
	}
}
