/*
 * Runs a license check through NotificationsManager and records a definite answer locally and on
 * the server. For an inconclusive answer it schedules another check. A hidden, persistent
 * GameObject exists only while a retry is pending: its Update starts the next check when the
 * scheduled time is reached, and Stop destroys it once the license is decided.
 */
using CommonNetwork;
using System;
using System.IO;
using UnityEngine;

public class LicenseChecker : MonoBehaviour
{
	private static LicenseChecker instance = null;
	//
	private float nextCheckTime;
	//
	private static LicenseChecker getInstance()
	{
		if (instance == null)
		{
			GameObject go = new GameObject("LicenseChecker");
			instance = go.AddComponent<LicenseChecker>();
			DontDestroyOnLoad(go);
		}
		return instance;
	}
	//
	public static void StartChecking()
	{
		NotificationsManager.S.PerformLicenseCheck(onCheckedLicense);
	}
	//
	private static void onCheckedLicense(NotificationsManager.LicenseCheckResults result)
	{
		// Ends the check and records the result for analytics before acting on it.
		NotificationsManager.S.FinishLicenseCheck();
		//
		trackCheckResult(result);
		//
		switch (result)
		{
			case NotificationsManager.LicenseCheckResults.LICENSED:
				saveValidationStatus(CommonNetwork.ClientValidationStatus.VALIDATED);
				Stop();
				break;
			case NotificationsManager.LicenseCheckResults.NOT_LICENSED:
				saveValidationStatus(CommonNetwork.ClientValidationStatus.LICENSE_WRONG);
				Stop();
				break;
			default:
				// A negative period disables retries. Otherwise getInstance creates the helper
				// object if needed and sets the time of the next check.
				if (GameSettings.S.AndroidLicenseCheckPeriod >= 0f)
					getInstance().nextCheckTime = Time.realtimeSinceStartup + GameSettings.S.AndroidLicenseCheckPeriod;
				break;
		}
	}
	//
	private static void saveValidationStatus(CommonNetwork.ClientValidationStatus status)
	{
		GlobalPlayerData.S.ValidationStatus = status;
		GlobalPlayerData.S.SaveData();
		//
		registerValidationStatusOnServer(status);
	}
	//
	private static void registerValidationStatusOnServer(CommonNetwork.ClientValidationStatus status)
	{
		Action<BinaryWriter> writeRequest = (writer) =>
		{
			// Request body: operation code byte, then the status as a byte.
			writer.Write((byte)CommonNetwork.OperationType.ClientValidationStatusSet);
			writer.Write((byte)status);
		};
		//
		ServerConnection.Request(
			writeRequest.ToByteArray(),
			TimeSpan.FromSeconds(10.0),
			(content) =>
			{
				// A missing response or a false reply resends the same status right away, with no
				// retry limit.
				if (content == null)
				{
					registerValidationStatusOnServer(status);
					return;
				}
				using (MemoryStream stream = new MemoryStream(content))
				using (BinaryReader reader = new BinaryReader(stream))
				{
					bool ok = reader.ReadBoolean();
					if (!ok)
						registerValidationStatusOnServer(status);
				}
			});
	}
	//
	private static void trackCheckResult(NotificationsManager.LicenseCheckResults result)
	{
		const string eventName = "License check";

		string resultValue = result.ToString();

		AppsFlyer.TrackEvent(eventName, resultValue);

		AppMetrica.TempMap.Clear();
		AppMetrica.TempMap.Add("Result", resultValue);
		//
		AppMetrica.Instance.ReportEvent(eventName, AppMetrica.TempMap);
	}
	//
	private static void Stop()
	{
		if (instance != null)
		{
			Destroy(instance.gameObject);
			instance = null;
		}
	}
	//
	private void Update()
	{
		// Zero means no check is scheduled; it is cleared before starting so one due time starts
		// only one check.
		if (nextCheckTime != 0f && Time.realtimeSinceStartup >= nextCheckTime)
		{
			nextCheckTime = 0f;
			//
			StartChecking();
		}
	}
}
