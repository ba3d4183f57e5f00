/// <summary>
/// Two values, Input and Output, for the direction of a track connection.
/// </summary>
public enum TrackConnectionDirection
{
    Input,
    Output
}
