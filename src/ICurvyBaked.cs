/// <summary>
/// A Curvy spline baked into a fixed form for use at run time.
/// </summary>
public interface ICurvyBaked
{
}
