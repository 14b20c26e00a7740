// Replacement for the Google Play expansion-file (OBB) downloader plug-in. This is not an Android device, so there is
// no external storage and no expansion file: the callers log that and go on.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	public static bool RunningOnAndroid()
	{
		return false;
	}

	// The folder expansion files live in; null: there is no external storage here.
	public static string GetExpansionFilePath()
	{
		return null;
	}

	// The main expansion file (main.<version>.<package>.obb) in the folder, or null when it is not there.
	public static string GetMainOBBPath(string expansionFilePath)
	{
		if (string.IsNullOrEmpty(expansionFilePath) || !Directory.Exists(expansionFilePath))
			return null;
		string[] found = Directory.GetFiles(expansionFilePath, "main.*.obb");
		return (found.Length > 0) ? found[0] : null;
	}

	public static void FetchOBB()
	{
		Debug.Log("GooglePlayDownloader: no expansion files to fetch here");
	}
}
