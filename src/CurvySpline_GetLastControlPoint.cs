/// <summary>
/// The end control points of a Curvy spline, or null when it has none.
/// </summary>
public static class CurvySpline_GetLastControlPoint
{
    public static CurvySplineSegment GetFirstControlPoint(this CurvySpline spline)
    {
        return spline.ControlPointCount == 0 ? null : spline.ControlPoints[0];
    }

    public static CurvySplineSegment GetLastControlPoint(this CurvySpline spline)
    {
        return spline.ControlPointCount == 0 ? null : spline.ControlPoints[spline.ControlPointCount - 1];
    }
}
