using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A track placed in the world, which owns the instanced pieces (TrackRefBase) it is built from. Once
/// instanced it keeps a baked copy of each of their splines.
/// </summary>
public class TrackBase : MonoBehaviour
{
    private Dictionary<TrackRefSpline, ICurvyBaked> _cachedSplines;

    public bool HasInstance()
    {
        return _cachedSplines != null;
    }

    public ICurvyBaked GetCachedSpline(TrackRefSpline spline)
    {
        ICurvyBaked baked;
        return _cachedSplines != null && _cachedSplines.TryGetValue(spline, out baked) ? baked : null;
    }
}
