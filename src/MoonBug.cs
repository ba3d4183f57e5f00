using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The in-game debug menu: functions listed under a priority, each with its label and action.
/// </summary>
public class MoonBug : MonoBehaviour
{
    private class Function
    {
        public int priority;
        public string label;
        public Action action;
    }

    private static readonly List<Function> s_Functions = new List<Function>();

    public static void AddFunction(int priority, string label, Action action)
    {
        s_Functions.Add(new Function { priority = priority, label = label, action = action });
    }

    public static void RemoveFunction(int priority)
    {
        s_Functions.RemoveAll(f => f.priority == priority);
    }
}
