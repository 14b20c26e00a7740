using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Local notifications and the store licence check. Notifications are described by the
/// "Notifications" data: version byte, int32 count, then per notification its locale key and its
/// delay in seconds after the game goes to the background. There is no notification centre here:
/// scheduled notifications are kept in a list and logged.
/// </summary>
public class NotificationsManager : ISerializable
{
	public enum LicenseCheckResults
	{
		LICENSED,
		NOT_LICENSED,
	}

	private class NotificationData
	{
		public string MessageKey;
		public int DelaySeconds;
	}

	private class ScheduledNotification
	{
		public string Message;
		public DateTime FireTime;
	}

	private const byte version = 0;

	private static NotificationsManager instance = null;

	private readonly List<NotificationData> notifications = new List<NotificationData>();
	private readonly List<ScheduledNotification> scheduledNotifications = new List<ScheduledNotification>();
	private bool bLicenseCheckInProgress;

	public static NotificationsManager S
	{
		get
		{
			if (instance == null)
			{
				Initialize();
			}
			return instance;
		}
	}

	public static void Initialize()
	{
		if (instance != null)
		{
			return;
		}
		instance = new NotificationsManager();
		instance.LoadData();
	}

	public static void Reload()
	{
		if (instance != null)
		{
			instance.LoadData();
		}
		else
		{
			Initialize();
		}
	}

	private bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.NotificationsData, "Data", this);
	}

	/// <summary>
	/// Runtime permissions are an Android matter; a desktop grants what the game needs.
	/// </summary>
	public bool AreRuntimePermissionsRequired()
	{
		return false;
	}

	public void RequestPermissions()
	{
		Debug.Log("NotificationsManager: no runtime permissions to request here");
	}

	/// <summary>
	/// Going to the background schedules every described notification; coming back cancels the
	/// ones still pending.
	/// </summary>
	public void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			scheduledNotifications.Clear();
			DateTime now = DateTime.Now;
			for (int i = 0; i < notifications.Count; i++)
			{
				NotificationData data = notifications[i];
				ScheduledNotification notification = new ScheduledNotification();
				notification.Message = Locale.Instance.Get(data.MessageKey);
				notification.FireTime = now.AddSeconds(data.DelaySeconds);
				scheduledNotifications.Add(notification);
				Debug.Log("NotificationsManager: scheduled \"" + notification.Message + "\" for " + notification.FireTime);
			}
		}
		else if (scheduledNotifications.Count > 0)
		{
			Debug.Log("NotificationsManager: cancelled " + scheduledNotifications.Count + " pending notification(s)");
			scheduledNotifications.Clear();
		}
	}

	/// <summary>
	/// The store licence check. No store here can confirm a licence, so the answer is always
	/// NOT_LICENSED.
	/// </summary>
	public void PerformLicenseCheck(Action<LicenseCheckResults> callback)
	{
		bLicenseCheckInProgress = true;
		Debug.Log("NotificationsManager: licence check - no store to confirm the licence");
		if (callback != null)
		{
			callback(LicenseCheckResults.NOT_LICENSED);
		}
	}

	public void FinishLicenseCheck()
	{
		if (bLicenseCheckInProgress)
		{
			bLicenseCheckInProgress = false;
			Debug.Log("NotificationsManager: licence check finished");
		}
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(notifications.Count);
		for (int i = 0; i < notifications.Count; i++)
		{
			writer.Write(notifications[i].MessageKey);
			writer.Write(notifications[i].DelaySeconds);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte readVersion = reader.ReadByte();
		int count = reader.ReadInt32();
		notifications.Clear();
		for (int i = 0; i < count; i++)
		{
			NotificationData data = new NotificationData();
			data.MessageKey = reader.ReadString();
			data.DelaySeconds = reader.ReadInt32();
			notifications.Add(data);
		}
	}
}
