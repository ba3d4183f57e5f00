/*
 * Spins the object about local Z by a time-sampled curve times m_ZRotateScale; re-enabling
 * restarts the curve from zero.
 */
using UnityEngine;

public class PickupZRotate : MonoBehaviour 
{
	public AnimationCurve m_ZRotate;
	public float m_ZRotateScale = 5.0f;
	private float _animTime;
	
	void Start() 
	{

	}

	public void OnEnable()
	{
		_animTime = 0;
	}
	
	void Update() 
	{
		_animTime += Time.deltaTime;
		float lRot = m_ZRotate.Evaluate(_animTime) * m_ZRotateScale;
		transform.localRotation = Quaternion.Euler(0, 0, lRot);
	}
}
