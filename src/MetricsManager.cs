using UnityEngine;

using System.Collections.Generic;
using Prime31;
using System.Text;

/// <summary>
/// Manager to handle the interaction and setting up of various analytics services.
/// GA Plugin
/// https://developers.google.com/analytics/devguides/collection/android/v3/
///
/// </summary>

public class MetricsManager : SingletonMonoBehaviour<MetricsManager>
{

	static private GoogleAnalyticsV3 m_GoogleAnalytics = null;

	static private Dictionary<string, GaTimedEventData> m_GaTimedEventsPending = null;
	private class GaTimedEventData
	{
		public long startTick;
		public Dictionary<string, string> eventParams;
	}


	// Some goog ANTI-TAMPER!
	static int[] _analyticsCsum = new int[] { 82, 117, 110, 95, 68, 105, 115, 116, 97, 110, 99, 101, 0, 82, 117, 110, 95, 67, 111, 105, 110, 115, 0 };

	static private bool _useReducedAnalytics = false;

	// Use this for initialization
	void Start()
	{
		// Allow the user not to send the full analytic data
		User.Instance.GetSetting("ReducedAnalytics", out _useReducedAnalytics);

		// The setting is read first so that a choice persisted in an earlier run selects the
		// reduced ID at start.
		InitGoogleAnalytics();

		// Sessions are stopped on pause and started again on resume so that background time is not
		// counted.
		GameController.Instance.PauseCallback += ApplicationPause;
	}

	void ApplicationPause(bool paused)
	{
		if(null != m_GoogleAnalytics)
		{
			if(paused)
			{
				m_GoogleAnalytics.StopSession();
			}
			else
			{
				m_GoogleAnalytics.StartSession();
			}
		}
	}

	// Callback for when the gameobject is destroyed, where I try and dispose things...?
	void OnDestroy()
	{
		if(null != m_GoogleAnalytics)
		{
			m_GoogleAnalytics.StopSession();
			m_GoogleAnalytics.Dispose();
		}
	}

	/// <summary>
	/// Use this method to send event data to the metrics plugins. Ideally this should be the only call used.
	/// </summary>
	/// <param name="lEventName">L event name.</param>
	/// <param name="lIsTimed">If set to <c>true</c> l is timed.</param>
	/// <param name="lLogGoogle">If set to <c>true</c> l log google.</param>
	static public void LogEvent(string lEventName, bool lIsTimed = false, bool lLogGoogle = true)
	{
		// Timed starts only record the start tick here. Nothing reaches GA until EndTimedEvent.
		if(true == lLogGoogle)
		{
			if(true == lIsTimed)
			{
				// Timed events are different for GA and flurry, so do that
				if(true == m_GaTimedEventsPending.ContainsKey(lEventName))
				{
					MoonBug.LogError("[Metrics]Unable to start timed event, time event with this name already pending, end that timed event first.");
				}
				else
				{
					GaTimedEventData newGaTimedEvent = new GaTimedEventData();
					// DateTime.Now follows the wall clock, so clock changes during the event shift
					// the measured interval.
					newGaTimedEvent.startTick = System.DateTime.Now.Ticks;
					m_GaTimedEventsPending.Add(lEventName, newGaTimedEvent);
				}
			}
			else // Not a timed event, worry only for GA...
			{
				if(null != m_GoogleAnalytics)
				{
					m_GoogleAnalytics.LogEvent( new EventHitBuilder().SetEventCategory(lEventName));
				}
				else
				{
					MoonBug.LogError(string.Format("Google analytics isn't initialised but tried to log event: {0}",lEventName));
				}
			}
		}
		MoonBug.Log(string.Format("[Metrics] {0} {1}", lEventName,(lIsTimed)?" Timed Begin...":string.Empty),false);
	}

	/// <summary>
	/// Use this to send events with parameters to the plugin.
	/// </summary>
	/// <param name="eventName">Name of the event, this is only used for info and is overridden by parameters.</param>
	/// <param name="lParameters">L parameters.</param>
	/// <param name="lIsTimed">E.G : If set to <c>true</c> l is timed.</param>
	static public void LogEventWithParameters(string lEventName, Dictionary<string, string> lParameters,bool lIsTimed = false)
	{

		// Once reduced analytics is active, every parameter event returns here and nothing is
		// logged, not even to the debug log.
		if(false == ValidateCategoryMasks(lParameters))
			return;

		// Flurry has stricter limitations than GA, so use those to avoid problems.
		if(lParameters.Count > 10)
		{
			// Cannot be more than 10
			Debug.LogError("Max parameters for flurry (10) exceeded for event:" + lEventName + " Parameter count:" + lParameters.Count);
			return;
		}

		foreach(KeyValuePair<string, string> parameter in lParameters)
		{
			// Null parameters are skipped.
			if(null != parameter.Value && parameter.Value.Length > 255)
			{
				Debug.LogError("Event parameter length is longer than 255! Parameter: " + parameter.Key + " Value Length:" + parameter.Value.Length + " Value:\""  + parameter.Value + "\"");
			}
		}

		StringBuilder outputString = new StringBuilder();
		outputString.Append(string.Format("[Metrics] {0} parameters:\n",lEventName));
		foreach( KeyValuePair<string,string> parameter in lParameters)
		{
			outputString.AppendLine(string.Format("{0} \t: {1}",parameter.Key,parameter.Value));
		}
		MoonBug.Log(outputString.ToString(),false);
	}

	/// <summary>
	/// Inital google method to log events.
	/// </summary>
	/// <param name="lEventName">L event name.</param>
	/// <param name="lAction">L action.</param>
	/// <param name="lValue">L value.</param>
	public static void LogGoogleEvent(string lEventName, string lAction, long lValue = 0) { LogGoogleEvent(lEventName, lAction, lAction, lValue); }
	public static void LogGoogleEvent(string lEventName, string lAction, string lLabel, long lValue = 0)
	{
		// QUICK FIX -- really shoudn't be loggingtogoogle unless we have a manager ! 

		if(null != m_GoogleAnalytics)
		{
			m_GoogleAnalytics.LogEvent( new EventHitBuilder().SetEventCategory(lEventName).SetEventAction(lAction).SetEventLabel(lLabel).SetEventValue(lValue));
		}
		else
		{
			MoonBug.LogError(string.Format("Google analytics isn't initialised but tried to log event: {0}",lEventName));
		}
	
		// Finally --- debugging!!
		MoonBug.Log(string.Format("[Metrics] {0} parameters:\n Action:{1}\n Label:{2}\n Value:{3}", lEventName, lAction, lLabel, lValue),false);
	}


	/// <summary>
	/// Ends the timed event. Provides optional parameters.
	/// Note: In flurry, the parameters can be overwritten when the event ends.
	///       In GA, parameters cannot be changed after the event has ended.
	///       This parameter overwriting needs to be taken into account when sending
	///       timed events with parameters.
	/// </summary>
	/// <param name="lEventName">L event name.</param>
	/// <param name="lParameters">L parameters.</param>
	static public void EndTimedEvent(string lEventName, Dictionary<string,string> lParameters = null)
	{
		if(null != m_GoogleAnalytics)
		{
			if(true == m_GaTimedEventsPending.ContainsKey(lEventName))
			{
				GaTimedEventData currentGaTimedEvent = m_GaTimedEventsPending[lEventName];
				// The entry is removed before sending, so a name can be started again right after
				// it ends.
				m_GaTimedEventsPending.Remove(lEventName);
				// Integer division drops the fraction, e.g. 2.9 seconds becomes an interval of 2.
				long intervalTime = (System.DateTime.Now.Ticks - currentGaTimedEvent.startTick) / System.TimeSpan.TicksPerSecond;
				
				// Grab the usable parmaters from the GA pending event and lParameters and set them into 1 object
				if(null != lParameters)
				{
					if(null == currentGaTimedEvent.eventParams)
					{
						currentGaTimedEvent.eventParams = new Dictionary<string, string>();
					}
					foreach(KeyValuePair<string, string> unpackedParamater in lParameters)
					{
						// Values given at end replace any stored under the same key. Keys that are
						// new are added.
						if(currentGaTimedEvent.eventParams.ContainsKey(unpackedParamater.Key))
						{
							// Overwrite the pending event parameter with the new one.
							currentGaTimedEvent.eventParams[unpackedParamater.Key] = unpackedParamater.Value; 
						}
						else // allows unlimited parameters
						{
							currentGaTimedEvent.eventParams.Add(unpackedParamater.Key,unpackedParamater.Value);
						}
					}
				}
				
				// if any parameterss still... send the event over. GA cannot send multiple parameters so we have to batch-send them
				if(null != currentGaTimedEvent.eventParams)
				{
					foreach(KeyValuePair<string, string> parameter in lParameters)
					{
						// GA timing hits carry one name/label pair each, so one hit is sent per
						// parameter, all with the same interval.
						m_GoogleAnalytics.LogTiming( new TimingHitBuilder().SetTimingCategory(lEventName).SetTimingName(parameter.Key).SetTimingLabel(parameter.Value).SetTimingInterval( intervalTime ));
					}
				}
				else
				{
					// A timed event without parameters sends a single hit with only category and
					// interval.
					m_GoogleAnalytics.LogTiming(new TimingHitBuilder().SetTimingCategory(lEventName).SetTimingInterval(intervalTime));
				}
			}
			else
			{
				MoonBug.LogError("[Metrics]Unable to end timed event, no event with this name in pending list.");
			}
		}
		
		if(lParameters == null)
		{
			MoonBug.Log(string.Format("[Metrics] ... {0} ended.", lEventName),false);
		}
		else
		{
			StringBuilder outputString = new StringBuilder();
			outputString.Append(string.Format("[Metrics] ... {0} ended with parameters:\n", lEventName));
			foreach(KeyValuePair<string,string> parameter in lParameters)
			{
				outputString.AppendLine(string.Format("{0} \t: {1}", parameter.Key, parameter.Value));
			}
			MoonBug.Log(outputString.ToString(), false);	
		}
	}

	//Log user Age
	static public void SetAge(int age)
	{
	}

	//Log user store purchase
	static public void LogStorePurchase(string productName, string currency, double value)
	{
		// Only the product name is sent, with a value of 1. The currency and price are not passed
		// on.
		LogGoogleEvent("Purchase_IAP", productName, 1);
	}

	// Log what caused the purchase
	static public void LogLocationOfPurchase(bool lIsIAP, string lProductName, string lPurchaseLocation)
	{
	}

	// SetUser.
	static public void SetUserData(string userID, int rank, int friendCount)
	{
	}

	/// <summary>
	/// Use to create a global event not neccesarily attached to the same user. like counting the number of objects chosed by all users.
	/// </summary>
	/// <param name="lEventName">L event name.</param>
	/// <param name="lParameters">L parameters.</param>
	static public void GlobalStatS(string lEventName, Dictionary<string, int> lParameters = null)
	{
		if(null != lParameters)
		{
			StringBuilder outputString = new StringBuilder();
			outputString.Append(string.Format("[Metrics] GLOBAL {0} parameters:\n",lEventName));
			foreach( KeyValuePair<string,int> parameter in lParameters)
			{
				outputString.AppendLine(string.Format("{0} \t: {1}",parameter.Key,parameter.Value));
			}
			MoonBug.Log(outputString.ToString(),false);
		}
		else
		{
			MoonBug.Log("[Metrics] GLOBAL " + lEventName,false);
		}
	}

	/// <summary>
	/// Validates the JSON conversion.
	/// Note:Only runs in the editor, useful to make sure all dictionaries passed into metrics are converted to JSON properly.
	/// </summary>
	/// <param name="parameters">Parameters.</param>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	static public void ValidateJSONConversion(Dictionary<string,string> parameters)
	{
		bool isValid = true;
		string pars = parameters.toJson();
		Dictionary<string,object> parControl = pars.dictionaryFromJson();

		// Step through the current dictionay conversion, check it with the original
		foreach(KeyValuePair<string,object> JSONPar in parControl)
		{
			// Strings are what we are using at the moment so it's safe to assume a cast.
			string JSONParValue = JSONPar.Value as string;
			string flurryKey = JSONPar.Key;

			// Iterate oringinal parameters
			Dictionary<string,string>.Enumerator controlParsEnum = parameters.GetEnumerator();
			bool flurryParValueFound = false;
			bool flurryParKeyFound = false;
			while(controlParsEnum.MoveNext())
			{
				// Key and value are matched independently against any entry, so a pair can pass
				// even if the key and value come from different entries.
				if(controlParsEnum.Current.Value == JSONParValue)
				{
					flurryParValueFound = true;
				}
				if(controlParsEnum.Current.Key == flurryKey)
				{
					flurryParKeyFound = true;
				}
			}
			if( flurryParValueFound && flurryParKeyFound) // Found the same value in the list, that's good.
			{
				// Terrific good, do nothing
			}
			else
			{
				if(!flurryParValueFound && !flurryParKeyFound)
				{
					Debug.LogError("Malformed dictionary to json conversion. Malformed Key:" + flurryKey + " Malformed Value:" + JSONParValue);
				}
				else if(!flurryParValueFound) 
				{
					Debug.LogError("Malformed dictionary to json conversion. Valid Key:" + flurryKey + " Malformed Value:" + JSONParValue);
				}
				else if(!flurryParKeyFound) 
				{
					Debug.LogError("Malformed dictionary to json conversion. Malformed Key:" + flurryKey + " Valid Value:" + JSONParValue);
				}
				isValid = false;
			}
		}
	}
	/// <summary>
	/// Validates the anti tamper cat masks.
	/// </summary>
	static bool ValidateCategoryMasks(Dictionary<string, string> lParameters = null)
	{
		// Returns true before the User singleton exists, so early events are never blocked.
		if(null == User.Instance)
		{
			return true;
		}

		// Ignore all this completely if it hasn't been turned on ReducedAnalyticsToggle
		int reducedAnalyticsToggle = -1;
		User.Instance.GetSetting("ReducedAnalyticsIdx", out reducedAnalyticsToggle);
		// A missing setting leaves -1 here. The whole check is off until a non-negative index is
		// stored.
		if(reducedAnalyticsToggle < 0)
		{
			return true;
		}
		
		// Either way they are in the reduced analytics mode, so do nothing else
		if(_useReducedAnalytics)
		{
			return false;
		}

		if(null != lParameters)
		{
			int NameStartIdx = 0;
			string strGet = string.Empty;
			
			// Build the csum
			for (int i = 0; i < _analyticsCsum.Length; i++)
			{
				if(_analyticsCsum[i] == 0)
				{
					if(!lParameters.ContainsKey(strGet))
					{
						// A missing key ends the check as valid. Any slots already filled by this
						// call keep their parsed values until the next full match resets them.
						return true;
					}
					// A failed parse writes zero into the slot. The slot then still acts as a
					// terminator on the next call, so the table can be rebuilt every time.
					int.TryParse(lParameters[strGet], out _analyticsCsum[i]);
					// Only the first terminator resets the name buffer and records its index.
					// Later names keep appending to the buffer, so a later key only matches if it
					// is sent under the joined text.
					if(NameStartIdx == 0)
					{
						strGet = string.Empty;
						NameStartIdx = i;
					}
				}
				else
				{
					strGet += (char)_analyticsCsum[i];
				}
			}      
			// If the last value is larger than the first, the player is moved to reduced
			// analytics. The comparison is strict, so equal values pass.
			if(_analyticsCsum[_analyticsCsum.Length-1] > _analyticsCsum[NameStartIdx])
			{
				// Use reduced
				_useReducedAnalytics = true;

				// Persist this setting so the user won't have to wait for this to be found out the next time.
				User.Instance.SetSetting("ReducedAnalytics", true);

				// Reinit SDK's with new keys etc.
				InitGoogleAnalytics();
				// The event that triggered the switch is dropped, and the tracker is rebuilt with
				// the reduced ID.
				return false;
			}
			// Both value slots go back to zero so they stay terminators for the next call. On the
			// reduced path this reset is skipped, but every later call returns early on
			// _useReducedAnalytics anyway.
			_analyticsCsum[_analyticsCsum.Length-1] = 0;
			_analyticsCsum[NameStartIdx] = 0;
		}
		return true;
	}

	// Initlaise google analytics object
	static private void InitGoogleAnalytics()
	{
		if(null!=m_GoogleAnalytics)
		{
			// The tracker's whole GameObject goes, so a re-init leaves nothing behind.
			Object.Destroy(m_GoogleAnalytics.gameObject);
			m_GoogleAnalytics = null;
		}
		
		// Re-initialising replaces the pending table, so timed events started before a switch can
		// no longer be ended.
		m_GaTimedEventsPending = new Dictionary<string, GaTimedEventData>();
		GameObject gaGameObject = new GameObject("GAv3");
		m_GoogleAnalytics = gaGameObject.AddComponent<GoogleAnalyticsV3>();
		
		string analyticsId = _useReducedAnalytics ? BuildConfig.GetData("ReducedAnalyticsID") : BuildConfig.GetData("GoogleAnalyticsID");


		m_GoogleAnalytics.productName = BuildConfig.GetData("GoogleAnalyticsName");
		m_GoogleAnalytics.logLevel = GoogleAnalyticsV3.DebugMode.WARNING;
		// One ID is used on all platforms. _useReducedAnalytics must be set before this runs,
		// since it picks the ID.
		m_GoogleAnalytics.androidTrackingCode = m_GoogleAnalytics.IOSTrackingCode = m_GoogleAnalytics.otherTrackingCode = analyticsId;

		m_GoogleAnalytics.bundleIdentifier = "com.example.trollrace2";
		m_GoogleAnalytics.bundleVersion = "1.02.1.4639";
		
		// FIRST START SESSION BEFORE SENDING ANYTHING.
		m_GoogleAnalytics.StartSession();
		
		MoonBug.Log("[Metrics]GoogleAnalytics object created and set up.",false);
	}
}
