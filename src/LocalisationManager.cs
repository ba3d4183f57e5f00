using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

/// <summary>
/// The on-screen text of the current language, by key, loaded from the language's strings file in
/// Resources/Localisation.
/// </summary>
public class LocalisationManager : SingletonMonoBehaviour<LocalisationManager>
{
    private readonly Dictionary<string, string> m_Strings = new Dictionary<string, string>();

    /// <summary>
    /// The language to use whatever the device's, such as "zh_CN".
    /// </summary>
    public string ForceLanguage;
    /// <summary>
    /// Letters the language's fonts need beyond its strings.
    /// </summary>
    public string LetterListExtention;
    public Action LoadLanguageCallback;

    public string CurrentLanguage { get; private set; }

    /// <summary>
    /// Loads the strings of the forced language, else English, then calls LoadLanguageCallback.
    /// </summary>
    public void Init()
    {
        CurrentLanguage = string.IsNullOrEmpty(ForceLanguage) ? "en_GB" : ForceLanguage;
        m_Strings.Clear();
        TextAsset file = Resources.Load("Localisation/" + CurrentLanguage) as TextAsset;
        Dictionary<string, object> strings = file == null ? null : Json.Deserialize(file.text) as Dictionary<string, object>;
        if (strings == null)
        {
            Debug.LogError("[Localisation] No strings for " + CurrentLanguage);
        }
        else
        {
            foreach (KeyValuePair<string, object> entry in strings) m_Strings[entry.Key] = entry.Value as string;
        }
        if (LoadLanguageCallback != null) LoadLanguageCallback();
    }

    /// <summary>
    /// The text for the key, or the key itself when the language has none.
    /// </summary>
    public string GetLocalisation(string key)
    {
        string text;
        return m_Strings.TryGetValue(key, out text) ? text : key;
    }

    /// <summary>
    /// The text for the key in the form for the count: the key's own for one, else its "_Plural" form if the
    /// language has one.
    /// </summary>
    public string GetLocalisationPlural(string key, int count)
    {
        return count != 1 && m_Strings.ContainsKey(key + "_Plural") ? GetLocalisation(key + "_Plural") : GetLocalisation(key);
    }

    public string GetLocalisation(LocalisationEnum key)
    {
        return GetLocalisation(key.ToString());
    }

    /// <summary>
    /// The language's two-letter code, such as "zh".
    /// </summary>
    public string GetLocalisationAs2CharCode()
    {
        return CurrentLanguage.Substring(0, 2);
    }
}
