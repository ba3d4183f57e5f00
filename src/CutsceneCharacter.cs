/*
 * Every frame, copies this object's world position and rotation onto HugoController.Instance's
 * character transform, so the character follows it.
 */
using UnityEngine;

public class CutsceneCharacter : MonoBehaviour
{
	Transform m_Transform;

	void Awake()
    {
		m_Transform = gameObject.GetComponent<Transform>();
    }

	void Update()
	{
		// Match position/Rotation
		HugoController.Instance.m_HugoTransform.position = m_Transform.position;
		HugoController.Instance.m_HugoTransform.rotation = m_Transform.rotation;
	}
}
