/*
 * Tests that drive the game's UI components through a simulated engine. Each test builds a small
 * scene from new game objects, sets private fields by name where a component needs them, and
 * advances time with EngineHost frames before asserting on what is visible. Some tests call
 * StartGame first and work on the shared UI, Message and GameController instances. The other tests
 * use the helpers below for UI panels, Escape presses and sparkle sprites.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class UITests : EngineTest
	{
		/// <summary>
		/// Makes a UI holding one inactive child panel for each name given, so a test can check
		/// that opening a menu activates its panel.
		/// </summary>
		static UI MakeUI(params string[] panels)
		{
			UI ui = new GameObject("UI").AddComponent<UI>();
			foreach (string panel in panels)
				Child<UIPanel>(ui, panel).gameObject.SetActive(false);
			return ui;
		}

		/// <summary>
		/// Simulates the back key. The frame must run because the Escape press is only acted on
		/// during a frame.
		/// </summary>
		static void PressBack()
		{
			EngineHost.PressKey(KeyCode.Escape);
			EngineHost.RunFrame();
		}

		[Fact]
		public void BackButtonGoesThroughTheScreensStillShownThenToWhatTheFirstReplaced()
		{
			// Opening Gifts, Picker and then Gifts again leaves Gifts on top with Picker still
			// shown beneath it. So the first back press only closes Gifts.
			StartGame();
			UIScreen gifts = Screen<UIScreen>("Gifts");
			UIScreen picker = Screen<UIScreen>("Picker");
			gifts.ShowMenu();
			picker.ShowMenu();
			gifts.ShowMenu();
			PressBack();
			Assert.False(gifts.IsScreenActive);
			Assert.True(picker.IsScreenActive);
			// Showing and hiding the cancellable wait panel must not disturb the back stack: the
			// next back press still closes Picker.
			UI.Instance.DisplayWaitPanelWithCancelButton(true);
			UI.Instance.DisplayWaitPanelWithCancelButton(false);
			PressBack();
			Assert.False(picker.IsScreenActive);
			// Once nothing is left to go back to, back falls through to the exit callback. The
			// cast is needed to compare the delegate with the method group.
			Assert.True(GameController.Instance.BackButtonFN == (GameController.backButtonDelegate)UI.Instance.ExitApplicationCallback);
		}

		[Fact]
		public void MessageClosesWithItsCallbackByBackOrByItsButton()
		{
			StartGame();
			int closed = 0;
			// A message with no button label can be closed by the back key, which must run its
			// callback exactly once.
			Message.Instance.DisplaySimpleMessage("Offline", "Try again later", () => closed++);
			PressBack();
			Assert.Equal(1, closed);
			Message.Instance.DisplaySimpleMessage("Offline", "Try again later", () => closed++, "OK");
			Assert.Equal("OK", Message.Instance.m_ButtonLabel.text);
			// Sends OnClick to the label's parent object, which stands for pressing the message's
			// button.
			Message.Instance.m_ButtonLabel.transform.parent.SendMessage("OnClick");
			Assert.Equal(2, closed);
			Assert.False(Message.Instance.IsScreenActive);
			// Closing the message hands the back button back to the exit callback.
			Assert.True(GameController.Instance.BackButtonFN == (GameController.backButtonDelegate)UI.Instance.ExitApplicationCallback);
		}

		[Fact]
		public void UIUtilPlaysTweenGroupsAndSetsDepths()
		{
			UIWidget root = new GameObject("Root").AddComponent<UIWidget>();
			TweenScale grow = root.gameObject.AddComponent<TweenScale>();
			TweenScale shrink = root.gameObject.AddComponent<TweenScale>();
			TweenAlpha fade = root.gameObject.AddComponent<TweenAlpha>();
			// grow joins group 1 while the other two tweens keep their default group. Playing
			// group 0 then enables shrink and fade but not grow. Playing group 1 enables grow and
			// fade but not shrink.
			grow.tweenGroup = 1;
			UIWidget first = Child<UIWidget>(root, "First");
			// plain has no widget, so nested is reached through a bare transform. It still gets
			// the same depth as first (11), while second gets 12.
			Transform plain = new GameObject("Plain").transform;
			plain.parent = root.transform;
			UIWidget nested = Child<UIWidget>(plain, "Nested");
			UIWidget second = Child<UIWidget>(root, "Second");

			UIUtil.DisableAllTweens(root.gameObject);
			Assert.False(grow.enabled || shrink.enabled || fade.enabled);
			UIUtil.PlayTweenGroup(root.gameObject, 0);
			Assert.True(shrink.enabled && fade.enabled);
			Assert.False(grow.enabled);
			UIUtil.PlayTweenGroup(root.gameObject, 1);
			Assert.True(grow.enabled && fade.enabled);
			Assert.False(shrink.enabled);

			UIUtil.SetDepthRecursive(root, 10);
			Assert.Equal(new[] { 11, 11, 12 }, new[] { first.depth, nested.depth, second.depth });
			// The test expects 16 after an offset of 5.
			UIUtil.SetDepthFromParent(nested, 5);
			Assert.Equal(16, nested.depth);
			UIUtil.SetLayerRecursive(root.gameObject, 5);
			Assert.Equal(5, nested.gameObject.layer);
		}

		[Fact]
		public void UIUtilPagesAScrollViewThatOverflows()
		{
			UIScrollView view = new GameObject("View").AddComponent<UIScrollView>();
			UIPanel panel = view.gameObject.AddComponent<UIPanel>();
			panel.depth = 1;
			UIPanel inner = Child<UIPanel>(view, "Inner");
			// The outer panel, set to depth 1, ends at 3 and the inner panel at 2.
			UIUtil.SetDepthRecursiveOnPanels(panel, 2);
			Assert.Equal(new[] { 3, 2 }, new[] { panel.depth, inner.depth });
			UIWidget item = Child<UIWidget>(view, "Item");
			item.height = 80;
			// An 80-high item fits inside the view, so paging down reports that nothing moved.
			Assert.False(UIUtil.PageUpDownScrollView(UIUtil.EPageDirection.PageDown, view));

			item.height = 300;
			item.transform.localPosition = new Vector3(0, -200, 0);
			// A 300-high item lowered by 200 overflows the view. One page down moves the panel up
			// 100 and shifts clipOffset by -100 to match, leaving its bottom corner at -150.
			Assert.True(UIUtil.PageUpDownScrollView(UIUtil.EPageDirection.PageDown, view));
			Assert.Equal(new Vector3(0, 100, 0), panel.transform.localPosition);
			Assert.Equal(new Vector2(0, -100), panel.clipOffset);
			Assert.Equal(-150f, panel.localCorners[0].y);
			// Paged on until the content is all above the panel.
			item.transform.localPosition = new Vector3(0, -300, 0);
			// Of nine page-down attempts, only five report a move before the content has scrolled
			// past.
			Assert.Equal(5, Enumerable.Range(0, 9).Count(i => UIUtil.PageUpDownScrollView(UIUtil.EPageDirection.PageDown, view)));
		}

		[Fact]
		public void TimedScoreUpdatesCountUpOverTheirDuration()
		{
			// Starts from 100 and adds 100 over 2 seconds. Each 0.5-second frame shows another 25:
			// 125, 150, 175, then 200, where the update is complete.
			UIUtil.TimedIntScoreUpdate ints = new UIUtil.TimedIntScoreUpdate(2f, 100);
			ints.IncrementScore(100);
			List<int> shown = new List<int>();
			for (int i = 0; i < 4; i++)
			{
				EngineHost.RunFrame(0.5f);
				ints.Update();
				shown.Add(ints.GetCurrentValue());
			}
			Assert.Equal(new[] { 125, 150, 175, 200 }, shown);
			Assert.True(ints.IsComplete);

			UIUtil.TimedFloatScoreUpdate floats = new UIUtil.TimedFloatScoreUpdate(1f, 0f);
			// The count runs from 10 toward 15 over 1 second, so half a second gives 12.5. A
			// second increment raises the target to 20, which is reached after the later 1.5
			// seconds.
			floats.SetCurrentScore(10f);
			floats.IncrementScore(5f);
			EngineHost.RunFrame(0.5f);
			floats.Update();
			Assert.Equal(12.5f, floats.GetCurrentValue());
			floats.IncrementScore(5f);
			EngineHost.RunFrame(0.75f);
			floats.Update();
			EngineHost.RunFrame(0.75f);
			floats.Update();
			Assert.Equal(20f, floats.GetCurrentValue());
		}

		/// <summary>
		/// Makes a sparkle sprite with alpha, rotation and scale tweens. The alpha tween starts
		/// from 0 and lasts half a second.
		/// </summary>
		static UISprite Sparkle(Component parent)
		{
			UISprite sparkle = Child<UISprite>(parent, "Sparkle");
			TweenAlpha alpha = sparkle.gameObject.AddComponent<TweenAlpha>();
			alpha.from = 0f;
			alpha.duration = 0.5f;
			sparkle.gameObject.AddComponent<TweenRotation>().duration = 2f;
			sparkle.gameObject.AddComponent<TweenScale>();
			return sparkle;
		}

		[Fact]
		public void RazzleDazzleWaitsThenFadesASparkleInAndOut()
		{
			UIButton button = new GameObject("Button").AddComponent<UIButton>();
			GameObject go = new GameObject("Razzle");
			go.transform.parent = button.transform;
			go.AddComponent<TweenScale>();
			UISprite sparkle = Sparkle(go.transform);
			// minTime and maxTime are equal, so the wait before the sparkle shows is fixed. The
			// sparkle starts invisible with its alpha tween idle.
			RazzleDazzle razzle = AddInactive<RazzleDazzle>(go, r => { r.m_sparkles = new List<UISprite> { sparkle }; r.minTime = 1f; r.maxTime = 1f; });
			Assert.Equal(0f, sparkle.alpha);
			Assert.False(sparkle.GetComponent<TweenAlpha>().enabled);

			float step = Time.fixedDeltaTime;
			// Frames are stepped at fixedDeltaTime. After 52 steps the wait is over and the
			// rotation tween is running.
			EngineHost.RunFrames(52, step);
			Assert.True(sparkle.GetComponent<TweenRotation>().enabled);
			EngineHost.RunFrames(27, step);
			Assert.Equal(1f, sparkle.alpha);
			EngineHost.RunFrames(51, step);
			Assert.InRange(sparkle.alpha, 0.1f, 0.9f);
			EngineHost.RunFrames(30, step);
			Assert.Equal(0f, sparkle.alpha);

			// Turning the razzle on starts the scale tween on its object and disables the parent
			// button. Turning it off enables the button again.
			razzle.SetActive(true);
			Assert.True(go.GetComponent<TweenScale>().enabled);
			Assert.False(button.enabled);
			razzle.SetActive(false);
			Assert.True(button.enabled);
		}

		[Fact]
		public void BlurCounterCountsUpThenCallsBack()
		{
			BlurCounter counter = new GameObject("Counter").AddComponent<BlurCounter>();
			UILabel primary = Child<UILabel>(counter, "Score");
			UILabel blur = Child<UILabel>(counter, "Blur");
			AudioSource start = Child<AudioSource>(counter, "Start");
			start.clip = new AudioClip { length = 0.1f };
			AudioSource loop = Child<AudioSource>(counter, "Loop");
			SetField(counter, "m_PrimaryLabel", primary);
			SetField(counter, "m_BlurLabels", new[] { blur });
			SetField(counter, "m_ScoreCountStart", start);
			SetField(counter, "m_ScoreCountLoop", loop);
			SetField(counter, "m_AlphaNormal", 1f);
			SetField(counter, "m_AlphaCounting", 0.5f);

			int done = 0;
			// Counts from 0 to 120 over 1 second. The first value, 3, shows at once and the label
			// drops to the counting alpha. After 0.2 seconds the blur label shows 33 and the loop
			// sound has replaced the start sound.
			counter.CountUp(0, 120, 1f, () => done++);
			Assert.Equal("3", primary.text);
			Assert.Equal(0.5f, primary.alpha);
			EngineHost.RunFrames(10, 0.02f);
			Assert.Equal("33", blur.text);
			Assert.True(loop.gameObject.activeSelf && !start.gameObject.activeSelf);
			// By the end the label shows the target 120 and the callback has run once. The blur
			// label and loop sound are then switched off.
			EngineHost.RunFrames(40, 0.02f);
			Assert.Equal("120", primary.text);
			Assert.Equal(1, done);
			Assert.False(blur.gameObject.activeSelf || loop.gameObject.activeSelf);

			// A bonus on a high score counts one by one over the whole time.
			counter.CountUp(1000, 1020, 1f, () => done++);
			Assert.Equal("1001", primary.text);
			EngineHost.RunFrames(10, 0.02f);
			Assert.Equal("1004", primary.text);
			EngineHost.RunFrames(50, 0.02f);
			Assert.Equal(2, done);

			counter.CountUp(0, 40, 1f, () => done++);
			// Finishing instantly with false shows the target but never runs the callback: done
			// stays 2 even after a further second.
			counter.CompleteCountInstant(false);
			Assert.Equal("40", primary.text);
			EngineHost.RunFrames(60, 0.02f);
			Assert.Equal(2, done);
			counter.ShowValue(7);
			Assert.Equal("7", primary.text);
		}

		[Fact]
		public void DailyChallengeTileShowsItsDay()
		{
			DailyChallengeTile tile = new GameObject("Tile").AddComponent<DailyChallengeTile>();
			tile.gameObject.AddComponent<UIButton>();
			UILabel day = Child<UILabel>(tile, "Day");
			UILabel white = Child<UILabel>(tile, "DayWhite");
			UILabel quantity = Child<UILabel>(tile, "Quantity");
			UISprite background = Child<UISprite>(tile, "Background");
			GameObject tick = new GameObject("Tick");
			GameObject razzleObject = new GameObject("Razzle");
			razzleObject.transform.parent = tile.transform;
			razzleObject.AddComponent<TweenScale>();
			UISprite sparkle = Sparkle(razzleObject.transform);
			RazzleDazzle razzle = AddInactive<RazzleDazzle>(razzleObject, r => { r.m_sparkles = new List<UISprite> { sparkle }; r.minTime = 0.1f; r.maxTime = 0.1f; });
			SetField(tile, "m_DayLabel", day);
			SetField(tile, "m_DayLabelWhite", white);
			SetField(tile, "m_QuantityLabel", quantity);
			SetField(tile, "m_BackgroundSprite", background);
			SetField(tile, "m_Tick", tick);

			// Taking the effects of the arguments as this test sees them: with the third flag
			// false, the white day label shows and the plain label and tick are hidden. The last
			// flag turns on the sparkle and disables the button; scale stays 1.
			tile.Init("Day 4", false, 5, Color.white, false, true);
			Assert.Equal("Day 4", white.text);
			Assert.False(day.gameObject.activeSelf || tick.activeSelf);
			Assert.Equal(1f, tile.transform.localScale.x);
			Assert.True(razzle.enabled && razzleObject.GetComponent<TweenScale>().enabled);
			Assert.False(tile.GetComponent<UIButton>().enabled);
			EngineHost.RunFrames(8, 0.02f);
			Assert.InRange(sparkle.alpha, 0.01f, 0.9f);

			// Told to show no sparkle, the tile's sparkle that was fading in goes out and stays out.
			tile.Init("Day 3", true, 50, Color.black, true, false);
			Assert.Equal("Day 3", day.text);
			Assert.False(white.gameObject.activeSelf);
			Assert.Equal("50", quantity.text);
			Assert.Equal(Color.black, background.color);
			Assert.True(tick.activeSelf);
			Assert.Equal(1.25f, tile.transform.localScale.x);
			Assert.False(razzle.enabled);
			Assert.True(tile.GetComponent<UIButton>().enabled);
			EngineHost.RunFrames(30, 0.02f);
			Assert.Equal(0f, sparkle.alpha);
		}

		[Fact]
		public void VariableSegmentedProgressBuildsAndLightsSegments()
		{
			VariableSegmentedProgress progress = new GameObject("Progress").AddComponent<VariableSegmentedProgress>();
			GameObject segment = new GameObject("SegmentTemplate");
			segment.AddComponent<UISprite>();
			Transform segments = new GameObject("Segments").transform;
			Transform dividers = new GameObject("Dividers").transform;
			SetField(progress, "m_SegmentTemplate", segment);
			SetField(progress, "m_DividerTemplate", new GameObject("DividerTemplate"));
			SetField(progress, "m_SegmentGroup", segments);
			SetField(progress, "m_DividerGroup", dividers);
			SetField(progress, "m_SegmentPadding", 4);
			SetField(progress, "m_Widget", progress.gameObject.AddComponent<UIWidget>());

			// Setting the count twice must replace the old segments: only four remain.
			progress.SegmentCount = 3;
			progress.SegmentCount = 4;
			Assert.Equal(4, segments.childCount);
			// Four segments are spaced 25 apart around zero, with the three dividers halfway
			// between them.
			Assert.Equal(new[] { -37.5f, -12.5f, 12.5f, 37.5f }, new[] { 0, 1, 2, 3 }.Select(i => segments.Find("Segment_" + i).localPosition.y));
			Assert.Equal(new[] { -25f, 0f, 25f }, new[] { 0, 1, 2 }.Select(i => dividers.Find("Divider_" + i).localPosition.y));
			Assert.Equal(23, segments.Find("Segment_0").GetComponent<UISprite>().height);
			// The template is left inactive once the copies are made.
			Assert.False(segment.activeSelf);

			progress.Value = 2;
			Assert.True(segments.Find("Segment_1").gameObject.activeSelf);
			Assert.False(segments.Find("Segment_2").gameObject.activeSelf);
			// With value 2, segments 0 and 1 are lit, and the next location is segment 2's world
			// position.
			Assert.Equal(segments.Find("Segment_2").position, progress.GetNextSegmentWorldLocation());
			// A value above the count is clamped to 4. When every segment is lit there is no next
			// segment, so the location is Vector3.zero.
			progress.Value = 9;
			Assert.Equal(4, progress.Value);
			Assert.Equal(Vector3.zero, progress.GetNextSegmentWorldLocation());
		}

		[Fact]
		public void TableRefresherRepositionsTheTableEachFrame()
		{
			UITable table = new GameObject("Table").AddComponent<UITable>();
			table.gameObject.AddComponent<TableRefresher>();
			Child<UIWidget>(table, "First").height = 30;
			EngineHost.RunFrame();
			// A child added after the first frame is placed below the 30-high first child on the
			// next frame, so its y is -30.
			UIWidget late = Child<UIWidget>(table, "Late");
			EngineHost.RunFrame();
			Assert.Equal(-30f, late.transform.localPosition.y);
		}

		[Fact]
		public void DailyEventOverlayHidesWhenTheEventEndsAndOpensTheGoals()
		{
			UI ui = MakeUI("Goals");
			MultiChildMenu<GoalsMenu> goals = Child<MultiChildMenu<GoalsMenu>>(ui, "Goals");
			GoalsMenu dailyPage = Child<GoalsMenu>(goals, "DailyEvent");
			GoalsMenu missions = Child<GoalsMenu>(goals, "Missions");
			DailyEventManager events = new GameObject("Events").AddComponent<DailyEventManager>();
			UIDailyEventItemOverlay overlay = new GameObject("Overlay").AddComponent<UIDailyEventItemOverlay>();

			// With showDailyEventOnClick false, pressing does nothing and the Goals panel stays
			// inactive.
			overlay.OnDailyEventPressed();
			Assert.False(ui.GetComponentsInChildren<UIPanel>(true)[0].gameObject.activeSelf);
			overlay.showDailyEventOnClick = true;
			// When enabled, pressing opens the Goals panel on the daily event page, not on
			// missions.
			overlay.OnDailyEventPressed();
			Assert.True(ui.GetComponentsInChildren<UIPanel>(true)[0].gameObject.activeSelf);
			Assert.True(dailyPage.gameObject.activeSelf);
			Assert.False(missions.gameObject.activeSelf);

			// The overlay stays visible while the event's end time is in the future and hides on
			// the first frame after it has passed.
			events.CurrentEvent = new DailyEvent { EndTime = DateTime.UtcNow.AddHours(1) };
			EngineHost.RunFrame();
			Assert.True(overlay.gameObject.activeSelf);
			events.CurrentEvent.EndTime = DateTime.UtcNow.AddSeconds(-1);
			EngineHost.RunFrame();
			Assert.False(overlay.gameObject.activeSelf);
		}
	}
}
