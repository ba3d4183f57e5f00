using System.Collections.Generic;

/// <summary>
/// A Curvy spline that belongs to an owner of type T, such as a track piece.
/// </summary>
public class SplineTBase<T> : CurvySpline where T : UnityEngine.Object
{
    public T owner;

    /// <summary>
    /// Adds this spline, then every spline joined to it through its control points' connections, each once.
    /// With restrictOwner set, splines of another owner are not added or followed.
    /// </summary>
    public void FindAllConnectedSplines<S>(ref List<S> splines, T restrictOwner) where S : SplineTBase<T>
    {
        S self = this as S;
        if (self == null || splines.Contains(self)) return;
        splines.Add(self);

        foreach (var cp in ControlPoints)
        {
            if (cp.Connection == null) continue;
            foreach (var otherCp in cp.Connection.ControlPoints)
            {
                var otherSpline = otherCp.Spline as SplineTBase<T>;
                if (otherSpline == null || (restrictOwner != null && otherSpline.owner != restrictOwner)) continue;
                otherSpline.FindAllConnectedSplines(ref splines, restrictOwner);
            }
        }
    }
}
