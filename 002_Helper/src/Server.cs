using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class Server : MonoBehaviour
{
	[SerializeField] private string _server = "https://mobile-dev.backend.example";

	/// <summary>
	/// User and Secret stay empty until they are loaded from PlayerPrefs or returned by
	/// registration, and both must be non-empty to count as credentials.
	/// </summary>
	private string User = string.Empty;

	private string Secret = string.Empty;

	/// <summary>
	/// Seconds to wait before retrying any failed request.
	/// </summary>
	private float RetryDelay = 5f;

	/// <summary>
	/// Uploads run only when more than this many whole minutes have passed since the last one.
	/// </summary>
	private int SaveIntervalMinutes = 2;

	private DateTime LastSaveTime = DateTime.Now;

	private System.Collections.IEnumerator DelayAction(float time, Action func)
	{
		yield return new WaitForSeconds(time);
		func();
	}

	/// <summary>
	/// Milliseconds since the Unix epoch in UTC, with local times converted first, so 1970-01-01
	/// 00:00:01 UTC gives 1000.
	/// </summary>
	public static long ToUnixTime(DateTime time)
	{
		return (long)(time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
	}

	private string GetServer()
	{
		return _server;
	}

	private System.Collections.IEnumerator ReportCrash(long time, string text)
	{
		// Loops until the request returns without an error, so the coroutine only finishes once
		// the crash text is accepted.
		while (true)
		{
			string url = string.Format("{0}/crash?user={1}&datetime={2}", GetServer(), User, time);
			byte[] data = Encoding.UTF8.GetBytes(text.ToCharArray());
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers["Content-Type"] = "text/plain";
			WWW www = new WWW(url, data, headers);
			yield return www;
			if (www.error == null)
			{
				break;
			}
			Debug.Log(string.Format("ReportCrashes Error: {0} Url: {1}", www.error, url));
			yield return new WaitForSeconds(RetryDelay);
		}
		Debug.Log("Crash reported succefully");
	}

	private System.Collections.IEnumerator ReportCrashes()
	{
		foreach (CrashReport report in CrashReport.reports)
		{
			long time = ToUnixTime(report.time);
			// Waits for each report to be sent before removing it, so reports go up one at a time
			// and a report is removed only after success.
			yield return StartCoroutine(ReportCrash(time, report.text));
			report.Remove();
		}
	}

	private System.Collections.IEnumerator SendSaveFile()
	{
		if (!IsTimeToSave())
		{
			yield break;
		}
		// Every file in the documents directory is treated as a save file.
		string[] saveFiles = Directory.GetFiles(NativePlugin.GetDocumentsDirectory());
		foreach (string save in saveFiles)
		{
			string path = save;
			if (!Useful.IsFileExists(path))
			{
				Debug.LogError(string.Format("Save file {0} does not exists", save));
				continue;
			}
			byte[] data = null;
			// Reads the whole file into memory so the same bytes can be posted again on each
			// retry.
			using (FileStream stream = new FileStream(path, FileMode.Open))
			{
				data = new byte[stream.Length];
				stream.Read(data, 0, data.Length);
			}
			while (true)
			{
				WWWForm form = new WWWForm();
				form.AddBinaryData("file", data, Path.GetFileName(save));
				form.AddField("user", User);
				form.AddField("secret", Secret);
				string url = string.Format("{0}/save?datetime={3}", GetServer(), User, Secret, ToUnixTime(DateTime.Now));
				WWW request = new WWW(url, form);
				yield return request;
				if (request.error == null)
				{
					break;
				}
				Debug.Log("SendSaveFile failed! Error: " + request.error);
				yield return new WaitForSeconds(RetryDelay);
			}
			Debug.Log(string.Format("SendSaveFile sent {0} sucessfull", save));
		}
		// The timestamp is updated only after every file went through, so an interrupted run
		// uploads everything again on a later call.
		UpdateLastSaveTime();
	}

	private System.Collections.IEnumerator WaitForRegisterRequest(WWW www)
	{
		yield return www;
		if (www.error == null)
		{
			// The body should carry the user on its first line and the secret on its second; with
			// fewer lines nothing is stored and no retry happens.
			char[] delims = new char[1] { '\n' };
			string[] lines = www.text.Split(delims);
			if (lines.Length >= 2)
			{
				User = lines[0];
				Secret = lines[1];
				SaveCredentials();
				OnHaveCredentials();
			}
		}
		else
		{
			Debug.Log("WWW Error: " + www.error);
			// A network error retries the whole registration after RetryDelay seconds.
			StartCoroutine(DelayAction(RetryDelay, delegate
			{
				Register();
			}));
		}
	}

	private bool GetCredentials()
	{
		User = PlayerPrefs.GetString("asg-user");
		Secret = PlayerPrefs.GetString("asg-secret");
		return User.Length > 0 && Secret.Length > 0;
	}

	private void SaveCredentials()
	{
		PlayerPrefs.SetString("asg-user", User);
		PlayerPrefs.SetString("asg-secret", Secret);
		PlayerPrefs.Save();
	}

	private void Register()
	{
		// The device value is the model and platform ID joined by a double slash, and every query
		// value is URL-escaped.
		string device = string.Format("{0}//{1}", NativePlugin.GetModel(), NativePlugin.GetPlatformID());
		string url = string.Format("{0}/register?advId={1}&vendorId={2}&device={3}", GetServer(), WWW.EscapeURL(NativePlugin.GetAdvertisingID()), WWW.EscapeURL(NativePlugin.GetOpenUDID()), WWW.EscapeURL(device));
		WWW www = new WWW(url);
		StartCoroutine(WaitForRegisterRequest(www));
	}

	private void OnHaveCredentials()
	{
		StartCoroutine(ReportCrashes());
		StartCoroutine(SendSaveFile());
	}

	private void LoadLastSaveTime()
	{
		// With nothing stored, the default is the current time, which is then written back, so a
		// fresh install waits a full interval before its first upload.
		string timeString = PlayerPrefs.GetString("asg-save-time", LastSaveTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
		LastSaveTime = DateTime.Parse(timeString, System.Globalization.CultureInfo.InvariantCulture);
		PlayerPrefs.SetString("asg-save-time", timeString);
		PlayerPrefs.Save();
	}

	private void UpdateLastSaveTime()
	{
		LastSaveTime = DateTime.Now;
		PlayerPrefs.SetString("asg-save-time", LastSaveTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
		PlayerPrefs.Save();
	}

	private bool IsTimeToSave()
	{
		// Elapsed time is truncated to whole minutes and must exceed the interval: with 2, 2.9
		// minutes gives 2 and no upload, while 3 minutes allows one.
		int deltaMinutes = (int)(DateTime.Now - LastSaveTime).TotalMinutes;
		if (deltaMinutes > SaveIntervalMinutes)
		{
			return true;
		}
		return false;
	}

	private void Awake()
	{
		// The save time must be loaded before OnHaveCredentials, because SendSaveFile checks it
		// straight away.
		LoadLastSaveTime();
		if (GetCredentials())
		{
			OnHaveCredentials();
		}
		else
		{
			Register();
		}
	}
}
