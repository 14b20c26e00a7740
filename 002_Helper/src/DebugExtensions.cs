/*
 * Lets any string be logged through Unity's Debug at info, warning or error level.
 */
using UnityEngine;

public static class DebugExtensions
{
	public static void Log(this string msg)
	{
		Debug.Log(msg);
	}

	public static void LogWarning(this string msg)
	{
		Debug.LogWarning(msg);
	}

	public static void LogError(this string msg)
	{
		Debug.LogError(msg);
	}
}
