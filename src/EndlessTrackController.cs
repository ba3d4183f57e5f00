using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The endless track: track pieces wait in a queue and are placed one after another, each joined to the output
/// of the one before, keeping layersAhead pieces placed beyond the current one. When the queue runs out in the
/// Automatic state, the default pieces follow in turn; in the Manual state nothing more is placed.
/// </summary>
public class EndlessTrackController : TrackBase, ITrackController
{
    public enum TrackQueueState
    {
        Automatic,
        Manual
    }

    /// <summary>
    /// A stretch of road between themes: its length, the zone after it, and whether a run may start past it.
    /// </summary>
    [Serializable]
    public class TransitionDimension
    {
        public bool isSkippable;
        public float transitionLength;
        public float exitZoneLength;
    }

    public TrackRefBase startTrack;
    public TrackRefBase[] defaultTracks = new TrackRefBase[0];
    public TransitionDimension[] transitionDimensions = new TransitionDimension[0];
    public float intialTransitionDistance;
    public float transitionMinDistance;
    public int layersAhead = 3;
    public int poolSize = 2;
    public EndlessTrackBuilder builder = new EndlessTrackBuilder();

    private readonly List<TrackRefBase> m_Queue = new List<TrackRefBase>();
    private readonly List<TrackNode> m_Placed = new List<TrackNode>();
    private ResourceMan.Context m_QueueContext;
    private int m_NextDefaultTrack;
    private ThemeData m_Theme;
    private float m_PlacedDistance;

    public TrackQueueState trackQueueState { get; private set; }
    public TrackNode currentNode { get; private set; }
    public float distanceToTransition { get; private set; }
    public int nextTransitionIndex { get; private set; }

    private IEnumerable<TrackRefBase> AllPieces()
    {
        yield return startTrack;
        foreach (var piece in defaultTracks) yield return piece;
    }

    /// <summary>
    /// Loads the theme's assets and readies each track piece as a reference, reporting progress from 0 to 1.
    /// </summary>
    public IEnumerator Build(ThemeData theme, DecorationLevel decoration, YieldTimer timer, Action<float> progress)
    {
        m_Theme = theme;
        foreach (var themeName in theme.GetUniqueThemeNames()) ResourceMan.ResMan.Instance.LoadThemeIndex(themeName);
        var pieces = new List<TrackRefBase>(AllPieces());
        for (int i = 0; i < pieces.Count; i++)
        {
            pieces[i].FinaliseForReference();
            progress((i + 1) / (float)pieces.Count);
            if (timer.ShouldYield()) yield return null;
        }
    }

    /// <summary>
    /// Makes poolSize copies of each piece, ready to be placed.
    /// </summary>
    public IEnumerator CreatePools(YieldTimer timer)
    {
        foreach (var piece in AllPieces())
        {
            for (int i = 0; i < poolSize; i++)
            {
                builder.AddToPool(piece, Instantiate(piece));
                if (timer.ShouldYield())
                {
                    yield return null;
                    timer.ResumedFromYield();
                }
            }
        }
    }

    /// <summary>
    /// Takes every placed piece off the track, back to its pool, and empties the queue.
    /// </summary>
    public void Reset()
    {
        foreach (var node in m_Placed) Recycle(node);
        m_Placed.Clear();
        m_Queue.Clear();
        currentNode = null;
        m_PlacedDistance = 0f;
        trackQueueState = TrackQueueState.Automatic;
    }

    public void SetQueueThemeContext(ResourceMan.Context context)
    {
        m_QueueContext = context;
    }

    public void SetTrackQueueState(TrackQueueState state)
    {
        trackQueueState = state;
    }

    /// <summary>
    /// Queues the start piece, with the distance to the next transition and which transition that is.
    /// </summary>
    public void EnqueueStartTrack(ref int tracksAdded, float distanceToNextTransition, int transitionIndex)
    {
        distanceToTransition = distanceToNextTransition;
        nextTransitionIndex = transitionIndex;
        Enqueue(startTrack);
    }

    public void EnqueueTrack(ref int tracksAdded, ResourceMan.Context context, EndlessTrackCriteriaData criteria)
    {
        SetQueueThemeContext(context);
        Enqueue(criteria.tracks);
    }

    public void EnqueueTransition(ref int tracksAdded, EndlessTransitionCriteria transition)
    {
        Enqueue(transition.tracks);
    }

    public void EnqueueTestTracks(ref int tracksAdded, TrackSectionListData section)
    {
        Enqueue(section.tracks);
    }

    private void Enqueue(params TrackRefBase[] pieces)
    {
        m_Queue.AddRange(pieces);
    }

    /// <summary>
    /// Places pieces until layersAhead of them lie beyond the current one, counting those placed.
    /// </summary>
    public void UpdateLayersAhead(ref int tracksAdded)
    {
        while (m_Placed.Count - 1 - m_Placed.IndexOf(currentNode) < layersAhead + (currentNode == null ? 1 : 0))
        {
            TrackRefBase prefab = NextPiece();
            if (prefab == null) return;
            Place(prefab);
            tracksAdded++;
        }
    }

    private TrackRefBase NextPiece()
    {
        if (m_Queue.Count > 0)
        {
            var next = m_Queue[0];
            m_Queue.RemoveAt(0);
            return next;
        }
        if (trackQueueState == TrackQueueState.Manual || defaultTracks.Length == 0) return null;
        return defaultTracks[m_NextDefaultTrack++ % defaultTracks.Length];
    }

    private void Place(TrackRefBase prefab)
    {
        TrackRefBase piece = builder.TakeFromPool(prefab) ?? Instantiate(prefab);
        piece.gameObject.SetActive(true);
        TrackNode last = m_Placed.Count > 0 ? m_Placed[m_Placed.Count - 1] : null;
        Vector3 joint = last != null ? last.trackInstance.outputs[0].alignmentSplineCP.Position : transform.position;
        Quaternion facing = last != null ? last.trackInstance.outputs[0].GetAlignment().GetOrientationFast(1f) : transform.rotation;
        piece.transform.rotation = facing * Quaternion.Inverse(piece.inputs[0].GetAlignment().GetOrientationFast(0f)) * piece.transform.rotation;
        piece.transform.position += joint - piece.inputs[0].alignmentSplineCP.Position;
        piece.FinaliseForInstance(this);

        // Past the distance to the next transition the pieces move on to the next theme: the day bridge after a
        // transition that a run may start past, the night after the last one.
        if (nextTransitionIndex < transitionDimensions.Length && m_PlacedDistance >= distanceToTransition)
        {
            TransitionDimension transition = transitionDimensions[nextTransitionIndex++];
            m_QueueContext = transition.isSkippable ? m_Theme.dayBridge : m_Theme.night;
            distanceToTransition += transition.transitionLength + transition.exitZoneLength;
        }
        m_PlacedDistance += piece.inputs[0].GetAlignment().Length * HugoController.Instance.DistanceScale;

        TrackNode node = piece.gameObject.AddComponent<TrackNode>();
        node.trackInstance = piece;
        node.trackPrefab = prefab;
        node.themeContext = m_QueueContext;
        node.childNodes = new TrackNode[piece.outputs.Count];
        if (last != null)
        {
            last.childNodes[0] = node;
            last.trackInstance.ConnectOutputTo(0, piece, 0, CurvyConnection.SyncMode.SyncPos, CurvyConnection.HeadingMode.Sharp);
        }
        m_Placed.Add(node);
        if (currentNode == null) currentNode = node;
    }

    public void SetCurrentNode(TrackNode node)
    {
        currentNode = node;
        for (int left = m_Placed.IndexOf(node); left > 0; left--)
        {
            Recycle(m_Placed[0]);
            m_Placed.RemoveAt(0);
        }
        int tracksAdded = 0;
        UpdateLayersAhead(ref tracksAdded);
    }

    /// <summary>
    /// Takes a piece that the runner has left off the track and hands it back to its pool.
    /// </summary>
    private void Recycle(TrackNode node)
    {
        node.trackInstance.DisconnectAll();
        builder.AddToPool(node.trackPrefab, node.trackInstance);
        DestroyImmediate(node);
    }

    /// <summary>
    /// Asks the items on the placed pieces, such as pickups, to return to their starting state.
    /// </summary>
    public void ResetLaneItems()
    {
        foreach (var node in m_Placed) node.BroadcastMessage("ResetLaneItems", SendMessageOptions.DontRequireReceiver);
    }
}

/// <summary>
/// Keeps ready-made copies of the track pieces, so placing one needs no new object.
/// </summary>
[Serializable]
public class EndlessTrackBuilder
{
    private readonly Dictionary<TrackRefBase, Queue<TrackRefBase>> m_Pools = new Dictionary<TrackRefBase, Queue<TrackRefBase>>();

    public void AddToPool(TrackRefBase prefab, TrackRefBase copy)
    {
        copy.gameObject.SetActive(false);
        if (!m_Pools.ContainsKey(prefab)) m_Pools[prefab] = new Queue<TrackRefBase>();
        m_Pools[prefab].Enqueue(copy);
    }

    public TrackRefBase TakeFromPool(TrackRefBase prefab)
    {
        Queue<TrackRefBase> pool;
        return m_Pools.TryGetValue(prefab, out pool) && pool.Count > 0 ? pool.Dequeue() : null;
    }

    /// <summary>
    /// Moves the pooled copies to the given place, out of the way of the track.
    /// </summary>
    public IEnumerator InitialisePoolObjects(Vector3 position, bool force, YieldTimer timer)
    {
        foreach (var pool in m_Pools.Values)
        {
            foreach (var copy in pool)
            {
                if (force || !copy.gameObject.activeSelf) copy.transform.position = position;
                if (timer.ShouldYield())
                {
                    yield return null;
                    timer.ResumedFromYield();
                }
            }
        }
    }
}
