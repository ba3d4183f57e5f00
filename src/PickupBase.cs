using UnityEngine;

/// <summary>
/// Registers with PickupManager while enabled and releases on disable, so pooled pickups are
/// tracked only while active.
/// </summary>
public class PickupBase : MonoBehaviour, ValidationUtility.IValidatable
{
	// If this pickup is static, set m_Static to true; it is copied to m_InternalStatic when enabled.
	[System.NonSerialized] public bool m_Static = true;
	private bool m_InternalStatic = true;
	public bool InternalStatic { get { return m_InternalStatic; } }

	[System.Flags]
	public enum eBehaviour
	{
		IgnoredByMagnet			= (1 << 0),		// Pickups of this type are not affected by the Magnet power-up.
		IgnoredByPickup			= (1 << 1),		// Pickups of this type are not affected by the Pickup power-up.
		DontDisableOnCollect	= (1 << 2),		// Pickup remains enabled after being collected.
		NoCoinRotation			= (1 << 3),		// Pickup should not rotate on the Y axis.
	}

	[EnumFlags( typeof( eBehaviour ) )]
	public eBehaviour m_BehaviourFlags;

	[HideInInspector] public Transform m_Transform;
	[HideInInspector] public CoinPickup m_CoinPickup;

	[HideInInspector] public bool m_AttractMagnet;
	[HideInInspector] public bool m_AttractDoubleJump;

	public virtual void Awake()
	{
		m_Transform = GetComponent< Transform >();
	}

	public virtual void OnDestroy()
	{
		
	}

	/// <summary>
	/// Attraction state and velocity are reset here because pooled pickups are re-enabled without a
	/// fresh Awake.
	/// </summary>
	public virtual void OnEnable()
	{
		m_AttractMagnet = false;
		m_AttractDoubleJump = false;

		// Copy from the exposed per instance variable
		m_InternalStatic = m_Static;

		m_Velocity = 0f;
		PickupManager.Instance.CollectionRegisterPickup( this );
	}

	public virtual void OnDisable()
	{
		PickupManager.Instance.CollectionReleasePickup( this );
	}

	public virtual void OnPickup()
	{
		
	}

	private float m_Velocity;

	/// <summary>
	/// Accelerates toward lPos each frame. Velocity grows by lStrength per second and is never
	/// capped or reset until the next OnEnable.
	/// </summary>
	public void Attract( Vector3 lPos, float lStrength )
	{
		m_tDirection = lPos - m_Transform.position;
		m_tDirection.Normalize();
		m_Velocity += lStrength * Time.deltaTime;
		m_Transform.position += m_tDirection * m_Velocity * Time.deltaTime;
	}

	/// <summary>
	/// Static scratch vector shared by all pickups; it is written and read within a single Attract
	/// call.
	/// </summary>
	private static Vector3 m_tDirection;

	public virtual void RunValidation()
	{
		ValidationUtility.CheckMissingMeshes( gameObject );
	}
}
