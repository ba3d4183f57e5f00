using FuzzNetClient.Leaderboards.Standard;
using UnityEngine;

/// <summary>
/// A friend's row on the friends page: their rank, name, score and the races they have run for the player to
/// collect, with the collect and poke buttons.
/// </summary>
public class RunCountLeaderboardTile : MonoBehaviour
{
    public UILabel m_RankLabel;
    public UILabel m_NameLabel;
    public UILabel m_ScoreLabel;
    public UILabel m_RunCountLabel;
    public UISprite m_Background;
    public UIButton m_CollectButton;
    public UIButton m_PokeButton;

    public void Init(LeaderboardEntry entry, int runCount, int rank, Color background, Color foreground, EventDelegate onCollect, EventDelegate onPoke, FriendsPage page)
    {
        m_RankLabel.text = rank.ToString();
        m_NameLabel.text = entry.User.DisplayName;
        m_ScoreLabel.text = entry.Score.ToString();
        m_Background.color = background;
        m_NameLabel.color = m_ScoreLabel.color = foreground;

        m_CollectButton.onClick.Clear();
        m_CollectButton.onClick.Add(onCollect);
        m_PokeButton.onClick.Clear();
        if (onPoke != null) m_PokeButton.onClick.Add(onPoke);
        m_PokeButton.gameObject.SetActive(onPoke != null && !entry.IsMe);
        RefreshUI(runCount);
    }

    /// <summary>
    /// Shows the races to collect; the collect button shows only while there are some.
    /// </summary>
    public void RefreshUI(int runCount)
    {
        m_RunCountLabel.text = runCount.ToString();
        m_CollectButton.gameObject.SetActive(runCount > 0);
    }
}
