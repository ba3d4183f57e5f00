using UnityEngine;
using System;

/// <summary>
/// Schedules the puzzle and idle reminders when the app is paused or quit and cancels them all on
/// resume, so reminders only arrive while the game is not running.
/// </summary>
public class LocalNotificationsMgr : SingletonMonoBehaviour<LocalNotificationsMgr>
{	
	/// <summary>
	/// Ids run from 0 to kMaxNotifications - 1; clearing cancels this whole range, so any id handed
	/// out must stay below it.
	/// </summary>
	private const int kMaxNotifications = 20;

	[UILocalisation(null)]
	public string[] notificationTextIds;
	
	[Tooltip("When enabled, the app will create an extra local push notification on minimise that will fire in one minute for testing")]
	public bool debugNotification;

	#region Daily Puzzle, Weekend Challenge, Idle Notification ~ Shared Properties ~

	public int challengeMinute;
	
    [UILocalisation(null)]
	public string dailyChallengeTextId;

	#endregion
	int randNotificationIndex;

	private int nextNotificationId;

	#region Idle Notification
	[Header("~ Idle Notification ~")]
	[Tooltip("Days after idle to repeat the idle notification")]
	public int[] idleDays = new int[] { 1,2,3,7,14,21 };

	[Tooltip("In 24 hour format")]
	public int idleHour = 8;
	public int idleMinute = 55;
	#endregion

	#region daily Daily Puzzle Notification
	[Header("~ Daily Challenge Notification ~")]
	[Tooltip("Days after day 1 of being idel to repeat the daily challenge notification. NOTE it will always do it for day 0 and day 1")]
	public int[] challengeDays = new int[] { 2,3 };

	[Tooltip("In 24 hour format")]
	public int challengeHour = 20;

	#endregion

	void Start() {
		// Clears anything left scheduled by an earlier session before the counter starts again
		// from zero.
		ClearLocalNotifications();
		
		GameController.Instance.PauseCallback += ApplicationPause;
		
		// Create the custom randomised list of messages to show
		notificationTextIds.Shuffle();

		MoonBug.AddToggle(MoonBug.Category.Debug, "Debug Local Notifications", debugNotification, (bool newState) => {
			debugNotification = newState;
		});
	}
	
	public void OnApplicationQuit()
	{
		// Pause normally creates the notifications first, so quitting only schedules them when
		// nothing is pending, which avoids running out of ids.
		if (!HasCreatedNotitifications())
		{
			CreateLocalNotifications();
		}
	}

	private void ApplicationPause(bool isPaused)
	{
		if(isPaused)
			CreateLocalNotifications();
		else
		{
			// Resuming cancels every pending reminder and resets the id counter, so the next pause
			// can reschedule the full set.
			ClearLocalNotifications();
		}
	}
	
	private bool HasCreatedNotitifications()
	{
		return nextNotificationId > 0;
	}
	
	/// <summary>
	/// Hands out sequential ids and throws once kMaxNotifications have been used. One pass can use
	/// up to 2 + challengeDays.Length + idleDays.Length ids, plus 1 in debug; the defaults give 2 +
	/// 2 + 6 = 10, plus 1.
	/// </summary>
	private int GetNextNotificationId()
	{
		// The first notification has id = 0 so nextNotificationId = cardinality of notifications
		if(nextNotificationId < kMaxNotifications)
			return nextNotificationId++;
		
		throw new System.Exception("Maximum local notification indexes reached. Add more to kMaxNotification or reduce your usage!");
	}
	
	private void ClearLocalNotifications()
	{
		Debug.Log ("[LocalNotifications] Clearing all notifications");
			
		for(int i = 0; i < kMaxNotifications; i++)
		{
			LocalNotificationsAndroid.CancelNotification(i);
		}
		
		nextNotificationId = 0;
	}
	
	[ContextMenu ("Create notifications")]
	void Test() {
		ClearLocalNotifications();
		CreateLocalNotifications();
	}

	/// <summary>
	/// Walks the shuffled list so no message repeats until all have been used, then reshuffles. An
	/// empty notificationTextIds throws here.
	/// </summary>
	string GetRandomMessage () {
		string notificationText = LocalisationManager.Instance.GetLocalisation(notificationTextIds[randNotificationIndex]);
		randNotificationIndex++;
		
		if (randNotificationIndex >= notificationTextIds.Length)
		{
			notificationTextIds.Shuffle(); // Re-make randomised
			randNotificationIndex = 0;
		}

		return notificationText;
	}

	private void CreateLocalNotifications()
	{
		Debug.Log ("[LocalNotifications] Adding notifications");

        System.DateTime now = DateTime.Now;

        var challengeMessage = LocalisationManager.Instance.GetLocalisation(dailyChallengeTextId);
        
        if (debugNotification) {
            // When the seconds are past 45, the target moves a minute further so it is not dropped
            // as past or rounded down to nothing. A minute value of 60 still works because
            // TimeSpan normalises it.
            CreateNotification("1 MINUTE TEST NOTIFICATION!", 0, System.DateTime.Now.Hour, System.DateTime.Now.Minute + 1 + (System.DateTime.Now.Second > 45 ? 1 : 0));
        }

		// If the user had TODAY's daily puzzle incomplete then schedule a notification for this evening.
		if(!LetterPickupManager.Instance.TodayComplete)
			CreateNotification(challengeMessage, 0, 20, 00);
		
		// -- Schedule the day 1 notification,since in this scenario they have finished the daily puzzle but not the other levels ---
		// Special case for when the user gets a notification that is not the same one as everyone else
		bool day1UniqueNotificationEnabled = false; // For A/B tests of a unique day 1 notification. Currently DISABLED.
		long firstPlayedDate = 0;
		User.Instance.GetSetting("FirstPlayedDate", out firstPlayedDate);
		System.DateTime firstPlayedTime = FuzzNetTime.EpochToDateTime(firstPlayedDate, false);
        System.DateTime firstPlayedTimeEndOfDay = new System.DateTime(firstPlayedTime.Year, firstPlayedTime.Month, firstPlayedTime.Day, 23, 59, 59); // Used to get the end of the day
		
		// If the user first played today then schedule the unique day 1 notification.
		if(day1UniqueNotificationEnabled && System.DateTime.Now >= firstPlayedTime && System.DateTime.Now <= firstPlayedTimeEndOfDay)
		{
			CreateNotification(LocalisationManager.Instance.GetLocalisation("Day1IncentiveNotification"), 1, 20, 00);
		}
		else
		{
			// Otherwise the user should have started the game on a different day, so schedule the day 1 notification as usual.
			CreateNotification(challengeMessage, 1, challengeHour, challengeMinute);
		}


		// -- Schedule remaining Daily Challenge Notifications ---
		for(int i = 0; i < challengeDays.Length; i++)
		{
			// Days 0 and 1 are scheduled above, so they are rejected here to avoid duplicates.
			if(challengeDays[i] <= 1)
			{
				Debug.LogError("[LocalNotifications] The data in LocalNotificationMgr should not have day 0 or day 1 included for Challenge days, as these are included by default.");
				continue;	// Skip this iteration
			}

			CreateNotification(challengeMessage, challengeDays[i], challengeHour, challengeMinute);
		}
		
		// Schedule the idle notifications
		for(int i = 0; i < idleDays.Length; i++)
		{
			CreateNotification(GetRandomMessage(), idleDays[i], idleHour, idleMinute);
		}
	}
	/// <summary>
	/// dayOffset counts from today's midnight, so day 1 at 20:00 seen at 21:30 today is 22h30m
	/// away. Targets already in the past are skipped and use no id.
	/// </summary>
	private void CreateNotification(string message, int dayOffset, int timeHours, int timeMinutes)
	{
		// Only the time of day is used, so the offset is measured from local midnight today.
		System.TimeSpan currentTimeSpan = new System.TimeSpan(0, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
		System.TimeSpan triggerTime = new System.TimeSpan(dayOffset, timeHours, timeMinutes, 0);
		System.TimeSpan time = triggerTime.Subtract(currentTimeSpan);
		
		// If ms are less then ignore
		if(time.TotalMilliseconds < 0)
		{
			Debug.Log ("[LocalNotifications] Ignored message as it is in the past:" + dayOffset + "d " + timeHours +"h " + timeMinutes + "m Message:" + message);
			return;
		}
		
		// Create a time object on when the notification will fire
		System.DateTime notificationTime = System.DateTime.Now + time;
		
		int id = GetNextNotificationId();
		Debug.Log(string.Format("[LocalNotifications] Creating local notification ID:{0} for day:{1} hour:{2} minute:{3} will be shown at: {4:H:mm:ss zzz dd/MM/yy } with message: {5} ",id,dayOffset,timeHours,timeMinutes,notificationTime,message));
		
		// Scheduling is in whole minutes and truncates, with a floor of 1, so a target 30 seconds
		// away still fires after one minute.
		LocalNotificationsAndroid.ScheduleNotification(id, Mathf.Max(1, (int)time.TotalMinutes), message, null);
	}
}
