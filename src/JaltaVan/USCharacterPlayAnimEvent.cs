/*
 * Sequencer event that plays a named clip on the Animation component held by HugoController's
 * animation manager. FireEvent looks up the clip and starts it, storing it in animationClip.
 * Update and ProcessEvent both read animationClip, so they do nothing until a FireEvent has found
 * a clip. ProcessEvent poses the character at a given time in the event, and StopEvent stops that
 * component.
 */
using UnityEngine;

namespace JaltaVan
{
	[USequencerFriendlyName("Play Animation (Character)")]
	[USequencerEvent("BrivaRo/Play Animation")]
	public class USCharacterPlayAnimEvent : USEventBase
	{
		public WrapMode	wrapMode		= WrapMode.Default;
		public string	animationName	= string.Empty;
		public float	playbackSpeed	= 1f;

		// Don't have a member of type animation, must fetch animation clip
		AnimationClip animationClip;

		/// <summary>
		/// Keeps Duration equal to clip length over speed: a 2 s clip at speed 0.5 lasts 4 s. Loop
		/// mode leaves Duration as set.
		/// </summary>
		public void Update()
		{
			// Update the duration of this cutscene based on its clip.
			if(wrapMode != WrapMode.Loop && animationClip != null)
			{
				Duration = animationClip.length / playbackSpeed;
			}
		}

		public override void FireEvent()
		{
			// Get the animation clip, don't store a copy on load
			// as the model may change after saving (eg characters that are actually levers)
			animationClip = HugoController.Instance.m_HugoAnimationManager.FindAnimationClip(animationName);

			if(!animationClip) {
				return;
			}

			Animation animationComponent = HugoController.Instance.m_HugoAnimationManager.m_Animation;
			
			if(!animationComponent)
			{
				Debug.Log("Attempting to play an animation on a GameObject without an Animation Component from USPlayAnimEvent.FireEvent");
				return;
			}

			animationComponent.wrapMode	= wrapMode;
			animationComponent.Play(animationClip.name);

			// The state is read after Play so the speed applies to the running clip.
			AnimationState animationState = animationComponent[animationClip.name];
			if(!animationState)
				return;
			
			animationState.speed = playbackSpeed;
		}

		/// <summary>
		/// deltaTime is used as time since the event started: 1.5 at speed 2 poses the clip at 3 s.
		/// The state is enabled only around Sample, so the pose is applied once and the state is
		/// left disabled.
		/// </summary>
		public override void ProcessEvent(float deltaTime)
		{
			Animation cachedAnimation = null;
			if(HugoController.Instance != null && HugoController.Instance.m_HugoAnimationManager != null)
				cachedAnimation = HugoController.Instance.m_HugoAnimationManager.m_Animation;
			if(!animationClip) {
				return;
			}
			
			if(!cachedAnimation)
			{
				Debug.LogError("Trying to play an animation : " + animationClip.name + 
				               " but : " + AffectedObject + 
				               " doesn't have an animation component, we will add one, this time, though you should add it manually");
				// The new component is on AffectedObject and is used only for this call; later
				// calls look the component up from the manager again.
				cachedAnimation = AffectedObject.AddComponent<Animation>();
			}
			
			if(cachedAnimation[animationClip.name] == null)
			{
				Debug.LogError("Trying to play an animation : " + animationClip.name + " but it isn't in the animation list. I will add it, this time, " + 
				               "though you should add it manually.");
				cachedAnimation.AddClip(animationClip, animationClip.name);
			}
			
			AnimationState animationState = cachedAnimation[animationClip.name];
			
			// Plays only when not already playing, so an ongoing playback is not restarted.
			if(!cachedAnimation.IsPlaying(animationClip.name))
			{
				cachedAnimation.wrapMode = wrapMode;
				cachedAnimation.Play(animationClip.name);
			}
			
			animationState.speed = playbackSpeed;
			animationState.time = deltaTime * playbackSpeed;
			animationState.enabled = true;
			cachedAnimation.Sample();
			animationState.enabled = false;
		}

		public override void StopEvent()
		{
			// Stop the character's animation when the event stops
			if(!AffectedObject)
				return;

			if(HugoController.Instance != null && HugoController.Instance.m_HugoAnimationManager != null)
			{
				Animation cachedAnimation = HugoController.Instance.m_HugoAnimationManager.m_Animation;
				if(cachedAnimation)
					cachedAnimation.Stop();
			}
		}
	}
}
