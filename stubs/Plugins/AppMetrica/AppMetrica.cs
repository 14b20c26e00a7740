// Replacement for the AppMetrica (Yandex) analytics plug-in: nothing is sent or recorded; each report is one log line.
using System.Collections.Generic;
using UnityEngine;

public class YandexAppMetricaConfig
{
	public string ApiKey;

	public YandexAppMetricaConfig(string apiKey)
	{
		ApiKey = apiKey;
	}
}

public class AppMetrica
{
	private static readonly AppMetrica instance = new AppMetrica();

	// A shared map the callers fill before each report.
	public static Dictionary<string, object> TempMap = new Dictionary<string, object>();

	public static AppMetrica Instance { get { return instance; } }

	public void ReportEvent(string message)
	{
		Debug.Log("AppMetrica: event " + message);
	}

	public void ReportEvent(string message, Dictionary<string, object> parameters)
	{
		List<string> parts = new List<string>();
		if (parameters != null)
		{
			foreach (KeyValuePair<string, object> kv in parameters)
				parts.Add(kv.Key + "=" + kv.Value);
		}
		Debug.Log("AppMetrica: event " + message + " {" + string.Join(", ", parts.ToArray()) + "}");
	}
}
