// The start plays Unity's part: the game's two scenes, built in code as their scene files hold them, with the
// inspector fields set. Scene 0 is the landing scene, scene 1 the game.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Scene 0 is the landing scene and scene 1 the game; Register must run before
/// EngineHost.LoadScene(0), as Program does.
/// </summary>
public static class Scenes
{
	public static void Register()
	{
		EngineHost.RegisterScene(0, BuildLanding);
		EngineHost.RegisterScene(1, BuildGame);
	}

	// Sets an inspector field, private ones too, as the scene file would.
	public static void Set(object target, string field, object value)
	{
		// GetField searches only the target's runtime type and the public fields it inherits, so a
		// private field must be declared on that exact class; for an unknown name GetField returns
		// null and SetValue throws NullReferenceException.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	/// <summary>
	/// SetParent with false keeps the new object at its local origin under the parent; AddComponent
	/// runs Awake at once unless the parent is inactive, so fields the caller sets afterwards are
	/// not seen by Awake.
	/// </summary>
	static T Add<T>(string name, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent, false);
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Deactivated before any component is added, so components added later wait for
	/// SetActive(true) to Awake; that lets the builders set their fields first.
	/// </summary>
	static GameObject Inactive(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		if (parent != null)
			go.transform.SetParent(parent, false);
		return go;
	}

	public static void BuildLanding()
	{
		GameObject landing = Inactive("LandingScene");
		LandingSceneController controller = landing.AddComponent<LandingSceneController>();
		Set(controller, "m_ScreenTexture", Add<UITexture>("Splash", landing.transform));
		Set(controller, "m_WorldScreen", new Texture2D(4, 4));
		Set(controller, "m_ChinaScreen", new Texture2D(4, 4));
		Set(controller, "m_MaxPopupDisplayCount", 3);
		Set(controller, "m_MinimumRamRequired", 1024);
		Set(controller, "m_PotatoPopup", Inactive("LowEndDevicePopup", landing.transform));
		// Activated last so LandingSceneController wakes with every field set; the popup stays
		// hidden because its own active flag is still false.
		landing.SetActive(true);
	}

	// A screen of UI: its object holds the screen and its panel of the same name.
	static T Screen<T>(UI ui, string name) where T : UIScreen
	{
		T screen = Add<T>(name, ui.transform);
		// The panel is an inactive child named like its screen, while the screen object itself
		// stays active.
		Add<UIPanel>(name, screen.transform).gameObject.SetActive(false);
		return screen;
	}

	// A track piece: an alignment spline through the points and two lanes beside it, joined to its input and output.
	public static TrackRefBase TrackPiece(string name, params Vector3[] points)
	{
		TrackRefBase piece = TrackRefBase.Create<TrackRefBase>(name);
		piece.gameObject.SetActive(false);
		// Every piece has one input and one output: the alignment spline's first and last control
		// points, plus those of each lane.
		TrackRefSpline align = Spline(piece.alignmentSplineGroup, 0f, points);
		piece.inputs[0].alignmentSplineCP = align.GetFirstControlPoint();
		piece.outputs[0].alignmentSplineCP = align.GetLastControlPoint();
		// Lanes lie 1.5 either side of the alignment, left first, so laneCPs index 0 is the left
		// lane and index 1 the right on both ends.
		foreach (float x in new[] { -1.5f, 1.5f })
		{
			TrackRefSpline lane = Spline(piece.laneSplineGroup, x, points);
			piece.inputs[0].laneCPs.Add(lane.GetFirstControlPoint());
			piece.outputs[0].laneCPs.Add(lane.GetLastControlPoint());
		}
		piece.NameSplines();
		piece.UpdateConnectionPointPositions();
		return (TrackRefBase)EngineHost.MakePrefab(piece.gameObject).GetComponent<TrackRefBase>();
	}

	// A spline through the points, moved x to their right.
	static TrackRefSpline Spline(Transform parent, float x, Vector3[] points)
	{
		TrackRefSpline spline = TrackRefSpline.Create();
		spline.transform.parent = parent;
		for (int i = 0; i < points.Length; i++)
		{
			// The direction along the path at each point is its neighbours' difference, clamped at
			// the ends. For a first point (0,0,0) followed by (0,0,10), along is (0,0,10),
			// Cross(up, along) is (1,0,0), and x = 1.5 moves it to (1.5,0,0), to the right when
			// facing +z. A single point gives a zero vector, so no offset.
			Vector3 along = points[Mathf.Min(i + 1, points.Length - 1)] - points[Mathf.Max(i - 1, 0)];
			spline.Add(points[i] + Vector3.Cross(Vector3.up, along).normalized * x);
		}
		return spline;
	}

	static MysteryBoxPrizeDistribution Prizes(params MysteryBoxPrizeDistribution.MysteryBoxPrize[] prizes)
	{
		MysteryBoxPrizeDistribution table = new MysteryBoxPrizeDistribution();
		// One rarity named "Common" with probability 1 holds all the prizes; their own
		// probabilities, such as 3 and 1 for coins and gems, are kept as given.
		table.m_rarities.Add(new MysteryBoxPrizeDistribution.Rarities { m_Id = "Common", probability = 1f, prizes = new List<MysteryBoxPrizeDistribution.MysteryBoxPrize>(prizes) });
		return table;
	}

	static MysteryBoxPrizeDistribution.MysteryBoxPrize Prize(string id, float probability, int min, int max)
	{
		// The model comes from Resources at "MysteryBox/" plus the id; a missing asset leaves it
		// null, and an asset that is not a GameObject makes the cast throw.
		return new MysteryBoxPrizeDistribution.MysteryBoxPrize { m_Id = id, probability = probability, quantityMin = min, quantityMax = max, m_rewardModel = (GameObject)Resources.Load("MysteryBox/" + id) };
	}

	public static void BuildGame()
	{
		// The player's settings and the services the game controller starts with.
		Add<User>("User");
		CharacterManager characters = Add<CharacterManager>("Characters");
		characters.CharacterNames = new[] { "Hugo", "Hugolina" };
		characters.CharacterEnabled = new[] { true, true };
		// A character counts as unlocked once its "Tokens_" setting reaches 10.
		characters.MaxTokens = 10;
		Add<MusicBehaviour>("Music");
		EffectsManager effects = Add<EffectsManager>("Effects");
		// These zone names match the theme contexts "Day" and "Night" set below, so FindZoneName
		// finds them; "DayBridge" has no zone and yields null.
		effects.m_Zones = new[] { new TransitionList { zoneName = "Day", audioChange = true }, new TransitionList { zoneName = "Night", audioChange = true } };
		Add<MissionManager>("Missions");
		Add<SwipeInterpreter>("Input");
		Add<PerformanceDetector>("Performance");
		Add<LocalisationManager>("Localisation");
		Add<StoreManager>("Store");
		Add<InAppPurchaseRewardManager>("InAppPurchaseRewards");
		GameObject purchases = Inactive("InAppPurchases");
		purchases.AddComponent<WelsaNoInAppPurchasePlatform>();
		purchases.AddComponent<InAppPurchaseManager>();
		// Both components are in place before either wakes, the platform added before the manager.
		purchases.SetActive(true);
		MysteryBoxManager boxes = Add<MysteryBoxManager>("MysteryBoxes");
		boxes.mysteryBoxPrizes = Prizes(Prize("MysteryBox_Coin", 3f, 100, 500), Prize("MysteryBox_Gem", 1f, 1, 3));
		boxes.superMysteryBox = Prizes(Prize("MysteryBox_Jackpot", 1f, 1000, 5000));
		boxes.giftMysteryBox = Prizes(Prize("MysteryBox_Gem", 1f, 3, 5));

		// The runner and the camera that follows it.
		HugoController hugo = Add<HugoController>("Hugo");
		Add<TrackParticleMgr>("TrackParticles");
		CameraController cameraController = Add<CameraController>("CameraController");
		Camera mainCamera = Add<Camera>("Main Camera", cameraController.transform);
		// The tag lets Camera.main find this camera.
		mainCamera.gameObject.tag = "MainCamera";
		cameraController.mainCamera = mainCamera;
		cameraController.focusTransform = hugo.transform;

		// UI and its screens.
		UI ui = Add<UI>("UI");
		LoadingScreen loading = Screen<LoadingScreen>(ui, "Loading");
		loading.m_ProgressLabel = Add<UILabel>("Progress", loading.transform);
		Screen<UIScreen>(ui, "MainMenu");
		Screen<HUDEndlessPage>(ui, "HUDEndlessPage");
		Screen<PauseMenu>(ui, "PauseMenu");
		Screen<FacebookReward>(ui, "FacebookReward");
		Screen<MysteryBoxRewardsPage>(ui, "MysteryBoxRewards");
		Screen<PurchaseTutorial>(ui, "PurchaseTutorial");
		InterstitialBuletinPanel interstitial = Screen<InterstitialBuletinPanel>(ui, "MenuInterstitial");
		Message message = Screen<Message>(ui, "Message");
		message.m_Title = Add<UILabel>("Title", message.transform);
		message.m_Body = Add<UILabel>("Body", message.transform);
		UIButton close = Add<UIButton>("Button", message.transform);
		message.m_ButtonLabel = Add<UILabel>("ButtonLabel", close.transform);
		// The close button calls the message's OnClosePressed by method name.
		close.onClick.Add(new EventDelegate(message, "OnClosePressed"));
		// These inactive panels are plain UIPanels under the UI, with no screen of their own.
		foreach (string panel in new[] { "Resume", "SpinWheel", "InnerSocialMenu", "Friends" })
			Add<UIPanel>(panel, ui.transform).gameObject.SetActive(false);

		GameObject badge = Inactive("Badge");
		badge.AddComponent<UIWidget>().width = 40;
		UILabel count = Add<UILabel>("Count", badge.transform);
		// The binding's target is the label's own text property.
		count.gameObject.AddComponent<PropertyBinding>().target = new PropertyReference(count, "text");
		BadgeManager badges = Add<BadgeManager>("Badges");
		// The inactive badge object becomes the template BadgeManager copies.
		badges.basicBadge = EngineHost.MakePrefab(badge);

		MessageManager messages = Add<MessageManager>("Messages");
		messages.m_MaxTriggersPerScreen = 1;
		messages.MessageTypes = new List<MessageManager.MessageTypePriority>
		{
			new MessageManager.MessageTypePriority { typeName = "Interstitial", panelName = "MenuInterstitial", allowOnFirstBoot = true, activeScreens = new List<string> { "MainMenu" } }
		};
		HugoAdverts adverts = Add<HugoAdverts>("Adverts");
		Set(adverts, "m_InterstitialPanel", interstitial);
		Add<MetricsManager>("Metrics");
		FFAchievementManager achievements = Add<FFAchievementManager>("Achievements");
		achievements.m_Achievements = new[] { new FFAchievementManager.FAchievement { m_Name = "SocialButterfly", m_ID = "achievement_social", m_Count = 1 } };
		achievements.m_Leaderboards = new[] { new FFAchievementManager.FLeaderboard { m_Name = "BestScore", m_ID = "leaderboard_best" } };

		// The track: its pieces, the endless track that places them, and the game controller.
		TrackRefBase start = TrackPiece("Start", Vector3.zero, new Vector3(0f, 0f, 40f));
		TrackRefBase straight = TrackPiece("Straight", Vector3.zero, new Vector3(0f, 0f, 30f));
		TrackRefBase bend = TrackPiece("Bend", Vector3.zero, new Vector3(0f, 0f, 10f), new Vector3(10f, 0f, 20f), new Vector3(20f, 0f, 20f));
		GameObject endless = Inactive("EndlessTrack");
		EndlessTrackController endlessTrack = endless.AddComponent<EndlessTrackController>();
		endlessTrack.startTrack = start;
		endlessTrack.defaultTracks = new[] { straight, bend };
		// Into the theme's day bridge, which a run may start past, then into its night.
		endlessTrack.transitionDimensions = new[]
		{
			new EndlessTrackController.TransitionDimension { isSkippable = true, transitionLength = 100f, exitZoneLength = 20f },
			new EndlessTrackController.TransitionDimension { isSkippable = false, transitionLength = 100f, exitZoneLength = 20f }
		};
		// Place switches the queue's theme each time the placed distance passes
		// distanceToTransition. If that starts at 200, the first piece placed past 200 moves to
		// the day bridge and the mark to 320 (100 + 20 more); the first past 320 moves to night.
		// Later pieces stay in night, as both transitions are used up.
		endlessTrack.intialTransitionDistance = 200f;
		endlessTrack.transitionMinDistance = 50f;
		EngineHost.MakePrefab(endless);
		GameObject tutorial = Inactive("TutorialTracks");
		// The tutorial runs on two straight pieces.
		tutorial.AddComponent<TrackSectionListData>().tracks = new[] { straight, straight };

		GameObject gameObject = Inactive("GameController");
		gameObject.AddComponent<MoonBug>();
		GameController game = gameObject.AddComponent<GameController>();
		Set(game, "themeData", new[]
		{
			new ThemeData
			{
				// The context names must match EffectsManager's zones for FindZoneName to find
				// them.
				identifier = "Default", introModel = "IntroModel", day = new ResourceMan.Context { name = "Day" },
				night = new ResourceMan.Context { name = "Night" }, dayBridge = new ResourceMan.Context { name = "DayBridge" }
			}
		});
		Set(game, "endlessControllerReference", endlessTrack);
		game.tutorialTrackList = EngineHost.MakePrefab(tutorial).GetComponent<TrackSectionListData>();
		// Activated only after themeData, the endless track reference and the tutorial list are
		// set, so GameController wakes with them.
		gameObject.SetActive(true);
	}
}
