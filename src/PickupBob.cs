/*
 * Bobs and spins an object by sampling two curves against the time since it was enabled. The
 * height goes into the local position, and the second curve times 360 becomes degrees of Y
 * rotation.
 */
using UnityEngine;

public class PickupBob : MonoBehaviour
{
	public AnimationCurve m_YAxisCurve;
	public AnimationCurve m_YRotCurve;

	/// <summary>
	/// Its x and z are never set, so the local position stays pinned at x 0 and z 0.
	/// </summary>
	Vector3 _scratchPos;

	float _animTime;

	public void OnEnable()
	{
		_animTime = 0;
	}

	private void Update() 
   	{
   		_animTime += Time.deltaTime;

		_scratchPos.y = m_YAxisCurve.Evaluate(_animTime);
		transform.localPosition = _scratchPos;

		if( m_YRotCurve != null ) 
		{
			transform.localRotation = Quaternion.Euler(0, m_YRotCurve.Evaluate(_animTime) * 360f, 0);
		}
   	}
}
