using System;
using UnityEngine;

/// <summary>
/// The runner: moves along the track while running, following the current piece's alignment spline on to the next
/// piece, speeding up to its top speed, and keeps the distance it has covered this run. It collects the pickups it
/// touches.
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
    public Vector3? RespawnPoint { get; set; }

    private float m_TrackDistance;

    public override void Awake()
    {
        base.Awake();
        if (m_HugoTransformRoot == null) m_HugoTransformRoot = transform;
        if (m_HugoTransform == null) m_HugoTransform = m_HugoTransformRoot;
        ResetVelocity();
    }

    private void Update()
    {
        DrivingVelocityDelta = 0f;
        if (HugoState != eState.Running) return;
        Velocity = Mathf.Min(Velocity + m_Acceleration * Time.deltaTime, m_MaxVelocity);
        DrivingVelocityDelta = Velocity * Time.deltaTime;
        Distance += DrivingVelocityDelta;
        FollowTrack();
    }

    /// <summary>
    /// Moves along the current piece's alignment spline, facing along it, and on to the next piece once past its
    /// output.
    /// </summary>
    private void FollowTrack()
    {
        ITrackController track = GameController.Instance.GetCurrentTrackController();
        TrackRefSpline alignment = track.currentNode.trackInstance.inputs[0].GetAlignment();
        float length = alignment.Length;
        m_TrackDistance += DrivingVelocityDelta;
        if (m_TrackDistance >= length && Array.Exists(track.currentNode.childNodes, child => child != null))
        {
            float beyond = m_TrackDistance - length;
            GameController.Instance.MoveHugoToNextTrack();
            m_TrackDistance = beyond;
            alignment = track.currentNode.trackInstance.inputs[0].GetAlignment();
        }
        float tf = alignment.DistanceToTF(m_TrackDistance);
        m_HugoTransformRoot.position = alignment.InterpolateFast(tf);
        m_HugoTransformRoot.rotation = alignment.GetOrientationFast(tf);
    }

    /// <summary>
    /// Collects a pickup that the runner touches, unless it is left for others to collect.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        PickupBase pickup = other.GetComponent<PickupBase>();
        if (pickup == null || (pickup.m_BehaviourFlags & PickupBase.eBehaviour.IgnoredByPickup) != 0) return;
        pickup.OnPickup();
        if ((pickup.m_BehaviourFlags & PickupBase.eBehaviour.DontDisableOnCollect) == 0) pickup.gameObject.SetActive(false);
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

    /// <summary>
    /// Puts the runner at the start of the current piece.
    /// </summary>
    public void SetPositionAndOrientation(Vector3 position)
    {
        m_HugoTransformRoot.position = position;
        m_TrackDistance = 0f;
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

    /// <summary>
    /// No score multiplier is kept for the session, so there is nothing to reset.
    /// </summary>
    public void ResetSessionScoreMultipler()
    {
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
