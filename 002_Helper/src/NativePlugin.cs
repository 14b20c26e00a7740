using System;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// The bridge to the device and its OS services, answered from the machine the game runs on. What
/// has no counterpart here (store pages, e-mail, app review) is logged and goes no further.
/// </summary>
public static class NativePlugin
{
	public enum BuildStatuses
	{
		VALID,
		/// <summary>
		/// Nothing vouches for the build, so it cannot be reported valid.
		/// </summary>
		UNVERIFIED,
	}

	/// <summary>
	/// Sent as one byte in the login data.
	/// </summary>
	public enum OSTypes : byte
	{
		UNKNOWN,
		ANDROID,
		IOS,
		WINDOWS,
		OSX,
		LINUX,
	}

	private static string documentsDirectory;

	/// <summary>
	/// The folder saves and downloaded data go to. The host may set it before the game starts; by
	/// default it is Application.persistentDataPath.
	/// </summary>
	public static string DocumentsDirectory
	{
		get
		{
			return documentsDirectory;
		}
		set
		{
			documentsDirectory = value;
		}
	}

	/// <summary>
	/// The documents folder with a trailing slash, so callers can append names directly. The folder
	/// is created when missing.
	/// </summary>
	public static string GetDocumentsDirectory()
	{
		string path = string.IsNullOrEmpty(documentsDirectory) ? Application.persistentDataPath : documentsDirectory;
		// Absolute and with forward slashes, so callers that cut it from full file names match.
		path = Path.GetFullPath(path).Replace('\\', '/');
		if (!path.EndsWith("/"))
		{
			path += "/";
		}
		if (!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}
		return path;
	}

	/// <summary>
	/// True when any network interface is up. The loopback interface counts, so a server on this
	/// machine can be reached without any other network.
	/// </summary>
	public static bool IsNetworkAvailable()
	{
		try
		{
			foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
			{
				OperationalStatus status = networkInterface.OperationalStatus;
				if (status == OperationalStatus.Up)
				{
					return true;
				}
				// Loopback often reports Unknown although it works.
				if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Loopback && status == OperationalStatus.Unknown)
				{
					return true;
				}
			}
		}
		catch (Exception ex)
		{
			Debug.LogError("NativePlugin: can't query network interfaces: " + ex.Message);
		}
		return false;
	}

	public static OSTypes GetOS()
	{
		if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
		{
			return OSTypes.WINDOWS;
		}
		if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
		{
			return OSTypes.OSX;
		}
		if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
		{
			return OSTypes.LINUX;
		}
		return OSTypes.UNKNOWN;
	}

	/// <summary>
	/// The build integrity check. Nothing here can vouch for a build, so it never answers VALID.
	/// </summary>
	public static BuildStatuses GetBuildStatus()
	{
		return BuildStatuses.UNVERIFIED;
	}

	public static string GetBundleBuildVersion()
	{
		return CurrentBundleVersion.version;
	}

	public static string GetBundleID()
	{
		return typeof(NativePlugin).Assembly.GetName().Name;
	}

	/// <summary>
	/// Milliseconds since the machine started; it does not follow changes of the wall clock.
	/// </summary>
	public static long GetSystemUptime()
	{
		return Environment.TickCount64;
	}

	/// <summary>
	/// The device locale in the form language_COUNTRY, e.g. "en_US".
	/// </summary>
	public static string GetLocale()
	{
		string name = CultureInfo.CurrentCulture.Name;
		if (string.IsNullOrEmpty(name))
		{
			name = "en-US";
		}
		return name.Replace('-', '_');
	}

	public static string GetModel()
	{
		return SystemInfo.deviceModel;
	}

	public static string GetPlatformID()
	{
		return RuntimeInformation.OSDescription;
	}

	/// <summary>
	/// No advertising ID exists here.
	/// </summary>
	public static string GetAdvertisingID()
	{
		return string.Empty;
	}

	public static string GetOpenUDID()
	{
		return Useful.OUDID;
	}

	public static void OpenNativeStorePage(string appID)
	{
		Debug.Log("NativePlugin: store page requested for app " + appID + " (no store here)");
	}

	public static void OpenLocalFile(string path)
	{
		Debug.Log("NativePlugin: open file requested: " + path);
	}

	public static void SendTechSupportEMail()
	{
		Debug.Log("NativePlugin: tech support e-mail requested (no mail client here, nothing sent)");
	}

	public static void SendPersonalDataSupportEMail()
	{
		Debug.Log("NativePlugin: personal data support e-mail requested (no mail client here, nothing sent)");
	}

	public static void SendToAppReview(string appID)
	{
		Debug.Log("NativePlugin: app review page requested for app " + appID + " (no store here)");
	}

	/// <summary>
	/// There is no in-app review dialog here, so this answers false and the caller shows its own.
	/// </summary>
	public static bool SendToNativeAppReview()
	{
		Debug.Log("NativePlugin: native app review is not available");
		return false;
	}
}
