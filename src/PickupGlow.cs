/*
 * Each frame, turns the object to face the main camera, spins its Glowy_1 child about Z at 50
 * degrees per second, and scales that child by a curve sampled on the time since it was enabled.
 */
using UnityEngine;

public class PickupGlow : MonoBehaviour
{
	public AnimationCurve m_ScaleCurve;

	private Transform m_Transform;
	private Transform m_TransformGlow1;

	private float m_Spin1;
	private float m_Spin2=60f;

	private float m_Time;

	/// <summary>
	/// This static is shared by all instances and filled once by whichever Start runs first while
	/// it is still null.
	/// </summary>
	private static Transform m_Camera = null;

	/// <summary>
	/// This static carries no state between frames, because each Update overwrites it before
	/// reading it.
	/// </summary>
	private static Vector3 m_Rotation = Vector3.zero;

	private void Start()
	{
		m_Transform = transform;
		m_TransformGlow1 = transform.FindChild("Glowy_1");

		if( m_Camera == null )
		{
			m_Camera = CameraController.Instance.mainCameraTransform;
		}
	}

	/// <summary>
	/// Resetting time and spin here restarts the animation each time a pooled pickup is re-enabled.
	/// </summary>
	private void OnEnable()
	{
		m_Time = 0;
		m_Spin1 = 0;
		m_Spin2 = 60f;
	}


	private void Update()
	{
		if( m_Camera != null )
		{
			m_Transform.LookAt( m_Camera.position );
		}

		if( m_TransformGlow1 != null )
		{
			m_Rotation = m_TransformGlow1.localRotation.eulerAngles;
			m_Spin1 += 50f * Time.deltaTime;
			m_Rotation.z = m_Spin1;
			m_TransformGlow1.localRotation = Quaternion.Euler( m_Rotation );

			m_TransformGlow1.localScale = Vector3.one * m_ScaleCurve.Evaluate( m_Time );
		}

		// Time advances after sampling, so the first frame evaluates the scale curve at 0.
		m_Time += Time.deltaTime;
	}




}
