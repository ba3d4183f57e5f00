/*
 * Treats a ring of child coins as one pickup. Awake caches each coin and its position relative to
 * m_Transform. OnEnable puts the coins back and flags them IgnoredByPickup. OnPickup clears that
 * flag so Update can pull the active coins toward the tracked controller transform. Update also
 * spins coinRoot with driving speed and scales the coins by distance.
 */
using UnityEngine;

public class RingPickup : PickupBase 
{
	public float pickupMagnetStrength = 150.0f;
	public float pickedUpRotateFactor = 4f;

	public float maxScaleDistance;
	public float scaleTransitionDistance;
	public AnimationCurve scaleCurve;
	public Transform coinRoot;
	public float rotateSpeed;

	private CoinPickup[] coins;
	private Transform[] coinTrans;
	private Vector3[] localCoinPositions;
	private bool isPickedUp;

	public override void Awake()
	{		
		base.Awake();

		coins = this.gameObject.GetComponentsInChildren<CoinPickup>(true);
		coinTrans = new Transform[coins.Length];
		localCoinPositions = new Vector3[coins.Length];
		for ( int i = 0; i < coins.Length; ++i )
		{			
			coinTrans[i] = coins[i].transform;
			localCoinPositions[i] = m_Transform.InverseTransformPoint(coinTrans[i].position);
		}

	}

	public void ResetCoinPositions()
	{
		for ( int i = 0; i < coins.Length; ++i )
		{			
			coinTrans[i].position = m_Transform.TransformPoint(localCoinPositions[i]);
			coins[i].m_BehaviourFlags |= eBehaviour.IgnoredByPickup;
			coins[i].gameObject.SetActive(true);
		}
	}

	public override void OnEnable() 
	{
		base.OnEnable();
		ResetCoinPositions();
		isPickedUp = false;
	}

	public override void OnDisable()
	{
		// OnPickup already calls base.OnDisable, so skipping it here stops it running a second
		// time when a picked-up ring is disabled.
		if ( !isPickedUp )
		{
			base.OnDisable();
		}
	}

	/// <summary>
	/// Lays the coins evenly on a circle of radius 1.5, clockwise from the top; with four coins, i
	/// = 1 gives r = -π/2 and position (1.5, 0), and localRotOffset steps 0, 45, 90, 135.
	/// </summary>
	public void ArrangeChildCoins() {
		CoinPickup[] c = transform.GetComponentsInChildren<CoinPickup>(true);
		
		for(int i=0; i<c.Length; i++) {
			c[i].name = "Coin "+i;
			c[i].localRotOffset = i * 180f / c.Length;
			float r = -Mathf.Deg2Rad*((360f * i / c.Length));
			c[i].transform.localPosition = new Vector3(-Mathf.Sin(r)*1.5f, Mathf.Cos(r)*1.5f,0f);
		}
		
	}

	public override void OnPickup()
	{
		base.OnPickup();

		isPickedUp = true;

		for ( int i = 0; i < coins.Length; ++i )
		{			
			coins[i].m_BehaviourFlags &= ~eBehaviour.IgnoredByPickup;
		}
		base.OnDisable();
	}

	void Update()
	{
		float rotateFactor = rotateSpeed;
		if ( isPickedUp )
		{
			rotateFactor *= pickedUpRotateFactor;
		}
		coinRoot.Rotate(0, 0, -rotateFactor * HugoController.Instance.DrivingVelocityDelta / HugoController.Instance.m_MaxVelocity);
		
		float distance = (HugoController.Instance.m_HugoTransform.position - m_Transform.position).magnitude;
		// With maxScaleDistance 10 and scaleTransitionDistance 5, distances up to 15 give factor
		// 1, 17.5 gives 0.5 and 20 or more give 0, which scaleCurve then maps to a scale.
		float maxScaleFactor = 1.0f - Mathf.Clamp01((distance - (maxScaleDistance + scaleTransitionDistance)) / scaleTransitionDistance);
		
		float scale = scaleCurve.Evaluate(maxScaleFactor);
		Vector3 scaleVec = new Vector3(scale, scale, scale);
		for ( int i = 0; i < coins.Length; ++i )
		{
			coins[i].m_Transform.localScale = scaleVec;

			if ( isPickedUp && coins[i].gameObject.activeSelf )
			{
				coins[i].Attract(HugoController.Instance.m_HugoTransform.position, pickupMagnetStrength);
			}
			// Each coin's world rotation is forced to the ring's, whatever rotation its parents
			// carry.
			coinTrans[i].rotation = m_Transform.rotation;
		}
	}
}
