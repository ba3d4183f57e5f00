// Stand-in for the Unity engine (UnityEngine): the log, written to the console and kept in EngineHost.Logs;
// Application and PlayerPrefs, kept in memory.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Debug
	{
		public static void Log(object message) { EngineHost.AddLog(LogType.Log, "" + message, null); }
		public static void Log(object message, Object context) { EngineHost.AddLog(LogType.Log, "" + message, context); }
		public static void LogWarning(object message) { EngineHost.AddLog(LogType.Warning, "" + message, null); }
		public static void LogWarning(object message, Object context) { EngineHost.AddLog(LogType.Warning, "" + message, context); }
		public static void LogError(object message) { EngineHost.AddLog(LogType.Error, "" + message, null); }
		public static void LogError(object message, Object context) { EngineHost.AddLog(LogType.Error, "" + message, context); }
		public static void LogException(Exception exception, Object context = null) { EngineHost.AddLog(LogType.Exception, exception.ToString(), context); }
	}

	public static class Application
	{
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate = -1;

		// There is no browser or store here: the address is logged.
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		// The player leaves the game; the host's program goes on, so this is logged.
		public static void Quit() { Debug.Log("Application.Quit"); }

		// Replaces the scene at the end of the frame with the one the host registered under this index.
		public static void LoadLevel(int index) { EngineHost.s_LevelToLoad = index; }
		public static string streamingAssetsPath { get { return System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values = new Dictionary<string, object>();

		static T Get<T>(string key, T defaultValue)
		{
			object value;
			return s_Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
		}

		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { s_Values[key] = value; }
		public static void SetString(string key, string value) { s_Values[key] = value; }
		public static bool HasKey(string key) { return s_Values.ContainsKey(key); }
		public static void DeleteAll() { s_Values.Clear(); }
		public static void Save() { }
	}
}
