using UnityEngine;

/// <summary>
/// The platform's social service (sign-in, achievements, leaderboards). No such service exists
/// here: the player is never signed in, and reports go no further than the log.
/// </summary>
public static class NativeSocialServiceManager
{
	private static bool bInitialized;

	/// <summary>
	/// False: there is no social service to reach.
	/// </summary>
	public static bool IsAvailable
	{
		get
		{
			return false;
		}
	}

	public static void Initialize()
	{
		if (bInitialized)
		{
			return;
		}
		bInitialized = true;
		Debug.Log("NativeSocialServiceManager: no social service here, the player is not signed in");
	}

	public static bool IsAuthenticated()
	{
		return false;
	}

	/// <summary>
	/// Empty while nobody is signed in.
	/// </summary>
	public static string GetAccountID()
	{
		return string.Empty;
	}

	public static string GetUserName()
	{
		return string.Empty;
	}

	public static void ReportSocialServiceAchievement(int globalTaskID)
	{
		Debug.Log("NativeSocialServiceManager: achievement for global task " + globalTaskID + " not reported (not signed in)");
	}

	public static void ReportSocialServiceHighscore()
	{
		Debug.Log("NativeSocialServiceManager: highscore not reported (not signed in)");
	}

	public static void SynchronizeData()
	{
		Debug.Log("NativeSocialServiceManager: nothing to synchronize (not signed in)");
	}
}
