/// <summary>
/// Settings shared by the track system's tools.
/// </summary>
public static class TrackSystemHelper
{
    public static bool hideTrackGizmos;
}
