using System.Collections.Generic;

/// <summary>
/// Tracks the player's missions, and the progress made towards them in the current run.
/// </summary>
public class MissionManager : SingletonMonoBehaviour<MissionManager>
{
    protected readonly Dictionary<string, int> m_SessionProgress = new Dictionary<string, int>();

    public void ResetSessionProgress()
    {
        m_SessionProgress.Clear();
    }

    public void IncrementMissionScore(Mission.EObjectiveType objective)
    {
        int score;
        m_SessionProgress.TryGetValue(objective.ToString(), out score);
        m_SessionProgress[objective.ToString()] = score + 1;
    }
}
