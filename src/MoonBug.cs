using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The in-game debug menu: functions listed under a priority, each with its label and action, and a log.
/// </summary>
public class MoonBug : MonoBehaviour
{
    public enum eBehaviors
    {
        kBehaviorShow
    }

    public eBehaviors m_State;

    public enum Category
    {
        Debug
    }

    public static class Priority
    {
        public const int General = 0;
    }

    private class Toggle
    {
        public Category category;
        public string label;
        public bool value;
        public Action<bool> onChange;
    }

    private static readonly List<Toggle> s_Toggles = new List<Toggle>();

    /// <summary>
    /// A switch in the menu under the category, starting at value; onChange gets each new value.
    /// </summary>
    public static void AddToggle(Category category, string label, bool value, Action<bool> onChange)
    {
        s_Toggles.Add(new Toggle { category = category, label = label, value = value, onChange = onChange });
    }

    private class Function
    {
        public int priority;
        public string label;
        public Action action;
    }

    private static readonly List<Function> s_Functions = new List<Function>();
    private static readonly List<string> s_Log = new List<string>();

    public static void AddFunction(int priority, string label, Action action)
    {
        s_Functions.Add(new Function { priority = priority, label = label, action = action });
    }

    public static void RemoveFunction(int priority)
    {
        s_Functions.RemoveAll(f => f.priority == priority);
    }

    /// <summary>
    /// Kept in the menu's log, and written to the console too unless logToConsole is false.
    /// </summary>
    public static void Log(string message, bool logToConsole = true)
    {
        s_Log.Add(message);
        if (logToConsole) Debug.Log(message);
    }

    public static void LogWarning(string message)
    {
        s_Log.Add(message);
        Debug.LogWarning(message);
    }

    public static void LogError(string message)
    {
        s_Log.Add(message);
        Debug.LogError(message);
    }
}
