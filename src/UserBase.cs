/*
 * Keeps player settings as one name-to-value dictionary, read lazily from a single PlayerPrefs
 * JSON string and written back whole on each save. Typed getters and setters all pass through
 * GetValue and SetValue, which share that dictionary and the changed flag.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

/// <summary>
/// The player's settings by name, saved together as JSON in PlayerPrefs. A change is saved by TryCommitChanges,
/// which runs after each change and each frame, so a subclass may hold changes back and have them saved later.
/// </summary>
public class UserBase<T> : SingletonMonoBehaviour<T> where T : MonoBehaviour
{
    private const string kSettingsKey = "UserSettings";

    private Dictionary<string, object> m_Settings;
    private bool m_HasChanges;

    private Dictionary<string, object> Settings
    {
        get
        {
            if (m_Settings == null)
            {
                // A missing key reads as "{}", an empty object. Any stored text that does not come
                // back as a dictionary is replaced by an empty one.
                m_Settings = Json.Deserialize(PlayerPrefs.GetString(kSettingsKey, "{}")) as Dictionary<string, object> ?? new Dictionary<string, object>();
            }
            return m_Settings;
        }
    }

    private bool GetValue<V>(string key, out V value, Func<object, V> convert)
    {
        object stored;
        // A key stored with a null value counts as absent, so the getter reports false and yields
        // the type's default.
        bool found = Settings.TryGetValue(key, out stored) && stored != null;
        // Numbers come back from JSON in whatever numeric type the parser chose, so convert
        // narrows them. For example, a stored 3.7 read as an int gives 4.
        value = found ? convert(stored) : default(V);
        return found;
    }

    public bool GetSetting(string key, out int value) { return GetValue(key, out value, Convert.ToInt32); }
    public bool GetSetting(string key, out long value) { return GetValue(key, out value, Convert.ToInt64); }
    public bool GetSetting(string key, out float value) { return GetValue(key, out value, Convert.ToSingle); }
    public bool GetSetting(string key, out string value) { return GetValue(key, out value, Convert.ToString); }
    public bool GetSetting(string key, out bool value) { return GetValue(key, out value, Convert.ToBoolean); }

    private void SetValue(string key, object value)
    {
        Settings[key] = value;
        m_HasChanges = true;
        TryCommitChanges();
    }

    public void SetSetting(string key, int value) { SetValue(key, value); }
    public void SetSetting(string key, long value) { SetValue(key, value); }
    public void SetSetting(string key, float value) { SetValue(key, value); }
    public void SetSetting(string key, string value) { SetValue(key, value); }
    public void SetSetting(string key, bool value) { SetValue(key, value); }

    public void IncrementSetting(string key, int amount)
    {
        int value;
        // An unset key leaves value at 0, so incrementing it by 5 stores 5.
        GetSetting(key, out value);
        SetSetting(key, value + amount);
    }

    /// <summary>
    /// Saves the changes made since the last save.
    /// </summary>
    public virtual void TryCommitChanges()
    {
        // Skips rewriting PlayerPrefs on the frames when nothing was set.
        if (!m_HasChanges) return;
        PlayerPrefs.SetString(kSettingsKey, Json.Serialize(Settings));
        PlayerPrefs.Save();
        m_HasChanges = false;
    }

    private void Update()
    {
        TryCommitChanges();
    }
}
