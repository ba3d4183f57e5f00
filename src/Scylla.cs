/*
 * Moves a boss object that chases only during the Endless game state. Setting BossFollowPlayer
 * true starts the chase. Each LateUpdate, ScyllaChaseMovement ramps m_Distance toward 1, maps it
 * through m_ScyllaDistanceCurve and passes the result with m_Scylla to
 * FollowManager.UpdateDistance, then bobs once it reaches 1. Setting it false makes m_Distance
 * fall back to 0, after which ScyllaEnd stops animation and engine sound and resets the
 * transforms. While active, horn clips from a shuffle bag play at random intervals.
 */
using UnityEngine;

public class Scylla : SingletonMonoBehaviour<Scylla>
{
    //Distance values
    public float m_StartDistance = 0.8f;
    /// <summary>
    /// Value handed to FollowManager each chase frame: the distance curve at m_Distance, plus a bob
    /// offset once m_Distance reaches 1.
    /// </summary>
    private float m_ScyllaDistance = 2.0f;

    /// <summary>
    /// Seconds for m_Distance to climb from 0 to 1 during the chase; the retreat always falls at 1
    /// unit per second.
    /// </summary>
    private float m_ChaseDistanceTime = 1.0f;

    public bool BossFollowPlayer
    {
        get { return m_BossFollowPlayer; }
        set
        {
            // True also marks the boss as following and restarts the bob timer. False only clears
            // m_DoChase, so BossFollowPlayer stays true and LateUpdate keeps running the retreat
            // branch until ScyllaEnd clears it.
            if ( value == true )
            {
                m_BossFollowPlayer = true;
                m_ScyllaTimer = 0;
            }
            m_DoChase = value;
            // Cancels any Invoke calls pending on this component.
            CancelInvoke();
        }
    }


    public Transform m_Scylla;

    public Transform m_ScyllaSub;

    public Transform m_AnimationRoot;
    public AnimationCurve m_ScyllaDistanceCurve;
    public AnimationCurve m_ScyllaBob;

    //Animation
    public Animation m_Animation;

    // Audio
    [Header("Audio")]
    public AudioSource m_EngineSound;
    public AudioSource m_HornSound;
    public AudioClip[] m_HornClips;
    [Range(0, 1)]
    public float m_EngineVolume;
    [Range(0, 1)]
    public float m_HornVolume;

    private bool m_ScyllaActive = false;
    private float m_ScyllaTimer;
    /// <summary>
    /// Chase progress in 0..1, where 0 is the ended state and 1 is full pursuit, where the bob
    /// begins.
    /// </summary>
    private float m_Distance = 0f;
    private bool m_BossFollowPlayer = false;

    private bool m_DoChase = false;

    // Ongoing audio
    private float m_HornTime = 0f;

    // Debugging
    private bool m_DebugAutoPlay = false;
    private float m_DebugTimeToAttack = 0.0f;
    /// <summary>
    /// Filled in Start from m_HornClips; LateUpdate draws each horn clip from it.
    /// </summary>
    ShuffleBag<AudioClip> m_AudioShuffle;

    public override void Awake()
    {
		base.Awake();
		// Initialise scylla
        m_ScyllaSub.gameObject.SetActive(true);

        ResetScylla();
    }
	
	void Start()
	{
		m_AudioShuffle = new ShuffleBag<AudioClip>(m_HornClips);
	}

    void LateUpdate()
    {
        GameController.State lState = GameController.Instance.state;
        // Nothing moves or sounds outside the Endless state; every other state returns here.
        switch ( lState )
        {
        case GameController.State.Endless:
            break;

        default:
            return;
        }

        if ( BossFollowPlayer )
        {
            ScyllaChaseMovement ();

            // Volumes follow Time.timeScale, so a paused game at scale 0 is silent; for example,
            // engine volume 0.8 at scale 0.5 plays at 0.4.
            m_EngineSound.volume = m_EngineVolume * Time.timeScale;
            m_HornSound.volume = m_HornVolume * Time.timeScale;

            // *** Background audio ***
            if ( m_ScyllaActive )
            {
                // m_HornTime starts at 0, so the first horn plays on the first active frame; later
                // gaps are 0.5 to 3 seconds.
                m_HornTime -= Time.deltaTime;
                if ( m_HornTime < 0.0f )
                {
                    m_HornTime = Random.Range(0.5f, 3.0f);
                    m_HornSound.PlayOneShot(m_AudioShuffle.Next());
                }
            }
        }
    }

    public void ResetScylla()
    {
        m_Scylla.localPosition = Vector3.zero;
        m_Scylla.localRotation = Quaternion.identity;

        m_ScyllaSub.localPosition = Vector3.zero;
        m_ScyllaSub.localRotation = Quaternion.identity;

        m_AnimationRoot.localPosition = Vector3.zero;
        m_AnimationRoot.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Returns to idle: clears the chase flags and distance, hides the sub object, stops animation
    /// and engine sound, and resets the transforms. The retreat calls it when m_Distance reaches 0.
    /// </summary>
    public void ScyllaEnd()
    {
        CancelInvoke();
        m_ScyllaActive = false;
        m_BossFollowPlayer = false;
        m_DoChase = false;
        m_Distance = 0f;
        m_ScyllaSub.localPosition = Vector3.zero;
        m_ScyllaSub.gameObject.SetActive(false);
        m_Animation.Stop();
        m_EngineSound.Stop();
        ResetScylla();
    }

    //Called when lerp has ended
    public void ScyllaStartChase()
    {
        // Lets the ramp start partway; with the default 0.8 and m_ChaseDistanceTime 1, full
        // distance is reached 0.2 seconds later.
        m_Distance = m_StartDistance;
    }

    //Update for BossChase game mode
    private void ScyllaChaseMovement()
    {
        if (m_DoChase)
        {
            //Start running if the Boss has it's follow bool set to true
            if (false == m_ScyllaActive)
            {
                // First frame of a chase: reset the transforms, turn m_Scylla toward the tracked
                // controller transform once, and start the ping-pong run animation and the engine
                // sound.
                ResetScylla();
                m_ScyllaActive = true;
                m_Scylla.LookAt(HugoController.Instance.m_HugoTransform.position);

                m_ScyllaSub.gameObject.SetActive(true);
                m_Animation.Play("OnFoot_Cycle");
                m_Animation["OnFoot_Cycle"].wrapMode = WrapMode.PingPong;
                m_EngineSound.Play();
            }

            m_ScyllaSub.gameObject.SetActive(true);
            //Increase the distance until we have reached our maximum distance
            if (m_Distance < 1f)
            {
                // The ramp rate is 1/m_ChaseDistanceTime per second, clamped at 1; from 0 with the
                // default 1 second, it reaches 1 after one second.
                m_Distance += (1f/m_ChaseDistanceTime) * Time.deltaTime;
                if (m_Distance >= 1f)
                {
                    m_Distance = 1f;
                }

                m_ScyllaDistance = m_ScyllaDistanceCurve.Evaluate(m_Distance);
            }
            else //We've reached our maximum distance bob up and down a little
            {
                // At full distance, m_Distance stays 1 and the timer drives the bob. Vertical
                // motion is a tenth of the curve's value, and horizontal motion reads the curve at
                // a fifth of the speed. The distance sent to FollowManager wobbles with the curve
                // read at minus a tenth of the timer.
                Vector3 finalPos = Vector3.zero;
                m_ScyllaTimer += Time.deltaTime;
                finalPos.y = m_ScyllaBob.Evaluate(m_ScyllaTimer)  * 0.1f;

                //Some horizontal movement too
                finalPos.x = m_ScyllaBob.Evaluate (m_ScyllaTimer * 0.2f);

                m_ScyllaDistance = m_ScyllaDistanceCurve.Evaluate(m_Distance) + m_ScyllaBob.Evaluate(-( m_ScyllaTimer * 0.1f));
                
                m_ScyllaSub.localPosition = finalPos;
            }
            // Update how close she is to our car
            FollowManager.Instance.UpdateDistance(m_ScyllaDistance, m_Scylla);
        }
        else
        {
            //Here that clown is getting further away
            if (m_Distance > 0f)
            {
                // The retreat loses 1 unit per second, so from 1 it takes one second to reach 0
                // and call ScyllaEnd; if m_Distance is already 0, nothing runs here.
                m_Distance -= Time.deltaTime;
                FollowManager.Instance.UpdateDistance(m_ScyllaDistanceCurve.Evaluate(m_Distance), m_Scylla);           
                if(m_Distance <= 0f)
                {
                    ScyllaEnd();
                }
            }
        }
    }
}
