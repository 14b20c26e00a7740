using UnityEngine;

/// <summary>
/// The PC splash screen over the game menu; the menu waits while it is up. It closes by itself
/// after GameSettings.StandaloneSplashScreenTTL seconds (never when that is 0) or on the Confirm or
/// Escape key, and then tells the menu so that the same key press is not taken again.
/// </summary>
public class UISplashScreen : CachedMonoBehaviour
{
	public static UISplashScreen Instance { get; private set; }

	private float closureTime;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		float ttl = GameSettings.S.StandaloneSplashScreenTTL;
		closureTime = ttl > 0f ? Time.realtimeSinceStartup + ttl : 0f;
	}

	void Update()
	{
		HotKeySettingsData bindings = GlobalPlayerData.S.HotKeySettings;
		if (Input.GetKey(bindings.Confirm.Code) || Input.GetKey(bindings.Escape.Code))
		{
			Destroy(CachedGameObject);
			if (UIGameMenu.Instance != null)
			{
				UIGameMenu.Instance.OnSplashScreenClosedViaHotKey();
			}
		}
		else if (closureTime > 0f && Time.realtimeSinceStartup >= closureTime)
		{
			Destroy(CachedGameObject);
		}
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}
}
