using UnityEngine;

/// <summary>
/// Keeps how far behind the runner its follower, such as the pursuer, is.
/// </summary>
public class FollowManager : SingletonMonoBehaviour<FollowManager>
{
    public float Distance { get; private set; }

    public void UpdateDistance(float distance, Transform follower)
    {
        Distance = distance;
    }
}
