/*
 * Runs one game session as a singleton component. Awake loads the current mode's saves (account,
 * spawner and fog of war), and Update ticks player tasks, removes expired items, autosaves on an
 * interval and fires a periodic startup sync. Saves and loads go through Useful.SaveFile/LoadFile
 * with callbacks that write or read binary streams in a fixed order, so each save method and its
 * load method must stay in step. Save folders are named after the game mode, or after the map
 * identifier in battle mode, with an optional CHECKPOINT subfolder. Corrupted or mismatched saves
 * are discarded or restored from a checkpoint and flagged through FPSPlayer report statics. Unity
 * ads are requested by a coroutine, and their results go to stored static callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Object = UnityEngine.Object;
using UnityEngine;
using UnityEngine.Advertisements;

using CommonNetwork;

/// <summary>
/// Only one instance is kept: Awake destroys any later copy, and the player and singleton statics
/// outlive instances until the singleton's OnDestroy resets them.
/// </summary>
public class GameClient : MonoBehaviour
{
    /// <summary>
    /// Returns true unconditionally; no field or setting affects the result.
    /// </summary>
    public bool IsOfflineMode()
    {
        return true;
    }

    /// <summary>
    /// LoadAllData compares the loaded scene name with this value to set IsAtBase.
    /// </summary>
    public const string BaseMapName = "purgatory";

    /// <summary>
    /// Realtime at the end of Awake; Update waits one second past it before the next save/load test
    /// reload.
    /// </summary>
    private float LoadTime;
    /// <summary>
    /// Remaining reloads of the save/load test; it is static so the count carries over to whatever
    /// instance exists after a scene reload.
    /// </summary>
    static int ReloadIterations = 0;

    [SerializeField]
    public float ItemsFlushTime = 3; // in seconds
    /// <summary>
    /// Realtime of the next expired-item sweep; starting at 0 makes the first Update sweep at once.
    /// </summary>
    private float expiredItemsCheckTime = 0; // in seconds

    [SerializeField]
    public float PointsRefreshTime = 300;
    /// <summary>
    /// Starting at 0 makes the first Update fire the sync at once; at realtime 12 s with the
    /// default 300 s interval, the next sync falls at 312 s.
    /// </summary>
    float NextPointsRefreshTime = 0;

    public bool UsesServer = false;

    // data relating to the level which we load
    public int CurrentLocationID = 0;
    public bool IsAtBase = false;
    public byte SceneStartTime = 0;

    // We use latency as time passed since
    // last data saving. Also used for other
    // major events like inventory stamina verification.
    private float nextSaveTime;
    /// <summary>
    /// Marks that a lookup or creation was already done, so the player getter attempts it at most
    /// once until OnDestroy clears the flag.
    /// </summary>
    static bool WasInstantiated = false;
    /// <summary>
    /// Shared scratch output for fog compression; Compress returns how many of its bytes are valid,
    /// and it is passed by ref so Compress may replace it.
    /// </summary>
    static byte[] tempMapBuffer = new byte[1048576];
    /// <summary>
    /// Written first in every fog file; LoadFogOfWar reads the payload only when this byte is 2 or
    /// more.
    /// </summary>
    const byte FOW_version = 2;
    /// <summary>
    /// Selects the fog texture that saveFogOfWar or LoadFogOfWar acts on; it must be set before
    /// each SaveFile/LoadFile call because those callbacks receive only the stream.
    /// </summary>
    int currentMapIndex;

    public static bool AreAdsAllowed = true;
    /// <summary>
    /// Records whether the ad most recently shown was a rewarded one.
    /// </summary>
    public static bool IsRewardedAdvertisement = false;

    /// <summary>
    /// Set in Awake from Application.genuineCheckAvailable; a failed encoded load forces it true
    /// and IsGenuine false.
    /// </summary>
    public static bool CouldCheckGenuine = true;
    public static bool IsGenuine = true;

    /// <summary>
    /// These callbacks are static because onAdvertisementShown is static; each ShowAdvertisement
    /// overwrites them, so only the latest request's callbacks run.
    /// </summary>
    static Action<bool> onAdvertisementFailed = null;
    static Action onAdvertisementFinished = null;

    private Action OnDestroyCallback = null;
    private Action onLoadedAction = null;
    private AsyncOperation currentLoadOperation = null;
    private AsyncOperation assetsUnloadingOperation = null;

    #region ADs

    /// <summary>
    /// One options object is reused for every ad; its resultCallback is reassigned before each
    /// Show.
    /// </summary>
    UnityEngine.Advertisements.ShowOptions advertisementShowOptions = new UnityEngine.Advertisements.ShowOptions();

    #endregion ADs

    private static GameClient _S = null;
    /// <summary>
    /// Lazily finds an existing component or creates a GameObject for one; AddComponent runs Awake
    /// at once, and Awake assigns S = this, which is how _S gets filled after creation.
    /// </summary>
    public static GameClient S
    {
        get
        {
            if (_S == null)
            {
                _S = FindObjectOfType<GameClient>();
                if (_S == null)
                {
                    GameObject go = new GameObject("GameClient");
                    go.AddComponent<GameClient>();
                }
                WasInstantiated = true;
            }
            return _S;
        }
        private set { _S = value; }
    }

    // salt used for encoding player's save (128 bytes, placeholder)
    public static readonly byte[] Salt = new byte[128];

    /// <summary>
    /// Static and created eagerly, so a player object exists even before any GameClient; it is
    /// replaced in OnDestroy and on corrupted loads.
    /// </summary>
    private static Player _player = new Player();
    /// <summary>
    /// Counts Awake calls, including copies that destroy themselves; only the singleton's OnDestroy
    /// sets it back to 0.
    /// </summary>
    private static byte _HasPlayer = 0;

    /// <summary>
    /// Unlike S, this tries to find or create the component only while WasInstantiated is false,
    /// and it returns the static _player whether or not an instance exists.
    /// </summary>
    public static Player player
    {
        get
        {
            // to prevent the weird ass bug of
            // returning null player
            if (_S == null && !WasInstantiated)
            {
                _S = FindObjectOfType<GameClient>();
                if (_S == null)
                {
                    GameObject go = new GameObject("GameClient");
                    go.AddComponent<GameClient>();
                }
                WasInstantiated = true;
            }
            return _player;
        }
        set { _player = value; }
    }

    public static bool HasPlayer
    {
        get { return _HasPlayer > 0; }
    }

    public static AccountData Account
    {
        get { return player.Account; }
        set { player.Account = value; }
    }

    /// <summary>
    /// Stores the completion callback for OnLevelWasLoaded; a second call before the level finishes
    /// loading replaces the earlier callback.
    /// </summary>
    public void AdequateAsyncLevelLoad(string sceneName, Action<float> onProgressBar = null, Action onLoadedAction = null)
    {
        this.onLoadedAction = onLoadedAction;
        currentLoadOperation = Application.LoadLevelAsync(sceneName);
    }

    /// <summary>
    /// Acts only when the load was started by AdequateAsyncLevelLoad, and clears both fields so the
    /// callback runs once per load.
    /// </summary>
    void OnLevelWasLoaded(int lvl)
    {
        if (currentLoadOperation != null)
        {
            currentLoadOperation = null;
            if (onLoadedAction != null)
            {
                onLoadedAction();
                onLoadedAction = null;
            }
        }
    }

    /// <summary>
    /// Destroys the singleton's GameObject, which Unity does at the end of the frame, and keeps the
    /// callback for OnDestroy to call; when no singleton exists, the callback runs at once.
    /// </summary>
    public void CompleteReset(Action OnDestroyCallback)
    {
        GameObject go = _S == null ? null : _S.gameObject;
        this.OnDestroyCallback = OnDestroyCallback;
        if (go != null) Destroy(go);
        else if (OnDestroyCallback != null) OnDestroyCallback();
    }
    
    /// <summary>
    /// Only the singleton clears the shared statics: streaming and spawn state, the player counter,
    /// and the player, whose special objects are dropped before it is replaced. Clearing
    /// WasInstantiated lets the next access create a fresh instance. The stored reset callback runs
    /// for any instance.
    /// </summary>
    void OnDestroy()
    {
        if (_S == this)
        {
            GridStreaming.Reset();
            SpawnRandomizerServer.ClearAll();
            _HasPlayer = 0;
            _S = null;
            _player.DropSpecialObjects();
            _player = new Player();
            WasInstantiated = false;
        }

        if (OnDestroyCallback != null)
        {
            OnDestroyCallback();
            OnDestroyCallback = null;
        }
    }

    /// <summary>
    /// Restores the session for the loaded scene and current game mode: account data first, then
    /// spawner or fresh-game setup depending on the account result, then fog of war, default items
    /// and UI. It ends by scheduling the first autosave.
    /// </summary>
    public void LoadAllData()
    {
        string sceneName = Application.loadedLevelName;
        IsAtBase = sceneName.Equals(BaseMapName);
        LocationData locationData = LocationsManager.S.FindLocationData(sceneName);
        if (locationData != null)
        {
            CurrentLocationID = locationData.ID;
        }
        else
        {
            // A scene with no location data gets ID -1, which is later passed to
            // GivePlayerDefaultItems.
            CurrentLocationID = -1;
        }
        StaticDataManager.S.Load(Path.Combine(NativePlugin.GetDocumentsDirectory(), "Data"));

        // On a first launch there is no mode yet, so story mode and its first map become the
        // defaults.
        if (GlobalPlayerData.S.CurrentGameMode == GameModes.NONE)
        {
            GlobalPlayerData.S.CurrentGameMode = GameModes.STORY;
            GlobalPlayerData.S.CurrentMapID = MapsDescriptions.S.GetFirstMapByMode(GameModes.STORY).ID;
        }
        GameModes mode = GlobalPlayerData.S.CurrentGameMode;
        int mapID = GlobalPlayerData.S.CurrentMapID;
        // For example, story mode reads "STORY/account.bin", while battle mode uses the map's
        // identifier string as the folder.
        string dirName = mode == GameModes.BATTLE ? MapIdentifiers.S.GetValue(mapID) : mode.ToString();
        
        DeserializationResults accResult;

        // Both string savers are started before and ended after each LoadFile call, here and on
        // the retry below.
        NewStringSaver.StartOperations();
        ObsoleteStringSaver.StartOperations();
        accResult = Useful.LoadFile(dirName + "/account.bin", LoadMajorData);
        NewStringSaver.EndOperations();
        ObsoleteStringSaver.EndOperations();

        // A critical failure discards the partly loaded player and resets the day clock. In story
        // mode it then tries to restore the checkpoint and reload; otherwise the save is deleted
        // and the new Player from here stays in place.
        if (accResult == DeserializationResults.CRITICAL_FAILURE)
        {
            if (_player != null) _player.DropSpecialObjects();
            if (DayController.S != null) DayController.S.ResetStartTime();
            _player = new Player();
            FPSPlayer.ReportCorruptedSave = true;

            if (GlobalPlayerData.S.IsStoryMode() && Useful.RestoreSaveFromCheckpoint(mode, mapID, false))
            {
                NewStringSaver.StartOperations();
                ObsoleteStringSaver.StartOperations();
                accResult = Useful.LoadFile(dirName + "/account.bin", LoadMajorData);
                NewStringSaver.EndOperations();
                ObsoleteStringSaver.EndOperations();

                if (accResult == DeserializationResults.LOADED_DATA)
                {
                    FPSPlayer.ReportCorruptedSaveCheckpointRecovery = true;
                }
                else
                {
                    // The restored checkpoint also failed to load, so the save is removed and a
                    // clean player replaces whatever the second attempt loaded.
                    processCorruptedPlayerDataLoading(mode, mapID);
                    _player = new Player();
                }
            }
            else
            {
                processCorruptedPlayerDataLoading(mode, mapID);
            }
        }
        else if (accResult == DeserializationResults.VERSIONS_MISMATCH)
        {
            // A version mismatch deletes the save, starts a fresh player and sets a report flag,
            // without trying a checkpoint.
            processCorruptedPlayerDataLoading(mode, mapID);
            _player = new Player();
            FPSPlayer.ReportSaveVersionsMismatch = true;
        }

        NewStringSaver.StartOperations();
        ObsoleteStringSaver.StartOperations();

        // Any result other than LOADED_DATA is handled as a new game: skills learned globally are
        // applied to the player and the mode's IAP containers are reset.
        if (accResult != DeserializationResults.LOADED_DATA)
        {
            // Read skills
            foreach (var skillID in GlobalPlayerData.S.LearnedSkillIDs)
            {
                var skill = PlayerSkills.S.GetSkill(skillID);
                if (skill != null)
                    skill.ApplySkill(player, false);
            }
            GlobalPlayerData.S.ResetPurchasedForVirtualCurrencyIAPContainers(mode);

            // A story mode with no tutorial quests has its tutorial marked over straight away.
            if (GlobalPlayerData.S.IsStoryMode() && QuestTasksSettings.S.GetTutorialQuestsCount(mode) == 0)
            {
                _player.PlayerData.IsTutorialOver = true;
            }

            // check for first tutorial mode launch to
            // make it possible to explore inventory or
            // throw grenades
            if (mode == GameModes.STORY)
            {
                // Registers every tutorial quest task of the map as completed, then unlocks
                // inventory and throwing.
                List<QuestTaskDescriptor> qtasks = QuestTasksSettings.S.GetDescriptors(mapID);
                for (int i = 0; i < qtasks.Count; ++i)
                {
                    QuestTaskDescriptor qtask = qtasks[i];
                    if (qtask.IsTutorialQuest)
                        _player.PlayerData.RegisterCompletedQuestTask(qtask.QuestTaskID, false);
                }
                _player.PlayerData.IsInventoryAvailable = true;
                _player.PlayerData.IsWeaponThrowingAvailable = true;
                _player.PlayerData.IsTutorialOver = true;
            }
        }
        else if (MasterSpawner.S != null)
        {
            // The spawner is read only after a good account load; if it fails, the spawn is
            // rerolled and a report flag is set. Quests are refreshed in both cases.
            DeserializationResults spawnResult = Useful.LoadFile(dirName + "/spawn.bin", LoadMasterSpawnerData);
            if (spawnResult != DeserializationResults.LOADED_DATA)
            {
                FPSPlayer.ReportCorruptedSpawnerSave = true;
                MasterSpawner.S.RerollSpawn();
            }
            MasterSpawner.RefreshQuests = true;
        }

        // Fog of war is skipped when the game menu exists, when loading is not allowed, or after a
        // corrupted or mismatched account.
        if (UIGameMenu.Instance == null && GameLauncher.IsFogOfWarLoadingAllowed &&
            accResult != DeserializationResults.CRITICAL_FAILURE &&
            accResult != DeserializationResults.VERSIONS_MISMATCH)
        {
            List<MapData> mapData = MapDataManager.S.GetData(mapID);
            if (mapData != null)
            {
                MiniMapWindow.CreateFOWTextures();
                for (int i = 0; i < mapData.Count; ++i)
                {
                    currentMapIndex = i;
                    // File numbers are 1-based, so map index 0 reads fogOfWar_1.bin.
                    Useful.LoadFile(dirName + "/fogOfWar_" + (i + 1) + ".bin", LoadFogOfWar);
                }
            }
            else
            {
                Debug.LogError("Fog of war loading logic failure - no data for map " + mapID);
            }
        }

        NewStringSaver.EndOperations();
        ObsoleteStringSaver.EndOperations();

        player.GivePlayerDefaultItems(CurrentLocationID);

        // check for very first tutorial mode launch
        if (GlobalPlayerData.S.IsTutorialStoryMode())
        {
            // The cast expects every BACKPACK item to be a BackpackItem. Without a default bag,
            // the game is marked as a first start and default items are handed out again.
            bool hasDefaultBag = false;
            List<Item> backpacks = player.Inventory.GetItemsByType(Item.Types.BACKPACK);
            if (backpacks != null)
            {
                for (int i = 0; i < backpacks.Count; ++i)
                {
                    BackpackItem bag = (BackpackItem)backpacks[i];
                    if (bag.IsDefault)
                    {
                        hasDefaultBag = true;
                        break;
                    }
                }
            }

            if (!hasDefaultBag)
            {
                player.PlayerData.IsFirstGameStart = true;
                player.GivePlayerDefaultItems(CurrentLocationID);
            }
        }

        if (UIStatusBar.Instance != null)
        {
            UIStatusBar.Instance.UpdateExperience();
            UIStatusBar.Instance.UpdateHardCurrency();
            UIStatusBar.Instance.UpdateHealth();
            UIStatusBar.Instance.UpdateRadiation();
            UIStatusBar.Instance.UpdateSoftCurrency();
            UIStatusBar.Instance.updateWeight();
        }

        // Keeps equipped slots in sync when an equipped item leaves the inventory.
        player.Inventory.onEquippedItemRemoved = player.InventorySlots.RemoveItem;

        // Uses scaled Time.time, so the autosave countdown follows the game's time scale.
        nextSaveTime = Time.time + GameSettings.S.GameSaveInterval;
    }

    /// <summary>
    /// Drops special objects, resets the day clock and deletes the mode's save. Story, story 2 and
    /// tutorial modes also clear their checkpoint task and death count and persist global data;
    /// other modes only lose the save.
    /// </summary>
    private void processCorruptedPlayerDataLoading(GameModes gameMode, int mapID)
    {
        if (_player != null)
        {
            _player.DropSpecialObjects();
        }
        if (DayController.S != null)
        {
            DayController.S.ResetStartTime();
        }
        Useful.RemoveGameSave(gameMode, mapID);
        switch (gameMode)
        {
            // story mode 1 - clear data
            case GameModes.STORY:
                GlobalPlayerData.S.Story1ModeCheckpointActiveTaskID = -1;
                GlobalPlayerData.S.Story1ModeCurrentDeathsCount = 0;
                GlobalPlayerData.S.SaveData();
                break;
            // story mode 2 - clear data
            case GameModes.STORY2:
                GlobalPlayerData.S.Story2ModeCheckpointActiveTaskID = -1;
                GlobalPlayerData.S.Story2ModeCurrentDeathsCount = 0;
                GlobalPlayerData.S.SaveData();
                break;
            // tutorial mode - same as story mode, but also mark as uncompleted
            case GameModes.TUTORIAL:
                GlobalPlayerData.S.TutorialModeCheckpointActiveTaskID = -1;
                GlobalPlayerData.S.TutorialModeCurrentDeathsCount = 0;
                GlobalPlayerData.S.IsCurrentTutorialModeCompleted = false;
                GlobalPlayerData.S.SaveData();
                break;
        }
    }

    /// <summary>
    /// Genuine checks, social service setup and the player counter run even for a copy that is
    /// about to destroy itself. Only the surviving instance becomes S and loads data, and LoadTime
    /// is taken after loading.
    /// </summary>
    private void Awake()
    {
        CouldCheckGenuine = Application.genuineCheckAvailable;
        if (CouldCheckGenuine)
            IsGenuine = Application.genuine;
        NativeSocialServiceManager.Initialize();
        _HasPlayer++;
        if (_S != null && _S != this)
        {
            Destroy(gameObject);
            return;
        }
        // make this to be accessed via singleton instance
        // OR via static member let other scripts access it
        // using .player
        S = this;
        LoadAllData();

        LoadTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Drives the save/load test, finishes asset unloading, ticks tasks, sweeps expired items once
    /// per real second, autosaves and fires the periodic sync.
    /// </summary>
    private void Update()
    {
        if (ReloadIterations > 0 && Time.realtimeSinceStartup > LoadTime + 1.0f)
        {
            // Any save-problem report stops the test and logs an error instead of reloading again.
            if (FPSPlayer.ReportCorruptedGlobalSave || FPSPlayer.ReportCorruptedSave ||
                FPSPlayer.ReportCorruptedSaveCheckpointRecovery || FPSPlayer.ReportCorruptedSpawnerSave ||
                FPSPlayer.ReportCorruptedSpawnerSave || FPSPlayer.ReportFailedIAPTransactionsRecovery ||
                FPSPlayer.ReportSaveVersionsMismatch || FPSPlayer.ReportSuccessfulIAPTransactionsRecovery)
            {
                ReloadIterations = 0;
                Debug.LogError("Some error occured while testloading stuff");
            }
            else
            {
                --ReloadIterations;
                // Pushes LoadTime far ahead so this branch cannot fire again before a new Awake
                // resets it.
                LoadTime = Time.realtimeSinceStartup + 10000.0f;
                LoadScene(string.Empty, true);
                return;
            }
        }

        if (assetsUnloadingOperation != null && assetsUnloadingOperation.isDone)
        {
            // Collects garbage once after the UnloadUnusedAssets started on pause has finished.
            System.GC.Collect();
            assetsUnloadingOperation = null;
        }

        player.tasksManager.Tick();
        if (Time.realtimeSinceStartup >= expiredItemsCheckTime)
        {
            player.RemoveExpiredItems();
            expiredItemsCheckTime = Time.realtimeSinceStartup + 1;
        }
        // Autosave waits while an ad is showing; because nextSaveTime stays in the past, it saves
        // on the first frame after the ad ends.
        if (!GameLauncher.IsAdvertisementBeingShown && nextSaveTime <= Time.time)
        {
            saveData();
        }

        float nextRefreshSeconds = NextPointsRefreshTime - Time.realtimeSinceStartup;
        if (nextRefreshSeconds <= 0)
        {
            if (GameLauncher.InvokeStartupSync != null)
            {
                GameLauncher.InvokeStartupSync();
            }
            NextPointsRefreshTime = Time.realtimeSinceStartup + PointsRefreshTime;
        }
    }

    /// <summary>
    /// Returns false when Unity Ads is not initialised or an ad is already on screen.
    /// </summary>
    public bool CanShowAdvertisement(bool bRewarded)
    {
        bool bResult = true;
        if (!GameLauncher.IsUnityAdsInitialized || GameLauncher.IsAdvertisementBeingShown)
        {
            bResult = false;
        }
        return bResult;
    }

    public bool IsAdOfferAvailable(bool bRewarded)
    {
        // The rewarded flag picks between the two Unity Ads zones set in GameSettings.
        string zoneID = bRewarded ? GameSettings.S.UnityAdsRewardedZone : GameSettings.S.UnityAdsDefaultZone;
        return UnityEngine.Advertisements.Advertisement.IsReady(zoneID);
    }

    /// <summary>
    /// Waits up to 10 seconds for the zone to be ready. If it is, the callbacks are stored and the
    /// ad is shown; if not, failCallback gets false. On a skipped ad, failCallback later gets true.
    /// </summary>
    public void ShowAdvertisement(bool bRewarded, Action successCallback = null, Action<bool> failCallback = null)
    {
        string zoneID = bRewarded ? GameSettings.S.UnityAdsRewardedZone : GameSettings.S.UnityAdsDefaultZone;
        StartCoroutine(requestUnityAd(zoneID, new Action<bool>((bool bOfferIsAvailable)=>
        {
            if (bOfferIsAvailable)
            {
                onAdvertisementFailed = failCallback;
                onAdvertisementFinished = successCallback;
                advertisementShowOptions.resultCallback = onAdvertisementShown;
                UnityEngine.Advertisements.Advertisement.Show(zoneID, advertisementShowOptions);
                GameLauncher.IsAdvertisementBeingShown = true;
                IsRewardedAdvertisement = bRewarded;
            }
            else
            {
                if (failCallback != null) failCallback(false);
            }
        })));
    }

    /// <summary>
    /// Polls readiness at the end of each frame for up to 10 real seconds while an overlay is
    /// shown, removes the overlay, and then calls the callback exactly once.
    /// </summary>
    private static IEnumerator requestUnityAd(string zoneID, Action<bool> callback)
    {
        AsyncOperationShadow.AddToScene(false);

        float offerRequestsEndTime = Time.realtimeSinceStartup + 10.0f;
        bool bOfferIsAvailable = false;
        while (Time.realtimeSinceStartup < offerRequestsEndTime)
        {
            if (UnityEngine.Advertisements.Advertisement.IsReady(zoneID))
            {
                bOfferIsAvailable = true;
                break;
            }
            yield return new WaitForEndOfFrame();
        }

        AsyncOperationShadow.Remove();

        callback(bOfferIsAvailable);
    }

    /// <summary>
    /// Failed calls the fail callback with false, Finished calls the success callback, and Skipped
    /// calls the fail callback with true; the ad-showing flag is cleared for every result.
    /// </summary>
    private static void onAdvertisementShown(UnityEngine.Advertisements.ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Failed:
                if (onAdvertisementFailed != null) onAdvertisementFailed(false);
                break;
            case ShowResult.Finished:
                if (onAdvertisementFinished != null) onAdvertisementFinished();
                break;
            case ShowResult.Skipped:
                if (onAdvertisementFailed != null) onAdvertisementFailed(true);
                break;
        }
        GameLauncher.IsAdvertisementBeingShown = false;
    }

    /// <summary>
    /// On pause with no ad showing, it saves unless the player is dead or below 1 hit point, and
    /// starts an asset unload (unless one is running) that Update completes. On resume, it
    /// re-enables session processing and disconnects from the server.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        NotificationsManager.S.OnApplicationPause(pauseStatus);

        if (pauseStatus == false)
        {
            PlayerActivityTracker.AllowGameSessionsProcessing(GameSettings.S);
        }

        if (GameLauncher.IsAdvertisementBeingShown == false && pauseStatus == true)
        {
            if (FPSPlayer.Instance == null || (!FPSPlayer.Instance.IsDead && FPSPlayer.Instance.hitPoints >= 1))
                saveData();
            if (assetsUnloadingOperation == null)
            {
                assetsUnloadingOperation = Resources.UnloadUnusedAssets();
                System.GC.Collect();
            }
        }

        if (pauseStatus == false)
        {
            PlayerActivityTracker.AllowGameSessionsProcessing(GameSettings.S);
            ServerConnection.Disconnect();
        }
    }

    /// <summary>
    /// Nothing is saved if the game never started.
    /// </summary>
    void OnApplicationQuit()
    {
        if (!GameLauncher.HasGameStarted)
        {
            return;
        }
        saveData();
        ServerConnection.Disconnect();
    }

    /// <summary>
    /// Writes, inside an encoded wrapper, the tasks, crafted items, special objects, day state,
    /// account, player data, statistics, offers, inventory and warehouse; LoadMajorData reads them
    /// back in the same order.
    /// </summary>
    private void SaveMajorData(BinaryWriter writer)
    {
        UsefulServer.SaveEncodedData((wr) =>
        {
            
            player.tasksManager.Save(wr);
            saveCraftedItems(wr);

            player.SaveSpecialObjects(wr);
            DayController.Save(wr);

            player.Account.Save(wr);
            player.PlayerData.Save(wr);
            player.PlayerStatistics.Save(wr);
            player.PlayerOffers.Save(wr);
            player.Inventory.Save(wr);
            player.Warehouse.Save(wr);
        }, writer);
    }

    /// <summary>
    /// Loads into the existing player's objects in place. A failed decode marks the build as not
    /// genuine, logs an error and returns false.
    /// </summary>
    private bool LoadMajorData(BinaryReader reader)
    {
        bool bSuccess = UsefulServer.LoadEncodedData((rd) =>
        {
            player.tasksManager.Load(rd);
            LoadCraftedItems(rd);

            player.LoadSpecialObjects(rd);
            DayController.Load(rd);

            LoadPlayerAccount(rd);
            LoadPlayerData(rd);
            LoadPlayerStats(rd);
            LoadPlayerOffers(rd);
            LoadInventory(rd);
            LoadWarehouse(rd);
        }, reader);

        if (!bSuccess)
        {
            CouldCheckGenuine = true;
            IsGenuine = false;
            Debug.LogError("Could not load save");
        }

        return bSuccess;
    }

    /// <summary>
    /// The scene is written only when a spawner exists and the player has saved data; the load
    /// applies the same condition.
    /// </summary>
    private void SaveMasterSpawnerData(BinaryWriter writer)
    {
        UsefulServer.SaveEncodedData((wr) =>
        {
            if (MasterSpawner.S != null && player.PlayerData.HasSavedData)
            {
                MasterSpawner.S.SaveScene(wr);
            }
        }, writer);
    }
    
    private bool LoadMasterSpawnerData(BinaryReader reader)
    {
        bool bSuccess = UsefulServer.LoadEncodedData((rd) =>
        {
            if (MasterSpawner.S != null && player.PlayerData.HasSavedData)
            {
                MasterSpawner.S.LoadScene(rd);
            }
        }, reader);

        if (!bSuccess)
        {
            CouldCheckGenuine = true;
            IsGenuine = false;
            Debug.LogError("Could not load master spawner");
        }

        return bSuccess;
    }

    /// <summary>
    /// Only story modes save checkpoints. It stores the first active primary quest (or -1) for the
    /// current mode, and then either copies the existing game save or, if that is not requested or
    /// fails, saves afresh into CHECKPOINT, which is refused when the player is dead.
    /// </summary>
    public void SaveCheckpoint(bool bCopyGameSave, bool bSaveData = true)
    {
        if (!GlobalPlayerData.S.IsStoryMode()) return;

        // NOTE: those two dirty lines of code are used to save
        // active primary quest ID for story/tutorial mode checkpoint
        int taskID = -1;
        foreach (QuestTaskData questTask in player.tasksManager.QuestTasks)
        {
            if (questTask.IsPrimaryQuest &&
                questTask.State == BaseTaskData.States.ACTIVE)
            {
                taskID = questTask.ID;
                break;
            }
        }
        switch (GlobalPlayerData.S.CurrentGameMode)
        {
            case GameModes.STORY:
                GlobalPlayerData.S.Story1ModeCheckpointActiveTaskID = taskID;
                break;
            case GameModes.STORY2:
                GlobalPlayerData.S.Story2ModeCheckpointActiveTaskID = taskID;
                break;
            case GameModes.TUTORIAL:
                GlobalPlayerData.S.TutorialModeCheckpointActiveTaskID = taskID;
                break;
        }
        GlobalPlayerData.S.SaveData();

        if (!bSaveData) return;

        if (bCopyGameSave)
        {
            if (Useful.MakeCheckpointFromGameSave(GlobalPlayerData.S.CurrentGameMode, GlobalPlayerData.S.CurrentMapID))
            {
                return;
            }
        }

        // this does MakeCheckpointFromGameSave as well
        if (canSaveData())
        {
            if (FPSPlayer.Instance != null)
            {
                if (FPSPlayer.Instance.IsDead || FPSPlayer.Instance.hitPoints < 1)
                {
                    Debug.LogError("Global logic failure - what are you thinking? Checkpoint can't be saved when player is dead!");
                    return;
                }
                else
                {
                    player.PlayerData.SavedHitPoints = FPSPlayer.Instance.hitPoints;
                }
            }
            processDataSaving(true);
        }
    }

    /// <summary>
    /// A dead player is first put through death handling in story modes, or the game is restarted
    /// in other modes, and the save still runs afterwards. The next autosave is rescheduled even
    /// when saving is not allowed.
    /// </summary>
    public void saveData()
    {
        if (canSaveData())
        {
            // NOTE: so we're saving player's health when we want to
            // save the game! It's a bad day, shit, motherfucker!
            if (FPSPlayer.Instance != null)
            {
                if (FPSPlayer.Instance.IsDead || FPSPlayer.Instance.hitPoints < 1)
                {
                    if (GlobalPlayerData.S.IsStoryMode())
                    {
                        FPSPlayer.Instance.ProcessPlayerDeath(FPSPlayer.Instance.LastDeathReason, false, true);
                    }
                    else
                    {
                        player.RestartGame(false);
                    }
                }
                else
                {
                    player.PlayerData.SavedHitPoints = FPSPlayer.Instance.hitPoints;
                }
            }
            processDataSaving(false);
        }

        nextSaveTime = Time.time + GameSettings.S.GameSaveInterval;
    }

    /// <summary>
    /// Saving is allowed only while GameLauncher.InstanceGameObject is null.
    /// </summary>
    private bool canSaveData()
    {
        // NOTE: may differ in future
        bool bSaveIt = true;
        bSaveIt = GameLauncher.InstanceGameObject == null;
        return bSaveIt;
    }

    /// <summary>
    /// Writes global data and the account every time. Spawner and fog files are written only
    /// outside purgatory UI, when the fog texture and spawner exist. For a checkpoint, the path
    /// becomes, for example, "STORY/CHECKPOINT/account.bin".
    /// </summary>
    private void processDataSaving(bool bCheckpoint)
    {
        GlobalPlayerData.S.SaveData();

        string dir = bCheckpoint ? "/CHECKPOINT" : string.Empty;
        string dirName = GlobalPlayerData.S.CurrentGameMode == GameModes.BATTLE ? MapIdentifiers.S.GetValue(GlobalPlayerData.S.CurrentMapID) : GlobalPlayerData.S.CurrentGameMode.ToString();
        NewStringSaver.StartOperations();
        Useful.SaveFile(dirName + dir + "/account.bin", SaveMajorData);
        NewStringSaver.EndOperations();

        if (UIPurgatory.Instance == null && MiniMapWindow.FOWTexture != null && MasterSpawner.S != null)
        {
            NewStringSaver.StartOperations();
            Useful.SaveFile(dirName + dir + "/spawn.bin", SaveMasterSpawnerData);

            List<MapData> mapData = MapDataManager.S.GetData(GlobalPlayerData.S.CurrentMapID);
            if (mapData != null)
            {
                for (int i = 0; i < mapData.Count; ++i)
                {
                    // Only zones entered since the last save are written, and each flag is cleared
                    // once its file is saved.
                    if (!player.PlayerData.EnteredMapZones[i]) continue;

                    // save file
                    currentMapIndex = i;
                    Useful.SaveFile(dirName + dir + "/fogOfWar_" + (i + 1) + ".bin", saveFogOfWar);
                    player.PlayerData.EnteredMapZones[i] = false;
                }
            }
            else
            {
                Debug.LogError("Fog of war saving logic failure - no data for map " + GlobalPlayerData.S.CurrentMapID);
            }
            NewStringSaver.EndOperations();
        }
    }

    /// <summary>
    /// Format: entry count, then for each key the key, the list size and each item's own data;
    /// LoadCraftedItems reads the same layout.
    /// </summary>
    private void saveCraftedItems(BinaryWriter writer)
    {
        writer.Write(player.CraftedItemsMap.Count);
        foreach (KeyValuePair<int, BetterList<CraftedItemData>> kvp in player.CraftedItemsMap)
        {
            writer.Write(kvp.Key);
            writer.Write(kvp.Value.size);
            for (int i = 0; i < kvp.Value.size; ++i)
            {
                kvp.Value.buffer[i].Save(writer);
            }
        }
    }
    /// <summary>
    /// Applies pending texture changes to the colour array, then writes the version, the
    /// uncompressed length, the compressed length and the compressed bytes.
    /// </summary>
    private void saveFogOfWar(BinaryWriter writer)
    {
        MiniMapWindow.ApplyChangesToFOWTexture(currentMapIndex);

        writer.Write(FOW_version);

        writer.Write(MiniMapWindow.FOWTexturesColors[currentMapIndex].Length);
        int compLength = MapCLZF2.Compress(ref MiniMapWindow.FOWTexturesColors[currentMapIndex], ref tempMapBuffer);
        writer.Write(compLength);
        writer.Write(tempMapBuffer, 0, compLength);
    }

    /// <summary>
    /// Saves fully when asked, and otherwise stores only helper data. It then instantiates the fade
    /// prefab from Resources, which fades to black and loads the named scene.
    /// </summary>
    public void LoadScene(string sceneName, bool shouldSave = false)
    {
        if (shouldSave) processDataSaving(false);
        else if (FPSPlayer.Instance != null)
        {
            FPSPlayer.Instance.SaveHelperData();
        }

        GameObject fadeObj = Resources.Load<GameObject>("LevelLoadFadeObj");
        GameObject go = MonoBehaviour.Instantiate(fadeObj) as GameObject;
        go.GetComponent<LevelLoadFade>().FadeAndLoadLevel(Color.black, 2, false, sceneName, false);
    }

    private void onPlayerInventoryEquippedItemRemoved(Item removedItem)
    {
        player.InventorySlots.RemoveItem(removedItem);
    }

    /// <summary>
    /// An amount of 3 reloads once now and leaves 2 reloads for Update; amounts of 0 or less do
    /// nothing.
    /// </summary>
    public void StartSaveLoadTest(int amount)
    {
        if (amount > 0)
        {
            ReloadIterations = amount - 1;
            LoadScene(string.Empty, true);
        }
    }

    #region Loading Methods

    private void LoadPlayerData(BinaryReader reader)
    {
        player.PlayerData.Load(reader);
    }

    private void LoadPlayerAccount(BinaryReader reader)
    {
        player.Account.Load(reader);
    }

    private void LoadPlayerStats(BinaryReader reader)
    {
        player.PlayerStatistics.Load(reader);
    }

    /// <summary>
    /// Offer data is read only when the loaded player data allows it.
    /// </summary>
    private void LoadPlayerOffers(BinaryReader reader)
    {
        if (player.PlayerData.CanLoadOffers())
        {
            player.PlayerOffers.Load(reader);
        }
    }

    /// <summary>
    /// After loading, items with a SlotID above 0 are put back into their equipment slots without
    /// further side effects.
    /// </summary>
    private void LoadInventory(BinaryReader reader)
    {
        player.Inventory.Load(reader);

        if (player.Inventory.ItemsCount > 0)
        {
            for (int i = 0; i < player.Inventory.ItemsCount; ++i)
            {
                Item item = player.Inventory[i];
                // check if our items are equipped?
                if (item.SlotID > 0) player.InventorySlots.InsertItem(item, item.SlotID, false);
            }
        }
    }

    private void LoadWarehouse(BinaryReader reader)
    {
        player.Warehouse.Load(reader);
    }

    /// <summary>
    /// The map is cleared first, so the loaded entries replace the current ones instead of adding
    /// to them.
    /// </summary>
    private void LoadCraftedItems(BinaryReader reader)
    {
        player.CraftedItemsMap.Clear();
        int num = reader.ReadInt32();
        for (int i = 0; i < num; ++i)
        {
            int key = reader.ReadInt32();
            int cnt = reader.ReadInt32();
            BetterList<CraftedItemData> list = new BetterList<CraftedItemData>();
            for (int j = 0; j < cnt; ++j)
            {
                CraftedItemData cid = new CraftedItemData();
                cid.Load(reader);
                list.Add(cid);
            }
            player.CraftedItemsMap.Add(key, list);
        }
    }

    /// <summary>
    /// A version below 2 leaves the texture colours unchanged. The method returns true whatever it
    /// read, and the stored original length sizes the decompressed array.
    /// </summary>
    private bool LoadFogOfWar(BinaryReader reader)
    {
        byte version = reader.ReadByte();
        if (version >= 2)
        {
            int origLength = reader.ReadInt32();
            int compLength = reader.ReadInt32();
            byte[] arrayFOW = reader.ReadBytes(compLength);
            MiniMapWindow.FOWTexturesColors[currentMapIndex] = MapCLZF2.Decompress(ref arrayFOW, origLength);
        }
        return true;
    }

    #endregion
}
