/*
 * Unity component that works only while its initialized flag is set. It routes Steam warning
 * messages into the Unity log, tracks whether the Steam overlay is open, pumps Steam callbacks
 * every frame, and shuts the Steam API down when the registered instance is destroyed.
 */
using Steamworks;
using System.Text;
using UnityEngine;

[DisallowMultipleComponent]
internal class SteamManager : MonoBehaviour
{
	private static SteamManager s_instance;

	private static bool s_EverInialized;

	private bool m_bInitialized;

	/// <summary>
	/// These fields keep the hook delegate and the callback referenced for as long as Steam holds
	/// them.
	/// </summary>
	private SteamAPIWarningMessageHook_t m_SteamAPIWarningMessageHook;

	private Callback<GameOverlayActivated_t> m_GameOverlayActivated;

	public static bool IsSteamOverlayShown = false;
	
	private static SteamManager Instance
	{
		get
		{
			// Reading Instance with no registered component creates a new GameObject carrying one.
			return s_instance ?? new GameObject("SteamManager").AddComponent<SteamManager>();
		}
	}

	public static bool Initialized
	{
		get
		{
			return Instance.m_bInitialized;
		}
	}

	private static void SteamAPIDebugTextHook( int nSeverity, StringBuilder pchDebugText )
	{
		Debug.LogWarning( pchDebugText );
	}
    	
	public static void UploadScore(int score)
	{
		if ( !Initialized ) 
			return;
	}

	public static void IncreaseStat(string id, int delta)
	{
	}
		
	private void Awake()
	{
		Destroy(gameObject);
	}

	private void OnEnable()
	{
		// The first enabled component becomes the shared instance, and the null checks below keep
		// a re-enabled component from registering its hooks twice.
		if (s_instance == null)
			s_instance = this;
		
		if (!m_bInitialized)
			return;
		if (m_SteamAPIWarningMessageHook == null)
		{
			m_SteamAPIWarningMessageHook = new SteamAPIWarningMessageHook_t(SteamAPIDebugTextHook);
			SteamClient.SetWarningMessageHook(m_SteamAPIWarningMessageHook);
		}

		if (m_GameOverlayActivated == null)
			m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
	}

	private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
	{
		// A nonzero value means the overlay has become active.
		IsSteamOverlayShown = (pCallback.m_bActive != 0) ? true : false;
	}

	private void OnDestroy()
	{
		// Only the registered instance clears the static reference and shuts Steam down, so
		// destroying any other copy leaves the API running.
		if (s_instance != this)
			return;
		s_instance = null;
		if (!m_bInitialized)
			return;
		SteamAPI.Shutdown();
	}

	private void Update()
	{
		if (!m_bInitialized)
			return;
		// RunCallbacks must run every frame for Steam callbacks such as the overlay event to be
		// delivered.
		SteamAPI.RunCallbacks();
	}
}
