/// <summary>
/// A coin on the track; coins of a ring turn with their own offset.
/// </summary>
public class CoinPickup : PickupBase
{
    /// <summary>
    /// This coin's spin offset in degrees.
    /// </summary>
    public float localRotOffset;
}
