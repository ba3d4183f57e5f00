using System.Collections.Generic;

/// <summary>
/// Keeps the pickups that are active on the track, so power-ups such as the magnet can reach them.
/// </summary>
public class PickupManager : SingletonMonoBehaviour<PickupManager>
{
    private readonly List<PickupBase> m_ActivePickups = new List<PickupBase>();

    public void CollectionRegisterPickup(PickupBase pickup)
    {
        if (!m_ActivePickups.Contains(pickup)) m_ActivePickups.Add(pickup);
    }

    public void CollectionReleasePickup(PickupBase pickup)
    {
        m_ActivePickups.Remove(pickup);
    }
}
