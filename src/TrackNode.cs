using UnityEngine;

/// <summary>
/// A track piece placed on the endless track, with the theme it was placed in and the pieces placed after it.
/// </summary>
public class TrackNode : MonoBehaviour
{
    public ResourceMan.Context themeContext;
    public TrackRefBase trackInstance;
    /// <summary>
    /// The piece this one was placed from, whose pool it goes back to.
    /// </summary>
    public TrackRefBase trackPrefab;
    public TrackNode[] childNodes = new TrackNode[0];
}

/// <summary>
/// A track that the runner runs on, piece after piece.
/// </summary>
public interface ITrackController
{
    TrackNode currentNode { get; }
    void SetCurrentNode(TrackNode node);
    void ResetLaneItems();
}

/// <summary>
/// Track pieces to add to the endless track, for a list of test sections, a transition between themes, or a
/// set of criteria.
/// </summary>
public class TrackSectionListData : MonoBehaviour
{
    public TrackRefBase[] tracks = new TrackRefBase[0];
}

public class EndlessTransitionCriteria : TrackSectionListData
{
}

public class EndlessTrackCriteriaData : TrackSectionListData
{
}
