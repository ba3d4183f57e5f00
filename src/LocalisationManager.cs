using System.Collections.Generic;

/// <summary>
/// The on-screen text of the current language, by key.
/// </summary>
public class LocalisationManager : SingletonMonoBehaviour<LocalisationManager>
{
    private readonly Dictionary<string, string> m_Strings = new Dictionary<string, string>();

    /// <summary>
    /// The text for the key, or the key itself when the language has none.
    /// </summary>
    public string GetLocalisation(string key)
    {
        string text;
        return m_Strings.TryGetValue(key, out text) ? text : key;
    }
}
