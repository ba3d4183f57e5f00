using System.Collections.Generic;
using FuzzNetClient;
using FuzzNetClient.Bulletin.Core;

/// <summary>
/// Fetches the player's bulletins, the server's messages to them, hands each to what deals with its kind (a push
/// sale to PushSaleMgr) and keeps them.
/// </summary>
public class BulletinManager
{
    public static readonly BulletinManager Instance = new BulletinManager();

    public readonly List<Bulletin> Bulletins = new List<Bulletin>();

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
            Bulletins.Add(bulletin);
        }
    }
}
