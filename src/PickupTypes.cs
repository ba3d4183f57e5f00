using System;

/// <summary>
/// The kinds of pickup on the track.
/// </summary>
public enum ePickups
{
    Coin
}

/// <summary>
/// Stands in pickups that are not in the game yet.
/// </summary>
public class PlaceholderPickupMgr
{
    /// <summary>
    /// The settings of a placeholder pickup.
    /// </summary>
    [Serializable]
    public class PickupData
    {
    }
}

/// <summary>
/// A sound played from the game's pool of audio sources.
/// </summary>
[Serializable]
public class AudioPoolClip
{
}
