// Stand-in for the Unity engine (UnityEngine): the device and platform services. There is no device here:
// keys are pressed by the host, the screen and shaders keep their settings, and no social platform or Java
// runtime is signed in or present.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>();

		// True in the frame the host released the key (EngineHost.PressKey).
		public static bool GetKeyUp(KeyCode key) { return s_KeysUp.Contains(key); }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public static class SystemInfo
	{
		// In megabytes; the host may set what the device has.
		public static int systemMemorySize { get; internal set; } = 2048;
	}

	public static class Profiler
	{
		public static long GetMonoHeapSize() { return GC.GetTotalMemory(false); }
	}

	public class Shader : Object
	{
		public static void WarmupAllShaders() { }
	}

	public class AssetBundle : Object
	{
	}

	// The immediate-mode GUI draws nothing here, so no button is ever clicked.
	public static class GUI
	{
		public static void DragWindow() { }
	}

	public static class GUILayout
	{
		public static void Label(string text) { }
		public static void Space(float pixels) { }
		public static bool Button(string text) { return false; }
		public static void BeginVertical(string style) { }
		public static void EndVertical() { }
		public static int SelectionGrid(int selected, string[] texts, int xCount) { return selected; }
		public static float HorizontalSlider(float value, float leftValue, float rightValue) { return value; }
		public static string TextField(string text) { return text; }
	}

	public class AndroidJavaObject
	{
		public AndroidJavaObject(string className) { }

		public T GetStatic<T>(string fieldName) { return default(T); }
		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	// No social platform is signed in: reports fail and nothing loads.
	public static class Social
	{
		class LocalUser : ILocalUser
		{
			public string userName { get { return string.Empty; } }
		}

		public static ILocalUser localUser { get; } = new LocalUser();

		public static void LoadAchievements(Action<IAchievement[]> callback) { callback(new IAchievement[0]); }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback(false); }
		public static void ReportScore(long score, string board, Action<bool> callback) { callback(false); }
		public static void ShowAchievementsUI() { }
		public static void ShowLeaderboardUI() { }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
		string id { get; }
	}

	public interface IScore
	{
	}

	public interface ILocalUser
	{
		string userName { get; }
	}
}
