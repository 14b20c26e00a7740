// Replacement for the AppsFlyer analytics plug-in: nothing is sent or recorded; each call is one log line.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
	// Names of the standard in-app events and their parameters.
	public class AFInAppEvents
	{
		public const string LEVEL_ACHIEVED = "af_level_achieved";
		public const string LEVEL = "af_level";
	}

	private static Dictionary<string, string> richEventValues;

	public static void setAppsFlyerKey(string key)
	{
		Debug.Log("AppsFlyer: key set");
	}

	public static void setIsDebug(bool isDebug)
	{
		Debug.Log("AppsFlyer: debug " + isDebug);
	}

	public static void setAppID(string appId)
	{
		Debug.Log("AppsFlyer: app id " + appId);
	}

	public static void setGCMProjectNumber(string projectNumber)
	{
		Debug.Log("AppsFlyer: GCM project number set");
	}

	public static void init(string devKey, string callbackObjectName)
	{
		Debug.Log("AppsFlyer: init (callbacks to " + callbackObjectName + "); nothing is sent from here");
	}

	public static void TrackEvent(string eventName, string eventValue)
	{
		Debug.Log("AppsFlyer: event " + eventName + " = " + eventValue);
	}

	// Starts collecting the values of a rich event; the caller fills the returned dictionary.
	public static Dictionary<string, string> StartRichEventTracking()
	{
		richEventValues = new Dictionary<string, string>();
		return richEventValues;
	}

	public static void CompleteRichEventTracking(string eventName)
	{
		List<string> parts = new List<string>();
		if (richEventValues != null)
		{
			foreach (KeyValuePair<string, string> kv in richEventValues)
				parts.Add(kv.Key + "=" + kv.Value);
		}
		Debug.Log("AppsFlyer: rich event " + eventName + " {" + string.Join(", ", parts.ToArray()) + "}");
		richEventValues = null;
	}
}
