/*
 * On each enable, tells the components on this object, and on all its children when
 * m_IncludeChildren is set, to reset their tweens, play them forward and then Reset. Receivers
 * lacking a method are ignored, so any mix of components works.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Tween/Reset Panel")]
public class ResetPanel : MonoBehaviour
{
	public bool m_IncludeChildren = true;
	void OnEnable()
	{
		if ( m_IncludeChildren )
		{
			BroadcastMessage("ResetToBeginning",SendMessageOptions.DontRequireReceiver);
			BroadcastMessage("PlayForward", SendMessageOptions.DontRequireReceiver);
			BroadcastMessage("Reset", SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			SendMessage("ResetToBeginning",SendMessageOptions.DontRequireReceiver);
			SendMessage("PlayForward", SendMessageOptions.DontRequireReceiver);
			SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnDisable()
	{
	}
}
