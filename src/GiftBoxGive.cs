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

    public void SetGiftingCallback(Action<bool> callback)
    {
        m_Callback = callback;
    }

    /// <summary>
    /// Shows the friends to send the prize to; the gift box page sends its own prize.
    /// </summary>
    public void Display(MysteryBoxPrizeDistribution.MysteryBoxPrize prize)
    {
        ShowMenu();
        LeaderboardHelper.GetFriendsLeaderboard(false, ShowFriends);
    }

    private void ShowFriends(LeaderboardEntry[] entries)
    {
        Generic.DestroyChildren(m_FriendTable.transform);
        foreach (LeaderboardEntry friend in entries ?? new LeaderboardEntry[0])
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
