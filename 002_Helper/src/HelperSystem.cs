/*
 * Singleton component that loads helper groups from a binary data file, evaluates them each Tick
 * and performs their effects: sound, log entry, info box or HUD message, and UI highlighting. Load
 * creates each HelperGroup as a child object and indexes it by name and unique ID, which
 * HelperState uses to restore trigger history. Save writes critical groups ahead of normal ones.
 * Tick filters groups by mode, map, platform and significance, evaluates them as dry runs when no
 * message can be shown, and drops single-shot groups once they fire.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Helper;
using System;

[ExecuteInEditMode]
public class HelperSystem : CachedMonoBehaviour, ISerializable
{
  const string storageName = "HelperData";
  /// <summary>
  /// Written ahead of the data by SaveData and passed to Useful.LoadUpdatableData when loading.
  /// </summary>
  const float header = 3735929056F;

  // Helper update delay to test complex helper groups
  public float UpdateDelay = 1.0f;
  /// <summary>
  /// Groups still eligible to fire, in file order. Tick and RemoveGroup take entries out, while the
  /// two maps below keep every loaded group.
  /// </summary>
  public List<HelperGroup> GroupsList = new List<HelperGroup>(256);
  /// <summary>
  /// Name lookup; when names are duplicated, only the first loaded group is kept here.
  /// </summary>
  private Dictionary<string, HelperGroup> GroupsMap = new Dictionary<string, HelperGroup>();
  private Dictionary<int, HelperGroup> GroupIdsMap = new Dictionary<int, HelperGroup>();
  public bool WasDataLoaded = false;
  /// <summary>
  /// True while Load builds groups, so HelperGroup.Awake leaves UniqueID for the file to set
  /// instead of drawing a new one.
  /// </summary>
  public static bool IsHelperSystemLoading { get; private set; }

  static HelperSystem instance;
  public static HelperSystem S
  {
    get
    {
      // The first access creates a GameObject named HelperSettings and loads the data into it.
      if (instance == null)
        createInstance();

      return instance;
    }
  }

  // Recreate helpers system completely - for debug purposes
  public static void Reload()
  {
    if (instance != null)
    {
      // Passing true includes inactive children, so every previously loaded group object is
      // destroyed before the reload creates new ones.
      HelperGroup[] oldGroups = instance.GetComponentsInChildren<HelperGroup>(true);
      for (int i = 0; i < oldGroups.Length; i++)
        DestroyImmediate(oldGroups[i].gameObject);
      instance.LoadData();
    }
    else
    {
      createInstance();
    }
  }

  private static void createInstance()
  {
    GameObject obj = new GameObject("HelperSettings");
    instance = obj.AddComponent<HelperSystem>();
    instance.LoadData();
  }

  /// <summary>
  /// Number of groups whose conditions held during dry-run evaluation in the last Tick, that is,
  /// messages waiting for a moment when one can be shown.
  /// </summary>
  public int QueuedMessagesCount = 0;

  GlobalPlayerData globalPlayerData;
  FPSPlayer fpsPlayer;
  HUD hud;
  bool bInitialized = false;

  //Version number of the binary save file format
  private byte version;

  void initialize()
  {
    // Caches the player data, player and HUD singletons once. CanMessageBeShown needs hud and
    // fpsPlayer, so it returns false before the first Tick.
    if (bInitialized == false)
    {
      globalPlayerData = GlobalPlayerData.S;
      fpsPlayer = FPSPlayer.Instance;
      hud = HUD.Instance;
      bInitialized = true;
    }
  }

  // Unique helpers generator - in general this value must be preloaded from persisted
  // data, but we have no persisted data in helpers, so at least do not start from 0
  private static int nextUniqueGroupID = 10;
  public static int GetUniqueHelperGroupID()
  {
    // Returns the current value, then advances it: the first call gives 10 and the next gives 11.
    // Save and Load carry the counter in the data file.
    int result = nextUniqueGroupID;
    nextUniqueGroupID++;

    return result;
  }

  public void Tick()
  {
    initialize();
    // Returns before QueuedMessagesCount is reset, so the count from the previous Tick stays
    // visible.
    if (globalPlayerData.CurrentGameMode == CommonNetwork.GameModes.TOWN_EVENT)
      return;

    QueuedMessagesCount = 0;
    bool bCanMessageBeShown = CanMessageBeShown();

    bool isStoryMode = globalPlayerData.IsStoryMode();
    // Without a player, battle mode counts as off.
    bool bBattleMode = fpsPlayer != null ? fpsPlayer.IsInBattleMode : false;
    bool bLastInfoMessageShown = HUD.Instance.IsInfoMessageBeingShown();
    CommonNetwork.GameModes currentGameMode = globalPlayerData.CurrentGameMode;
    MapTypes currentMapType = Useful.GetCurrentMapType();
    Player player = GameClient.player;
    for (int i = 0; i < GroupsList.Count; i++)
    {
      HelperGroup group = GroupsList[i];
      // Computed per group from the current flag, so once a message is shown, later groups in this
      // Tick evaluate as dry runs and are only counted.
      bool bEligibleForBoxing = bCanMessageBeShown;
      // Special groups stay in dry run while a loading screen exists.
      if (group.IsSpecial && LoadingScreenController.Instance != null)
        bEligibleForBoxing = false;
      // In a dry run, IsTriggered evaluates without updating the group's trigger state or
      // registering it with HelperState.
      bool bDryRun = !bEligibleForBoxing;
      if (group.IsSpecial && isStoryMode == false)
        continue;

      if (group.IsInsignificant && (bBattleMode || bLastInfoMessageShown))
        continue;

      if (group.MapType != MapTypes.ANY && group.MapType != currentMapType)
        continue;

      if (group.DisableInTutorialMode && currentGameMode == CommonNetwork.GameModes.TUTORIAL)
        continue;

      if (!Useful.IsValidPlatform(group.PlatformType))
        continue;

      if (group.IsTriggered(bDryRun))
      {
        if (bDryRun)
          QueuedMessagesCount++;
        else
        {
          if (group.SoundName.Length > 0)
          {
            AudioClip clip = Resources.Load<AudioClip>("Helper/Sounds/" + group.SoundName);
            // A missing sound resource is skipped; a volume percent of 50 plays at 0.5.
            if(clip != null)
              NGUITools.PlaySound(clip, group.SoundVolumePercent / 100.0f);
          }

          if (group.ShowMessage)
          {
            // Messages that inject the cooldown are not written to the log.
            if (group.InjectSpecialContractsCooldown == false)
              player.PlayerData.RegisterLogEntry(group.MessageType, LogEntry.EntryTypes.HELPER_MESSAGE, group.MesageLocalizationKey);

            if (group.IsSpecial == true)
            {
              UIInfoBoxSettings settings = new UIInfoBoxSettings();
              settings.Mode = group.OfferPurchase || group.OfferLootModeChange ? UIMessageBox.Modes.DOUBLE_BUTTON: UIMessageBox.Modes.SINGLE_BUTTON;
              settings.BackgroundType = group.MessageBackgroundType;
              settings.MessageType = group.MessageType;
              // Turns literal backslash-n sequences in the localized text into line breaks.
              settings.Message = Locale.Instance.Get(group.MesageLocalizationKey).Replace("\\n", "\n");
              settings.ButtonText = Locale.Instance.Get("UI/Global/Ok");
              // Loot mode change takes priority over purchase when both flags are set, since the
              // purchase branch is an else.
              if (group.OfferLootModeChange)
              {
                settings.ButtonText = Locale.Instance.Get("UI/LootModes/Automatic");
                settings.RightButtonText = Locale.Instance.Get("UI/LootModes/Manual");
                settings.OnButtonClick = delegate() { 
                  globalPlayerData.Settings.SetPickupMode(true); 
                };
                settings.OnRightButtonClick = delegate() {
                  globalPlayerData.Settings.SetPickupMode(false); 
                };
              }
              else if (group.OfferPurchase)
              {
                settings.RightButtonText = Locale.Instance.Get("UI/Purchase");
                settings.OnRightButtonClick = delegate() 
                {
                  ShopWindow.RequestedFilter = ShopWindow.Filters.SPECIAL_IAP_ITEMS;
                  ShopWindow.SpecialShopMode = true;
                  UIWindowsManager.OpenWindow<ShopWindow>(UIWindow.AnimationTypes.TOP);
                };
              }
              UIInfoBox.Show(settings);
            }
            else
            {
              string message = Locale.Instance.Get(group.MesageLocalizationKey).Replace("\\n", "\n");
              if (group.InjectSpecialContractsCooldown == true)
              {
                TimeSpan cooldown = GameClient.player.tasksManager.GetSpecialCooldownTTL();
                // Days are folded into hours: 1 day 3 h 20 min fills the first two format
                // placeholders of the localized text with 27 and 20.
                message = string.Format(message, UI.ConvertTime(cooldown.Hours + cooldown.Days * 24), UI.ConvertTime(cooldown.Minutes));
              }
              HUD.Instance.ShowInfoMessage(message, group.MessageDuration);
            }
            // Allows at most one message per Tick; groups without ShowMessage do not use up the
            // slot.
            bCanMessageBeShown = false;
          }

          if (group.HilightElementType != QuestTaskDescriptor.UIHilightedElementTypes.NONE)
            UIHilight.AddToScene(group.HilightElementType, group.HilightType, group.HilightTargetID, group.HilightDuration);

          if (group.IsSingleShot)
          {
            // Stepping i back keeps the group that shifts into this slot from being skipped.
            GroupsList.RemoveAt(i);
            i--;
          }
        }
      }
    }
  }

  public bool CanMessageBeShown()
  {
    if(GameLauncher.IsAdvertisementBeingShown)
      return false;
    // Every listed condition must hold: no ad, no open or animating window, no blocking
    // controller, and HUD and player present and alive. There must also be no pending save or
    // purchase-recovery report, and input must not be blocked.
    return
      !UIWindowsManager.IsAnimating &&
      UIWindowsManager.TopWindow == null &&
      UIWindowsManager.IsStackEmpty &&
      QTEController.Instance == null &&
      CraftController.Instance == null &&
      PlaceholderPlacementController.Instance == null &&
      IngameMenuController.Instance == null &&
      hud != null &&
      hud.IsFlashBackPlaying() == false &&
      FPSPlayer.IsHorrificDeath == false &&
      fpsPlayer != null &&
      fpsPlayer.IsInitialized &&
      fpsPlayer.IsDead == false &&
      fpsPlayer.IsDying == false &&
      fpsPlayer.IsInsane == false &&
      FPSPlayer.ReportCorruptedGlobalSave == false &&
      FPSPlayer.ReportCorruptedSave == false &&
      FPSPlayer.ReportSaveVersionsMismatch == false &&
      FPSPlayer.ReportSuccessfulIAPTransactionsRecovery == false &&
      FPSPlayer.ReportFailedIAPTransactionsRecovery == false &&
      UI.IsInputBlocked == false &&
      FatigueController.Instance == null;
  }

  public HelperGroup GetConditionsGroup(string name)
  {
    HelperGroup group = null;
    if (GroupsMap.TryGetValue(name, out group) == true)
      return group;

    return null;
  }

  public HelperGroup GetConditionsGroup(int uniqueID)
  {
    HelperGroup group = null;
    if (GroupIdsMap.TryGetValue(uniqueID, out group) == true)
      return group;

    return null;
  }

  //Remove a specified helper group from the list
  public void RemoveGroup(HelperGroup group)
  {
    // Only the first matching entry is removed, and only from GroupsList; both lookup maps still
    // return the group.
    for (int i = 0; i < GroupsList.Count; i++)
    {
      HelperGroup currentGroup = GroupsList[i];
      if (currentGroup == group)
      {
        GroupsList.RemoveAt(i);
        break;
      }
    }
  }

  // Save helper data to file
  public bool SaveData()
  {
    bool result = false;
    // The file goes under the project's Resources/Data folder with a .bytes extension.
    string path = Application.dataPath + "/" + "Resources/Data/" + storageName + ".bytes";
    try
    {
      using (FileStream file = new FileStream(path, FileMode.OpenOrCreate))
      {
        using (BinaryWriter writer = new BinaryWriter(file))
        {
          // The header precedes the payload. Any exception from opening or writing is logged and
          // reported as false.
          writer.Write(header);
          Save(writer);
          writer.Close();
          result = true;
        }
      }
    }
    catch (System.Exception ex)
    {
      Debug.LogError("Failed to save helper data at " + path + "! Exception:\n" + ex);
      result = false;
    }
    return result;
  }

  //Load data
  public bool LoadData(bool bUseStream = false)
  {
    bool result = Useful.LoadUpdatableData(storageName, "Data", this, header);
    // On failure the loading flag is cleared here; Load clears it itself when it runs to its end.
    if (result == false)
      IsHelperSystemLoading = false;
    else
      WasDataLoaded = true;
    return result;
  }

  public bool IsAdequateData()
  {
    HelperGroup[] groups = GetComponentsInChildren<HelperGroup>();
    int triggersCount = 0;
    for (int i = 0; i < groups.Length; i++)
    {
      HelperGroup group = groups[i];
      List<HelperConditionsGroup> groupsList = group.ConditionGroupsList;
      if (groupsList.Count > 0)
      {
        for (int j = 0; j < groupsList.Count; j++)
        {
          HelperConditionsGroup conditionsGroup = groupsList[j];
          if (conditionsGroup.ConditionsList.Count > 0)
            triggersCount++;
        }
      }
    }
    // Counts condition groups that hold at least one condition and requires more than a quarter of
    // the helper group count, using integer division: 10 groups need 3 or more.
    return triggersCount > groups.Length / 4;
  }

  // Save to binary file
  public void Save(BinaryWriter writer)
  {
    writer.Write(version);
    writer.Write(UpdateDelay);
    writer.Write(nextUniqueGroupID);

    HelperGroup[] groups = GetComponentsInChildren<HelperGroup>();
    // The count covers all groups. The two passes below write each group exactly once, critical
    // ones first, so Load, reading in file order, lists critical groups first in GroupsList.
    writer.Write(groups.Length);
    bool bCheckGroupNames = false;
    // Critical helper groups
    saveHelperGroups(writer, ref groups, bCheckGroupNames, true);
    // Normal helpers
    saveHelperGroups(writer, ref groups, bCheckGroupNames, false);
  }

  private void saveHelperGroups(BinaryWriter writer, ref HelperGroup[] Groups, bool bCheckGroupNames, bool bCritical)
  {
    for (int i = 0; i < Groups.Length; i++)
    {
      HelperGroup group = Groups[i];
      if (group.IsCritical != bCritical)
        continue;
      // The name precedes each group's data so Load can name the new GameObject before reading the
      // group.
      writer.Write(group.name);
      Groups[i].Save(writer);
    }
  }

  //Load data from binary file
  public void Load(BinaryReader reader)
  {
    IsHelperSystemLoading = true;
    GroupsList.Clear();
    GroupsMap.Clear();
    GroupIdsMap.Clear();

    byte fileVersion = reader.ReadByte();
    UpdateDelay = reader.ReadSingle();
    nextUniqueGroupID = reader.ReadInt32();
    int groupsCount = reader.ReadInt32();
    for (int i = 0; i < groupsCount; i++)
    {
      string groupName = reader.ReadString();
      GameObject obj = new GameObject(groupName);
      // AddComponent runs HelperGroup.Awake at once. Because IsHelperSystemLoading is already
      // true, no ID is drawn, and group.Load sets the stored one.
      HelperGroup group = obj.AddComponent<HelperGroup>();
      group.CachedTransform.parent = CachedTransform;
      group.Owner = this;
      group.Load(reader);
      GroupsList.Add(group);
      // A duplicate name or ID is logged and left out of that map, but the group still stays in
      // GroupsList and is evaluated.
      if (GroupsMap.ContainsKey(groupName))
      {
        Debug.LogError("Helper system error - duplicate rule name detected - " + groupName + "! Rule actvation condition will not work properly!");
      }
      else
        GroupsMap.Add(groupName, group);
      if (GroupIdsMap.ContainsKey(group.UniqueID))
      {
        Debug.LogError("Helper system fatal error - group with non-unique identifier has appeared!!!");
      }
      else
        GroupIdsMap.Add(group.UniqueID, group);
    }
    IsHelperSystemLoading = false;
  }
}
