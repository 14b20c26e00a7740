using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using CommonNetwork;
using Soomla.Store;
using UnityEngine;

/// <summary>
/// Shared helpers: files under the documents folder, updatable game data, saves per mode, time,
/// connectivity, ads, device facts and transform placement.
/// </summary>
public static class Useful
{
	private const string CheckpointFolderName = "CHECKPOINT";
	private const string AccountFileName = "account.bin";
	private const string TemporaryFileSuffix = ".tmp";
	/// <summary>
	/// How long CheckServerConnection waits for the game server login once a network is there.
	/// </summary>
	private const float ServerConnectionWaitSeconds = 5f;
	private const float InfiniteConnectionCheckPeriod = 1f;

	/// <summary>
	/// The stable ID of this machine, sent with the login.
	/// </summary>
	public static string OUDID
	{
		get
		{
			return SystemInfo.deviceUniqueIdentifier;
		}
	}

	#region Files

	/// <summary>
	/// Full path of a name relative to the documents folder.
	/// </summary>
	private static string getDocumentsPath(string relativePath)
	{
		return NativePlugin.GetDocumentsDirectory() + relativePath;
	}

	/// <summary>
	/// Writes a file under the documents folder. The data goes to a temporary file first, which then
	/// replaces the old file, so a failed write leaves the previous file intact.
	/// </summary>
	public static bool SaveFile(string relativePath, Action<BinaryWriter> saveAction)
	{
		string path = getDocumentsPath(relativePath);
		string temporaryPath = path + TemporaryFileSuffix;
		try
		{
			string directory = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
			{
				Directory.CreateDirectory(directory);
			}
			using (FileStream stream = new FileStream(temporaryPath, FileMode.Create, FileAccess.Write))
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					saveAction(writer);
				}
			}
			File.Move(temporaryPath, path, true);
			return true;
		}
		catch (Exception ex)
		{
			Debug.LogError("Failed to save file " + path + ": " + ex);
			if (File.Exists(temporaryPath))
			{
				File.Delete(temporaryPath);
			}
			return false;
		}
	}

	/// <summary>
	/// Reads a file under the documents folder. A missing file gives DATA_NOT_FOUND; a file the
	/// loader rejects or fails on gives CRITICAL_FAILURE.
	/// </summary>
	public static DeserializationResults LoadFile(string relativePath, Func<BinaryReader, bool> loadFunction)
	{
		string path = getDocumentsPath(relativePath);
		if (!File.Exists(path))
		{
			return DeserializationResults.DATA_NOT_FOUND;
		}
		try
		{
			using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					return loadFunction(reader) ? DeserializationResults.LOADED_DATA : DeserializationResults.CRITICAL_FAILURE;
				}
			}
		}
		catch (Exception ex)
		{
			Debug.LogError("Failed to load file " + path + ": " + ex);
			return DeserializationResults.CRITICAL_FAILURE;
		}
	}

	/// <summary>
	/// Whether a file exists under the documents folder.
	/// </summary>
	public static bool DoesFileExist(string relativePath)
	{
		return File.Exists(getDocumentsPath(relativePath));
	}

	/// <summary>
	/// Whether a file exists at a full path.
	/// </summary>
	public static bool IsFileExists(string path)
	{
		return File.Exists(path);
	}

	/// <summary>
	/// Moves a folder with its contents; a folder already at the target is replaced. Nothing happens
	/// when the source does not exist.
	/// </summary>
	public static void MoveFolder(string sourcePath, string targetPath)
	{
		if (!Directory.Exists(sourcePath))
		{
			return;
		}
		RemoveFolder(targetPath);
		string parent = Path.GetDirectoryName(Path.GetFullPath(targetPath));
		if (!string.IsNullOrEmpty(parent) && !Directory.Exists(parent))
		{
			Directory.CreateDirectory(parent);
		}
		Directory.Move(sourcePath, targetPath);
	}

	/// <summary>
	/// Deletes a folder with its contents, if it exists.
	/// </summary>
	public static void RemoveFolder(string path)
	{
		if (Directory.Exists(path))
		{
			Directory.Delete(path, true);
		}
	}

	private static void copyFolderFiles(string sourcePath, string targetPath)
	{
		Directory.CreateDirectory(targetPath);
		foreach (string file in Directory.GetFiles(sourcePath))
		{
			File.Copy(file, Path.Combine(targetPath, Path.GetFileName(file)), true);
		}
	}

	#endregion

	#region Updatable data

	/// <summary>
	/// Loads a data table into target. The newest copy wins: the documents' Override folder, then
	/// the documents' folder (where downloaded data goes), then the copy shipped in Resources. A
	/// copy that fails to load is skipped for the next one. The layout is an optional header (when
	/// header is not 0: a float equal to it) followed by what target.Load reads.
	/// </summary>
	public static bool LoadUpdatableData(string storageName, string folder, ISerializable target, double header = 0)
	{
		string fileName = storageName + StorageNames.BytesExtension;

		string overridePath = Path.Combine(StorageNames.OverrideFolder, fileName);
		if (File.Exists(overridePath) && loadUpdatableData(File.ReadAllBytes(overridePath), overridePath, target, header))
		{
			return true;
		}

		string documentsPath = NativePlugin.GetDocumentsDirectory() + folder + "/" + fileName;
		if (File.Exists(documentsPath) && loadUpdatableData(File.ReadAllBytes(documentsPath), documentsPath, target, header))
		{
			return true;
		}

		string resourcePath = folder + "/" + storageName;
		TextAsset asset = Resources.Load<TextAsset>(resourcePath);
		if (asset != null && loadUpdatableData(asset.bytes, "Resources/" + resourcePath, target, header))
		{
			return true;
		}

		Debug.LogWarning("No loadable data for " + storageName);
		return false;
	}

	private static bool loadUpdatableData(byte[] data, string source, ISerializable target, double header)
	{
		try
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					if (header != 0)
					{
						float fileHeader = reader.ReadSingle();
						if (fileHeader != (float)header)
						{
							Debug.LogError("Data " + source + " has a wrong header");
							return false;
						}
					}
					target.Load(reader);
				}
			}
			return true;
		}
		catch (Exception ex)
		{
			Debug.LogError("Failed to load data " + source + ": " + ex.Message);
			return false;
		}
	}

	#endregion

	#region Game saves

	/// <summary>
	/// The folder the game client keeps a mode's saves in: a battle map's identifier, otherwise the
	/// mode name.
	/// </summary>
	private static string getSaveFolderName(GameModes mode, int mapID)
	{
		return mode == GameModes.BATTLE ? MapIdentifiers.S.GetValue(mapID) : mode.ToString();
	}

	/// <summary>
	/// Every folder holding a mode's save files: the game client's folder and the player's dropped
	/// inventory folder (a second story map's identifier, otherwise the mode name).
	/// </summary>
	private static List<string> getSaveFolderNames(GameModes mode, int mapID)
	{
		List<string> folders = new List<string>();
		folders.Add(getSaveFolderName(mode, mapID));
		string droppedItemsFolder = mode == GameModes.STORY2 ? MapIdentifiers.S.GetValue(mapID) : mode.ToString();
		if (!folders.Contains(droppedItemsFolder))
		{
			folders.Add(droppedItemsFolder);
		}
		return folders;
	}

	/// <summary>
	/// Whether a save of the mode and map exists to continue from.
	/// </summary>
	public static bool CanGameBeContinued(GameModes mode, int mapID)
	{
		string folder = getSaveFolderName(mode, mapID);
		return folder.Length > 0 && DoesFileExist(folder + "/" + AccountFileName);
	}

	/// <summary>
	/// Deletes every save file of the mode and map, its checkpoint included.
	/// </summary>
	public static void RemoveGameSave(GameModes mode, int mapID)
	{
		List<string> folders = getSaveFolderNames(mode, mapID);
		for (int i = 0; i < folders.Count; i++)
		{
			// An unknown map gives an empty name, which would be the documents folder itself.
			if (folders[i].Length == 0)
			{
				continue;
			}
			try
			{
				RemoveFolder(getDocumentsPath(folders[i]));
			}
			catch (Exception ex)
			{
				Debug.LogError("Failed to remove save " + folders[i] + ": " + ex.Message);
			}
		}
	}

	/// <summary>
	/// Copies the mode's current save files into its checkpoint. False when there is no save to
	/// copy or the copy failed.
	/// </summary>
	public static bool MakeCheckpointFromGameSave(GameModes mode, int mapID)
	{
		string folder = getSaveFolderName(mode, mapID);
		if (folder.Length == 0)
		{
			return false;
		}
		string savePath = getDocumentsPath(folder);
		if (!File.Exists(Path.Combine(savePath, AccountFileName)))
		{
			return false;
		}
		string checkpointPath = Path.Combine(savePath, CheckpointFolderName);
		try
		{
			RemoveFolder(checkpointPath);
			copyFolderFiles(savePath, checkpointPath);
			return true;
		}
		catch (Exception ex)
		{
			Debug.LogError("Failed to make checkpoint of " + folder + ": " + ex.Message);
			return false;
		}
	}

	/// <summary>
	/// Replaces the mode's save files with those of its checkpoint; the checkpoint is kept. False
	/// when there is no checkpoint or the copy failed.
	/// </summary>
	public static bool RestoreSaveFromCheckpoint(GameModes mode, int mapID, bool bLogMissingCheckpoint = true)
	{
		string folder = getSaveFolderName(mode, mapID);
		string savePath = getDocumentsPath(folder);
		string checkpointPath = Path.Combine(savePath, CheckpointFolderName);
		if (folder.Length == 0 || !File.Exists(Path.Combine(checkpointPath, AccountFileName)))
		{
			if (bLogMissingCheckpoint)
			{
				Debug.LogError("No checkpoint to restore for " + mode + ", map " + mapID);
			}
			return false;
		}
		try
		{
			foreach (string file in Directory.GetFiles(savePath))
			{
				File.Delete(file);
			}
			copyFolderFiles(checkpointPath, savePath);
			return true;
		}
		catch (Exception ex)
		{
			Debug.LogError("Failed to restore checkpoint of " + folder + ": " + ex.Message);
			return false;
		}
	}

	/// <summary>
	/// Moves an adventure save kept in the folder named after the map (the older layout, still used
	/// for per-map files) to the adventure mode folder the game client reads. Only done when the
	/// mode folder has no save of its own.
	/// </summary>
	public static void ConvertAdventureSave()
	{
		GlobalPlayerData globalPlayerData = GlobalPlayerData.S;
		if (globalPlayerData.CurrentGameMode != GameModes.ADVENTURE)
		{
			return;
		}
		string mapFolder = MapIdentifiers.S.GetValue(globalPlayerData.CurrentMapID);
		string modeFolder = getSaveFolderName(GameModes.ADVENTURE, globalPlayerData.CurrentMapID);
		if (mapFolder.Length == 0 || mapFolder == modeFolder)
		{
			return;
		}
		string oldPath = getDocumentsPath(mapFolder);
		if (!File.Exists(Path.Combine(oldPath, AccountFileName)) || DoesFileExist(modeFolder + "/" + AccountFileName))
		{
			return;
		}
		try
		{
			MoveFolder(oldPath, getDocumentsPath(modeFolder));
			Debug.Log("Adventure save moved from " + mapFolder + " to " + modeFolder);
		}
		catch (Exception ex)
		{
			Debug.LogError("Failed to convert adventure save: " + ex.Message);
		}
	}

	/// <summary>
	/// The scene of the current mode's map; the base scene when the map names none.
	/// </summary>
	public static string GetSceneNameToLoad()
	{
		MapDescription map = MapsDescriptions.S.GetMapByID(GlobalPlayerData.S.CurrentMapID);
		if (map != null && !string.IsNullOrEmpty(map.SceneName))
		{
			return map.SceneName;
		}
		return GameClient.BaseMapName;
	}

	public static MapTypes GetCurrentMapType()
	{
		MapDescription map = MapsDescriptions.S.GetMapByID(GlobalPlayerData.S.CurrentMapID);
		return map != null ? map.MapType : MapTypes.PRIMARY;
	}

	/// <summary>
	/// Saves the game and goes back to the start scene, where the menu opens.
	/// </summary>
	public static void ReturnToGameMenu()
	{
		if (FPSPlayer.Instance != null)
		{
			FPSPlayer.Instance.SaveHelperData();
		}
		if (GameClient.HasPlayer)
		{
			GameClient.S.saveData();
		}
		Application.LoadLevelAsync("start");
	}

	#endregion

	#region Time and connection

	public static bool WasServerTimeEverSyncked()
	{
		return ServerTime.WasEverSyncked;
	}

	/// <summary>
	/// Server time once it has been synced, this machine's clock before that.
	/// </summary>
	public static DateTime GetCurrentTime()
	{
		return ServerTime.WasEverSyncked ? ServerTime.Now : DateTime.Now;
	}

	/// <summary>
	/// Waits in real time, unaffected by the time scale.
	/// </summary>
	public static IEnumerator WaitForRealSeconds(float seconds)
	{
		float endTime = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < endTime)
		{
			yield return null;
		}
	}

	private static bool isLoggedInToServer()
	{
		return ServerConnection.State == ServerConnectionState.Connected && ServerConnection.IsLoggedIn;
	}

	/// <summary>
	/// Checks the connection on the owner's coroutines and reports SERVER when logged in to the game
	/// server, CONNECTED when only a network is there, NONE without a network. bBlockUI covers the
	/// screen while checking; bShowActivityIndicator starts the device spinner, which the caller
	/// stops.
	/// </summary>
	public static Coroutine CheckServerConnection(MonoBehaviour owner, bool bBlockUI, bool bShowActivityIndicator, Action<ConnectivityTypes> callback)
	{
		return owner.StartCoroutine(checkServerConnection(bBlockUI, bShowActivityIndicator, callback));
	}

	private static IEnumerator checkServerConnection(bool bBlockUI, bool bShowActivityIndicator, Action<ConnectivityTypes> callback)
	{
		if (bBlockUI)
		{
			AsyncOperationShadow.AddToScene(true);
		}
		if (bShowActivityIndicator)
		{
			Handheld.StartActivityIndicator();
		}
		// One frame passes before the answer, so the caller has stored the coroutine before its
		// callback runs.
		yield return null;

		ConnectivityTypes result = ConnectivityTypes.NONE;
		if (NativePlugin.IsNetworkAvailable())
		{
			float endTime = Time.realtimeSinceStartup + ServerConnectionWaitSeconds;
			while (!isLoggedInToServer() && Time.realtimeSinceStartup < endTime && ServerConnection.Instance != null && ServerConnection.Instance.UseServer)
			{
				yield return null;
			}
			result = isLoggedInToServer() ? ConnectivityTypes.SERVER : ConnectivityTypes.CONNECTED;
		}

		if (bBlockUI)
		{
			AsyncOperationShadow.Remove();
		}
		if (callback != null)
		{
			callback(result);
		}
	}

	/// <summary>
	/// Checks once a second, for as long as it takes, until the game client is logged in to the
	/// server; then runs onConnected once.
	/// </summary>
	public static Coroutine CheckServerConnectionInfinitely(MonoBehaviour owner, Action onConnected)
	{
		return owner.StartCoroutine(checkServerConnectionInfinitely(onConnected));
	}

	private static IEnumerator checkServerConnectionInfinitely(Action onConnected)
	{
		while (!isLoggedInToServer())
		{
			float nextCheckTime = Time.realtimeSinceStartup + InfiniteConnectionCheckPeriod;
			while (Time.realtimeSinceStartup < nextCheckTime)
			{
				yield return null;
			}
		}
		if (onConnected != null)
		{
			onConnected();
		}
	}

	/// <summary>
	/// The message for a failed connection check or a failed shop synchronization.
	/// </summary>
	public static string GetServerErrorMessage(ConnectivityTypes connectivityType, bool bSyncResult)
	{
		switch (connectivityType)
		{
			case ConnectivityTypes.NONE:
				return Locale.Instance.Get("UI/NoAccess/NoConnection");
			case ConnectivityTypes.CONNECTED:
				return Locale.Instance.Get("UI/NoAccess/NoServer");
			default:
				return Locale.Instance.Get(bSyncResult ? "UI/ServerUpdate" : "UI/NoAccess/SyncFailed");
		}
	}

	#endregion

	#region Store and ads

	public static void ShowAdvertisement(bool bRewarded, Action successCallback, Action<bool> failCallback)
	{
		GameClient.S.ShowAdvertisement(bRewarded, successCallback, failCallback);
	}

	private static MarketItem getMarketItem(PurchasableVirtualItem item)
	{
		PurchaseWithMarket purchase = item != null ? item.PurchaseType as PurchaseWithMarket : null;
		return purchase != null ? purchase.MarketItem : null;
	}

	private static string formatPrice(double price)
	{
		return price.ToString("0.00", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The store's price text of a good when the store gave one; otherwise the listed price with the
	/// currency code, e.g. "1.99 USD", or just the price when no currency is known.
	/// </summary>
	public static string GetVirtualGoodPriceAndCurrency(IAPContainer container, VirtualGood good)
	{
		MarketItem marketItem = getMarketItem(good);
		if (marketItem == null)
		{
			return container != null ? container.CostInVirtualCurrency.ToString() : string.Empty;
		}
		if (!string.IsNullOrEmpty(marketItem.MarketPriceAndCurrency))
		{
			return marketItem.MarketPriceAndCurrency;
		}
		string price = formatPrice(marketItem.Price);
		return string.IsNullOrEmpty(marketItem.MarketCurrencyCode) ? price : price + " " + marketItem.MarketCurrencyCode;
	}

	/// <summary>
	/// The currency code and price of a store item, for purchase analytics. False when the store
	/// gave no price or currency.
	/// </summary>
	public static bool ExtactIAPPrice(PurchasableVirtualItem item, out string currency, out string price)
	{
		currency = string.Empty;
		price = string.Empty;
		MarketItem marketItem = getMarketItem(item);
		if (marketItem == null || string.IsNullOrEmpty(marketItem.MarketCurrencyCode))
		{
			return false;
		}
		currency = marketItem.MarketCurrencyCode;
		price = formatPrice(marketItem.Price);
		return true;
	}

	#endregion

	#region Game rules

	/// <summary>
	/// How many skills the player could learn now: not learned, not locked, supported on the
	/// current map and affordable with the skill points held.
	/// </summary>
	public static int GetAvailableSkillsCount()
	{
		MapTypes mapType = GetCurrentMapType();
		Player player = GameClient.player;
		GlobalPlayerData globalPlayerData = GlobalPlayerData.S;
		List<Skill> skills = PlayerSkills.S.SkillsList;
		int count = 0;
		for (int i = 0; i < skills.Count; i++)
		{
			Skill skill = skills[i];
			if (globalPlayerData.IsSkillLearned(skill.ID) || skill.IsLockedByPlayerLevel(player) || skill.IsLockedByPrerequisiteSkill(player)
				|| !skill.SupportedMapTypes.Contains(mapType) || skill.SkillPointsCost > globalPlayerData.SkillPoints)
			{
				continue;
			}
			count++;
		}
		return count;
	}

	/// <summary>
	/// A weapon worn down to nothing: when more of them are stacked, one is used up and the next
	/// takes its place at full durability; a single weapon stays broken.
	/// </summary>
	public static void ProcessBrokenWeapon(WeaponItem weapon)
	{
		if (weapon == null || weapon.Durability > 0f || weapon.Amount <= 1)
		{
			return;
		}
		weapon.Amount--;
		weapon.Durability = 1f;
		if (HUD.Instance != null)
		{
			HUD.Instance.ShowPopupMessage(weapon.Title, 2f, UIColors.Instance.ExpiredItemMessageColor, "Items", weapon.IconName, string.Empty, "strikeout", UIPopupLabel.IconAlignTypes.LEFT);
		}
	}

	public static float RandomRange(float min, float max)
	{
		return UnityEngine.Random.Range(min, max);
	}

	/// <summary>
	/// Picks a random clip, a different one from the last pick when there is a choice, and
	/// remembers its index.
	/// </summary>
	public static AudioClip GetRandomSound(ref AudioClip[] sounds, ref int lastIndex)
	{
		if (sounds == null || sounds.Length == 0)
		{
			return null;
		}
		int index = 0;
		if (sounds.Length > 1)
		{
			index = UnityEngine.Random.Range(0, sounds.Length - 1);
			// Skipping over the last index leaves every other clip equally likely.
			if (index >= lastIndex && lastIndex >= 0)
			{
				index++;
			}
		}
		lastIndex = index;
		return sounds[index];
	}

	/// <summary>
	/// Whether content marked for a platform runs on this one.
	/// </summary>
	public static bool IsValidPlatform(PlatformTypes platformType)
	{
		switch (platformType)
		{
			case PlatformTypes.ALL:
				return true;
			case PlatformTypes.MOBILE_ONLY:
				return !IsNonMobilePlatform();
			case PlatformTypes.STANDALONE_ONLY:
				return IsNonMobilePlatform();
			default:
				return false;
		}
	}

	#endregion

	#region Device

	/// <summary>
	/// The game runs on a desktop machine here, not on a phone or tablet.
	/// </summary>
	public static bool IsNonMobilePlatform()
	{
		return NativePlugin.GetOS() != NativePlugin.OSTypes.ANDROID && NativePlugin.GetOS() != NativePlugin.OSTypes.IOS;
	}

	/// <summary>
	/// A device too weak for the full effects: less than 1 GB of memory or a single core.
	/// </summary>
	public static bool IsJunkDevice()
	{
		return SystemInfo.systemMemorySize < 1024 || SystemInfo.processorCount < 2;
	}

	/// <summary>
	/// The UI panel refresh workaround is needed on mobile GPUs only.
	/// </summary>
	public static bool IsUIPanelsHackRequired()
	{
		return !IsNonMobilePlatform();
	}

	public static bool IsObsoleteIPad()
	{
		string model = SystemInfo.deviceModel;
		return model.StartsWith("iPad1,") || model.StartsWith("iPad2,");
	}

	public static bool IsIpad3()
	{
		string model = SystemInfo.deviceModel;
		return model == "iPad3,1" || model == "iPad3,2" || model == "iPad3,3";
	}

	public static bool IsIphone4()
	{
		return SystemInfo.deviceModel.StartsWith("iPhone3,");
	}

	/// <summary>
	/// Whether the screen is a phone's (a diagonal under 7 inches). bIsPhoneAspectRatio tells
	/// whether the screen is at least 16:9.
	/// </summary>
	public static bool IsPhoneResolution(out bool bIsPhoneAspectRatio)
	{
		float width = Mathf.Max(Screen.width, Screen.height);
		float height = Mathf.Min(Screen.width, Screen.height);
		bIsPhoneAspectRatio = height > 0f && width / height >= 16f / 9f - 0.01f;
		float dpi = Screen.dpi;
		if (dpi <= 0f)
		{
			return false;
		}
		float diagonalInches = Mathf.Sqrt(width * width + height * height) / dpi;
		return diagonalInches < 7f;
	}

	public static string GetDeviceInfo()
	{
		return "Model: " + SystemInfo.deviceModel
			+ "\nOS: " + SystemInfo.operatingSystem
			+ "\nProcessor: " + SystemInfo.processorType + " x" + SystemInfo.processorCount
			+ "\nMemory: " + SystemInfo.systemMemorySize + " MB"
			+ "\nGraphics: " + SystemInfo.graphicsDeviceName
			+ "\nScreen: " + Screen.width + "x" + Screen.height + " @ " + Screen.dpi + " dpi";
	}

	/// <summary>
	/// The bundle version as one number, e.g. "1.3.55" gives 1003055.
	/// </summary>
	public static long GetCurrentBuildVersion()
	{
		string[] parts = NativePlugin.GetBundleBuildVersion().Split('.');
		long result = 0;
		for (int i = 0; i < parts.Length; i++)
		{
			long part;
			long.TryParse(parts[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out part);
			result = result * 1000 + part;
		}
		return result;
	}

	#endregion

	#region Transforms

	private static float round(float value, bool bRound)
	{
		return bRound ? Mathf.Round(value) : value;
	}

	public static void Reposition(Transform transform, float x, float y, float z, bool bRoundPos = false)
	{
		transform.localPosition = new Vector3(round(x, bRoundPos), round(y, bRoundPos), z);
	}

	/// <summary>
	/// Places at x, y and keeps the depth.
	/// </summary>
	public static void Reposition(Transform transform, float x, float y)
	{
		RepositionXY(transform, x, y);
	}

	public static void RepositionXY(Transform transform, float x, float y, bool bRoundPos = false)
	{
		Vector3 position = transform.localPosition;
		transform.localPosition = new Vector3(round(x, bRoundPos), round(y, bRoundPos), position.z);
	}

	public static void RepositionX(Transform transform, float x, bool bRoundPos = false)
	{
		Vector3 position = transform.localPosition;
		position.x = round(x, bRoundPos);
		transform.localPosition = position;
	}

	public static void RepositionY(Transform transform, float y, bool bRoundPos = false)
	{
		Vector3 position = transform.localPosition;
		position.y = round(y, bRoundPos);
		transform.localPosition = position;
	}

	public static void RepositionZ(Transform transform, float z)
	{
		Vector3 position = transform.localPosition;
		position.z = z;
		transform.localPosition = position;
	}

	public static void SetRotationZ(Transform transform, float degrees)
	{
		Vector3 angles = transform.localEulerAngles;
		angles.z = degrees;
		transform.localEulerAngles = angles;
	}

	/// <summary>
	/// Puts an object and everything under it on a layer.
	/// </summary>
	public static void SetLayer(int layer, Transform transform)
	{
		transform.gameObject.layer = layer;
		for (int i = 0; i < transform.childCount; i++)
		{
			SetLayer(layer, transform.GetChild(i));
		}
	}

	/// <summary>
	/// The horizontal angle in degrees from where an object faces to a point, positive to the
	/// right (clockwise seen from above), in -180..180.
	/// </summary>
	public static float GetAngleBetweenTwoObjects(Transform from, Vector3 targetPosition)
	{
		Vector3 forward = from.forward;
		Vector3 direction = targetPosition - from.position;
		float angle = (Mathf.Atan2(direction.x, direction.z) - Mathf.Atan2(forward.x, forward.z)) * Mathf.Rad2Deg;
		while (angle > 180f)
		{
			angle -= 360f;
		}
		while (angle < -180f)
		{
			angle += 360f;
		}
		return angle;
	}

	#endregion
}
