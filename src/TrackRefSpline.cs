/*
 * Factory methods that build open reference splines oriented by their control points with a fixed
 * granularity, optionally copying settings from another spline. The accessors climb from the
 * owning piece to its track instance and return null when a link is missing.
 */
using UnityEngine;

public class TrackRefSpline : SplineTBase<TrackRefBase>
{
    public static TrackRefSpline Create()
    {
        var trackRefSpline = (new GameObject("TrackRefSpline", typeof(TrackRefSpline))).GetComponent<TrackRefSpline>();
        trackRefSpline.Closed = false;
        trackRefSpline.Orientation = CurvyOrientation.ControlPoints;
        trackRefSpline.Granularity = 3;        
        return trackRefSpline;
    }

    public static TrackRefSpline CreateDefault()
    {
        var trackRefSpline = Create();

        // The default spline is a straight line of two control points, 10 units along z.
        trackRefSpline.Add(new Vector3[]{new Vector3(0, 0, 0), new Vector3(0, 0, 10)});

        return trackRefSpline;
    }

    public static TrackRefSpline Create(CurvySpline takeOptionsFrom)
    {
        var trackRefSpline = Create();

        if (takeOptionsFrom)
        {
            // copy general settings of the curvy spline to the path spline
            trackRefSpline.CopyPropertiesFrom(takeOptionsFrom, true);
        }

        return trackRefSpline;
    }

    public static TrackRefSpline Create(TrackRefSpline takeOptionsFrom)
    {
        if (takeOptionsFrom)
        {
            // The cast selects the `CurvySpline` overload; without it this call would resolve to
            // this same method.
            return Create((CurvySpline)takeOptionsFrom);
        }

        return Create();
    }

    public ICurvyBaked GetCachedFromTrack()
    {
        // Returns null unless there is an owning piece, that piece has a track, and the track
        // reports an instance.
        if (owner && owner.owner && owner.owner.HasInstance())
        {
            return owner.owner.GetCachedSpline(this);
        }
        return null;
    }

    public TrackRefBase GetTrackReference()
    {
        return owner;
    }

    public TrackBase GetTrackInstance()
    {
        if (owner)
        {
            return owner.owner;
        }
        return null;
    }
}
