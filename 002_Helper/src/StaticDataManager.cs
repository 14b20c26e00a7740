using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Brings the static game data in memory up to date with the data files downloaded into the
/// documents' Data folder: every table whose file was written since it was last checked (on the
/// first check: since the game started) is reloaded through its loader in StorageNames.AllLoaders.
/// </summary>
public class StaticDataManager
{
	private static StaticDataManager instance = null;

	private readonly Dictionary<string, DateTime> checkedWriteTimes = new Dictionary<string, DateTime>();
	private readonly DateTime startTime = System.Diagnostics.Process.GetCurrentProcess().StartTime;

	public static StaticDataManager S
	{
		get
		{
			if (instance == null)
			{
				instance = new StaticDataManager();
			}
			return instance;
		}
	}

	public void Load(string dataFolder)
	{
		if (!Directory.Exists(dataFolder))
		{
			return;
		}
		foreach (string file in Directory.GetFiles(dataFolder))
		{
			string storageName = Path.GetFileNameWithoutExtension(file);
			Action loader;
			if (!StorageNames.AllLoaders.TryGetValue(storageName, out loader))
			{
				continue;
			}
			DateTime writeTime = File.GetLastWriteTime(file);
			DateTime checkedTime;
			if (!checkedWriteTimes.TryGetValue(storageName, out checkedTime))
			{
				checkedTime = startTime;
			}
			checkedWriteTimes[storageName] = writeTime;
			if (writeTime <= checkedTime)
			{
				continue;
			}
			try
			{
				loader();
			}
			catch (Exception ex)
			{
				Debug.LogError("Failed to reload data " + storageName + ": " + ex);
			}
		}
	}
}
