/// <summary>
/// A screen or panel that MessageManager shows as a queued message, and that decides when it is ready.
/// </summary>
public interface IMessage
{
    void MessageSetup(MessageManager.MessageData pMsg);
    void OnMessageManagerWillShow();
    bool ReadyToDisplayMessage();
    void OnTestMessage(out object pMessageData);
    bool IsScreenActive { get; }
}
