// Stand-ins for the analytics plug-ins (Google Analytics v3 and Prime31's JSON helpers): plain, there is no
// analytics service here. The tracker records the hits it is given.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public enum DebugMode
	{
		ERROR,
		WARNING,
		INFO,
		VERBOSE
	}

	public string productName;
	public string androidTrackingCode;
	public string IOSTrackingCode;
	public string otherTrackingCode;
	public string bundleIdentifier;
	public string bundleVersion;
	public DebugMode logLevel;

	public readonly List<object> Hits = new List<object>();
	public bool SessionActive { get; private set; }

	public void StartSession() { SessionActive = true; }
	public void StopSession() { SessionActive = false; }
	public void Dispose() { }
	/// <summary>
	/// Hits are only kept in Hits here, unlike the Google Analytics plug-in, which sends each hit
	/// to the service.
	/// </summary>
	public void LogEvent(EventHitBuilder builder) { Hits.Add(builder); }
	public void LogTiming(TimingHitBuilder builder) { Hits.Add(builder); }
}

public class EventHitBuilder
{
	public string Category { get; private set; }
	public string Action { get; private set; }
	public string Label { get; private set; }
	public long Value { get; private set; }

	public EventHitBuilder SetEventCategory(string category) { Category = category; return this; }
	public EventHitBuilder SetEventAction(string action) { Action = action; return this; }
	public EventHitBuilder SetEventLabel(string label) { Label = label; return this; }
	public EventHitBuilder SetEventValue(long value) { Value = value; return this; }
}

public class TimingHitBuilder
{
	public string Category { get; private set; }
	public string Name { get; private set; }
	public string Label { get; private set; }
	public long Interval { get; private set; }

	public TimingHitBuilder SetTimingCategory(string category) { Category = category; return this; }
	public TimingHitBuilder SetTimingName(string name) { Name = name; return this; }
	public TimingHitBuilder SetTimingLabel(string label) { Label = label; return this; }
	public TimingHitBuilder SetTimingInterval(long interval) { Interval = interval; return this; }
}

namespace Prime31
{
	public static class JsonExtensions
	{
		public static string toJson(this Dictionary<string, string> dictionary) { return MiniJSON.Json.Serialize(dictionary); }

		public static Dictionary<string, object> dictionaryFromJson(this string json) { return MiniJSON.Json.Deserialize(json) as Dictionary<string, object>; }
	}
}
