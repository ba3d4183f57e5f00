/*
 * Plays the trigger clip on the target Animation when a collider enters, then queues the default
 * clip.
 */
using UnityEngine;

public class AnimationTrigger : MonoBehaviour 
{
	public Animation target;
	public string triggerAnim;
	public string defaultAnim;
	public float fadeLength = 1.0f;
	
	private void OnTriggerEnter(Collider other)
	{
		if ( !target.IsPlaying(triggerAnim) )
		{
			target.CrossFade(triggerAnim, fadeLength);
			target.PlayQueued(defaultAnim);
		}
	}
}
