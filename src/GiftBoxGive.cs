using System;
using FuzzNetClient.Leaderboards.Standard;

/// <summary>
/// Offers the player's friends to send a mystery box gift to; the callback learns whether it was sent.
/// </summary>
public class GiftBoxGive : UISingletonScreen<GiftBoxGive>
{
    private Action<bool> m_Callback;

    public MysteryBoxPrizeDistribution.MysteryBoxPrize Prize { get; private set; }
    public LeaderboardEntry[] Friends { get; private set; }

    public void SetGiftingCallback(Action<bool> callback)
    {
        m_Callback = callback;
    }

    public void Display(MysteryBoxPrizeDistribution.MysteryBoxPrize prize)
    {
        Prize = prize;
        Friends = new LeaderboardEntry[0];
        ShowMenu();
        LeaderboardHelper.GetFriendsLeaderboard(false, entries => Friends = entries ?? new LeaderboardEntry[0]);
    }

    /// <summary>
    /// The player picked the friend to send the gift to.
    /// </summary>
    public void SendTo(LeaderboardEntry friend)
    {
        GiftBoxPage.Instance.GiftTheGift(friend);
        Close(true);
    }

    protected override void BackButton()
    {
        Close(false);
    }

    private void Close(bool sent)
    {
        HideMenu();
        if (m_Callback != null) m_Callback(sent);
    }
}
