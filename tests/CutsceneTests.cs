/*
 * Builds scene objects by hand and fills the public fields that ScreenCapture,
 * DebugCameraFXManager, a fade event and CutsceneManager read. It then calls their methods and
 * steps frames with EngineHost to check cameras, render textures, panels and sequence time.
 * FlashUI supplies the UI tree for the fade test. Sequence timing follows USSequencer: RunningTime
 * grows by each frame's deltaTime, and an event fires, is processed and ends against it.
 */
using System.Collections.Generic;
using JaltaVan;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

namespace Game.Tests
{
	// Screen capture, camera effects and cutscenes.
	public class CutsceneTests : EngineTest
	{
		[Fact]
		public void ScreenCaptureGivesATextureOfTheAskedSizeAndRestoresTheCamera()
		{
			ScreenCapture capture = new GameObject("Capture").AddComponent<ScreenCapture>();
			capture.m_BlurEffect = capture.gameObject.AddComponent<BlurOptimized>();
			Camera camera = new GameObject("Camera").AddComponent<Camera>();
			camera.gameObject.SetActive(false);
			RenderTexture previous = new RenderTexture(4, 4, 0);
			RenderTexture.active = previous;

			// The camera starts inactive and another RenderTexture is active. The asserts expect
			// both handed back as they were, with the blur off and no target texture left.
			Texture2D shot = capture.CaptureScreenshot(camera, 64, null, true);
			Assert.Equal(new[] { 64, 64 }, new[] { shot.width, shot.height });
			Assert.Equal("ScreenCapture", shot.name);
			Assert.False(capture.m_BlurEffect.enabled);
			Assert.False(camera.gameObject.activeSelf);
			Assert.Same(previous, RenderTexture.active);
			Assert.Null(camera.targetTexture);

			camera.clearFlags = CameraClearFlags.SolidColor;
			Texture2D wide = capture.CaptureScreenshot(camera, 32, 2f);
			Assert.Equal(32, wide.width);
			// Afterward the aspect reads 16/9 although 2f was the third argument, and the clear
			// flags set before the call are left alone.
			Assert.Equal(16f / 9f, camera.aspect);
			Assert.Equal(CameraClearFlags.SolidColor, camera.clearFlags);

			// The panel's widgets are started and updated before the capture: a badge takes its place at the top right.
			UIPanel panel = new GameObject("Panel").AddComponent<UIPanel>();
			panel.gameObject.AddComponent<UIWidget>();
			UIWidget badge = Child<UIWidget>(panel, "Badge");
			foreach (UIWidget.AnchorPoint anchor in new[] { badge.leftAnchor, badge.rightAnchor, badge.topAnchor, badge.bottomAnchor })
			{
				anchor.target = panel.transform;
				anchor.relative = 1f;
			}
			badge.rightAnchor.absolute = badge.topAnchor.absolute = 20;
			panel.gameObject.SetActive(false);
			Texture2D reused = new Texture2D(8, 8);
			// A texture passed in comes back as the same object and keeps its 8 pixel width,
			// though 16 was asked.
			Assert.Same(reused, capture.CaptureScreenshotUI(camera, panel, 16, reused));
			Assert.Equal(8, reused.width);
			// The panel was inactive, so this position shows the anchors were resolved during the
			// capture; the panel is inactive again afterward.
			Assert.Equal(new Vector3(60f, 60f, 0f), badge.transform.localPosition);
			Assert.DoesNotContain(EngineHost.Logs, l => l.message.Contains("has no receiver"));
			Assert.False(panel.gameObject.activeSelf);
		}

		[Fact]
		public void DebugCameraFXManagerStepsThroughTheFilters()
		{
			UI ui = new GameObject("UI").AddComponent<UI>();
			GameObject debugPanel = new GameObject("CameraFXDebug");
			debugPanel.AddComponent<UIPanel>();
			debugPanel.transform.parent = ui.transform;
			debugPanel.SetActive(false);
			GameObject cameraObject = new GameObject("Main Camera");
			cameraObject.tag = "MainCamera";
			cameraObject.AddComponent<Camera>();
			DebugCameraFXManager fx = new GameObject("FX").AddComponent<DebugCameraFXManager>();
			EngineHost.RunFrame();

			Behaviour[] filters = cameraObject.GetComponents<Behaviour>();
			// 94 is the Camera plus 93 filters added in the first frame, all of them left
			// disabled.
			Assert.Equal(94, filters.Length);
			Assert.All(filters, f => Assert.True(f is Camera || !f.enabled));
			fx.PrevFilter();
			Assert.True(cameraObject.GetComponent<CameraFilterPack_TV_Vintage>().enabled);
			// One step back from the start selects TV_Vintage, and one step forward from there
			// selects SuperHexagon, so the list wraps. Each step turns the previous filter off.
			fx.NextFilter();
			Assert.False(cameraObject.GetComponent<CameraFilterPack_TV_Vintage>().enabled);
			Assert.True(cameraObject.GetComponent<CameraFilterPack_AAA_SuperHexagon>().enabled);
			fx.NextFilter();
			Assert.True(cameraObject.GetComponent<CameraFilterPack_AAA_WaterDrop>().enabled);
			fx.ClearFilter();
			Assert.Single(cameraObject.GetComponents<Behaviour>(), f => f.enabled);

			fx.SendMessage("ToggleFilterTest");
			Assert.True(debugPanel.activeSelf);
			fx.SendMessage("ToggleFilterTest");
			Assert.False(debugPanel.activeSelf);
		}

		/// <summary>
		/// Returns the UI root and hands back the inactive flash panel and its sprite for the fade
		/// test to inspect.
		/// </summary>
		static UI FlashUI(out UIPanel flash, out UISprite sprite)
		{
			UI ui = new GameObject("UI").AddComponent<UI>();
			flash = new GameObject("CutsceneFlash").AddComponent<UIPanel>();
			flash.transform.parent = ui.transform;
			sprite = new GameObject("ManagedSprite CutsceneFlash").AddComponent<UISprite>();
			sprite.transform.parent = flash.transform;
			flash.gameObject.SetActive(false);
			return ui;
		}

		[Fact]
		public void FadeScreenEventShowsTheFlashAlongItsCurve()
		{
			UIPanel flash;
			UISprite sprite;
			FlashUI(out flash, out sprite);
			USSequencer sequence = new GameObject("Sequence").AddComponent<USSequencer>();
			GameObject eventObject = new GameObject("Fade");
			eventObject.transform.parent = sequence.transform;
			USNGUIFadeScreenEvent fade = eventObject.AddComponent<USNGUIFadeScreenEvent>();
			fade.FireTime = 1f;
			fade.Duration = 4f;

			sequence.Play();
			EngineHost.RunFrames(2, 0.5f);
			// Two 0.5 s frames bring the running time to FireTime 1, so the event fires and is
			// processed with 0 elapsed: panel shown, black sprite, alpha 0.
			Assert.True(flash.gameObject.activeSelf);
			Assert.Equal(Color.black, sprite.color);
			Assert.Equal(0f, flash.alpha);
			EngineHost.RunFrame(0.5f);
			Assert.Equal(0.5f, flash.alpha, 3);
			EngineHost.RunFrames(2, 0.5f);
			Assert.Equal(1f, flash.alpha);
			EngineHost.RunFrames(6, 0.5f);
			// Six more frames pass 5 s, which is FireTime plus Duration, so EndEvent has hidden
			// the panel.
			Assert.False(flash.gameObject.activeSelf);

			sequence.Stop();
			sequence.Play();
			EngineHost.RunFrames(4, 0.5f);
			Assert.True(flash.gameObject.activeSelf);
			sequence.Stop();
			// Stop calls StopEvent on each fired event. Here it is expected to hide the panel and
			// reset alpha to 0 while the event was still running at 2 s.
			Assert.False(flash.gameObject.activeSelf);
			Assert.Equal(0f, flash.alpha);
		}

		[Fact]
		public void CutsceneManagerPlaysPausesAndStopsACutscene()
		{
			CutsceneManager manager = new GameObject("Cutscenes").AddComponent<CutsceneManager>();
			manager.m_CutsceneCameraGameObject = new GameObject("CutsceneCamera");
			manager.m_CutsceneCameraGameObject.AddComponent<Camera>();
			manager.m_SubCutsceneCameraGameObject = new GameObject("SubCamera");
			manager.m_SubCutsceneCamera = manager.m_SubCutsceneCameraGameObject.AddComponent<Camera>();
			manager.m_CutsceneObjects = new GameObject("Props").transform;
			GameObject prop = new GameObject("Prop");
			prop.transform.parent = manager.m_CutsceneObjects;
			USSequencer intro = new GameObject("Intro").AddComponent<USSequencer>();
			intro.gameObject.SetActive(false);
			manager.m_CutsceneList = new[] { new CutsceneManager.CutsceneItem { m_Cutscene = intro, m_Name = "Intro" } };
			EngineHost.RunFrame();
			Assert.False(manager.CutsceneCameraGameObject);
			Assert.False(prop.activeSelf);

			manager.PlayCutscene("Intro", true);
			Assert.True(manager.IsPlaying);
			Assert.True(manager.CutsceneCameraGameObject && intro.gameObject.activeSelf);
			EngineHost.RunFrames(2, 0.5f);
			// Two 0.5 s frames after PlayCutscene give 1 s; while paused, the next frame adds
			// nothing.
			Assert.Equal(1f, intro.RunningTime);
			manager.PauseCutscene();
			EngineHost.RunFrame(0.5f);
			Assert.Equal(1f, intro.RunningTime);
			manager.ResumeCutscene();
			EngineHost.RunFrame(0.5f);
			manager.SetCutsceneTime(3f);
			// The RunningTime setter clamps to the range 0 to Duration, which is 10 by default, so
			// 3 is kept as given.
			Assert.Equal(3f, intro.RunningTime);
			manager.RestartCutscene();
			Assert.Equal(0f, intro.RunningTime);

			manager.CameraCenterFlocalPosition = new Vector2(0f, 400f);
			EngineHost.RunFrame();
			// A nonzero CameraCenterFlocalPosition shows in the projection matrix after a frame;
			// once stopped, a frame brings that entry back to 0.
			Assert.Equal(-1f, manager.CutsceneCamera.projectionMatrix[1, 2], 4);
			manager.StopCutscene();
			Assert.False(manager.IsPlaying || intro.gameObject.activeSelf || manager.CutsceneCameraGameObject);
			EngineHost.RunFrame();
			Assert.Equal(0f, manager.CutsceneCamera.projectionMatrix[1, 2]);

			manager.PlayCutscene("Outro", false);
			// An unknown name logs, and the last entry carries the missing name.
			Assert.Contains("Outro not found", EngineHost.Logs[EngineHost.Logs.Count - 1].message);
		}
	}
}
