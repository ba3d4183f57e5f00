/*
 * Awake activates or deactivates this GameObject according to the serialized m_ChinaSafe flag.
 */
using UnityEngine;

public class PlatformRequirement : MonoBehaviour 
{
	[SerializeField]
	private bool m_ChinaSafe;
	[SerializeField]
	private bool m_Google;
	[SerializeField]
	private bool m_iOS;
	[SerializeField]
	private bool m_WebPlayer;
	
	void Awake()
	{
		gameObject.SetActive( m_ChinaSafe );
	}
}
