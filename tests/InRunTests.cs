/*
 * Builds single objects on bare GameObjects, starting the game scene only where a test needs it,
 * and steps them with set frame times to check what they do each frame. The objects are pickups
 * and their manager, a ring of coins, a pickup glow, a pursuer and the runner, cutscene posing and
 * animation, local notifications, the video recorder and the instantiation tester. Objects whose
 * fields matter at enable time are built inactive and activated once those fields are set.
 * Registered reads the manager's private list of active pickups by reflection.
 */
using System.Collections.Generic;
using System.Linq;
using JaltaVan;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Objects met during a run, and the device services around it.
	public class InRunTests : EngineTest
	{
		static Transform Node(Transform parent, string name)
		{
			Transform node = new GameObject(name).transform;
			node.SetParent(parent, false);
			return node;
		}

		// The pickups registered with the manager, which keeps them for power-ups to reach.
		static List<PickupBase> Registered(PickupManager manager)
		{
			return (List<PickupBase>)typeof(PickupManager).GetField("m_ActivePickups", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(manager);
		}

		/// <summary>
		/// A bare runner at (0, 0, 10), the point the ring test measures its coins against.
		/// </summary>
		static HugoController Hugo()
		{
			HugoController hugo = new GameObject("Hugo").AddComponent<HugoController>();
			hugo.transform.position = new Vector3(0f, 0f, 10f);
			return hugo;
		}

		[Fact]
		public void PickupsRegisterWhileEnabledAndAreAttracted()
		{
			PickupManager manager = new GameObject("Pickups").AddComponent<PickupManager>();
			CoinPickup coin = new GameObject("Coin").AddComponent<CoinPickup>();
			// A coin registers when created and leaves the list when deactivated.
			Assert.Contains(coin, Registered(manager));
			coin.m_AttractMagnet = true;
			// Reactivation clears m_AttractMagnet.
			coin.gameObject.SetActive(false);
			Assert.DoesNotContain(coin, Registered(manager));
			coin.gameObject.SetActive(true);
			Assert.False(coin.m_AttractMagnet);

			// Attracting at speed 10 toward a point far ahead, after frames of 0.5 s each.
			float[] steps = new float[2];
			for (int i = 0; i < 2; i++)
			{
				EngineHost.RunFrame(0.5f);
				float before = coin.transform.position.z;
				coin.Attract(new Vector3(0f, 0f, 100f), 10f);
				steps[i] = coin.transform.position.z - before;
			}
			// The first step is 2.5 and the second 5, which is speed times frame time (10 × 0.5).
			Assert.Equal(new[] { 2.5f, 5f }, steps);
		}

		[Fact]
		public void RingPickupArrangesItsCoinsAndSendsThemToTheRunner()
		{
			PickupManager manager = new GameObject("Pickups").AddComponent<PickupManager>();
			Hugo();
			GameObject ringObject = new GameObject("Ring");
			ringObject.SetActive(false);
			RingPickup ring = ringObject.AddComponent<RingPickup>();
			ring.coinRoot = new GameObject("Coins").transform;
			ring.coinRoot.SetParent(ringObject.transform, false);
			ring.scaleCurve = Linear(1f, 1f);
			for (int i = 0; i < 4; i++)
				Child<CoinPickup>(ring.coinRoot, "c" + i);
			// Arranged while inactive: the coins are renamed by index and, in the checks below,
			// spread a quarter turn apart on a circle of radius 1.5.
			ring.ArrangeChildCoins();
			ringObject.SetActive(true);
			CoinPickup[] coins = ringObject.GetComponentsInChildren<CoinPickup>();
			Assert.Equal("Coin 2", coins[2].name);
			// Rotation offsets go up by 45 degrees per coin while the positions run top, right,
			// bottom.
			Assert.Equal(new[] { 0f, 45f, 90f, 135f }, System.Array.ConvertAll(coins, c => c.localRotOffset));
			Assert.True(coins[0].transform.localPosition == new Vector3(0f, 1.5f, 0f));
			Assert.True(coins[1].transform.localPosition == new Vector3(1.5f, 0f, 0f));
			Assert.True(coins[2].transform.localPosition == new Vector3(0f, -1.5f, 0f));
			// The last coin is flagged IgnoredByPickup.
			Assert.True((coins[3].m_BehaviourFlags & PickupBase.eBehaviour.IgnoredByPickup) != 0);
			Assert.Contains(ring, Registered(manager));

			// Collecting the ring unregisters it and clears the first coin's flags; five 0.1 s
			// frames bring that coin over one unit closer to the runner.
			ring.OnPickup();
			Assert.DoesNotContain(ring, Registered(manager));
			Assert.Equal((PickupBase.eBehaviour)0, coins[0].m_BehaviourFlags);
			float before = Vector3.Distance(coins[0].transform.position, new Vector3(0f, 0f, 10f));
			EngineHost.RunFrames(5, 0.1f);
			Assert.True(Vector3.Distance(coins[0].transform.position, new Vector3(0f, 0f, 10f)) < before - 1f);
		}

		[Fact]
		public void PickupGlowFacesTheCameraAndSpinsItsGlow()
		{
			CameraController cameras = new GameObject("Cameras").AddComponent<CameraController>();
			cameras.mainCamera = Child<Camera>(cameras.transform, "Main");
			// With the camera on +x, the glow must end up facing right.
			cameras.mainCamera.transform.position = new Vector3(10f, 0f, 0f);
			GameObject glowObject = new GameObject("Glow");
			glowObject.SetActive(false);
			PickupGlow glow = glowObject.AddComponent<PickupGlow>();
			glow.m_ScaleCurve = Linear(1f, 2f);
			Transform glowy = Node(glowObject.transform, "Glowy_1");
			glowObject.SetActive(true);
			EngineHost.RunFrame(0.5f);
			EngineHost.RunFrame(0.5f);
			Assert.True(glowObject.transform.forward == Vector3.right);
			// After two 0.5 s frames the child has turned 50 degrees about z, and its scale is 1,
			// the value Linear(1, 2) gives at 0.5.
			Assert.Equal(50f, glowy.localEulerAngles.z, 3);
			Assert.Equal(1f, glowy.localScale.x, 4);
		}

		[Fact]
		public void ScyllaClosesInOnTheRunnerThenFallsBack()
		{
			StartRun();
			new GameObject("Follow").AddComponent<FollowManager>();
			// The pursuer's distance is measured against the runner's transform root, along the
			// way the runner faces.
			Transform runner = HugoController.Instance.m_HugoTransformRoot;
			GameObject root = new GameObject("Scylla");
			root.SetActive(false);
			Scylla scylla = root.AddComponent<Scylla>();
			scylla.m_Scylla = Node(root.transform, "Body");
			scylla.m_ScyllaSub = Node(scylla.m_Scylla, "Sub");
			scylla.m_AnimationRoot = Node(scylla.m_ScyllaSub, "Anim");
			// Distance curve rising linearly to 10 over one second.
			scylla.m_ScyllaDistanceCurve = Linear(1f, 10f);
			scylla.m_ScyllaBob = Linear(1f, 1f);
			scylla.m_Animation = root.AddComponent<Animation>();
			scylla.m_Animation.AddClip(new AnimationClip { name = "OnFoot_Cycle", length = 1f }, "OnFoot_Cycle");
			scylla.m_EngineSound = Child<AudioSource>(root.transform, "Engine");
			scylla.m_HornSound = Child<AudioSource>(root.transform, "Horn");
			scylla.m_HornClips = new[] { new AudioClip { name = "horn" } };
			scylla.m_EngineVolume = 0.5f;
			root.SetActive(true);
			// How far behind the runner the pursuer is, along the way the runner faces.
			System.Func<float> behind = () => Vector3.Dot(runner.position - scylla.m_Scylla.position, runner.forward);

			scylla.BossFollowPlayer = true;
			EngineHost.RunFrame(0.25f);
			// A quarter second in, the pursuer is 2.5 behind, the curve's value there, with the
			// engine playing at 0.5 volume and the run cycle animating.
			Assert.Equal(2.5f, behind(), 3);
			Assert.True(scylla.m_EngineSound.isPlaying && scylla.m_Animation.IsPlaying("OnFoot_Cycle"));
			Assert.Equal(0.5f, scylla.m_EngineSound.volume);
			EngineHost.RunFrames(20, 0.25f);
			// After 5.25 s in all it holds between 10 and 11 behind, its sub-object has moved off
			// zero and the horn has played.
			Assert.InRange(behind(), 10f, 11f);
			Assert.NotEqual(Vector3.zero, scylla.m_ScyllaSub.localPosition);
			Assert.NotEmpty(scylla.m_HornSound.m_OneShots);

			// Released, it is 5 behind half a second later, the curve's 0.5 value; after another
			// half second its body is hidden and the engine is silent.
			scylla.BossFollowPlayer = false;
			EngineHost.RunFrame(0.5f);
			Assert.Equal(5f, behind(), 3);
			EngineHost.RunFrame(0.5f);
			Assert.False(scylla.m_ScyllaSub.gameObject.activeSelf || scylla.m_EngineSound.isPlaying);
		}

		[Fact]
		public void CutsceneCharactersDriveTheRunnersPoseAndAnimation()
		{
			HugoController hugo = Hugo();
			hugo.m_HugoAnimationManager = hugo.gameObject.AddComponent<HugoAnimationManager>();
			Animation animation = hugo.gameObject.AddComponent<Animation>();
			AnimationClip wave = new AnimationClip { name = "Wave", length = 2f };
			animation.AddClip(wave, "Wave");
			hugo.m_HugoAnimationManager.m_Animation = animation;
			hugo.m_HugoAnimationManager.m_Clips = new[] { wave };
			CutsceneCharacter stand = new GameObject("Stand").AddComponent<CutsceneCharacter>();
			stand.transform.position = new Vector3(3f, 1f, 0f);
			stand.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
			// One frame later the runner stands where the cutscene character is and faces the same
			// way.
			EngineHost.RunFrame();
			Assert.Equal(new Vector3(3f, 1f, 0f), hugo.transform.position);
			Assert.True(hugo.transform.rotation == Quaternion.Euler(0f, 90f, 0f));

			USSequencer sequence = new GameObject("Sequence").AddComponent<USSequencer>();
			USCharacterPlayAnimEvent play = Child<USCharacterPlayAnimEvent>(sequence.transform, "Play");
			play.animationName = "Wave";
			// At playback speed 0.5 the event's duration becomes 4, the 2-second clip divided by
			// 0.5.
			play.playbackSpeed = 0.5f;
			play.AffectedObject = hugo.gameObject;
			play.Duration = 3f;
			sequence.Play();
			EngineHost.RunFrame(0.5f);
			Assert.Equal(4f, play.Duration);
			EngineHost.RunFrame(0.5f);
			Assert.Equal(0.5f, animation["Wave"].speed);
			// After one second in all, the clip runs at speed 0.5 with time 0.5, and its state is
			// not enabled.
			Assert.Equal(0.5f, animation["Wave"].time, 3);
			Assert.False(animation["Wave"].enabled);
			sequence.Stop();
			Assert.False(animation.IsPlaying("Wave"));
		}

		[Fact]
		public void LocalNotificationsAreScheduledOnPauseAndCancelledOnResume()
		{
			StartGame();
			// Cleared after start-up so only the schedule made on pause is counted.
			LocalNotificationsAndroid.Scheduled.Clear();
			new GameObject("Letters").AddComponent<LetterPickupManager>();
			GameObject go = new GameObject("Notifications");
			go.SetActive(false);
			LocalNotificationsMgr notifications = go.AddComponent<LocalNotificationsMgr>();
			notifications.notificationTextIds = new[] { "A", "B", "C" };
			notifications.dailyChallengeTextId = "Daily";
			notifications.idleDays = new[] { 1, 2, 3 };
			notifications.challengeDays = new[] { 1, 2 };
			go.SetActive(true);
			EngineHost.RunFrame();

			// Pausing schedules the notifications; the test reads them in the order they are
			// stored.
			EngineHost.SetApplicationPaused(true);
			List<string> messages = new List<string>();
			foreach (LocalNotificationsAndroid.Notification n in LocalNotificationsAndroid.Scheduled.Values)
				messages.Add(n.message);
			// Expects two notifications if it is before 20:00 local time, otherwise one, then one
			// more, then three idle ones; the last three hold A, B and C in any order.
			bool tonight = System.DateTime.Now.TimeOfDay < new System.TimeSpan(20, 0, 0);
			Assert.Equal((tonight ? 2 : 1) + 1 + 3, messages.Count);
			Assert.Equal(new[] { "A", "B", "C" }, messages.GetRange(messages.Count - 3, 3).OrderBy(m => m));
			// An error that mentions day 0 or day 1 must be logged.
			Assert.Contains(EngineHost.Logs, l => l.type == LogType.Error && l.message.Contains("day 0 or day 1"));

			// Resuming cancels all scheduled notifications, and the Test message schedules the
			// same number again.
			EngineHost.SetApplicationPaused(false);
			Assert.Empty(LocalNotificationsAndroid.Scheduled);
			notifications.SendMessage("Test");
			Assert.Equal(messages.Count, LocalNotificationsAndroid.Scheduled.Count);
		}

		[Fact]
		public void VideoRecorderStopsAtOnceAndOutlivesTheScene()
		{
			Scenes.Register();
			HugoVideoRecorder recorder = new GameObject("Recorder").AddComponent<HugoVideoRecorder>();
			EngineHost.RunFrame();
			bool closed = false;
			// With nothing recording, the stop callback runs at once.
			recorder.StopRecording(() => closed = true);
			Assert.True(closed);
			Assert.False(recorder.IsRecording);
			// The recorder is still alive after scene 0 loads.
			EngineHost.LoadScene(0);
			Assert.False(recorder == null);
		}

		[Fact]
		public void InstantiateTesterKeepsUnderThreeSecondsOfCopies()
		{
			Hugo();
			InstantiateTester tester = new GameObject("Tester").AddComponent<InstantiateTester>();
			tester.objects = new List<GameObject> { new GameObject("Tile"), new GameObject("Other") };
			tester.specificObjectIndex = 1;
			// Only the object at index 1 is copied, at ten per second.
			tester.spawnRate = 10;
			EngineHost.RunFrame(0.01f);
			EngineHost.RunFrame(0.35f);
			// Three copies exist after these two frames, all copies of Other, and the first is
			// inactive.
			Assert.Equal(3, tester.transform.childCount);
			Assert.All(tester.GetComponentsInChildren<Transform>(true).Skip(1), copy => Assert.StartsWith("Other", copy.name));
			Assert.False(tester.transform.GetChild(0).gameObject.activeSelf);
			EngineHost.RunFrames(10, 1f);
			// After ten more seconds 29 copies remain, just under three seconds' worth at ten per
			// second, so older copies are removed.
			Assert.Equal(29, tester.transform.childCount);
		}
	}
}
