using System;

/// <summary>
/// The daily letter puzzle: letters picked up on the track spell the day's word.
/// </summary>
public class LetterPickupManager : SingletonMonoBehaviour<LetterPickupManager>
{
    /// <summary>
    /// Whether today's puzzle is done, kept as the day it was last completed.
    /// </summary>
    public bool TodayComplete
    {
        get
        {
            string day;
            return User.Instance.GetSetting("LetterPuzzleCompletedDay", out day) && day == DateTime.Today.ToString("yyyy-MM-dd");
        }
    }
}
