using System;
using FuzzNetClient.Leaderboards.Standard;
using UnityEngine;

/// <summary>
/// Offers the player's friends to send a mystery box gift to, a row each from the template, whose button sends it
/// to that friend; the callback learns whether it was sent.
/// </summary>
public class GiftBoxGive : UISingletonScreen<GiftBoxGive>
{
    public UITable m_FriendTable;
    public GameObject m_FriendTemplate;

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
        LeaderboardHelper.GetFriendsLeaderboard(false, ShowFriends);
    }

    private void ShowFriends(LeaderboardEntry[] entries)
    {
        Friends = entries ?? new LeaderboardEntry[0];
        Generic.DestroyChildren(m_FriendTable.transform);
        foreach (LeaderboardEntry friend in Friends)
        {
            GameObject row = (GameObject)Instantiate(m_FriendTemplate);
            row.name = "Friend_" + friend.User.Identifier;
            Generic.ObjectAttach(row.transform, m_FriendTable.transform);
            row.GetComponentInChildren<UILabel>().text = friend.User.DisplayName;
            EventDelegate send = new EventDelegate(this, "SendTo");
            send.parameters[0].value = friend;
            row.GetComponentInChildren<UIButton>().onClick.Add(send);
        }
        m_FriendTable.Reposition();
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
