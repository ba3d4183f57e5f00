using System;

/// <summary>
/// A daily event, running until its end time (UTC).
/// </summary>
public class DailyEvent
{
    public DateTime EndTime;
}

/// <summary>
/// Keeps the current daily event and tells its listeners when it ends.
/// </summary>
public class DailyEventManager : SingletonMonoBehaviour<DailyEventManager>
{
    public DailyEvent CurrentEvent;

    public event Action<DailyEvent> OnEventEnded;

    private void Update()
    {
        if (CurrentEvent == null || DateTime.UtcNow < CurrentEvent.EndTime) return;

        DailyEvent ended = CurrentEvent;
        CurrentEvent = null;
        if (OnEventEnded != null) OnEventEnded(ended);
    }
}
