using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Crash reports kept on the device until they are sent: one text file each in the documents'
/// CrashReports folder, timed by the file's creation.
/// </summary>
public class CrashReport
{
	private const string FolderName = "CrashReports";

	private readonly string path;

	public DateTime time { get; private set; }
	public string text { get; private set; }

	private CrashReport(string path)
	{
		this.path = path;
		time = File.GetCreationTime(path);
		text = File.ReadAllText(path);
	}

	/// <summary>
	/// The stored reports, oldest first.
	/// </summary>
	public static CrashReport[] reports
	{
		get
		{
			string folder = NativePlugin.GetDocumentsDirectory() + FolderName;
			List<CrashReport> result = new List<CrashReport>();
			if (Directory.Exists(folder))
			{
				foreach (string file in Directory.GetFiles(folder))
				{
					result.Add(new CrashReport(file));
				}
			}
			result.Sort((a, b) => a.time.CompareTo(b.time));
			return result.ToArray();
		}
	}

	/// <summary>
	/// Deletes the report once it has been sent.
	/// </summary>
	public void Remove()
	{
		if (File.Exists(path))
		{
			File.Delete(path);
		}
	}
}
