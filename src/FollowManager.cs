using UnityEngine;

/// <summary>
/// Keeps the runner's follower, such as the pursuer, behind it.
/// </summary>
public class FollowManager : SingletonMonoBehaviour<FollowManager>
{
    /// <summary>
    /// Puts the follower that distance behind the runner, along the way the runner faces, and facing that way too.
    /// </summary>
    public void UpdateDistance(float distance, Transform follower)
    {
        Transform runner = HugoController.Instance.m_HugoTransformRoot;
        follower.position = runner.position - runner.forward * distance;
        follower.rotation = runner.rotation;
    }
}
