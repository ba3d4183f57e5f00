using UnityEngine;

/// <summary>
/// The runner's animations: its Animation component and the clips it can play, by name.
/// </summary>
public class HugoAnimationManager : MonoBehaviour
{
    public Animation m_Animation;
    public AnimationClip[] m_Clips = new AnimationClip[0];

    public AnimationClip FindAnimationClip(string clipName)
    {
        foreach (var clip in m_Clips)
        {
            if (clip != null && clip.name == clipName) return clip;
        }
        return null;
    }
}
