using System;
using System.Collections.Generic;

/// <summary>
/// A theme of the game: its day, night and day-bridge looks, and the intro model shown before a run.
/// </summary>
[Serializable]
public class ThemeData : ValidationUtility.IValidatable
{
    public string identifier;
    public ResourceMan.Context day = new ResourceMan.Context();
    public ResourceMan.Context night = new ResourceMan.Context();
    public ResourceMan.Context dayBridge = new ResourceMan.Context();
    public string introModel;

    public List<string> GetUniqueThemeNames()
    {
        var names = new List<string>();
        foreach (var context in new[] { day, night, dayBridge })
        {
            if (!string.IsNullOrEmpty(context.name) && !names.Contains(context.name)) names.Add(context.name);
        }
        return names;
    }

    public void RunValidation()
    {
        if (string.IsNullOrEmpty(day.name) || string.IsNullOrEmpty(night.name))
        {
            throw new ValidationException("Theme " + identifier + " needs a day and a night context", null);
        }
    }
}

/// <summary>
/// How much decoration the track is built with.
/// </summary>
public enum DecorationLevel
{
    Fantastic
}
