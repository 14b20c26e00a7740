/*
 * Returns the current UTC time as the UTC time recorded at game start plus the system uptime
 * elapsed since then, in milliseconds.
 */
using System;
using UnityEngine;

public static class CustomTime
{
	public static DateTime GetCurrentUTCTime()
	{
		if (GameLauncher.UTCTimeOnGameStart == DateTime.MinValue)
		{
			Debug.LogError("UTC time has not yet initialized!!!");
			return DateTime.MinValue;
		}
		
		return GameLauncher.UTCTimeOnGameStart.AddMilliseconds(NativePlugin.GetSystemUptime() - GameLauncher.RealTimeDeltaOnGameStart);
	}
}
