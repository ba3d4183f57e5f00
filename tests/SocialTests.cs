/*
 * Integration tests for the friends leaderboard page, sent and received gift boxes, the weekly
 * hunt and its page, username entry and the purchase-tutorial back blocker, each run after
 * StartGame. Each test builds in code the objects a screen needs and registers FuzzNetServer
 * handlers for the requests it expects. It then drives the screen through public methods or
 * SendMessage and advances frames with EngineHost so replies arrive. Finally it checks labels,
 * user settings and what the handlers recorded. A request sent before its handler is registered
 * fails, which the tests use to reach the error paths.
 */
using System.Collections.Generic;
using FuzzNetClient;
using FuzzNetClient.HugoTrollRace2.FriendInteraction;
using FuzzNetClient.HugoTrollRace2.Gifting;
using FuzzNetClient.HugoTrollRace2.LeaderboardOverride;
using FuzzNetClient.Leaderboards.Standard;
using FuzzNetClient.Bulletin.Core;
using FuzzNetClient.NonSocialNetwork.SignIn;
using ServerUser = FuzzNetClient.Serviceside.User;
using FuzzNetClient.Store.Core;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The social pages and the weekly hunt, in the started game.
	public class SocialTests : EngineTest
	{
		static LeaderboardEntry Entry(string id, long score, bool me = false)
		{
			// Display names are the upper-cased identifier, which is why the rows read ME and ANN.
			return new LeaderboardEntry { User = new ServerUser { Identifier = id, DisplayName = id.ToUpper() }, Score = score, IsMe = me };
		}

		static void AnswerFriends()
		{
			// The local player is listed first, with the higher score, and is the entry flagged
			// IsMe.
			FuzzNetServer.Handle<GetFriendsLeaderboard>(r => new GetFriendsLeaderboardResponse { Entries = new[] { Entry("me", 1200, true), Entry("ann", 900) } });
		}

		[Fact]
		public void FriendsPageListsFriendsToPokeAndCollectFrom()
		{
			StartGame();
			GameObject pageObject = new GameObject("FriendsPage");
			// The page and the row template are built inactive so their components are wired
			// before Unity first wakes them.
			pageObject.SetActive(false);
			pageObject.transform.SetParent(UI.Instance.transform, false);
			pageObject.AddComponent<UIPanel>();
			FriendsPage page = Wire(pageObject.AddComponent<FriendsPage>());
			GameObject template = new GameObject("Row");
			template.SetActive(false);
			Wire(template.AddComponent<RunCountLeaderboardTile>());
			page.m_ListTemplate = EngineHost.MakePrefab(template);

			// Without a connection ShowMenu only shows NeedConnection; once connected, the
			// leaderboard request fails because no handler is registered yet, and the refresh
			// error is shown.
			page.ShowMenu();
			Assert.Equal("NeedConnection", Message.Instance.m_Body.text);
			page.SendMessage("OnConnected");
			EngineHost.RunFrames(2);
			Assert.Equal("Error_LeaderboardRefreshing", Message.Instance.m_Body.text);

			AnswerFriends();
			// Only ann has a run counter, so the player's own row shows 0 runs.
			FuzzNetServer.Handle<GetFriendRaceCounts>(r => new GetFriendRaceCountsResponse { FriendCounters = new[] { new FriendRunCounter { User = new ServerUser { Identifier = "ann" }, Count = 3 } } });
			List<string> sent = new List<string>();
			FuzzNetServer.Handle<PokeFriend>(r => { sent.Add("poke " + r.FriendIdentifier); return new EmptyResponse(); });
			page.SendMessage("OnConnected");
			EngineHost.RunFrames(4);
			RunCountLeaderboardTile me = page.m_FFGrid.transform.Find("LBEntry_0").GetComponent<RunCountLeaderboardTile>();
			RunCountLeaderboardTile ann = page.m_FFGrid.transform.Find("LBEntry_1").GetComponent<RunCountLeaderboardTile>();
			Assert.Equal(new[] { "1", "ME", "0", "2", "ANN", "3" }, new[] { me.m_RankLabel.text, me.m_NameLabel.text, me.m_RunCountLabel.text, ann.m_RankLabel.text, ann.m_NameLabel.text, ann.m_RunCountLabel.text });
			// The player's own row offers neither poke nor collect.
			Assert.False(me.m_PokeButton.gameObject.activeSelf || me.m_CollectButton.gameObject.activeSelf);
			Assert.False(page.m_LoadingIndicator.activeSelf);

			// Poking hides the button and stores a positive LastPoke-ann time, which the test
			// reads back.
			ann.m_PokeButton.SendMessage("OnClick");
			Assert.False(ann.m_PokeButton.gameObject.activeSelf);
			long poked;
			Assert.True(User.Instance.GetSetting("LastPoke-ann", out poked) && poked > 0);
			// A collect the server fails gives nothing; the next one gives the coins.
			int coins;
			ann.m_CollectButton.SendMessage("OnClick");
			EngineHost.RunFrames(2);
			User.Instance.GetSetting("Currency_Coins", out coins);
			Assert.Equal(0, coins);
			Assert.Equal("3", ann.m_RunCountLabel.text);
			// Once collect succeeds, ann's three runs give 250 coins, the counter drops to 0 and
			// the button hides; sent ends up holding one poke and one collect, in that order.
			FuzzNetServer.Handle<CollectFriendRaceCount>(r => { sent.Add("collect " + r.Identifiers[0]); return new EmptyResponse(); });
			ann.m_CollectButton.SendMessage("OnClick");
			EngineHost.RunFrames(2);
			User.Instance.GetSetting("Currency_Coins", out coins);
			Assert.Equal(250, coins);
			Assert.Equal("0", ann.m_RunCountLabel.text);
			Assert.False(ann.m_CollectButton.gameObject.activeSelf);
			Assert.Equal(new[] { "poke ann", "collect ann" }, sent);
		}

		/// <summary>
		/// Builds what the gift-box cutscene needs: a box with GiftBox and OpenEffect children on
		/// the hugo controller, a CutsceneManager with main and sub cameras, and the main camera
		/// registered with UI. It also builds the give screen with a friend row template of a
		/// button and a Name label, and the gift box page with a stage transform and a scale
		/// animation from Linear(1f, 1f).
		/// </summary>
		static GiftBoxPage GiftScreens(HugoController hugo)
		{
			GameObject box = new GameObject("CutsceneMysteryBox");
			new GameObject("GiftBox").transform.SetParent(box.transform, false);
			Child<ParticleSystem>(box.transform, "OpenEffect");
			hugo.m_CutsceneMysteryBox = box;
			CutsceneManager cutscenes = new GameObject("Cutscenes").AddComponent<CutsceneManager>();
			cutscenes.m_CutsceneCameraGameObject = new GameObject("CutsceneCamera");
			cutscenes.m_CutsceneCamera = cutscenes.m_CutsceneCameraGameObject.AddComponent<Camera>();
			cutscenes.m_SubCutsceneCameraGameObject = new GameObject("SubCamera");
			cutscenes.m_SubCutsceneCamera = cutscenes.m_SubCutsceneCameraGameObject.AddComponent<Camera>();
			UI.Instance.m_MainCameraGO = CameraController.Instance.mainCamera.gameObject;
			GiftBoxGive give = Wire(Screen<GiftBoxGive>("GiftBoxGive"));
			GameObject row = new GameObject("Row", typeof(UIButton));
			Child<UILabel>(row.transform, "Name");
			give.m_FriendTemplate = EngineHost.MakePrefab(row);
			GiftBoxPage page = Wire(Screen<GiftBoxPage>("GiftBoxInternal"));
			page.CharacterHackTransform = new GameObject("Stage").transform;
			page.mysteryBoxScaleAnimation = Linear(1f, 1f);
			return page;
		}

		[Fact]
		public void GiftBoxesAreOpenedAndSentToFriendsOrReceived()
		{
			StartGame();
			HugoController hugo = HugoController.Instance;
			GiftBoxPage page = GiftScreens(hugo);
			AnswerFriends();
			List<string> sent = new List<string>();
			FuzzNetServer.Handle<SendGift>(r => { sent.Add(r.GiftType + " " + r.Quantity + " " + r.TargetIdentifier); return new EmptyResponse(); });
			EngineHost.RunFrame();

			hugo.GiftBoxesCollected = 3;
			page.ShowMenu();
			// Showing the page curves the world and hides the main camera; opening a box uses one
			// up at once.
			Assert.True(CameraController.Instance.CurveWorld && !UI.Instance.m_MainCameraGO.activeSelf);
			page.OpenPressed();
			Assert.Equal(2, hugo.GiftBoxesCollected);
			// Forty frames of 0.05 s let the opening play for two seconds; the gift button is a
			// private field, so it is read by reflection.
			EngineHost.RunFrames(40, 0.05f);
			GameObject giftButton = (GameObject)typeof(GiftBoxPage).GetField("m_GiftButton", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(page);
			Assert.True(giftButton.activeSelf);
			page.GiftPressed();
			EngineHost.RunFrames(2);
			GiftBoxGive give = GiftBoxGive.Instance;
			// Friend rows are named Friend_ plus the identifier and labelled with the display
			// name.
			UIButton annRow = give.m_FriendTable.transform.Find("Friend_ann").GetComponent<UIButton>();
			Assert.Equal("ANN", annRow.GetComponentInChildren<UILabel>().text);
			annRow.SendMessage("OnClick");
			EngineHost.RunFrames(2);
			// Exactly one SendGift went out, a gem box of 3 to 5 for ann; the page then stays open
			// and no exception was logged.
			Assert.Matches("^MysteryBox_Gem [3-5] ann$", Assert.Single(sent));
			Assert.Equal("GiftSentMessage", Message.Instance.m_Body.text);
			Assert.True(page.IsScreenActive);
			Assert.DoesNotContain(EngineHost.Logs, l => l.type == LogType.Exception);

			// Back takes the count from 2 to 1; the last box is then opened and skipped, which
			// closes the page, turns the main camera back on and uncurves the world.
			page.SendMessage("BackButton");
			Assert.Equal(1, hugo.GiftBoxesCollected);
			page.OpenPressed();
			page.SkipPressed();
			Assert.Equal(0, hugo.GiftBoxesCollected);
			Assert.False(page.IsScreenActive);
			Assert.True(UI.Instance.m_MainCameraGO.activeSelf && !CameraController.Instance.CurveWorld);
		}

		[Fact]
		public void ReceivedGiftsFollowOneAnotherHoweverEachEndsAndEachIsShownOnce()
		{
			StartGame();
			HugoController hugo = HugoController.Instance;
			GiftBoxPage page = GiftScreens(hugo);
			List<string> read = new List<string>();
			FuzzNetServer.Handle<MarkBulletinsAsRead>(r => { read.Add(r.Identifiers[0]); return new EmptyResponse(); });
			// Gifts received from friends once the game is online, one after the other, with boxes of the player's own waiting.
			hugo.GiftBoxesCollected = 2;
			// g1 to g3 carry 4, 1 and 2 gems and g4 has a hat type; with Ping answered, the 400
			// frames let the game connect, fetch the bulletins and show the first gift.
			FuzzNetServer.Handle<GetBulletins>(r => new GetBulletinsResponse { Bulletins = new Bulletin[] { Gift("g1", 4), Gift("g2", 1), Gift("g3", 2), Gift("g4", 1, "MysteryBox_Hat") } });
			FuzzNetServer.Handle<FuzzNetClient.Serviceside.Ping>(r => new EmptyResponse());
			EngineHost.RunFrames(400);
			// Back leaves the first unopened, and the next follows.
			EngineHost.PressKey(KeyCode.Escape);
			EngineHost.RunFrame();
			// Fetched again, as when the connection comes back: the gifts already queued or shown are not queued again.
			BulletinManager.Instance.RequestBulletins();
			EngineHost.RunFrames(2);
			// Escape skipped g1, so the page opens g2 and then g3: gems add 1 and then 2, for
			// totals of 1 and 3, and each continue moves on to the next gift.
			foreach (int total in new[] { 1, 3 })
			{
				Assert.True(page.IsScreenActive);
				page.OpenPressed();
				int gems;
				User.Instance.GetSetting("Currency_Gems", out gems);
				Assert.Equal(total, gems);
				page.RewardContinuePressed();
			}
			// A gift of a type this game does not know closes the page and stays unread.
			page.OpenPressed();
			EngineHost.RunFrames(2);
			// Only the opened gifts are marked read, in order; g1 and the hat gift are not, and
			// the player's own two boxes are left untouched.
			Assert.Equal(new[] { "g2", "g3" }, read);
			Assert.Equal(2, hugo.GiftBoxesCollected);
			Assert.False(page.IsScreenActive);
		}

		static GiftBulletin Gift(string id, int gems, string type = "MysteryBox_Gem")
		{
			return new GiftBulletin { Identifier = id, GiftType = type, Quantity = gems, Sender = new ServerUser { DisplayName = "Ann" } };
		}

		static WeeklyHuntManager Hunt(int daysAgo)
		{
			// Builds a weekly hunt starting daysAgo days before today in UTC, plus the HUD token
			// label, the end-flow screen and two store fronts. Item 30, Scoop, costs the
			// doublecoins in-app purchase and rewards item 31 from the Gear front, a jacket tagged
			// Hugo. The object stays inactive until the private start date, three weeks of data
			// and a grand prize of 4 tokens are set.
			HUDEndlessPage hud = UI.Instance.GetHUDEndlessPage;
			hud.m_tokenHUDRef = new GameObject("Tokens");
			hud.m_tokenHUDRef.transform.SetParent(hud.transform, false);
			Child<UILabel>(hud, "ManagedLabel Tokens");
			Screen<CelebrityScoopEndFlow>("CelebrityScoopEndFlow");
			StoreItem jacket = new StoreItem { ItemId = 31, Name = "Jacket_1", Rewards = new Package[] { new ObjectTagRewardPackage { Tag = "Hugo" } } };
			StoreItem scoop = new StoreItem
			{
				ItemId = 30, Name = "Scoop", Costs = new Package[] { new InAppPurchaseCost { GooglePlay = "doublecoins" } },
				Rewards = new Package[] { new ItemReferenceReward { ItemId = 31, StoreRef = "Gear" } }
			};
			StoreFront[] fronts = { new StoreFront { Name = "Outfits", Items = new[] { scoop } }, new StoreFront { Name = "Gear", Items = new[] { jacket } } };
			StoreManager.Instance.StoreFronts = fronts;
			InAppPurchaseRewardManager.Instance.Prepare(fronts);

			GameObject go = new GameObject("WeeklyHunt");
			go.SetActive(false);
			WeeklyHuntManager hunt = go.AddComponent<WeeklyHuntManager>();
			SetField(hunt, "HuntStartDateChina", new DateTimeProperty(System.DateTime.UtcNow.Date.AddDays(-daysAgo)));
			hunt.m_huntData = new[]
			{
				new WeeklyHuntData { m_Id = "MysteryBox_Coin", m_tokenQuantity = 2, m_rewardQuantity = 100, m_atlasSprite = "coin" },
				new WeeklyHuntData { m_Id = "Gem", m_tokenQuantity = 2, m_rewardQuantity = 5, m_atlasSprite = "gem" },
				new WeeklyHuntData { m_Id = "MysteryBox_Board", m_tokenQuantity = 3, m_rewardQuantity = 1, m_atlasSprite = "board" }
			};
			hunt.WeeklyHuntGrandPrizeTokenQuantity = 4;
			hunt.CelebrityScoopRewardProductName = "Scoop";
			go.SetActive(true);
			return hunt;
		}

		[Fact]
		public void WeeklyHuntCountsTokensTowardsEachWeek()
		{
			StartGame();
			User.Instance.SetSetting("HuntCount2", 7);
			// Eight days in puts the hunt in week 2, whose data asks for 2 tokens and pays 5 gems.
			WeeklyHuntManager hunt = Hunt(8);
			EngineHost.RunFrame();
			UILabel counter = UI.Instance.GetLabel("ManagedLabel Tokens");
			Assert.Equal(2, hunt.GetCurrentWeek());
			Assert.Equal("0 / 2", counter.text);

			// A third token past the target of 2 is not counted; GetCounter takes the zero-based
			// week, so index 1 is week 2.
			hunt.TokenCollected();
			hunt.TokenCollected();
			hunt.TokenCollected();
			Assert.Equal("2 / 2", counter.text);
			Assert.Equal(2, hunt.GetCounter(1));
			Assert.True(hunt.WaitingToAwardPrize);
			hunt.CollectPrize();
			int gems;
			User.Instance.GetSetting("Currency_Gems", out gems);
			Assert.Equal(5, gems);
			Assert.False(hunt.WaitingToAwardPrize);
			// Week 2 still has time left, shown in days; the finished week 1 gives an empty
			// string.
			Assert.EndsWith("天", hunt.GetTimeLeftAsString(2));
			Assert.Equal("", hunt.GetTimeLeftAsString(1));

			Assert.True(hunt.CanUpsellReward());
			// Equipping the reward buys the scoop and the jacket it refers to and puts the jacket
			// in Hugo's Gear slot, after which it is no longer upsold.
			hunt.EquipReward(hunt.RewardProduct);
			Assert.True(User.Instance.CheckPurchase(30) && User.Instance.CheckPurchase(31));
			string outfit;
			Assert.True(User.Instance.GetSetting("Outfit_Hugo_Gear", out outfit) && outfit == "Jacket_1");
			Assert.False(hunt.CanUpsellReward());
			Assert.False(hunt.WaitingToAwardOverallPrize);
			// A reward whose referenced item is gone is still bought; one with no rewards is not upsold; no reward product awaits nothing.
			StoreItem gone = new StoreItem { ItemId = 32, Name = "Gone", Rewards = new Package[] { new ItemReferenceReward { ItemId = 99, StoreRef = "Gear" } } };
			hunt.EquipReward(gone);
			Assert.True(User.Instance.CheckPurchase(32));
			// The private _rewardProduct is set directly to try a product with null rewards and
			// then no product at all; with the name matching no item, a HuntOverall of 4, the
			// grand-prize count, still leaves no overall prize waiting.
			SetField(hunt, "_rewardProduct", new StoreItem { ItemId = 33, Name = "Empty", Rewards = null });
			Assert.False(hunt.CanUpsellReward());
			hunt.CelebrityScoopRewardProductName = "Missing";
			SetField(hunt, "_rewardProduct", null);
			User.Instance.SetSetting("HuntOverall", 4);
			Assert.False(hunt.WaitingToAwardOverallPrize);
		}

		static WeeklyHuntPage HuntPage()
		{
			// Builds the inactive hunt page under UI, with an inactive tile template made into a
			// prefab and set through the private m_TileTemplate, and one wired price label.
			GameObject tile = new GameObject("Tile");
			tile.SetActive(false);
			Wire(tile.AddComponent<WeeklyHuntTile>());
			GameObject go = new GameObject("WeeklyHunt");
			go.SetActive(false);
			go.transform.SetParent(UI.Instance.transform, false);
			go.AddComponent<UIPanel>();
			WeeklyHuntPage page = go.AddComponent<WeeklyHuntPage>();
			SetField(page, "m_TileTemplate", EngineHost.MakePrefab(tile));
			page.m_price = new[] { Child<PriceRewardLabel>(page, "Price") };
			Wire(page.m_price[0]);
			return Wire(page);
		}

		[Fact]
		public void WeeklyHuntPageShowsTheWeeksAndSellsTheGrandPrize()
		{
			StartGame();
			WeeklyHuntManager hunt = Hunt(8);
			EngineHost.RunFrame();
			// One token goes to week 2 before the page opens.
			hunt.TokenCollected();
			WeeklyHuntPage page = HuntPage();
			page.gameObject.SetActive(true);
			EngineHost.RunFrame();
			WeeklyHuntTile[] tiles = page.GetComponentsInChildren<WeeklyHuntTile>();
			Assert.Equal(new[] { "Week_1", "Week_2", "Week_3" }, System.Array.ConvertAll(tiles, t => t.name));
			// Past week 1 shows neither tick nor time, the current week shows progress and days
			// left, and the future week shows only its token quantity.
			Assert.False(tiles[0].m_Tick.activeSelf || tiles[0].TimeLabel.gameObject.activeSelf);
			Assert.Equal(new[] { "1/2", "3" }, new[] { tiles[1].m_ProgressLabel.text, tiles[2].m_ProgressLabel.text });
			Assert.True(tiles[1].TimeLabel.gameObject.activeSelf);
			Assert.EndsWith("天", tiles[1].TimeLabel.text);
			Assert.True(page.huntInProgress.activeSelf && !page.outiftAvailable.activeSelf);
			Assert.Equal("1/4", page.m_overallProgressText.text);

			// The first purchase is declined because no payment was accepted; after
			// AcceptNextPayment the scoop is bought and the page swaps the in-progress view for
			// the outfit.
			page.PurchaseProduct();
			EngineHost.RunFrames(2);
			Assert.False(User.Instance.CheckPurchase(30));
			MySDKCaller.Billing.Instance.AcceptNextPayment();
			page.PurchaseProduct();
			EngineHost.RunFrames(2);
			Assert.True(User.Instance.CheckPurchase(30));
			Assert.True(page.outiftAvailable.activeSelf && !page.huntInProgress.activeSelf);

			// Reaching the 4-token grand prize leaves the outfit view showing.
			User.Instance.SetSetting("HuntOverall", 4);
			page.SetupMenu();
			Assert.True(page.outiftAvailable.activeSelf);
		}

		[Fact]
		public void UsernameEntryChecksSendsAndSavesTheName()
		{
			StartGame();
			UsernameEntryPage page = Wire(Screen<UsernameEntryPage>("EnterNameInternal"));
			// The input and its name label are private fields, fetched by reflection and joined so
			// that Type fills the label.
			UIInput input = (UIInput)typeof(UsernameEntryPage).GetField("m_InputText", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(page);
			input.label = (UILabel)typeof(UsernameEntryPage).GetField("m_NameLabel", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(page);
			List<bool> results = new List<bool>();
			// Each attempt reopens the page with results.Add as its callback, types the name,
			// presses enter, runs two frames for the reply and returns the message shown.
			string Enter(string name)
			{
				page.ShowMenu(results.Add);
				input.Type(name);
				page.EnterPressed();
				EngineHost.RunFrames(2);
				return Message.Instance.m_Body.text;
			}

			Assert.Equal("BannedWordMessage", Enter("Stupid Sam"));
			FuzzNetServer.Handle<ConnectNonSocial>(r => { r.fuzznetError = new UserNameAlreadyExists(); return null; });
			// A taken name keeps the page open for another try; another server error shows the
			// connectivity message, and closing that message closes the page.
			Assert.Equal("UsernameAlreadyTaken", Enter("Sam"));
			Assert.True(page.IsScreenActive);
			FuzzNetServer.Handle<ConnectNonSocial>(r => { r.fuzznetError = new FuzzNetError("down"); return null; });
			Assert.Equal("Error_Connectivity", Enter("Sam"));
			Message.Instance.OnClosePressed();
			Assert.False(page.IsScreenActive);
			string savedName = null;
			FuzzNetServer.Handle<ConnectNonSocial>(r => { savedName = r.Username; return new EmptyResponse(); });
			// The ! and ? are dropped, both in the page's Username and in the name sent to the
			// server; in all, the callback received false and then true.
			Enter("Bob!? 1_");
			Assert.Equal("Bob 1_", page.Username);
			Assert.Equal("Bob 1_", savedName);
			Assert.Equal(new[] { false, true }, results);
			Assert.False(page.IsScreenActive);
		}

		[Fact]
		public void PurchaseTutorialBackBlockerTurnsTheBackButtonOff()
		{
			GameController game = StartGame();
			GameObject blocker = new GameObject("Blocker");
			// While the blocker's object is active the back button is off; deactivating it turns
			// the button back on.
			blocker.AddComponent<PurchaseTutorialBackBlocker>();
			Assert.False(game.BackButtonEnabled);
			blocker.SetActive(false);
			Assert.True(game.BackButtonEnabled);
		}
	}
}
