/*
 * Checks per-frame game scripts by building each on a new GameObject, setting its fields and
 * stepping simulated time with EngineHost.RunFrame or RunFrames, then asserting on transforms,
 * materials, activity, animations, coroutines and EngineHost.Logs. Fields a script needs before it
 * starts are set in AddInactive's callback, and asserts made right after it with no frame run show
 * the start-up has already used them. Assert.Equal on vectors goes through Equals, which has no
 * tolerance, so the expected values are chosen to come out exact in float.
 */
using System.Collections;
using System.Collections.Generic;
using JaltaVan.Data;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Scripts that the engine drives each frame, built as a scene holds them.
	public class BehaviourTests : EngineTest
	{
		[Fact]
		public void RotateSpinsByItsSpeed()
		{
			Rotate rotate = new GameObject("Fan").AddComponent<Rotate>();
			rotate.rotateSpeed = new Vector3(0f, 90f, 0f);
			// At 90 degrees a second, one 0.5 s frame gives 45 degrees about y, checked to three
			// decimals.
			EngineHost.RunFrame(0.5f);
			Assert.Equal(45f, rotate.transform.localEulerAngles.y, 3);
		}

		[Fact]
		public void CrackTakesARandomSizeAndSpinEachTimeItIsShown()
		{
			Crack crack = new GameObject("Crack").AddComponent<Crack>();
			Vector3 first = crack.transform.localScale;
			Assert.InRange(first.x, 1.5f, 3f);
			Assert.Equal(first.x, first.z);
			// Uses the tolerant == rather than Assert.Equal, so float error from turning the
			// forward axis to -z still passes.
			Assert.True(new Vector3(0f, 0f, -1f) == crack.transform.rotation * Vector3.forward);
			crack.gameObject.SetActive(false);
			crack.gameObject.SetActive(true);
			Assert.NotEqual(first.x, crack.transform.localScale.x);
		}

		[Fact]
		public void RandomFlashLightsTheTargetForItsDuration()
		{
			GameObject target = new GameObject("Light");
			RandomFlash flash = AddInactive<RandomFlash>(new GameObject("Flash"), f => { f.target = target; f.minTime = 1f; f.maxTime = 1f; f.duration = 0.5f; });
			bool[] lit = new bool[8];
			for (int i = 0; i < lit.Length; i++)
			{
				EngineHost.RunFrame(0.25f);
				lit[i] = target.activeSelf;
			}
			// Samples fall at 0.25 s to 2.0 s. With the wait fixed at 1 s, the target shows at
			// 1.25, 1.5 and 1.75 s, which covers the 0.5 s duration, and it is off again at 2.0 s.
			Assert.Equal(new[] { false, false, false, false, true, true, true, false }, lit);
		}

		[Fact]
		public void PickupBobMovesAndTurnsFromItsCurves()
		{
			PickupBob bob = AddInactive<PickupBob>(new GameObject("Coin"), b => { b.m_YAxisCurve = Linear(1f, 2f); b.m_YRotCurve = Linear(1f, 1f); });
			EngineHost.RunFrame(0.5f);
			Assert.Equal(new Vector3(0f, 1f, 0f), bob.transform.localPosition);
			Assert.Equal(180f, bob.transform.localEulerAngles.y, 3);
			bob.gameObject.SetActive(false);
			bob.gameObject.SetActive(true);
			EngineHost.RunFrame(0.25f);
			// Half the time of the first check gives half the height (0.5 against 1), so the curve
			// restarted at zero on enabling instead of carrying on from 0.5 s.
			Assert.Equal(0.5f, bob.transform.localPosition.y, 4);
		}

		[Fact]
		public void PickupZRotateTurnsAboutZ()
		{
			PickupZRotate spin = AddInactive<PickupZRotate>(new GameObject("Gem"), z => z.m_ZRotate = Linear(2f, 2f));
			EngineHost.RunFrame(1f);
			Assert.Equal(5f, spin.transform.localEulerAngles.z, 3);
			// A pooled pickup enabled again starts its curve over.
			spin.gameObject.SetActive(false);
			spin.gameObject.SetActive(true);
			EngineHost.RunFrame(0.5f);
			Assert.Equal(2.5f, spin.transform.localEulerAngles.z, 3);
		}

		[Fact]
		public void AnimateUVsScrollsAndWraps()
		{
			// Lava and mud share one material; each scrolls a copy of its own.
			Material shared = new Material();
			GameObject water = new GameObject("Water");
			water.AddComponent<Renderer>().sharedMaterial = shared;
			AnimateUVs uvs = water.AddComponent<AnimateUVs>();
			uvs.speed = new Vector2(0.75f, -0.75f);
			uvs.hasBumpMap = false;
			GameObject mud = new GameObject("Mud");
			mud.AddComponent<Renderer>().sharedMaterial = shared;
			mud.AddComponent<AnimateUVs>().speed = new Vector2(0.25f, 0f);
			EngineHost.RunFrame(1f);
			EngineHost.RunFrame(1f);
			Material material = water.GetComponent<Renderer>().material;
			// Two 1 s frames move water by (1.5, -1.5), which wraps to (0.5, -0.5) and keeps its
			// sign as a float remainder does; mud's 0.25 × 2 = 0.5 needs no wrap.
			Assert.Equal(new Vector2(0.5f, -0.5f), material.GetTextureOffset("_MainTex"));
			Assert.Equal(new Vector2(0.5f, 0f), mud.GetComponent<Renderer>().material.GetTextureOffset("_MainTex"));
			Assert.Equal(Vector2.zero, shared.GetTextureOffset("_MainTex"));
			Assert.Equal(Vector2.zero, material.GetTextureOffset("_BumpMap"));
			uvs.hasBumpMap = true;
			EngineHost.RunFrame(1f);
			// After a third second the bump offset is (0.25, -0.25). That is the wrapped running
			// total of 2.25, not one frame's 0.75, so the bump map takes the accumulated offset.
			Assert.Equal(new Vector2(0.25f, -0.25f), material.GetTextureOffset("_BumpMap"));
		}

		[Fact]
		public void UnscaledTimeParticlesRunWhileTimeIsStopped()
		{
			GameObject root = new GameObject("Effect");
			GameObject sparks = new GameObject("Sparks");
			sparks.transform.parent = root.transform;
			sparks.SetActive(false);
			ParticleSystem system = sparks.AddComponent<ParticleSystem>();
			ParticleSystem smoke = root.AddComponent<ParticleSystem>();
			root.AddComponent<UnscaledTimeParticles>().speed = 2f;
			Time.timeScale = 0f;
			EngineHost.RunFrame(0.5f);
			// With timeScale 0, each system still gets 0.5 s of real time times speed 2, which is
			// 1, and this includes the system on the inactive child.
			Assert.Equal(new[] { 1f, 1f }, new[] { smoke.time, system.time });
		}

		[Fact]
		public void DisableErrorKeepsItsObjectActive()
		{
			GameObject go = new GameObject("Keep");
			go.AddComponent<DisableError>();
			go.SetActive(false);
			// Checked right after SetActive(false) with no frame run, so the script must turn the
			// object back on within that call.
			Assert.True(go.activeSelf);
		}

		[Fact]
		public void AnimationTriggerCrossFadesThenQueuesTheDefault()
		{
			Animation animation = new GameObject("Door").AddComponent<Animation>();
			animation.AddClip(new AnimationClip { name = "open", length = 1f }, "open");
			animation.AddClip(new AnimationClip { name = "idle", length = 1f }, "idle");
			AnimationTrigger trigger = new GameObject("Trigger").AddComponent<AnimationTrigger>();
			trigger.target = animation;
			trigger.triggerAnim = "open";
			trigger.defaultAnim = "idle";
			trigger.SendMessage("OnTriggerEnter", trigger.gameObject.AddComponent<Collider>());
			trigger.SendMessage("OnTriggerEnter", trigger.gameObject.GetComponent<Collider>());
			Assert.True(animation.IsPlaying("open"));
			// 1.25 s is past the 1 s 'open' clip, so the queued 'idle' has taken over; four more
			// frames reach 2.25 s, beyond one run of 'idle'.
			EngineHost.RunFrames(5, 0.25f);
			Assert.True(animation.IsPlaying("idle"));
			// The second entry came while "open" played, so nothing more was queued.
			EngineHost.RunFrames(4, 0.25f);
			Assert.False(animation.IsPlaying("idle"));
		}

		[Fact]
		public void ResetAnimationsRewindsAndStopsChildAnimations()
		{
			GameObject root = new GameObject("Character");
			GameObject body = new GameObject("Body");
			body.transform.parent = root.transform;
			Animation animation = body.AddComponent<Animation>();
			animation.AddClip(new AnimationClip { name = "run", length = 2f }, "run");
			animation.Play("run");
			EngineHost.RunFrame(0.5f);
			root.SetActive(false);
			// Added while the root is inactive, so activating it is the script's first enable. The
			// clip had run 0.5 s, so a time of 0 shows a rewind.
			root.AddComponent<ResetAnimations>();
			root.SetActive(true);
			Assert.Equal(0f, animation["run"].time);
			Assert.False(animation.IsPlaying("run"));
		}

		/// <summary>
		/// Logs each call by name. The methods are private and take no arguments, so only
		/// name-based calls such as messages reach them.
		/// </summary>
		class TweenReceiver : MonoBehaviour
		{
			public List<string> calls = new List<string>();
			void ResetToBeginning() { calls.Add("ResetToBeginning"); }
			void PlayForward() { calls.Add("PlayForward"); }
			void Reset() { calls.Add("Reset"); }
		}

		[Fact]
		public void ResetPanelRestartsTweensOnItselfOrItsChildren()
		{
			GameObject panel = new GameObject("Panel");
			TweenReceiver own = panel.AddComponent<TweenReceiver>();
			GameObject child = new GameObject("Button");
			child.transform.parent = panel.transform;
			TweenReceiver childTween = child.AddComponent<TweenReceiver>();
			AddInactive<ResetPanel>(panel, p => { });
			// Expects all three calls, in this order, on the child, and the same count on the
			// panel's own object.
			Assert.Equal(new[] { "ResetToBeginning", "PlayForward", "Reset" }, childTween.calls);
			Assert.Equal(3, own.calls.Count);

			GameObject single = new GameObject("Single");
			TweenReceiver singleTween = single.AddComponent<TweenReceiver>();
			GameObject singleChild = new GameObject("Child");
			singleChild.transform.parent = single.transform;
			TweenReceiver untouched = singleChild.AddComponent<TweenReceiver>();
			AddInactive<ResetPanel>(single, p => p.m_IncludeChildren = false);
			Assert.Equal(3, singleTween.calls.Count);
			Assert.Empty(untouched.calls);
			Assert.Empty(EngineHost.Logs);
		}

		[Fact]
		public void PlatformRequirementKeepsOnlyChinaSafeObjects()
		{
			GameObject safe = new GameObject("Safe");
			// SetField sets a field by name before start-up. With no frame run, the object with
			// m_ChinaSafe stays on and the one with only m_Google is switched off.
			AddInactive<PlatformRequirement>(safe, p => SetField(p, "m_ChinaSafe", true));
			GameObject unsafeObject = new GameObject("Unsafe");
			AddInactive<PlatformRequirement>(unsafeObject, p => SetField(p, "m_Google", true));
			Assert.True(safe.activeSelf);
			Assert.False(unsafeObject.activeSelf);
		}

		[Fact]
		public void UIAdvertCoroutinesWaitSixSeconds()
		{
			UIAdvert advert = new GameObject("Advert").AddComponent<UIAdvert>();
			bool done = false;
			advert.StartCoroutine(WaitFor(advert, "AutoRefreshTapjoy", () => done = true));
			// After five 1 s frames the six-second wait is not over; the sixth frame completes
			// both the named routine and WaitFor.
			EngineHost.RunFrames(5, 1f);
			Assert.False(done);
			EngineHost.RunFrame(1f);
			Assert.True(done);
		}

		/// <summary>
		/// Starts the named routine on owner and yields its Coroutine, so then runs only after that
		/// routine has finished.
		/// </summary>
		static IEnumerator WaitFor(MonoBehaviour owner, string routine, System.Action then)
		{
			yield return owner.StartCoroutine(routine);
			then();
		}

		[Fact]
		public void DataComponentLogsAnErrorWhenStartedWithoutData()
		{
			GameObject bare = new GameObject("Bare");
			bare.AddComponent<DataComponent>();
			AddInactive<DataComponent>(new GameObject("Ready"), d => d.InitFromData(new HUDData { HealthRatio = 1f }));
			// One frame starts both scripts. Only the one never given data logs, and its entry's
			// context is the GameObject, not the component.
			EngineHost.RunFrame();
			EngineHost.LogEntry error = Assert.Single(EngineHost.Logs);
			Assert.Equal(LogType.Error, error.type);
			Assert.Same(bare, error.context);
		}
	}
}
