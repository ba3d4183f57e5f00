// Stand-in for the device's local notifications (the Android plug-in), which are not here: plain, it keeps what
// it is asked to schedule, by id, until that id is cancelled.
using System.Collections.Generic;

public static class LocalNotificationsAndroid
{
	public class Notification
	{
		public int delayMinutes;
		public string message;
	}

	public static readonly Dictionary<int, Notification> Scheduled = new Dictionary<int, Notification>();

	public static void ScheduleNotification(int id, int delayMinutes, string message, string sound)
	{
		Scheduled[id] = new Notification { delayMinutes = delayMinutes, message = message };
	}

	public static void CancelNotification(int id)
	{
		Scheduled.Remove(id);
	}
}
