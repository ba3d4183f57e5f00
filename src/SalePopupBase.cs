using System;
using FuzzNetClient.HugoTrollRace2.GameBulletins;

/// <summary>
/// A popup for a sale that MessageManager shows with the sale's push-sale bulletin; it runs until the sale ends,
/// then closes.
/// </summary>
public class SalePopupBase<T> : UISingletonScreen<T>, IMessage where T : UIScreen
{
    protected DateTime _targetTime;

    public virtual void Update()
    {
        if (IsScreenActive && FuzzNetTime.UtcNow >= _targetTime) HideMenu();
    }

    public void MessageSetup(MessageManager.MessageData pMsg)
    {
        var sale = pMsg.messageData as PushSalesBulletin;
        if (sale != null) _targetTime = FuzzNetTime.EpochToDateTime(sale.EndTimestamp, false);
    }

    public void OnMessageManagerWillShow()
    {
    }

    public bool ReadyToDisplayMessage()
    {
        return FuzzNetTime.UtcNow < _targetTime;
    }

    public void OnTestMessage(out object pMessageData)
    {
        pMessageData = new PushSalesBulletin { Identifier = "Test", EndTimestamp = FuzzNetTime.DateTimeToEpoch(FuzzNetTime.UtcNow.AddHours(1)) };
    }

    bool IMessage.IsScreenActive
    {
        get { return IsScreenActive; }
    }
}
