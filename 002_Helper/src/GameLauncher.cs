/*
 * Boots the app as a Unity component. Awake sets global flags and, while bFirstLaunch is true,
 * hooks store events. When AutoGameStartData is set, Awake resets the client and starts that game
 * directly, and Start exits. Otherwise Start, on first launch or after ForcedRestart, checks build
 * status, compares the stored build version (clearing the Data folder on a mismatch), waits for
 * network sync, checks the license and consents, then runs one-time setup of shaders, settings,
 * analytics and ads. It ends by opening the main menu or loading the tutorial scene. Static fields
 * carry state across scene reloads.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using Soomla.Store;
using System.Collections;
using CommonNetwork;

public class GameLauncher : MonoBehaviour
{
	public static System.Action InvokeStartupSync = null;

	private float menuOpenningTime = 0.0f;

	void Awake()
	{
		// -1 is Unity's SleepTimeout.NeverSleep, so the screen never dims while the game runs.
		Screen.sleepTimeout = -1;
		InstanceGameObject = gameObject;
		SoomlaGoods = SoomlaStoreAssets.GetGoods();
		UICamera.IsMultiTouchAllowed = false;
		GameLauncher.HasGameStarted = true;
		GameLauncher.IsFogOfWarLoadingAllowed = false;
		// bFirstLaunch is cleared only at the end of Start, so later Awakes that follow a
		// completed Start skip these subscriptions.
		if (bFirstLaunch) {
			StoreEvents.OnUnexpectedStoreError += onUnexpectedStoreError;

			StoreEvents.OnMarketPurchase += onMarketPurchase;
			StoreEvents.OnMarketRefund += onMarketRefund;
			StoreEvents.OnRestoreTransactionsFinished += OnRestoreTransactionsFinished;
			Debug.Log("Android Device info:\n" + Useful.GetDeviceInfo());
		}
		Application.targetFrameRate = 30;

		// The stored mode and map are switched and the new game is started only inside the reset's
		// completion callback, after the old client is torn down.
		if (AutoGameStartData != null) {
			GameClient.S.CompleteReset(
				OnDestroyCallback: () => {
					GlobalPlayerData.S.CurrentGameMode = AutoGameStartData.MapDescriptor.Mode;
					GlobalPlayerData.S.CurrentMapID = AutoGameStartData.MapDescriptor.ID;
					GlobalPlayerData.S.SaveData();
					// Runs before the scene loads: it moves containers bought with virtual
					// currency during the tutorial into the target mode's map, empties the
					// tutorial's map, and saves.
					System.Action actionAfterGameStart = () => {
						GlobalModeData tutorialMode = GlobalPlayerData.S.GetModeData(GameModes.TUTORIAL);
						GlobalModeData gameMode = GlobalPlayerData.S.GetModeData(AutoGameStartData.MapDescriptor.Mode);
						if (tutorialMode != null && gameMode != null) {
							foreach (var kvPair in tutorialMode.PurchasedForVirtualCurrencyContainersMap) {
								gameMode.PurchasedForVirtualCurrencyContainersMap.Add(kvPair.Key, kvPair.Value);
							}
							tutorialMode.PurchasedForVirtualCurrencyContainersMap.Clear();
							GlobalPlayerData.S.SaveData();
						}
					};
					FPSPlayer.SkipSTORYIntro = true;
					UIGameMenu.StartNewGame(AutoGameStartData.MapDescriptor, 0, bAutomatic: true, onBeforeSceneLoading: actionAfterGameStart);
				}
			);
		}
	}


	IEnumerator Start()
	{
		if (AutoGameStartData != null) {
			yield break;
		}
		// Full setup runs on the process's first launch or after ForcedRestart. Any other scene
		// reload only rechecks the license.
		if (bFirstLaunch || GameLauncher.ForcedRestart)
		{
			bool bVersionsMismatch = false;
			long currentBuildVersion = 0;
			if (bFirstLaunch)
			{
				// Any build status other than VALID shows the message box and ends the coroutine,
				// so neither the menu nor the tutorial is opened.
				bool bCompromised = NativePlugin.GetBuildStatus() != NativePlugin.BuildStatuses.VALID;
				if (bCompromised)
				{
					showCompromisedVersionMessageBox();
					yield break;
				}
				SoomlaStore.Initialize(SoomlaStoreAssets);
				SoomlaStore.StartIabServiceInBg();
				currentBuildVersion = Useful.GetCurrentBuildVersion();
				// version.bin holds the build version seen on the last launch. A different number
				// or any non-zero load result counts as a mismatch.
				var loadResult = Useful.LoadFile("version.bin", delegate(BinaryReader reader)
				{
					long versionOnLastLaunch = reader.ReadInt64();
					bVersionsMismatch = versionOnLastLaunch != currentBuildVersion;
					return true;
				});
				if ((int)loadResult != 0)
				{
					bVersionsMismatch = true;
				}
				if (bVersionsMismatch)
				{
					if (Directory.Exists(NativePlugin.GetDocumentsDirectory() + "Data"))
					{
						Directory.Delete(NativePlugin.GetDocumentsDirectory() + "Data", true);
					}
				}
			}
			//==========================================================
			// Initial network synchronization:
			//==========================================================
			if (ServerConnection.Instance.UseServer)
			{
				if (GameLauncher.ForcedRestart)
				{
					StartupNetworkSyncronization.Reset();
				}
				LoadingScreenController.AddToScene();
				// This is one 30-second real-time deadline shared by the sync wait and the
				// statistics-manager wait. realtimeSinceStartup is not affected by Time.timeScale.
				float forcedSynchronizationEndTime = Time.realtimeSinceStartup + 30;
				bool bSynchronizationFailure = false;
				// Waits frame by frame until the sync reports a result or the deadline passes.
				while(!bSynchronizationFailure && !StartupNetworkSyncronization.SyncResult.HasValue)
				{
					if (Time.realtimeSinceStartup >= forcedSynchronizationEndTime)
					{
						bSynchronizationFailure = true;
					}
					yield return null;
				}
				// On a wrong server version the error is shown, and the next loop waits with no
				// timeout until IsWrongVersion clears.
				if (!bSynchronizationFailure && ServerConnection.IsWrongVersion)
				{
					LoadingScreenController.Instance.ShowVersionMismatchError();
				}
				while(!bSynchronizationFailure && ServerConnection.IsWrongVersion)
				{
					yield return null;
				}
				// SyncResult has a value here, because the first loop ends without a timeout only
				// once it does. The wait stops early when the sync result is false and no login
				// exists.
				while(!bSynchronizationFailure && !ServerCurrencyStatisticsManager.Instance)
				{
					if (!StartupNetworkSyncronization.SyncResult.Value && !ServerConnection.IsLoggedIn)
					{
						break;
					}
					if (Time.realtimeSinceStartup >= forcedSynchronizationEndTime)
					{
						bSynchronizationFailure = true;
					}
					yield return null;
				}
				
				// A failed license check blocks until the stored status becomes VALID, then closes
				// the compromised-build message box if it is still open.
				if (!checkLicense())
				{
					while (GlobalPlayerData.S.ValidationStatus != ClientValidationStatus.VALID)
					{
						yield return null;
					}

					var compromisedVersionMessageBox = UIWindowsManager.GetOpenedWindow<UIMessageBox>();
					if (compromisedVersionMessageBox != null)
						compromisedVersionMessageBox.Close (UIWindow.AnimationTypes.FADE_AND_SCALE);
				}
				if (LoadingScreenController.Instance != null)
				{
					Destroy(LoadingScreenController.Instance.CachedGameObject);
				}
				if (ServerConnection.IsLoggedIn)
				{
					GlobalPlayerData.S.ServerUserId = (int)ServerConnection.UserId;
				}
			}
			//==========================================================
			if (!GlobalPlayerData.S.IsAgeConfirmed ||
				!GlobalPlayerData.S.AreTermsOfUseConfirmed ||
				!GlobalPlayerData.S.IsPrivacyPolicyConfirmed)
			{
				// If any of the age, terms or privacy confirmations is missing, the login screen
				// is opened and the coroutine waits until its instance is gone.
				LoginScreenController.AddToScene();
				// Fixes loss of controls from the login window after it finishes current animations
				// (the issue happened only on the first game launch when we have to show it):
				yield return new WaitForEndOfFrame();
				while (LoginScreenController.Instance != null)
				{
					yield return null;
				}
			}
			if (bFirstLaunch)
			{
				// The new version is stored only after sync and consent, so an interrupted first
				// run repeats the Data folder wipe on the next launch.
				if (bVersionsMismatch)
				{
					Useful.SaveFile("version.bin", delegate(BinaryWriter writer)
					{
						writer.Write(currentBuildVersion);
					});
				}
				// GlobalPlayerData.IsInitialized is checked before the compatibility setting is
				// read.
				if (Useful.IsJunkDevice() || (GlobalPlayerData.IsInitialized && GlobalPlayerData.S.Settings.IsInCompatibilityMode))
				{
					Shader.EnableKeyword("HEIGHT_FOG_OFF");
					Shader.DisableKeyword("HEIGHT_FOG_ON");
					Debug.Log("Height fog is disabled");
				}
				else
				{
					Debug.Log("Height fog is enabled");
				}
				Shader.WarmupAllShaders();
				GameSettings.Preload();
				GlobalPlayerData.S.UnlockGameMode(GameModes.HORDE);
				GlobalPlayerData.S.UnlockGameMode(GameModes.DEATHMATCH);
				GlobalPlayerData.S.SaveData();
				Useful.ConvertAdventureSave();
				AppsFlyer.setAppsFlyerKey(GameSettings.S.AppsFlyerKey);
				AppsFlyer.setIsDebug(false);
				AppsFlyer.setAppID(NativePlugin.GetBundleID());
				AppsFlyer.setGCMProjectNumber(GameSettings.S.AppsFlyerGCMProjectNumber);
				AppsFlyer.init(GameSettings.S.AppsFlyerKey, "AppsFlyerTrackerCallbacks");
				// IsUnityAdsInitialized is set only on supported platforms, and test mode stays
				// off.
				if (UnityEngine.Advertisements.Advertisement.isSupported)
				{
					UnityEngine.Advertisements.Advertisement.debugLevel = UnityEngine.Advertisements.Advertisement.DebugLevel.NONE;
					bool bTestMode = false;
					string gameID = GameSettings.S.UnityAdsAndroidGameID;
					UnityEngine.Advertisements.Advertisement.Initialize(gameID, bTestMode);
					GameLauncher.IsUnityAdsInitialized = true;
				}
				else
				{
					Debug.LogError("Failed to initialize Unity Ads - unsupported platform!");
				}
				// Wall-clock UTC time and system uptime are recorded at the same moment.
				GameLauncher.UTCTimeOnGameStart = DateTime.UtcNow;
				GameLauncher.RealTimeDeltaOnGameStart = NativePlugin.GetSystemUptime();
			}
		}
		else if (!checkLicense())
		{
			while (GlobalPlayerData.S.ValidationStatus != ClientValidationStatus.VALID)
			{
				yield return null;
			}

			var compromisedVersionMessageBox = UIWindowsManager.GetOpenedWindow<UIMessageBox>();
			if (compromisedVersionMessageBox != null)
				compromisedVersionMessageBox.Close (UIWindow.AnimationTypes.FADE_AND_SCALE);
		}
		// Fog-of-war loading, blocked since Awake, is allowed once startup work is finished.
		GameLauncher.IsFogOfWarLoadingAllowed = true;
		if (canOpenGameMenu())
		{
			UIGameMenu.AddToScene();
		}
		else
		{
			// Without a save whose tutorial is completed, the tutorial's first map is stored as
			// current and its scene is loaded asynchronously behind a fade and a loading screen at
			// panel depth 205.
			UIFade.AddToScene();
			LoadingScreenController.ResetSavedIndicatorDegrees = true;
			LoadingScreenController.AddToScene();
			LoadingScreenController.Instance.PanelDepth = 205;
			GlobalPlayerData.S.CurrentGameMode = GameModes.TUTORIAL;
			GlobalPlayerData.S.CurrentMapID = MapsDescriptions.S.GetFirstMapByMode(GameModes.TUTORIAL).ID;
			GlobalPlayerData.S.SaveData();
			sceneName = Useful.GetSceneNameToLoad();
			Application.LoadLevelAsync(sceneName);
		}
		// Clearing these flags makes the next Start, after a scene reload, take the license-only
		// path.
		bFirstLaunch = false;
		GameLauncher.ForcedRestart = false;
	}

	public static bool ForcedRestart = false;
	public static bool HasGameStarted = false;
	public static bool IsUnityAdsInitialized = false;
	public static SoomlaAssets SoomlaStoreAssets = new SoomlaAssets();
	public static VirtualGood[] SoomlaGoods = null;
	public static DateTime UTCTimeOnGameStart = DateTime.MinValue;
	public static long RealTimeDeltaOnGameStart = 0;
	public static GameObject InstanceGameObject = null;
	/// <summary>
	/// This defaults to true, but Awake sets it to false and Start sets it back once startup
	/// completes.
	/// </summary>
	public static bool IsFogOfWarLoadingAllowed = true;
	public static AutoGameModeStartData AutoGameStartData = null;

	private string sceneName = string.Empty;
	private static bool bFirstLaunch = true;
	private static bool bFirstTransactionRestorationCallback = true;
	public static bool IsAdvertisementBeingShown = false;

	/// <summary>
	/// A WAITING status from the server means it has not answered, so the last stored status is
	/// used instead. Any other status from the server is stored and saved. COMPROMISED shows the
	/// message box, starts LicenseChecker and returns false. WAITING starts the checker but returns
	/// true, and every other status returns true.
	/// </summary>
	private bool checkLicense()
	{
		var result = true;
		ClientValidationStatus validationStatus = ServerConnection.ValidationStatus;
		if (validationStatus == ClientValidationStatus.WAITING)
		{
			validationStatus = GlobalPlayerData.S.ValidationStatus;
		} else {
			GlobalPlayerData.S.ValidationStatus = validationStatus;
			GlobalPlayerData.S.SaveData ();
		}
		switch(validationStatus)
		{
		case ClientValidationStatus.COMPROMISED:
			showCompromisedVersionMessageBox();
			LicenseChecker.StartChecking();
			result = false;
			break;
		case ClientValidationStatus.WAITING:
			LicenseChecker.StartChecking();
			break;
		}
		return result;
	}

	/// <summary>
	/// Because CloseWindowOnLeftButtonClick is false, the left button opens the store page and
	/// leaves the box open.
	/// </summary>
	private void showCompromisedVersionMessageBox()
	{
		var messageBoxSettings = new UIMessageBoxSettings ();
		messageBoxSettings.Mode = UIMessageBox.Modes.OK;
		messageBoxSettings.Message = Locale.Instance.Get ("UI/CompromisedBuild/Message");
		messageBoxSettings.CloseWindowOnLeftButtonClick = false;
		messageBoxSettings.LeftButtonText = Locale.Instance.Get ("UI/CompromisedBuild/OpenStorePage");
		messageBoxSettings.OnLeftButtonClick = () =>
		{
			NativePlugin.OpenNativeStorePage(GameSettings.S.AppID);
		};
		UIMessageBox.Show(messageBoxSettings);
	}

	/// <summary>
	/// The menu opens only when a save exists and records the tutorial as completed. Without a
	/// save, GlobalPlayerData.S is not read.
	/// </summary>
	private bool canOpenGameMenu()
	{
		if (GlobalPlayerData.DoesSaveExist())
		{
			return GlobalPlayerData.S.WasTutorialModeCompleted;
		}
		return false;
	}

	/// <summary>
	/// Reports the purchase to analytics, adding currency and revenue only when a price can be
	/// extracted. It then forces IAP sync, passes the purchase to the statistics manager, counts
	/// it, and removes a bought special offer from the current player's offers.
	/// </summary>
	private static void onMarketPurchase(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
	{
		AppsFlyer.TrackEvent("Market purchase", pvi.ItemId);
		AppMetrica.TempMap.Clear();
		AppMetrica.TempMap.Add("ID", pvi.ItemId);
		AppMetrica.Instance.ReportEvent("Market purchase", AppMetrica.TempMap);

		var eventValuesDict = AppsFlyer.StartRichEventTracking();
		eventValuesDict.Add("af_content_id", pvi.ItemId);
		eventValuesDict.Add("af_quantity", "1");
		string currency = string.Empty;
		string price = string.Empty;
		if (Useful.ExtactIAPPrice(pvi, out currency, out price))
		{
			eventValuesDict.Add("af_currency", currency);
			eventValuesDict.Add("af_revenue", price);
		}
		AppsFlyer.CompleteRichEventTracking("af_purchase");

		if (FPSPlayer.Instance != null)
		{
			FPSPlayer.Instance.ForceIAPSynchronization();
		}
		if (ServerCurrencyStatisticsManager.Instance)
		{
			ServerCurrencyStatisticsManager.Instance.PurchaseEvent(pvi);
		}
		GlobalPlayerData.S.RealMoneyPurchasesCount++;
		if (GameClient.HasPlayer)
		{
			int iapID = IAPIdentifiers.S.FindIDByValue(pvi.ItemId);
			IAPContainer iap = IAPData.S[iapID];
			if (iap != null && iap.IsSpecialOffer)
			{
				GameClient.player.PlayerOffers.RemoveOffer(iap);
			}
		}
	}

	private static void onMarketRefund(PurchasableVirtualItem pvi)
	{
		AppsFlyer.TrackEvent("Market refund", pvi.ItemId);
		AppMetrica.TempMap.Clear();
		AppMetrica.TempMap.Add("ID", pvi.ItemId);
		AppMetrica.Instance.ReportEvent("Market refund", AppMetrica.TempMap);
		if (FPSPlayer.Instance != null)
		{
			FPSPlayer.Instance.ForceIAPSynchronization();
		}
	}

	/// <summary>
	/// Codes 0 to 3 are mapped to names for analytics and the error log, and any other code is
	/// reported as "???".
	/// </summary>
	private static void onUnexpectedStoreError(int errorCode)
	{
		string description = "???";
		switch (errorCode)
		{
			case 0:
				description = "GENERAL";
				break;
			case 1:
				description = "VERIFICATION_TIMEOUT";
				break;
			case 2:
				description = "VERIFICATION_FAIL";
				break;
			case 3:
				description = "PURCHASE_FAIL";
				break;
			default:
				break;
		}
		AppsFlyer.TrackEvent("Market error", description);
		AppMetrica.TempMap.Clear();
		AppMetrica.TempMap.Add("Message", description);
		AppMetrica.Instance.ReportEvent("Market error", AppMetrica.TempMap);
		Debug.LogError("SOOMLA - unexpected store error! Error code: " + errorCode + "(" + description + ")");
	}

	/// <summary>
	/// The first callback only clears bFirstTransactionRestorationCallback. Later callbacks set
	/// FPSPlayer's success or failure report flag, and every callback forces IAP sync.
	/// </summary>
	private static void OnRestoreTransactionsFinished(bool bSuccess)
	{
		bool shouldReport = true;
		if (bFirstTransactionRestorationCallback)
		{
			shouldReport = false;
			bFirstTransactionRestorationCallback = false;
		}
		if (shouldReport)
		{
			if (bSuccess)
			{
				FPSPlayer.ReportSuccessfulIAPTransactionsRecovery = true;
			}
			else
			{
				FPSPlayer.ReportFailedIAPTransactionsRecovery = true;
			}
		}
		if (FPSPlayer.Instance != null)
		{
			FPSPlayer.Instance.ForceIAPSynchronization();
		}
	}
}
