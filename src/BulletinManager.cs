using System.Collections.Generic;
using FuzzNetClient;
using FuzzNetClient.Bulletin.Core;
using FuzzNetClient.HugoTrollRace2.Gifting;

/// <summary>
/// Fetches the player's bulletins, the server's messages to them, hands each to what deals with its kind (a push
/// sale to PushSaleMgr, a received gift to the gift box page, one at a time).
/// </summary>
public class BulletinManager
{
    public static readonly BulletinManager Instance = new BulletinManager();

    private readonly Queue<GiftBulletin> m_Gifts = new Queue<GiftBulletin>();
    private bool m_ShowingGift;
    /// <summary>
    /// The received gifts queued this session, each once however often the bulletins are fetched.
    /// </summary>
    private readonly HashSet<string> m_QueuedGiftIdentifiers = new HashSet<string>();

    public void RequestBulletins()
    {
        var request = new GetBulletins();
        GameController.Instance.fuzzNetter.Send(request, new BasicFuzzNetter.Options { networkErrorAsFuzzNetError = true });
        request.fuzznetRequestCompleteCallback = r =>
        {
            var response = r.fuzznetResponse as GetBulletinsResponse;
            if (response != null) HandleBulletins(response.Bulletins);
        };
    }

    public void HandleBulletins(Bulletin[] bulletins)
    {
        foreach (var bulletin in bulletins)
        {
            var sale = bulletin as FuzzNetClient.HugoTrollRace2.GameBulletins.PushSalesBulletin;
            if (sale != null) PushSaleMgr.Instance.OnBulletin(sale);
            var gift = bulletin as GiftBulletin;
            if (gift != null && m_QueuedGiftIdentifiers.Add(gift.Identifier)) m_Gifts.Enqueue(gift);
        }
        if (!m_ShowingGift) ShowNextGift();
    }

    /// <summary>
    /// Shows the next received gift on the gift box page; once the page calls back, however the gift ended, the one
    /// after it.
    /// </summary>
    private void ShowNextGift()
    {
        m_ShowingGift = m_Gifts.Count > 0;
        if (m_ShowingGift) GiftBoxPage.Instance.ShowMenu(m_Gifts.Dequeue(), received => ShowNextGift());
    }
}
