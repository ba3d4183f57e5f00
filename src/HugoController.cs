using UnityEngine;

/// <summary>
/// The runner: moves along the track while running, speeding up to its top speed, and keeps the distance it has
/// covered this run.
/// </summary>
public class HugoController : SingletonMonoBehaviour<HugoController>
{
    public enum eState
    {
        Idle,
        Running,
        Damaged,
        Death
    }

    public Transform m_HugoTransformRoot;
    /// <summary>
    /// The runner's model, which cutscenes pose.
    /// </summary>
    public Transform m_HugoTransform;
    public HugoAnimationManager m_HugoAnimationManager;
    /// <summary>
    /// The mystery box scene in front of the runner, with its "GiftBox" and "OpenEffect".
    /// </summary>
    public GameObject m_CutsceneMysteryBox;
    /// <summary>
    /// Gift boxes picked up on runs and not yet opened.
    /// </summary>
    public int GiftBoxesCollected;
    public float m_StartVelocity = 10f;
    public float m_MaxVelocity = 20f;
    public float m_Acceleration = 0.5f;
    /// <summary>
    /// Metres per unit of distance travelled.
    /// </summary>
    public float DistanceScale = 1f;

    public eState HugoState { get; private set; }
    public float Velocity { get; private set; }
    public float Distance { get; private set; }
    /// <summary>
    /// The distance covered in the last frame.
    /// </summary>
    public float DrivingVelocityDelta { get; private set; }
    public float SessionScoreMultiplier { get; private set; }
    public Vector3? RespawnPoint { get; set; }

    public override void Awake()
    {
        base.Awake();
        if (m_HugoTransformRoot == null) m_HugoTransformRoot = transform;
        if (m_HugoTransform == null) m_HugoTransform = m_HugoTransformRoot;
        ResetVelocity();
        ResetSessionScoreMultipler();
    }

    private void Update()
    {
        DrivingVelocityDelta = 0f;
        if (HugoState != eState.Running) return;
        Velocity = Mathf.Min(Velocity + m_Acceleration * Time.deltaTime, m_MaxVelocity);
        DrivingVelocityDelta = Velocity * Time.deltaTime;
        Distance += DrivingVelocityDelta;
        m_HugoTransformRoot.position += m_HugoTransformRoot.forward * DrivingVelocityDelta;
    }

    public void StartRunning()
    {
        HugoState = eState.Running;
    }

    /// <summary>
    /// The front of the runner's collision, in world space.
    /// </summary>
    public Vector3 GetHugoCollisionFront()
    {
        return m_HugoTransformRoot.position;
    }

    public void SetPositionAndOrientation(Vector3 position)
    {
        m_HugoTransformRoot.position = position;
    }

    public void ResetCamera()
    {
        CameraController.Instance.focusTransform = m_HugoTransformRoot;
    }

    public void ResetDistance()
    {
        Distance = 0f;
    }

    public void ClearRespawnPoint()
    {
        RespawnPoint = null;
    }

    public void ResetVelocity()
    {
        HugoState = eState.Idle;
        Velocity = m_StartVelocity;
    }

    public void ResetSessionScoreMultipler()
    {
        SessionScoreMultiplier = 1f;
    }

    /// <summary>
    /// Gives the current character tokens; saved at once when asked, else with the next save of the settings.
    /// </summary>
    public void AddTokens(int count, bool save)
    {
        User.Instance.IncrementSetting("Tokens_" + CharacterManager.Instance.CharacterName, count);
        if (save) User.Instance.TryCommitChanges();
    }
}
