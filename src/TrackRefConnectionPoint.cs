/*
 * One end of a track piece. It holds the alignment control point and an ordered list of lane
 * control points, plus a link to the point it is joined to on another piece. Connecting and
 * disconnecting work on both sides at once: the two links are set together and each control point
 * is joined to the control point at the same position on the other side. The point's spline
 * searches, symmetry test and end orientation all go through these control points.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrackRefConnectionPoint : MonoBehaviour
{
    /// <summary>
    /// Kept equal to this point's position in the owner's input or output list.
    /// </summary>
    public int                      connectionId;
    public TrackConnectionDirection direction;
    public CurvySplineSegment       alignmentSplineCP;
    public List<CurvySplineSegment> laneCPs                 = new List<CurvySplineSegment>();
    [HideInInspector]
    public TrackRefConnectionPoint  other;
    public TrackRefBase             owner;

    public void Setup(TrackRefBase owner, TrackConnectionDirection dir, int connectionId)
    {
        this.owner = owner;
        this.direction = dir;
        this.connectionId = connectionId;
        UpdateName();
    }

    public void UpdateName()
    {
        // set name to direction & index, otherwise things get confused when we could have duplicates
        gameObject.name = (direction == TrackConnectionDirection.Input ? "Input" : "Output") + " " + connectionId;
    }

    public int laneCount { get { return laneCPs.Count; } }
    /// <summary>
    /// The explicit casts throw if a control point's spline is not a `TrackRefSpline`.
    /// </summary>
    public TrackRefSpline GetLane(int index) { return laneCPs[index] == null ? null : (TrackRefSpline)laneCPs[index].Spline; }
    public TrackRefSpline GetAlignment() { return alignmentSplineCP == null ? null : (TrackRefSpline)alignmentSplineCP.Spline; }

    public void FindConnectedLaneSplines(ref List<TrackRefSpline> foundSplines, bool restrictToThisTrack)
    {
        foreach (var curLaneCp in laneCPs)
        {
            TrackRefSpline curSpline = (TrackRefSpline)curLaneCp.Spline;
            curSpline.FindAllConnectedSplines<TrackRefSpline>(ref foundSplines, RestrictToOwnerArgument(restrictToThisTrack));
        }
    }

    private TrackRefBase RestrictToOwnerArgument(bool restrictToThisTrack)
    {
        // The owner is passed only when restriction is asked for and the owner is an instance;
        // otherwise null is passed.
        return restrictToThisTrack && owner.trackRefType == TrackRefBase.TrackRefType.Instance ?
            owner : null;
    }

    public void FindConnectedAlignmentSplines(ref List<TrackRefSpline> foundSplines, bool restrictToThisTrack)
    {
        TrackRefSpline curSpline = (TrackRefSpline)alignmentSplineCP.Spline;
        curSpline.FindAllConnectedSplines<TrackRefSpline>(ref foundSplines, RestrictToOwnerArgument(restrictToThisTrack));
    }

    /// <summary>
    /// Compares only the distances between neighbouring lane control points, in world space, not
    /// their directions. Output lanes at x 0, 3.5, 7 match input gaps of 3.5 and 3.504. With a
    /// single lane the loop is skipped and matching counts are enough.
    /// </summary>
    public static bool AreConnectionsSymetrical(TrackRefConnectionPoint output, TrackRefConnectionPoint input)
    {
        if (output.direction != TrackConnectionDirection.Output) return false;
        if (input.direction != TrackConnectionDirection.Input) return false;

        if (output.laneCPs.Count != input.laneCPs.Count) return false;
        if (output.laneCPs.Count == 0) return false;

        for (int i = 1; i < output.laneCPs.Count; i++)
        {
            var pos1 = output.laneCPs[i].transform.position;
            var pos2 = input.laneCPs[i].transform.position;

            var relOffset1 = pos1 - output.laneCPs[i-1].transform.position;
            var relOffset2 = pos2 - input.laneCPs[i-1].transform.position;

            const float kMarginOfError = 0.005f;

            if (!Approximately(relOffset1.magnitude, relOffset2.magnitude, kMarginOfError))
            {
                return false;
            }
        }

        return true;
    }

    public static bool Approximately(float a, float b, float margin)
    {
        // The comparison is strict, so a difference equal to `margin` fails.
        if (a < b) return ((b - a) < margin);
        else return ((a - b) < margin);
    }

    public void ConnectTo(TrackRefConnectionPoint input, CurvyConnection.SyncMode syncMode, CurvyConnection.HeadingMode headingMode)
    {
        // Old links on both sides are dropped first, so each point is joined to at most one other.
        if (other != null) Disconnect();
        if (input.other != null) input.Disconnect();

        other = input;
        input.other = this;

        alignmentSplineCP.ConnectTo(other.alignmentSplineCP, headingMode, syncMode);

        // Lanes are paired by index, so `input` needs at least as many lane control points as this
        // point has.
        for (int i = 0; i < laneCPs.Count; i++) laneCPs[i].ConnectTo(other.laneCPs[i], headingMode, syncMode);
    }

    public bool HasConnection() { return other != null; }

    /// <summary>
    /// Only the output side does the work; an input forwards the call to its output. That way the
    /// teardown and the clearing of both links happen once.
    /// </summary>
    public void Disconnect()
    {
        if (other == null) return;

        // just call from other end
        if (direction == TrackConnectionDirection.Output)
        {
            if (alignmentSplineCP.Connection != null)
            {
                alignmentSplineCP.Connection.Disconnect();
            }

            for (int i = 0; i < laneCPs.Count; i++)
            {
                if (laneCPs[i].Connection != null)
                {
                    laneCPs[i].Connection.Disconnect();
                }
            }

            other.other = null;
            other = null;
        } else
        {
            other.Disconnect();
        }

        
    }

    public void OrientEndCPsToCurve()
    {
        // Inputs take the spline's orientation at its start (0) and outputs at its end (1).
        // Missing control points are skipped.
        float t = (direction == TrackConnectionDirection.Input) ? 0f : 1f;

        if (alignmentSplineCP != null) alignmentSplineCP.transform.rotation = alignmentSplineCP.Spline.GetOrientationFast(t);

        for (int i = 0; i < laneCPs.Count; i++)
        {
            if (laneCPs[i] != null) laneCPs[i].transform.rotation = laneCPs[i].Spline.GetOrientationFast(t);
        }
    }
}
