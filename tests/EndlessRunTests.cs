/*
 * Drives an endless run frame by frame from the game's start and checks it through the track
 * nodes. The runner must stay near the piece it is on, and each placed piece must leave in the
 * direction the next one enters. Pieces must be reused, themes must change in order, and touching
 * pickups must collect them. StartRun readies the track with FinishInitialisingTrack, gives it ten
 * frames, then calls GameIntro and StartEndless, the order every run test here relies on.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The endless run, from the start: the runner on the track, the pieces placed ahead of it, and what it collects.
	public class EndlessRunTests : EngineTest
	{
		/// <summary>
		/// Hides the base class's StartRun with one that sets the tutorial flag before the track
		/// coroutine starts, so the flag is already set during the ten frames the coroutine runs.
		/// </summary>
		static GameController StartRun(bool tutorialComplete)
		{
			GameController game = StartGame();
			game.tutorialComplete = tutorialComplete;
			game.StartCoroutine(game.FinishInitialisingTrack());
			EngineHost.RunFrames(10);
			game.GameIntro();
			game.StartEndless();
			return game;
		}

		/// <summary>
		/// Unit direction of travel at tf along the point's alignment, found by turning world
		/// forward by the orientation there; the tests pass 0 for a piece's entry and 1 for its
		/// exit.
		/// </summary>
		static Vector3 Forward(TrackRefConnectionPoint point, float tf)
		{
			return point.GetAlignment().GetOrientationFast(tf) * Vector3.forward;
		}

		[Fact]
		public void RunnerFollowsTheTrackOntoPiecesTurnedToItsBendsThatGoBackToTheirPools()
		{
			GameController game = StartRun(true);
			HashSet<TrackRefBase> pieces = new HashSet<TrackRefBase>();
			HashSet<string> prefabs = new HashSet<string>();
			for (int second = 0; second < 60; second++)
			{
				EngineHost.RunFrames(30, 1f / 30f);
				TrackNode node = game.endlessController.currentNode;
				pieces.Add(node.trackInstance);
				prefabs.Add(node.trackPrefab.name);
				// Samples the current piece's entry alignment at 41 points, k/40 from 0 to 1 (k =
				// 20 is the midpoint), and keeps the one nearest the runner; under one unit counts
				// as being on that piece.
				float offTrack = float.MaxValue;
				for (int k = 0; k <= 40; k++)
					offTrack = Mathf.Min(offTrack, Vector3.Distance(node.trackInstance.inputs[0].GetAlignment().Interpolate(k / 40f), HugoController.Instance.transform.position));
				Assert.True(offTrack < 1f);
				// Follows the first child down to the end of the placed chain; a dot of two unit
				// directions above 0.999 means an exit and the next entry agree within about 2.6
				// degrees.
				for (TrackNode ahead = node; ahead.childNodes[0] != null; ahead = ahead.childNodes[0])
					Assert.True(Vector3.Dot(Forward(ahead.trackInstance.outputs[0], 1f), Forward(ahead.childNodes[0].trackInstance.inputs[0], 0f)) > 0.999f);
			}
			// Names are cut at the first space, so numbered variants count as their kind; the set
			// must give exactly Start, Straight and Bend, in that order.
			Assert.Equal(new[] { "Start", "Straight", "Bend" }, new List<string>(prefabs).ConvertAll(name => name.Split(' ')[0]));
			// Sixty simulated seconds must cover over 1000 units while no more than six distinct
			// piece instances appear, so passed pieces have to be handed back and placed again.
			Assert.True(HugoController.Instance.Distance > 1000f);
			Assert.True(pieces.Count <= 6, pieces.Count + " pieces made");
		}

		[Fact]
		public void TutorialPiecesComeStraightAfterTheStartPiece()
		{
			// Builds a one-piece tutorial list, a 10-unit straight from the origin, and checks by
			// reference that the node right after the starting node uses that very prefab.
			GameController game = StartGame();
			TrackSectionListData tutorial = new GameObject("Tutorial").AddComponent<TrackSectionListData>();
			tutorial.tracks = new[] { Scenes.TrackPiece("Tutorial", Vector3.zero, new Vector3(0f, 0f, 10f)) };
			game.tutorialTrackList = tutorial;
			game.StartCoroutine(game.FinishInitialisingTrack());
			EngineHost.RunFrames(10);
			Assert.Same(tutorial.tracks[0], game.endlessController.currentNode.childNodes[0].trackPrefab);
		}

		[Fact]
		public void ThemeMovesOnAtTheTransitionsWithItsZoneAndEveryRunStarts()
		{
			GameController game = StartRun(true);
			// Zone 1 is given music value 1 so that the music playing at the end can be traced to
			// that zone.
			MusicBehaviour.Music nightMusic = (MusicBehaviour.Music)1;
			EffectsManager.Instance.m_Zones[1].m_Music = nightMusic;
			ThemeData theme = game.GetActiveThemeData();
			List<string> themes = new List<string>();
			// 1800 frames of 1/30 s are sixty seconds; a theme name is recorded only when it
			// differs from the last one, so the list holds the sequence of changes.
			for (int frame = 0; frame < 1800; frame++)
			{
				EngineHost.RunFrame(1f / 30f);
				string current = game.endlessController.currentNode.themeContext.name;
				if (themes.Count == 0 || themes[themes.Count - 1] != current)
					themes.Add(current);
			}
			// Day, then the day bridge, then night; reaching night resets the day distance to zero
			// and leaves zone 1's music playing.
			Assert.Equal(new[] { theme.day.name, theme.dayBridge.name, theme.night.name }, themes);
			Assert.Equal(0f, game.stats.vegasDayDistance);
			Assert.Equal(nightMusic, MusicBehaviour.Instance.playing);

			// After a run that ended in the day bridge, the next starts the transition's least distance before the night.
			game.stats.vegasDayDistance = 1000f;
			// ExitGame runs before the track is rebuilt, so the next run is placed with the day
			// distance set just above.
			game.ExitGame(null);
			game.StartCoroutine(game.FinishInitialisingTrack());
			EngineHost.RunFrames(10);
			themes.Clear();
			// Lists the theme of every placed node through the first child until none is left: two
			// day pieces followed directly by two night pieces, with no bridge.
			for (TrackNode node = game.endlessController.currentNode; node != null; node = node.childNodes[0])
				themes.Add(node.themeContext.name);
			Assert.Equal(new[] { theme.day.name, theme.day.name, theme.night.name, theme.night.name }, themes);
		}

		[Fact]
		public void RunnerCollectsThePickupsItTouches()
		{
			new GameObject("Pickups").AddComponent<PickupManager>();
			Collider runner = new GameObject("Hugo", typeof(HugoController)).AddComponent<Collider>();
			// A ring stays to send its coins to the runner, and they can be collected only once it has been.
			GameObject ringObject = new GameObject("Ring");
			// The ring is added while inactive and activated only after its flag is set, so its
			// enable-time code already sees DontDisableOnCollect.
			ringObject.SetActive(false);
			CoinPickup coin = Child<CoinPickup>(ringObject.transform, "Coin");
			Collider coinCollider = coin.gameObject.AddComponent<Collider>();
			ringObject.AddComponent<RingPickup>().m_BehaviourFlags = PickupBase.eBehaviour.DontDisableOnCollect;
			ringObject.SetActive(true);
			// In order: a coin touch while the ring is uncollected leaves the coin active,
			// touching the ring leaves the ring active because of its flag, and only then does the
			// coin touch collect and deactivate it.
			EngineHost.Touch(runner, coinCollider);
			Assert.True(coin.gameObject.activeSelf);
			EngineHost.Touch(runner, ringObject.AddComponent<Collider>());
			Assert.True(ringObject.activeSelf);
			EngineHost.Touch(runner, coinCollider);
			Assert.False(coin.gameObject.activeSelf);
		}
	}
}
