using System;
using UnityEngine;

/// <summary>
/// Checks text, such as a player's name, against the banned words in Resources/NaughtyList (one a line).
/// </summary>
public class NaughtyListHelper
{
    public static readonly NaughtyListHelper Instance = new NaughtyListHelper();

    private string[] m_Words;

    /// <summary>
    /// The first banned word the text holds, ignoring case, or an empty string for clean text.
    /// </summary>
    public string CheckForNaughtyWords(string text)
    {
        if (m_Words == null)
        {
            TextAsset list = Resources.Load("NaughtyList") as TextAsset;
            m_Words = list == null ? new string[0] : list.text.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
        }
        foreach (string word in m_Words)
        {
            if (text.IndexOf(word.Trim(), StringComparison.OrdinalIgnoreCase) >= 0) return word.Trim();
        }
        return string.Empty;
    }
}
