/*
 * Loads the landing and game scenes that Scenes.Register sets up and checks the game controller's
 * life cycle. It covers the low-memory warning and the hand-off to the game scene, offline
 * start-up to the main menu, the order of states through a run, and screen and back-button
 * handling. It also covers pausing, server settings and the saving of user settings. Server
 * replies are registered before StartGame so they are answered during start-up, and Counter and
 * FriendPath build the friend data and the badge path a friend's count should mark.
 */
using System.Collections;
using System.Collections.Generic;
using FuzzNetClient.HugoTrollRace2.LeaderboardOverride;
using FuzzNetClient.HugoTrollRace2.MysteryBox;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The game controller and the start, through the scenes the start builds.
	public class GameTests : EngineTest
	{
		[Fact]
		public void LandingSceneWarnsLowMemoryDevicesThenLoadsTheGame()
		{
			Scenes.Register();
			// A 512 MB device must get the low-end popup and raise the check count to one.
			SystemInfo.systemMemorySize = 512;
			EngineHost.LoadScene(0);
			EngineHost.RunFrames(2);
			LandingSceneController landing = Object.FindObjectsOfType<LandingSceneController>()[0];
			Assert.True(landing.transform.Find("LowEndDevicePopup").gameObject.activeSelf);
			Assert.Equal(1, PlayerPrefs.GetInt("LE_DEVICE_CHECK_COUNT"));
			Assert.True(MySDKCaller.Billing.Instance.Initialized);

			landing.OnPotatoDevicePopupDismissed();
			// Ten frames of 0.1 s after the dismissal are enough for the landing controller to be
			// gone and the game controller to exist.
			EngineHost.RunFrames(10, 0.1f);
			Assert.True(landing == null);
			Assert.NotNull(GameController.Instance);

			// With the check count at 3, no landing controller is left two frames after the scene
			// loads.
			PlayerPrefs.SetInt("LE_DEVICE_CHECK_COUNT", 3);
			EngineHost.LoadScene(0);
			EngineHost.RunFrames(2);
			Assert.Empty(Object.FindObjectsOfType<LandingSceneController>());
		}

		[Fact]
		public void GameStartsOfflineAndReachesTheMainMenu()
		{
			List<float> progress = new List<float>();
			Scenes.Register();
			EngineHost.LoadScene(1);
			// Records each new loading progress value over sixty frames; progress must move in
			// exactly three steps, 0, a third, then 1.
			for (int i = 0; i < 60; i++)
			{
				EngineHost.RunFrame();
				if (progress.Count == 0 || progress[progress.Count - 1] != LoadingScreen.Instance.Progress)
					progress.Add(LoadingScreen.Instance.Progress);
			}
			GameController game = GameController.Instance;
			Assert.Equal(GameController.State.MainMenu, game.state);
			Assert.Equal(new[] { 0f, 1f / 3f, 1f }, progress);
			Assert.Equal("MainMenu", UIScreen.TopScreen.ScreenName);

			int boards;
			bool day1;
			// Settings a fresh offline player starts with: four skateboards and a valid day-one
			// incentive.
			Assert.True(User.Instance.GetSetting("Boost_Skateboard", out boards) && boards == 4);
			Assert.True(User.Instance.GetSetting("Day1IncentiveValid", out day1) && day1);
			Assert.False(game.HasInternet);
			Assert.False(game.tutorialComplete);
			Assert.Equal(3, StoreManager.Instance.StoreFronts.Length);
			Assert.True(InAppPurchaseManager.Instance.Platform.preparationIsComplete);
			Assert.Equal("zh_CN", LocalisationManager.Instance.CurrentLanguage);
			Assert.Equal(4, MysteryBoxManager.Instance.mysteryBoxLite.m_rarities[0].prizes.Count);
			Assert.NotNull(game.endlessController);
			Assert.Equal(SleepTimeout.SystemSetting, UnityEngine.Screen.sleepTimeout);
		}

		[Fact]
		public void GameStatesRunFromTheIntroThroughARunToTheResults()
		{
			GameController game = StartGame();
			List<string> events = new List<string>();
			game.OnWillExitState += (a, b) => events.Add("exit " + a);
			game.OnDidBeginState += (a, b) => events.Add("begin " + b);
			bool ready = false;
			// The optional callback runs when the track is ready, within ten frames, and the
			// runner waits at (0, 0, -40).
			game.StartCoroutine(game.FinishInitialisingTrack(() => ready = true));
			EngineHost.RunFrames(10);
			Assert.True(ready);
			Assert.Equal(GameController.State.MainMenu, game.state);
			Assert.Equal(new Vector3(0f, 0f, -40f), HugoController.Instance.transform.position);

			game.GameIntro();
			// The intro switches to the follow-cutscene camera and keeps the screen awake; showing
			// the result restores the system sleep setting.
			Assert.Equal("FollowCutscene", CameraController.Instance.CurrentBehaviour);
			Assert.Equal(SleepTimeout.NeverSleep, UnityEngine.Screen.sleepTimeout);
			game.StartEndless();
			Assert.Equal(HugoController.eState.Running, HugoController.Instance.HugoState);
			game.tutorialComplete = true;
			EngineHost.RunFrames(30);
			// Distance since the tutorial is checked after thirty frames with the tutorial flag
			// set.
			Assert.True(game.stats.endlessDistanceSinceTutorial > 0f);
			// Death writes the distance since the tutorial into the user's settings.
			game.Death();
			float saved;
			User.Instance.GetSetting("EndlessDistanceSinceTutorial", out saved);
			Assert.Equal(game.stats.endlessDistanceSinceTutorial, saved);
			game.Result();
			Assert.Equal(SleepTimeout.SystemSetting, UnityEngine.Screen.sleepTimeout);
			// SaveMeResume goes from Result back to Endless.
			game.SaveMeResume();
			Assert.Equal(GameController.State.Endless, game.state);

			bool exited = false;
			game.BackButtonFN = () => { };
			// ExitGame runs its callback and puts back the exit-application handler in place of
			// the test's back button.
			game.ExitGame(() => exited = true);
			Assert.True(exited && game.BackButtonFN == (GameController.backButtonDelegate)UI.Instance.ExitApplicationCallback);
			Assert.Equal(0f, HugoController.Instance.Distance);
			// RestartGame adds no state event before the check, so the list ends with the return
			// to MainMenu.
			game.RestartGame(null);
			Assert.Equal(new[] { "exit MainMenu", "begin Intro", "exit Intro", "begin Endless", "exit Endless", "begin Death", "exit Death", "begin Result",
				"exit Result", "begin Endless", "exit Endless", "begin MainMenu" }, events);

			// Resetting the tutorial clears its flag and its distance while the track keeps a
			// current node.
			game.ResetTutorial();
			Assert.False(game.tutorialComplete);
			Assert.Equal(0f, game.stats.endlessDistanceSinceTutorial);
			Assert.NotNull(game.endlessController.currentNode);
		}

		[Fact]
		public void TheRunsPageTakesTheMainMenusPlaceUntilTheGameComesBackToIt()
		{
			GameController game = StartRun();
			// During a run the HUD page is the top screen and the main menu panel is hidden;
			// exiting restores the menu and the exit-application back button.
			Assert.Equal("HUDEndlessPage", UIScreen.TopScreen.ScreenName);
			Assert.False(UI.Instance.GetPanel("MainMenu").gameObject.activeSelf);
			game.ExitGame(null);
			Assert.Equal("MainMenu", UIScreen.TopScreen.ScreenName);
			Assert.False(UI.Instance.GetHUDEndlessPage.IsScreenActive);
			Assert.True(game.BackButtonFN == (GameController.backButtonDelegate)UI.Instance.ExitApplicationCallback);
		}

		[Fact]
		public void PausingInARunStopsTimeAndShowsThePauseMenuOnResume()
		{
			GameController game = StartRun();
			// Pausing stops time; resuming shows the pause menu with time still stopped until
			// Escape closes it, which restores time and leaves no back handler.
			EngineHost.SetApplicationPaused(true);
			Assert.Equal(0f, Time.timeScale);
			EngineHost.SetApplicationPaused(false);
			Assert.True(PauseMenu.Instance.IsScreenActive);
			Assert.Equal(0f, Time.timeScale);
			EngineHost.PressKey(KeyCode.Escape);
			EngineHost.RunFrame();
			Assert.False(PauseMenu.Instance.IsScreenActive);
			Assert.Equal(1f, Time.timeScale);
			Assert.Null(game.BackButtonFN);

			// Lets one resume pass without the pause menu, so time keeps running.
			game.SkipPauseOnNextResume(true);
			EngineHost.SetApplicationPaused(true);
			EngineHost.SetApplicationPaused(false);
			Assert.Equal(1f, Time.timeScale);

			int presses = 0;
			// The first Escape calls the handler; after the back button is disabled the second
			// press is ignored, leaving one press.
			game.BackButtonFN = () => presses++;
			EngineHost.PressKey(KeyCode.Escape);
			EngineHost.RunFrame();
			game.BackButtonEnabled = false;
			EngineHost.PressKey(KeyCode.Escape);
			EngineHost.RunFrame();
			Assert.Equal(1, presses);
		}

		[Fact]
		public void ServerSettingsForTheRewardBoxMessagesAndFriendsRaceCountsOnceOnline()
		{
			// The box reply replaces the lite box's prizes with a single gem prize and sets the
			// maximum reward views to 5.
			FuzzNetClient.FuzzNetServer.Handle<MysteryBoxRequest>(r => new MysteryBoxResponse
			{
				IsEnabled = true, MaxAdViews = 5,
				PrizeList = new[] { new MysteryBoxPrizeData { prizeName = "MysteryBox_Gem", probability = 1, quantityMin = 2, quantityMax = 4 } }
			});
			FuzzNetClient.FuzzNetServer.Handle<GetFriendRaceCounts>(r => new GetFriendRaceCountsResponse
			{
				FriendCounters = new[] { Counter("ann", 50), Counter("bob", 49), Counter("cat", 70) }
			});
			FuzzNetClient.FuzzNetServer.Handle<FuzzNetClient.HugoTrollRace2.Config.GetGlobalConfig>(r => new FuzzNetClient.HugoTrollRace2.Config.GetGlobalConfigResponse
			{
				MessageManagementData = new Dictionary<string, object> { { "MaxPopupsPerScreen", 2 } }
			});
			FuzzNetClient.FuzzNetServer.Handle<FuzzNetClient.Serviceside.Ping>(r => new FuzzNetClient.EmptyResponse());
			GameController game = StartGame();
			MysteryBoxManager boxes = MysteryBoxManager.Instance;
			// Server values are already applied when StartGame returns.
			Assert.Equal("MysteryBox_Gem", Assert.Single(boxes.mysteryBoxLite.m_rarities[0].prizes).m_Id);
			Assert.Equal(5, boxes.RewardBoxMax);

			// With the ping answered, the game is online two frames later.
			EngineHost.RunFrames(2);
			Assert.True(game.HasInternet);
			// Returning to the main menu applies the global config's limit of two popups per
			// screen.
			game.MainMenu(true);
			Assert.Equal(2, MessageManager.Instance.m_MaxTriggersPerScreen);
			BadgeManager badges = BadgeManager.Instance;
			// The friends at 50 and 70 runs get a badge path, the one at 49 does not.
			foreach (var friend in new[] { "ann", "cat" })
				Assert.True(badges.HasMatchingPath(FriendPath(friend)));
			Assert.False(badges.HasMatchingPath(FriendPath("bob")));
		}

		/// <summary>
		/// A friend's run counter, with the given identifier and count.
		/// </summary>
		static FriendRunCounter Counter(string id, int count)
		{
			return new FriendRunCounter { User = new FuzzNetClient.Serviceside.User { Identifier = id }, Count = count };
		}

		static BadgeManager.BadgePath FriendPath(string friend)
		{
			// The path down to a friend's collect button, built without FinalizePath so it is only
			// compared by HasMatchingPath.
			return BadgeManager.Instance.AddPath("MainMenu", "Leaderboards", BadgeManager.EBadgeType.BasicBadge).AddPath("InnerSocialMenu", "FriendsButton").AddPath("Friends", "Collect_" + friend);
		}

		[Fact]
		public void UserOwnsItemsAndHoldsChangesBackDuringARun()
		{
			GameController game = StartRun();
			User user = User.Instance;
			// During a run a changed setting is held back from PlayerPrefs; it is written after
			// Death and one more frame.
			user.SetSetting("Currency_Coins", 77);
			Assert.DoesNotContain("Currency_Coins", PlayerPrefs.GetString("UserSettings"));
			game.Death();
			EngineHost.RunFrame();
			Assert.Contains("\"Currency_Coins\":77", PlayerPrefs.GetString("UserSettings"));

			// Purchase records item 20 as owned, saved as a JSON string nested in the settings;
			// the classic skateboard is owned from the start and the first magnet is not.
			Assert.False(user.CheckPurchase(20));
			user.Purchase(20);
			Assert.True(user.CheckPurchase(20));
			Assert.True(user.CheckPurchase("Skateboard_Classic"));
			Assert.False(user.CheckPurchase("Magnet_1"));
			Assert.Contains("\"OwnedItems\":\"{\\\"Items\\\":[20]}\"", PlayerPrefs.GetString("UserSettings"));
			// BestScore reads the stored setting.
			user.SetSetting("BestScore", 1200);
			Assert.Equal(1200, user.BestScore);
		}
	}
}
