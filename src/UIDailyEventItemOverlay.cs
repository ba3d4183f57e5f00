/*
 * Hides its own game object when the daily event manager reports an ended event, and opens the
 * goals menu's daily event target on press if enabled.
 */
using UnityEngine;

public class UIDailyEventItemOverlay : MonoBehaviour
{
    public bool showDailyEventOnClick = false;

    /// <summary>
    /// The handler is registered only while the object is active, and OnEventEnded's deactivation
    /// runs OnDisable, which unsubscribes it.
    /// </summary>
    public void OnEnable()
    {
        DailyEventManager.Instance.OnEventEnded += OnEventEnded;
    }

    public void OnDisable()
    {
        DailyEventManager.Instance.OnEventEnded -= OnEventEnded; 
    }

    public void OnDailyEventPressed()
    {
        if (showDailyEventOnClick)
        {
            MultiChildMenu<GoalsMenu>.Instance.ShowMenuWithTarget("DailyEvent");
        }
    }

    public void OnEventEnded(DailyEvent pEvent)
    {
        this.gameObject.SetActive(false);
    }
}
