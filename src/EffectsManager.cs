using UnityEngine;

/// <summary>
/// Holds the settings of each zone of the track (fog, sky, bloom, music) and applies a zone's when it is entered.
/// Zones are named after the theme context they belong to.
/// </summary>
public class EffectsManager : SingletonMonoBehaviour<EffectsManager>
{
    public TransitionList[] m_Zones = new TransitionList[0];

    /// <summary>
    /// The name of the zone of the theme context, or null when there is none.
    /// </summary>
    public string FindZoneName(ResourceMan.Context context)
    {
        foreach (var zone in m_Zones)
        {
            if (zone.zoneName == context.name) return zone.zoneName;
        }
        return null;
    }

    public void DoEffect(string zoneName)
    {
        foreach (var zone in m_Zones)
        {
            if (zone.zoneName != zoneName) continue;
            if (zone.audioChange && MusicBehaviour.Instance != null)
            {
                MusicBehaviour.Instance.playing = zone.m_Music;
                MusicBehaviour.Instance.PlayingAmbient = zone.m_Ambient;
            }
            return;
        }
    }
}
