using UnityEngine;
using System.Collections;
using FuzzNetClient.Facebook.SignIn;
using FuzzNetClient;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Diagnostics;

#if UNITY_EDITOR
using UnityEditor;
#endif

    public class GameController : SingletonMonoBehaviour<GameController>, ValidationUtility.IValidatable
    {
        public enum GameLayers
        {
            Default = 0,
            GUI = 5,
            LaneWalkerObstacle = 8,
            Tap = 9,
			Track = 10,
            Obstacle = 11,
            Collectable = 12,
            Frontend = 13,
            Triggers = 14,
            KartRangeActivator = 15,
            KartRangeActivated = 16,
            RespawnZones = 17,
            DecorationOcclusion = 18,
            Cutscene = 19,
            Hugo = 20,
            HugoCollect = 21,
            ShadowCast = 23,
            ShadowReceive = 24,
            Wingsuit = 25,
            UIFore = 26,
            CharacterDefault = 27,
            Avatar = 30,
        }

        [System.FlagsAttribute]
        public enum GameLayersFlags
        {
            Default = 1 << GameLayers.Default,
            GUI = 1 << GameLayers.GUI,
            LaneWalkerObstacle = 1 << GameLayers.LaneWalkerObstacle,
            Tap = 1 << GameLayers.Tap,
			Track = 1 << GameLayers.Track,
            Obstacle = 1 << GameLayers.Obstacle,
            Collectable = 1 << GameLayers.Collectable,
            Frontend = 1 << GameLayers.Frontend,
            RenderTransition = 1 << GameLayers.Triggers,
            KartRangeActivator = 1 << GameLayers.KartRangeActivator,
            KartRangeActivated = 1 << GameLayers.KartRangeActivated,
            RespawnZones = 1 << GameLayers.RespawnZones,
            DecorationOcclusion = 1 << GameLayers.DecorationOcclusion,
            ShodowProjection = 1 << GameLayers.Cutscene,
            Hugo = 1 << GameLayers.Hugo,
            HugoCollect = 1 << GameLayers.HugoCollect,
            ShadowCast = 1 << GameLayers.ShadowCast,
            ShadowReceive = 1 << GameLayers.ShadowReceive,
            Wingsuit = 1 << GameLayers.Wingsuit,
            UIFore = 1 << GameLayers.UIFore,
            CharacterDefault = 1 << GameLayers.CharacterDefault,
            Avatar = 1 << GameLayers.Avatar,

            Obstacles = Obstacle | LaneWalkerObstacle,
            NearMiss = Obstacle | LaneWalkerObstacle,
            Rideable = Obstacle | LaneWalkerObstacle | Tap,
			GameTriggers = RenderTransition | RespawnZones,
            HugoCollision = GUI | Frontend | GameTriggers | Track | Obstacles | Collectable,
            AllCharacter = DecorationOcclusion | ShodowProjection,
        }

        private const float kLoadingBarInitial = 0.1f;

        public delegate void EndlessStart(ResourceMan.Context pTheme);

        public bool m_FPSLimitInEditorEnabled = false;
        [Header("~ Technical ~")]
        public int m_FPSLimitInEditor = 60;
        public int m_FPSLimitInEditorRange = 5;

		bool m_SkipPauseOnNextResume = false;

		[NonSerialized] public FuzzNetClient.AuthenticatedFuzzNetter fuzzNetter;
		public ConnectivityMonitor.IndicatorController OfflineIndicatorController;

        [Tooltip("This is used to ensure the end of the animation matches up with startline correctly. See Startline.base")]
        [SerializeField] private float endlessTrackOffsetZ = -40;
        [Header("~ New Track Builder ~")]
        public DecorationLevel decorationLevel = DecorationLevel.Fantastic;

        public event StateChange OnWillExitState;
        public event StateChange OnDidExitState;
        public event StateChange OnWillBeginState;
        public event StateChange OnDidBeginState;
        public event System.Action OnEndlessWillBeReset;
        public event EndlessStart OnEndlessWillStart;

        [HideInInspector, SerializeField]
        bool _hideTrackGizmos = false;
        public bool hideTrackGizmos
        {
            get { return _hideTrackGizmos || TrackSystemHelper.hideTrackGizmos; }
            set { _hideTrackGizmos = value; TrackSystemHelper.hideTrackGizmos = value; }
        }

        [Header("~ Theme Setup ~")]

        [SerializeField]
        private ThemeData[] themeData;
        [SerializeField, HideInInspector]
        private int activeThemeDataId = 0;

        #region Get / Setters

        public string[] GetThemeDataIdentifiers()
        {
            var ids = new string[themeData.Length];
            for (var i = 0; i < themeData.Length; i++)
            {
                ids[i] = themeData[i].identifier;
            }
            return ids;
        }

        public ThemeData GetActiveThemeData()
        {
            return themeData[activeThemeDataId];
        }

        #endregion


        [Header("~ Endless Track Builder ~")]
        [SerializeField] EndlessTrackController endlessControllerReference = null;
        [HideInInspector]
        public EndlessTrackController endlessController = null;

        [Header("~ Track Lists ~")]

        public TrackSectionListData tutorialTrackList = null;

        [Header("~ Debug Track Lists ~")]
        public TrackSectionListData testTrackList = null;
        public TrackSectionListData benchmarkTrackList = null;
        public EndlessTransitionCriteria casinoTransitionData;
        public EndlessTransitionCriteria bridgeDataDay;
        public EndlessTransitionCriteria bridgeDataNight;
        public EndlessTransitionCriteria bridgeNightToDayData;
        public EndlessTransitionCriteria bridgeDayToNightData;
        public EndlessTrackCriteriaData testCriteria;
        public StartingTracksMode debugStartingMode = StartingTracksMode.Tutorial;
        public bool debugStartingModeEnabled = false;

        public enum StartingTracksMode
        {
            Tutorial,
            DefaultTracks,
            TestTracks,
            Benchmark,
            TransitionRoad,
            NightTheme,
            BridgeNightToDay,
            BridgeDayToNight,
            BridgeDay,
            BridgeNight,
            TestCriteria,
        }
        [Header("- Intro Model -")]
        GameObject introModel;
        [SerializeField]
        IntroModelController _introController;
        public IntroModelController introController
        {
            get { return _introController; }
        }

        public bool debugDisableRandom;

        #region Stats settings

        [Header("~ Stats ~")]
		public Stats stats = new Stats();
        #endregion

        #region hide object settings
        [Header("~ Hide items ~")]
        public float hideRangeStart = 10.0f; // the distance when we want to start hiding items
        public float hideRangeTarget = 50.0f; // how far away should we hide the items in range
        public float hideRangeVelocity = 25.0f;
        #endregion

        [Header("~ Bonus ~")]
        public DailyBonusRewards[] dailyRewards = new DailyBonusRewards[5];

        public int dailyVideoGemRewards = 2;

        [Serializable]
        public class DailyBonusRewards
        {
            public enum ERewardType { kRewardCoins, kRewardSuperMysteryBox };
            public int quantity;
            public ERewardType rewardType;
        }

        [Serializable]
        public class FacebookSigninRewards
        {
            public enum ERewardType { kRewardCoins, kRewardGems, kRewardBoostStart, kRewardScoreBoost, kRewardBoards, kGoldLuckyDice};
            public int quantity;
            public ERewardType rewardType;
        }
        
        public FacebookSigninRewards[] facebookLoginRewards;

        #region stuff
        private CameraController m_CameraController = null;
        private State m_GameState = State.Null;
        private ResourceMan.Context lastEndlessTheme;
		public float gameStateAge { get; private set; }

        #endregion stuff

        /// Compatability class for old countdown event.
        public class CountdownEvent
        {
            public CountdownEvent(int signalCount)
            {
                InitialCount = CurrentCount = signalCount;
            }

            public int CurrentCount { get; protected set; }
            public int InitialCount { get; protected set; }

            public event System.Action OnZero;

            public void Signal()
            {
                CurrentCount--;
                if (CurrentCount == 0 && OnZero != null)
                    OnZero();
            }
        }

        DateTime m_SystemTime;

        private float lastFrameTime = 0;

        #region Moonbugoutput
        private float m_runTime = 0f;
        private float m_lastSendTime = 0f;
        #endregion

        #region in game pause
        private bool m_Paused = false;
        private PauseDelegate m_PauseCallback = null;
        #endregion


        #region back button
        public delegate void backButtonDelegate();
        private backButtonDelegate m_backButtonDel = null;

        public backButtonDelegate BackButtonFN
        {
            get { return m_backButtonDel; }
            set { m_backButtonDel = value; }
        }

        public bool BackButtonEnabled { get; set; }
        #endregion

        public State state
        {
            get { return m_GameState; }
        }

        [SerializeField]
        bool _tutorialComplete;
        public bool tutorialComplete
        {
            get { return debugStartingModeEnabled || _tutorialComplete; }
            set
            {
                if (_tutorialComplete != value)
                {
                    User.Instance.SetSetting("TutorialComplete", value);
                    _tutorialComplete = value;
                }
            }
        }

        #region build / destroy special track types
        bool resetLaneItemsPending = false;
        #endregion

        public bool HasInternet
        {
            get
            {
                if (ConnectivityMonitor.Primary != null)
                {
                    return ConnectivityMonitor.Primary.CurrentlyOnline;
                }
                else
                {
                    UnityEngine.Debug.LogError("ConnectivityMonitor.Primary == null");
                    return false;
                }
            }
        }


        public delegate void PauseDelegate(bool lState);

        #region PauseCallback

        public event PauseDelegate PauseCallback {
            add
            {
                m_PauseCallback += value;
            }
            remove
            {
                m_PauseCallback -= value;
            }
        }
        #endregion

        public enum State
        {
            Null,
            Loading,
            MainMenu,
            Intro,
            Endless,
            Death,
            Result,
            [System.Obsolete]
            ChangingEndlessTheme,
        }

        public delegate void StateChange(State pOldState, State pNewState);
        
        #region player characters

        public enum Character
        {
            Any = -1,
            Hugo = 0,
            Hugolina = 1
        }

        private Character m_CurrentCharacter = Character.Any;

        public Character CurrentCharacter
        {
            get
            {
                if (m_CurrentCharacter == Character.Any)
                {
                    if (User.Instance != null)
                    {
                        int character;
                        User.Instance.GetSetting("Outfit_Character", out character);
                        m_CurrentCharacter = (Character)character;
                    }
                }

                return m_CurrentCharacter;
            }
            set
            {
                m_CurrentCharacter = value;
            }
        }

        #endregion

        public int RunCount { get; set; }

        public ITrackController GetCurrentTrackController()
        {
            return endlessController;
        }

        #region fieldTrip

        public float yieldTime = 0.05f;


        #endregion

        public override void Awake()
        {
            base.Awake();

            UnityEngine.Random.seed = DateTime.Now.Millisecond;

            TrackSystemHelper.hideTrackGizmos = hideTrackGizmos;

            UnityEngine.Debug.Log("Cheats Inactive");
			MoonBug mb = GetComponent<MoonBug>();
			mb.m_State = MoonBug.eBehaviors.kBehaviorShow;
			mb.enabled = false;

            BackButtonEnabled = true;
            
            m_PauseCallback = ApplicationPauseCallback;
        }

        public string DebugStartToString()
        {
            if (debugStartingModeEnabled)
                return debugStartingMode.ToString();
            return "Default";
        }

        void Update()
        {
            gameStateAge += Time.unscaledDeltaTime;

            switch (m_GameState)
            {
                case State.Loading:
                    break;
            }

            #region unpaused only

            if (Time.timeScale > 0)
            {
                switch (m_GameState)
                {
                    #region MainMenu

                    case State.MainMenu:
                        if (trackInitialiser != null)
                            trackInitialiser.MoveNext();
                        break;

                    #endregion
                    #region Endless

                    case State.Endless:

                        if (introModel.activeSelf)
                        {
                            if (HugoController.Instance.GetHugoCollisionFront().z > 20)
                            {
                                introModel.SetActive(false);
                            }
                        }

                        if (tutorialComplete)
                        {
                            stats.endlessDistanceSinceTutorial += HugoController.Instance.DrivingVelocityDelta;

                            //You can sometimes getting in a state where there's no current node when exiting endless so accessing themeData causes crash
                            if (endlessController.currentNode)
                                lastEndlessTheme = endlessController.currentNode.themeContext;

                            if (lastEndlessTheme.Equals(GetActiveThemeData().night))
                            {
                                stats.vegasDayDistance = 0;
                            }
                            if (lastEndlessTheme.Equals(GetActiveThemeData().day) || lastEndlessTheme.Equals(GetActiveThemeData().dayBridge))
                            {
                                stats.vegasDayDistance += HugoController.Instance.DrivingVelocityDelta * HugoController.Instance.DistanceScale;
                            }
                        }

                        break;
                    #endregion
                }
            }

            #endregion

            if (BackButtonEnabled && Input.GetKeyUp(KeyCode.Escape))
            {
                if(BackButtonFN != null)
                    BackButtonFN();
            }
        }

        public void SkipPauseOnNextResume(bool lSkip)
        {
            m_SkipPauseOnNextResume = lSkip;
        }

        #region pause handling
        void OnApplicationFocus(bool lPause)
        {
            OnApplicationPause(!lPause);
        }

        void OnApplicationPause(bool lPause)
        {
            if(lPause || !HugoAdverts.Instance.isTakeoverAdActive)
            {
                UnityEngine.Debug.Log("OnApplicationPause " + lPause);
                if (m_Paused != lPause)
                {
                    UnityEngine.Debug.Log("OnApplicationPuase - pause flip passed");
                    m_Paused = lPause;
                    if (m_PauseCallback != null)
                    {
                        UnityEngine.Debug.Log("OnApplicationPause - pause callback found");
                        m_PauseCallback(m_Paused);
                    }
                }
            }
			if(lPause == false)
			{
				m_SkipPauseOnNextResume = false;
			}
        }

        private void ApplicationPauseCallback(bool lPause)
        {
            if (lPause)
            {
                UnityEngine.Debug.Log("[AdvertTest] System Paused");
                m_SystemTime = DateTime.Now;
                if (state != State.Null)
                {
                    stats.SaveStats();
                }

                if (!m_SkipPauseOnNextResume && 
					state == State.Endless &&
					HugoController.Instance.HugoState != HugoController.eState.Death &&
					HugoController.Instance.HugoState != HugoController.eState.Damaged)
                {
                    Time.timeScale = 0;
                }
				UI.Instance.DisplayPanel ("Resume", false);
            }
            else
            {
                RunCount = 0;
				UnityEngine.Debug.Log (string.Format ("[AdvertTest] System Resume Delay = {0} Minutes", 
					(DateTime.Now-m_SystemTime).TotalMinutes.ToString()));

				UnityEngine.Debug.Log("[HACK]Skip flag state: "+m_SkipPauseOnNextResume);
                if (!m_SkipPauseOnNextResume &&
					state == State.Endless &&
					HugoController.Instance.HugoState != HugoController.eState.Death &&
					HugoController.Instance.HugoState != HugoController.eState.Damaged)
                {
                    PauseMenu.Instance.ShowMenu();
                    Time.timeScale = 0;
                }
            }
        }

        #endregion

        #region debug
        class DebugWin
        {
            public Rect window;
            public bool show = false;
        }

        static DebugWin debugProps = new DebugWin();

        private void ToggleDebugWindow()
        {
            debugProps.show = !debugProps.show;
        }

        private void DrawWindow(int pWindowId)
        {
            GUILayout.Label(string.Format("Sleep timer: {0}",
                                            (Screen.sleepTimeout == SleepTimeout.NeverSleep ? "Never" : Screen.sleepTimeout.ToString())));
            GUILayout.Label(string.Format("Target FPS: {0}", Application.targetFrameRate));
            GUILayout.Space(4);
            if (GUILayout.Button("Close"))
            {
                debugProps.show = false;
            }
            GUI.DragWindow();
        }

        #endregion

        private void OnTrackScenesLoaded()
        {
            UnityEngine.Debug.Log("[TrackBuilder] Track scenes loaded");
        }

        public static GameController GetInstanceOrPrefab()
        {
            return Instance;
        }

        IEnumerator trackInitialiser = null;
		bool isTrackIntitialised = false;
        YieldTimer trackYieldTimer = null;

        public void Start()
        {
            AddMoonBugFuncs();

            SetState(State.Null, true);

            Time.timeScale = 1;

            m_CameraController = CameraController.Instance;
            m_CameraController.focusTransform = HugoController.Instance.m_HugoTransformRoot;

            int boards = 0;
            if (!User.Instance.GetSetting("Boost_Skateboard", out boards))
            {
                User.Instance.IncrementSetting("Boost_Skateboard", 4);
            }

            #region Have they played before?
            long ds;
            if(!User.Instance.GetSetting("FirstPlayedDate", out ds))
            {
                MoonBug.Log("Day 1 Offer - FirstPlayedDate " + System.DateTime.Now.ToShortTimeString());
                ds = FuzzNetTime.DateTimeToEpoch(System.DateTime.Now, true);
                User.Instance.SetSetting("FirstPlayedDate", ds);
                User.Instance.SetSetting("Day1IncentiveValid", true);
            }
            #endregion

            ResourceMan.ResMan.Instance = new ResourceMan.ResMan();

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            List<string> themes = GetActiveThemeData().GetUniqueThemeNames();
            for (int i = 0; i < themes.Count; i++)
            {
                ResourceMan.ResMan.Instance.LoadThemeIndex(themes[i]);
                sb.Append(themes[i]);
                sb.Append(", ");
            }
            TrackParticleMgr.Instance.AttachToHugo();

            stats.LoadStats();
            
            if (!User.Instance.GetSetting("TutorialComplete", out _tutorialComplete))
            {
                _tutorialComplete = false;
            }
            UnityEngine.Debug.Log("Loaded Tutorial Complete state: " + (_tutorialComplete ? "true" : "false"));

            // Network singletons
            Network.NetworkInitialiser.InitialiseNetwork();
			
			fuzzNetter = (FuzzNetClient.AuthenticatedFuzzNetter)ConnectivityMonitor.Primary.FuzzNetter;
            StoreDataCacheManager.GetCachedStoreData(null, OnStoreDataCacheManagerReady);
			
            ConnectivityMonitor.Primary.OnConnectionUp += (fuzznet) =>
            {
                StartCoroutine(RegisterForPushNotifications());
                StoreDataCacheManager.GetCachedStoreData(fuzzNetter, OnStoreDataCacheManagerReady);
                HTR2GlobalConfig.Instance.Request(fuzzNetter);
                if (state == State.MainMenu)
                    CheckCollectLeaderboard();
                FacebookLoginManager.Singleton.RestoreFacebookSession(fuzzNetter, (ConnectFacebook facebookRequest) =>
                {
                    UnityEngine.Debug.Log("[Facebook] RestoreFacebookSession callback was called.");
                    if (facebookRequest != null)
                    {
                        if (facebookRequest.fuzznetResponse != null)
                        {
                            FacebookConnected();
                            StartCoroutine(RegisterForPushNotifications(0f));
                        }
                    }

                    // Request Bulletins - Now that we have a fuzz session
                    BulletinManager.Instance.RequestBulletins();
                });
                                                                   
            };
            ConnectivityMonitor.Primary.OnConnectionDown += (fuzzNetter) =>
            {
            };
            OfflineIndicatorController = new ConnectivityMonitor.IndicatorController(ConnectivityMonitor.Primary);
            OfflineIndicatorController.OnDisplayStatusChange += OnConnectivityStatusDisplayChange;

			UI.Instance.BeginGame();
            SetState(State.Loading, false);
			
            Action loadDoneCallback = () => {
                Shader.WarmupAllShaders();


                CharacterManager.Instance.ReloadCharacter();
                SetState(State.MainMenu, false);
                System.GC.Collect();
                isLoading = false;
                UI.Instance.LoadingEndCallback();

                GameController.Instance.OfflineIndicatorController.IsInsideDisplayableZone = true;
				
			};

            Action<float> loadProgressCallback = (pProgress) =>
            {
				LoadingScreen.Instance.SetLoadingProgress (pProgress);
            };

            IEnumerator Builder = Load(GetActiveThemeData(), false, new YieldTimer(yieldTime), loadDoneCallback, loadProgressCallback);
            StartCoroutine(Builder);

            GetRewardMysteryBoxSettings();

            LocalisationManager.Instance.ForceLanguage = "zh_CN";
            LocalisationManager.Instance.LetterListExtention = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            LocalisationManager.Instance.LoadLanguageCallback = LoadLocalisationMetric;
            LocalisationManager.Instance.Init();
		}

		public void LoadLocalisationMetric()
		{
			string cMetricName = "Loaded Localisation";

			Dictionary<string, string> cUserData = new Dictionary<string, string>();
			cUserData.Add("Locale", LocalisationManager.Instance.CurrentLanguage);

			MetricsManager.LogEventWithParameters(cMetricName, cUserData); 
		}

		void GetRewardMysteryBoxSettings()
		{
			FuzzNetClient.HugoTrollRace2.MysteryBox.MysteryBoxRequest cRequest = new FuzzNetClient.HugoTrollRace2.MysteryBox.MysteryBoxRequest();
			cRequest.fuzznetRequestCompleteCallback = (FuzzNetClient.FuzzNetRequest lReq) =>
				{
					if (lReq.fuzznetError != null)
					{
						MoonBug.LogError("Error getting mystery box reward: " + lReq.fuzznetError.message);
						MysteryBoxManager.Instance.UpdateRewardBox();
					}
					else
					{
						User.Instance.SetSetting("MysteryBoxSettings", lReq.fuzznetResponse.Serialise());
						User.Instance.SetSetting("MysteryBoxSettingsTimestamp", FuzzNetTime.DateTimeToEpoch(FuzzNetTime.UtcNow, false));
						MysteryBoxManager.Instance.UpdateRewardBox();
					}
				};

			FuzzNetClient.AuthenticatedFuzzNetter currentFuzzNetter = GameController.Instance.fuzzNetter;
			currentFuzzNetter.Send(cRequest, new BasicFuzzNetter.Options() { networkErrorAsFuzzNetError = true });
		}

		public void CheckCollectLeaderboard()
		{
			FuzzNetClient.HugoTrollRace2.LeaderboardOverride.GetFriendRaceCounts cRequest = new FuzzNetClient.HugoTrollRace2.LeaderboardOverride.GetFriendRaceCounts();
			cRequest.fuzznetRequestCompleteCallback = (FuzzNetClient.FuzzNetRequest lReq) =>
				{
					if (lReq.fuzznetError != null)
					{
						MoonBug.LogWarning("[Leaderboards]Error getting friend leaderboards: " + lReq.fuzznetError.message);
					}
					else
					{
						FuzzNetClient.HugoTrollRace2.LeaderboardOverride.GetFriendRaceCountsResponse cResponse = lReq.fuzznetResponse as FuzzNetClient.HugoTrollRace2.LeaderboardOverride.GetFriendRaceCountsResponse;
						if(cResponse != null)
						{
							for (int i = 0; i < cResponse.FriendCounters.Length; i++ )
							{
								if (cResponse.FriendCounters[i].Count >= 50)
								{
									
									BadgeManager.Instance.AddPath(
									"MainMenu", "Leaderboards", BadgeManager.EBadgeType.BasicBadge).AddPath(
									"InnerSocialMenu", "FriendsButton").AddPath(
									"Friends",string.Format("Collect_{0}", cResponse.FriendCounters[i].User.Identifier)).FinalizePath();
								}
							}
						}
						BadgeManager.Instance.RefreshBadgesForScreen(UI.Instance.GetPanel("MainMenu"));
					}
				};

			FuzzNetClient.AuthenticatedFuzzNetter currentFuzzNetter = GameController.Instance.fuzzNetter;
			currentFuzzNetter.Send(cRequest, new BasicFuzzNetter.Options() { networkErrorAsFuzzNetError = true });
		}

        public void OnStoreDataCacheManagerReady(FuzzNetClient.Store.Core.GetStoreFrontsResponse response)
        {
            InAppPurchaseManager.Instance.Prepare(response.StoreFronts);
            UI.Instance.InitStore(response.StoreFronts);

            InAppPurchaseRewardManager.Instance.Prepare(response.StoreFronts);
            InAppPurchaseRewardManager.Instance.RewardRedemptpionHandler -= StoreManager.Instance.ApplyInAppPurchase;
            InAppPurchaseRewardManager.Instance.RewardRedemptpionHandler += StoreManager.Instance.ApplyInAppPurchase;

        }

        public void OnConnectivityStatusDisplayChange(bool showOfflineIndicator)
        {
        }

        public IEnumerator RegisterForPushNotifications(float waitTime = 10f)
        {
            UnityEngine.Debug.Log("[PushNotifications] Registering for platforms Push Notifications...");

            yield return new WaitForSeconds(waitTime);

			FuzzNetClient.Localisation.Core.RegisterUserLocale localeRegistrationRequest = new FuzzNetClient.Localisation.Core.RegisterUserLocale();
			localeRegistrationRequest.LanguageCode = LocalisationManager.Instance.GetLocalisationAs2CharCode();
			localeRegistrationRequest.TimeZoneOffset = (long)(DateTime.Now - DateTime.UtcNow).TotalMilliseconds;
			fuzzNetter.Send(localeRegistrationRequest);
        }

        public static string ByteArrayToString(byte[] ba)
        {
            System.Text.StringBuilder hex = new System.Text.StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString();
        }

        /// <summary>
        /// Exits the current game without reloading.
        /// </summary>
        public void ExitGame(System.Action OnEndlessTrackReady)
        {
            MoonBug.Log("[GameController] ExitGame");
            BackButtonFN = null;
            SetState(State.MainMenu);
            stats.SaveStats();
            GameController.Instance.OfflineIndicatorController.IsInsideDisplayableZone = true;

            if (OnEndlessTrackReady != null)
                OnEndlessTrackReady();
        }

        /// <summary>
        /// Resets the tutorial, which marks it as incomplete
        /// </summary>
        public void ResetTutorial()
        {
            tutorialComplete = false;
            stats.vegasDayDistance = 0;
            stats.endlessDistanceSinceTutorial = 0;
            stats.SaveStats();

            // Reset back to the starting tracks
            int tracksAdded = 0;
            AddEndlessStartingTracks(ref tracksAdded, true);
        }

        public void ResetLaneItemsNextFixedUpdate()
        {
            resetLaneItemsPending = true;
        }

        public void FixedUpdate()
        {
            if (resetLaneItemsPending)
            {
                resetLaneItemsPending = false;
                GetCurrentTrackController().ResetLaneItems();
            }
        }

        AssetBundle sceneBundle;

        public bool isLoading {get; private set;}

        IEnumerator Load(ThemeData pThemeData, bool pForceTutorial, YieldTimer pTimer, System.Action pOnEndlessTrackReady, System.Action<float> pOnProgressReport = null)
        {
            isLoading = true;

			if (pOnProgressReport != null)
				pOnProgressReport(0);
			int startFrame = Time.frameCount;
			while (Time.frameCount - startFrame < 1) yield return null;

            var timer = new Stopwatch();
            var totalProcessTime = new Stopwatch();
            timer.Start();
            #region PerformanceDetection
            PerformanceDetector.Instance.calculatePerformanceLevel();
               
			while (!PerformanceDetector.Instance.isComplete)
            {
                yield return null;
            }
            UnityEngine.Debug.Log("[TrackBuilder] Performance detector took: " + timer.Elapsed.TotalSeconds);
            #endregion

			#region Track Setup
			int frameStart = Time.frameCount;
            endlessController = Instantiate(endlessControllerReference.gameObject).GetComponent<EndlessTrackController>();
            endlessController.transform.position = new Vector3(0, 0, endlessTrackOffsetZ);
            var enumerator = endlessController.Build(pThemeData, decorationLevel, pTimer, progress => {
				if(pOnProgressReport != null)
					pOnProgressReport(progress);
            });
            totalProcessTime.Start();
            while (enumerator.MoveNext())
            {
                totalProcessTime.Stop();
                yield return enumerator.Current;
                totalProcessTime.Start();
                pTimer.ResumedFromYield();
            }
			#endregion
			
			#region Intro Setup
			GameObject introPrefab = ResourceMan.ResMan.Instance.LoadObjectWithContext<GameObject>(GetActiveThemeData().day, GetActiveThemeData().introModel);
			introModel = (GameObject)Instantiate(introPrefab);
			introModel.transform.position = Vector3.zero;
			introModel.transform.rotation = Quaternion.Euler(0.0f, -90.0f, 0.0f);
			_introController = introModel.GetComponent<IntroModelController>();
			#endregion

			#region Finish Up
			if (pOnProgressReport != null) {
				pOnProgressReport(1);
			}

			// Yield so our loading bar will be visible
			for (int i = 0; i < 2; i++)
			{
				yield return 0;
			}

            if (pOnEndlessTrackReady != null)
				pOnEndlessTrackReady();

			#endregion
        }

        public IEnumerator InitialiseTrack()
		{
			if (!isTrackIntitialised)
			{
                trackYieldTimer = new YieldTimer(0.008333334f);
                var asyncCoroutine = endlessController.CreatePools(trackYieldTimer);
				while(asyncCoroutine.MoveNext())
				{
					yield return asyncCoroutine.Current;
				}
			}
		}

		public IEnumerator FinishInitialisingTrack(System.Action OnComplete = null)
		{
            UnityEngine.Screen.sleepTimeout = SleepTimeout.NeverSleep;
            if (trackInitialiser != null)
			{
                trackYieldTimer.maxProcessTime = 0.022222223f;
                UI.Instance.DisplayPanel("SpinWheel", true);
                while (trackInitialiser.MoveNext())
				{
					yield return trackInitialiser.Current;
				}
				trackInitialiser = null;

				var asyncCoroutine = endlessController.builder.InitialisePoolObjects(new Vector3(0, 0, 20), false, new YieldTimer(yieldTime));
				while(asyncCoroutine.MoveNext())
				{
					yield return asyncCoroutine.Current;
				}
                UI.Instance.DisplayPanel("SpinWheel", false);
            }

			int tracksAdded = 0;
			AddEndlessStartingTracks(ref tracksAdded, !tutorialComplete);

			Resources.UnloadUnusedAssets();
			System.GC.Collect();

			for (int i = 0; i < 3; i++)
			{
				yield return 0;
			}

			isTrackIntitialised = true;
            UnityEngine.Screen.sleepTimeout = GetSleepSettingsForState(state);

            if (OnComplete != null)
				OnComplete();
		}

		void AddEndlessStartingTracks(ref int pTracksAdded, bool pTutorial)
		{
			endlessController.Reset();
            StartingTracksMode mode;
			if (!debugStartingModeEnabled)
			{
                if (pTutorial)
                {
                    mode = StartingTracksMode.Tutorial;
                }
                else
                {
                    mode = StartingTracksMode.DefaultTracks;
                }
			}
			else
			{
				mode = debugStartingMode;
			}

            EndlessTransitionCriteria overrideTransition = null;
            TrackSectionListData trackSection = null;
			ResourceMan.Context context = GetActiveThemeData().day;
            switch (mode)
            {
                case StartingTracksMode.Tutorial:
                    trackSection = tutorialTrackList;
                    break;
                case StartingTracksMode.TestTracks:
                    trackSection = testTrackList;
					break;
				case StartingTracksMode.Benchmark:
					trackSection = benchmarkTrackList;
					break;
                case StartingTracksMode.TransitionRoad:
                    overrideTransition = casinoTransitionData;
                    break;
                case StartingTracksMode.BridgeNightToDay:
                    overrideTransition = bridgeNightToDayData;
                    context = GetActiveThemeData().night;
                    break;
                case StartingTracksMode.BridgeDayToNight:
                    overrideTransition = bridgeDayToNightData;
                    break;
				case StartingTracksMode.NightTheme:
					context = GetActiveThemeData().night;
					break;
                case StartingTracksMode.BridgeNight:
                    overrideTransition = bridgeDataNight;
                    context = GetActiveThemeData().night;
                    break;
                case StartingTracksMode.BridgeDay:
                    overrideTransition = bridgeDataDay;
                    context = GetActiveThemeData().day;
                    break;
            }
            endlessController.SetQueueThemeContext(context);
        
            // We want to start with a road that matches our distance
            var transitionDimensions = endlessController.transitionDimensions;
            int transitionIndex = 0;
            float totalDistance = endlessController.intialTransitionDistance;
            while(stats.vegasDayDistance > totalDistance && transitionDimensions[transitionIndex].isSkippable)
            {
                totalDistance += transitionDimensions[transitionIndex].transitionLength;
                totalDistance += transitionDimensions[transitionIndex].exitZoneLength;
                ++transitionIndex;
            }
            endlessController.EnqueueStartTrack(ref pTracksAdded, Mathf.Max(endlessController.transitionMinDistance, totalDistance - stats.vegasDayDistance), transitionIndex);

            // We are going to use special start tracks
			if (mode != StartingTracksMode.DefaultTracks)
			{
				if (mode == StartingTracksMode.TestCriteria)
				{
					endlessController.EnqueueTrack(ref pTracksAdded, context, testCriteria);
				}
				else if (overrideTransition != null)
	            {
	                endlessController.EnqueueTransition(ref pTracksAdded, overrideTransition);
	            }
				else if (trackSection != null)
				{
					endlessController.EnqueueTestTracks(ref pTracksAdded, trackSection);
					if (mode != StartingTracksMode.Tutorial)
					{
						endlessController.SetTrackQueueState(EndlessTrackController.TrackQueueState.Manual);
					}
				}
			}
			
			endlessController.UpdateLayersAhead(ref pTracksAdded);
			
            if (Application.isPlaying)
            {
                SetHugoToEndlessCurrentNode();
            }
		}
		
        void SetHugoToEndlessCurrentNode(float pLaneTf = 0)
        {
            string zone = EffectsManager.Instance.FindZoneName(endlessController.currentNode.themeContext);

            EffectsManager.Instance.DoEffect(zone);

            UpdateMusicMainMenu();
            TrackRefConnectionPoint entryConnection = endlessController.currentNode.trackInstance.inputs[0];
            HugoController.Instance.SetPositionAndOrientation(entryConnection.GetAlignment().InterpolateFast(0.0f));
        }

        #region Music

        public void UpdateMusicMainMenu()
        {
            MusicBehaviour.Instance.playing = MusicBehaviour.Music.Menu;
            MusicBehaviour.Instance.PlayingAmbient = MusicBehaviour.eAmbient.Theatre;
        }

        #endregion

        #region states
        public int GetSleepSettingsForState(State pState)
        {
            switch (pState)
            {
                case State.Loading:
                case State.Intro:
                case State.Endless:
                case State.Death:
                case State.ChangingEndlessTheme:
                    return SleepTimeout.NeverSleep;
                default:
                    return SleepTimeout.SystemSetting;
            }
        }

        void SetState(State pState, bool pForceReapply = false)
        {
            if (m_GameState != pState || pForceReapply)
            {
                EndState(m_GameState, pState);
                BeginState(pState);
            }
        }

        protected void BeginState(State pState)
        {
            if (OnWillBeginState != null)
                OnWillBeginState(m_GameState, pState);

            State lOldState = m_GameState;

            m_GameState = pState;
            gameStateAge = 0f;
            BackButtonFN = null;

            switch (pState)
            {
                case State.MainMenu:
                    if (OnEndlessWillBeReset != null)
                        OnEndlessWillBeReset();

                    HugoController.Instance.ResetCamera();
					HugoController.Instance.ResetDistance();
                    HugoController.Instance.ClearRespawnPoint();
                    HugoController.Instance.ResetVelocity();
                    HugoController.Instance.ResetSessionScoreMultipler();
                    MissionManager.Instance.ResetSessionProgress();
                    MessageManager.Instance.ResetTriggerEvent();
                    BackButtonFN = UI.Instance.ExitApplicationCallback;
                    if (HasInternet)
                        CheckCollectLeaderboard();

					string zone = EffectsManager.Instance.FindZoneName(GetActiveThemeData().day);

					EffectsManager.Instance.DoEffect(zone);

                    introModel.SetActive(true);
					if(!isTrackIntitialised)
					{
						trackInitialiser = InitialiseTrack();
					}

                    break;
                case State.Intro:
                    SetCameraBehaviour("FollowCutscene");
					GameController.Instance.OfflineIndicatorController.IsInsideDisplayableZone = false;

                    if (OnEndlessWillStart != null)
                        OnEndlessWillStart(endlessController.currentNode.themeContext);

                    break;

                case State.Loading:

                    break;
                case State.Endless:
                    SwipeInterpreter.Instance.InputController.Reset();
                    m_runTime = 0f;

                    break;
                case State.Death:
                case State.Result:
                    
                    break;
            }


            UnityEngine.Screen.sleepTimeout = GetSleepSettingsForState(pState);

            if (OnDidBeginState != null)
                OnDidBeginState(lOldState, pState);
        }

        protected void EndState(State endingState, State nextState)
        {
            if (OnWillExitState != null)
                OnWillExitState(endingState, nextState);

            switch (endingState)
            {
                case State.Intro:
                    HugoController.Instance.StartRunning();
                    break;
                case State.Loading:
                    break;
                case State.MainMenu:
                    break;
                case State.Endless:
                    stats.SaveStats();
                    m_runTime = 0f;

                    break;
            }

            if (OnDidExitState != null)
                OnDidExitState(endingState, nextState);
        }

        public void MainMenu(bool pForceReapply)
        {
            SetState(State.MainMenu, pForceReapply);
        }

        public void GameIntro()
        {
            SetState(State.Intro);
        }

        public void Death()
        {
            SetState(State.Death);
        }

        public void Result()
        {
            SetState(State.Result);
        }

        public void SaveMeResume()
        {
            SetState(State.Endless);
        }

        public void StartEndless()
        {
            MoonBug.Log("[GameController] StartEndless");
            SetState(State.Endless);
            MessageManager.Instance.OnNewRunStarted();
        }

        public void RestartGame(System.Action OnEndlessTrackReady)
        {
            ExitGame(OnEndlessTrackReady);
        }

        #endregion

        #region cameras
        public void SetCameraBehaviour(string name, bool doTransition = true)
        {
            if (m_CameraController != null)
                m_CameraController.BeginUse(name, doTransition);
        }

        public void SetCameraBehaviour(string name, float lTransitionTime)
        {
            if (m_CameraController != null)
                m_CameraController.BeginUse(name, lTransitionTime);
        }

        public UnityEngine.Camera GetCurrentCamera()
        {
            return m_CameraController.mainCamera;
        }
        #endregion

        public void MoveHugoToNextTrack()
        {
            ITrackController trackController = GetCurrentTrackController();

            TrackNode currentTrackNode = trackController.currentNode;
            int firstChildIndex = -1;

            for (int i = 0; i < currentTrackNode.childNodes.Length; i++)
            {
                if (currentTrackNode.childNodes[i] != null)
                {
                    firstChildIndex = i;
                    break;
                }
            }
            TrackNode newTrackNode = currentTrackNode.childNodes[firstChildIndex];

            TrackRefConnectionPoint entryConnection = currentTrackNode.trackInstance.outputs[firstChildIndex].other;
            HugoController.Instance.SetPositionAndOrientation(entryConnection.GetAlignment().InterpolateFast(0.0f));

            trackController.SetCurrentNode(newTrackNode);

            if (!newTrackNode.themeContext.Equals(currentTrackNode.themeContext))
                EffectsManager.Instance.DoEffect(EffectsManager.Instance.FindZoneName(newTrackNode.themeContext));
        }

        void AddMoonBugFuncs()
        {
            ToggleDebugStart(true);
        }
        #region moonbug behaviors

        private void ToggleDebugStart() { ToggleDebugStart(false); }
        private void ToggleDebugStart(bool setup)
        {
            if (!setup)
            {
                if (!debugStartingModeEnabled)
                {
                    debugStartingModeEnabled = true;
                }
                else
                {
                    int next = (int)debugStartingMode + 1;
                    if (next >= Enum.GetValues(typeof(StartingTracksMode)).Length)
                    {
                        next = 0;
                        debugStartingModeEnabled = false;
                    }
                    debugStartingMode = (StartingTracksMode)next;
                }

                if (GameController.Instance.state == GameController.State.MainMenu)
                {
                    GameController.Instance.MainMenu(true);
                }

                MoonBug.RemoveFunction(14);
            }
        }
        #endregion

        #region Facebook
        public bool hasFBLoggedInEver
        {
            get {
                if (_hasFBLoggedInEver == null)
                {
                    bool loggedIn = false;
                    if (User.Instance.GetSetting("FacebookLoggedIn", out loggedIn))
                    {
                        _hasFBLoggedInEver = loggedIn;
                    }
                    else
                    {
                        _hasFBLoggedInEver = false;
                    }
                }
                return _hasFBLoggedInEver.Value;
            }

            set {
                if (value != _hasFBLoggedInEver)
                {
                    _hasFBLoggedInEver = value;
                    User.Instance.SetSetting("FacebookLoggedIn", value);
                }
            }
        }

		/// <summary>
		/// Call this when you are connected via FB for the first time
		/// </summary>
		/// <returns><c>true</c> on the first connection, <c>false</c> otherwise.</returns>
		public bool FacebookConnected()
		{
            MoonBug.Log("[Facebook] Connected");

            //Achievements
            FFAchievementManager.Instance.CompleteChallenge("SocialButterfly");

			if (hasFBLoggedInEver == false)
			{
				hasFBLoggedInEver = true;
				FacebookReward.Instance.ShowMenu();
				return true;
			}
            return false;
        }
        #endregion

        private bool? _hasFBLoggedInEver = null;

        public void RunValidation()
        {
            for (int i = 0; i < themeData.Length; ++i)
            {
                themeData[i].RunValidation();
            }
        }

        [Serializable]
        public class Stats
        {
            private int loaded = 0;

			public float endlessDistanceSinceTutorial;
			public float vegasDayDistance;

            public void LoadStats()
            {
                loaded++;
                User.Instance.GetSetting("EndlessDistanceSinceTutorial", out endlessDistanceSinceTutorial);
				User.Instance.GetSetting("VegasDayDistance", out vegasDayDistance);
            }

            public void SaveStats()
            {
                if (loaded == 0)
                    UnityEngine.Debug.LogError("Trying to save stats without having attempted to load them first. This will wipe saved values!");

                User.Instance.SetSetting("EndlessDistanceSinceTutorial", endlessDistanceSinceTutorial);
				User.Instance.SetSetting("VegasDayDistance", vegasDayDistance);
            }
        }
    }
