using System;

public static class TimeSpanExtensions
{
    /// <summary>
    /// The time as hours, minutes and seconds, such as "05:03:09", after the days when there are any ("2d 05:03:09");
    /// a time already past reads "00:00:00".
    /// </summary>
    public static string ToReadableString(this TimeSpan span)
    {
        if (span < TimeSpan.Zero) span = TimeSpan.Zero;
        string time = string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
        return span.Days > 0 ? span.Days + "d " + time : time;
    }
}
