using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Описание задания.
/// </summary>
public class QuestTaskDescriptor : ISerializable
{
  #region Enums.
  /// <summary>
  /// Типы подсвечиваемых UI-элементов.
  /// </summary>
  public enum UIHilightedElementTypes
  {
    NONE,                // Не указано.
    HUD_FIRE_BUTTON,     // На HUD - кнопка открытия огня.
    HUD_FIRST_BELT_SLOT, // На HUD - первый ячейка пояса.
    HUD_FIRST_CAMPFIRE_FUEL_BUTTON, // На HUD, если открыт костер - первая кнопка для добавления топлива.
    HUD_FIRST_CRAFT_SHORTCUT,       // На HUD - первая кнопка для быстрого крафта.
    HUD_FIRST_FILLED_BELT_SLOT, // На HUD - первая непустая ячейка пояса.
    HUD_INVENTORY_BUTTON,       // На HUD - кнопка открытия инвентаря.
    HUD_RECIPES_BUTTON,         // На HUD - кнопка открытия рецептов.
    HUD_TARGET_BELT_SLOT,       // На HUD - ячейка пояса с определенным предметом.
    HUD_TASKS_BUTTON,           // На HUD - кнопка открытия заданий.
    HUD_THROW_BUTTON,           // На HUD - кнопка метания оружия.
    HUD_SETTINGS_BUTTON,        // На HUD - кнопка открытия настроек.
    HUD_QUEST_SELECTOR,         // На HUD - селектор заданий.
  }
  #endregion

  #region Вложенные типы.

  /// <summary>
  /// Типы доступных игровых действий.
  /// </summary>
  public enum UnlockedActionTypes
  {
    NONE,
    ALLOW_INVENTORY_ACCESS,  // Доступ к инвентарю.
    ALLOW_THROWABLE_WEAPONS, // Метание оружия.
  }

  /// <summary>
  /// Типы UI-подсветок.
  /// </summary>
  public enum UIHilightTypes
  {
    LEFT,
    RIGHT,
    TOP,
    BOTTOM,
  }

  #endregion

  public static bool NoLimits = false;

  /// <summary>
  /// Constructor.
  /// </summary>
  public QuestTaskDescriptor()
  {
  }

  /// <summary>
  /// Признак пропущенного задания.
  /// </summary>
  public bool IsSkipped = false;
  /// <summary>
  /// Основное задание.
  /// </summary>
  public bool IsPrimaryQuest = false;

  /// <summary>
  /// is it a tutorial quest?
  /// </summary>
  public bool IsTutorialQuest = false;

  /// <summary>
  /// Последнее обучающее задание.
  /// </summary>
  public bool IsFinalTutorialQuest = false;

  /// <summary>
  /// Генерируемое по шаблону задание.
  /// </summary>
  public bool IsGeneratedQuest = false;

  /// <summary>
  /// Автоматическое переключение задания.
  /// </summary>
  public bool IsAutoSwitch = false;

  /// <summary>
  /// [виртуальное свойство]
  /// Заголовок задания.
  /// </summary>
  public string QuestTitle
  {
    get
    {
      const string closeTag = "{TitleEnd}";

      var fullText = UI.GetQuestTaskText(this.QuestTaskID);
      // Title text is everything before the first {TitleEnd} marker, wrapped in NGUI color tags.
      // With no marker, or an empty title, an empty string is returned.
      var closeTagIndex = fullText.IndexOf(closeTag);

      if (-1 != closeTagIndex)
      {
        var titleString = fullText.Substring(0, closeTagIndex);
        if (titleString.Length > 0)
        {
          var color = UIColors.Instance.QuestTitleColor;
          var titleColor = "[" + NGUIText.EncodeColor(color) + "]";

          var title = titleColor + titleString + "[-]";

          return title;
        }
      }

      return string.Empty;
    }
  }

  /// <summary>
  /// identifier.
  /// </summary>
  public int QuestTaskID = -1;

  /// <summary>
  /// Последнее задание в цепочке заданий последней игры.
  /// </summary>
  public bool IsFinalPrimaryQuest = false;

  /// <summary>
  /// can this task be abandonded?
  /// </summary>
  public bool CanAbandon = true;

  /// <summary>
  /// Завершить задание после завершения атаки?
  /// </summary>
  public bool CompleteTaskAfterSurge = false;

  /// <summary>
  /// Проверять ли наличие опасных мобов рядом с игроком?
  /// </summary>
  public bool bCheckForZombies = true;

  /// <summary>
  /// Сохранять ли данные чекпоинта для текущего задания?
  /// </summary>
  public bool SaveCheckpointData = true;

  /// <summary>
  /// Запрет индикации.
  /// </summary>
  public bool IsIndicationForbidden = false;

  /// <summary>
  /// Разрешение особой индикации задания.
  /// </summary>
  public bool AllowSpecialIndication = false;

  /// <summary>
  /// Запрещение отображения прогресса для задания.
  /// </summary>
  public bool IsProgressHidden = false;

  /// <summary>
  /// Показывать ли индикацию чекпоинта?
  /// </summary>
  public bool ShowCheckpointIndication = false;

  /// <summary>
  /// тип цели задания.
  /// </summary>
  public TaskTypes TaskType = TaskTypes.UNKNOWN;

  /// <summary>
  /// интервал времени между исполнением задания.
  /// </summary>
  public TimeSpan CooldownTime = TimeSpan.Zero;

  /// <summary>
  /// идентификатор цели задания.
  /// </summary>
  public int TargetID = -1;

  /// <summary>
  /// Количество объектов, которые необходимо найти для завершения задания.
  /// </summary>
  public int TargetObjectsCount = 0;

  /// <summary>
  /// Список игровых карт, которые поддерживаются заданием.
  /// </summary>
  public List<int> SupportedMapIDs = new List<int>(1);

  #region Активация для других
  /// <summary>
  /// Необходимый для активации задания минимальный уровень.
  /// </summary>
  public int RequiredLevel = 0;

  /// <summary>
  /// Ограничение по времени, в игровых часах.
  /// Нет ограничения, если значение не положительное.
  /// </summary>
  public float TimeLimit = 0f;

  /// <summary>
  /// Время подсветки UI-элемента.
  /// </summary>
  public float UIHilightTimeout = 0;

  /// <summary>
  /// Тип подсвечиваемого UI-элемента.
  /// </summary>
  public UIHilightedElementTypes UIHilightedElementType = UIHilightedElementTypes.NONE;

  /// <summary>
  /// Тип подсвечиваемой стороны UI-элемента.
  /// </summary>
  public UIHilightTypes UIHilightType = UIHilightTypes.LEFT;

  /// <summary>
  /// Очки, которые начисляются за выполнение этого задания.
  /// </summary>
  public int SkillPoints = 0;

  /// <summary>
  /// Игровые локации, связанные с заданием.
  /// </summary>
  public HashSet<int> LinkedLocationsSet = new HashSet<int>();

  /// <summary>
  /// Минимальный час.
  /// </summary>
  public byte MinHour = 255;

  /// <summary>
  /// Максимальный час.
  /// </summary>
  public byte MaxHour = 255;
  #endregion

  #region Активация

  /// <summary>
  /// Необходимый день.
  /// </summary>
  public int RequiredDay = 0;

  /// <summary>
  /// идентификатор зоны активации задания.
  /// -1, если нет зоны.
  /// </summary>
  public int ActivationZoneID = -1;

  /// <summary>
  /// идентификатор зоны выполнения задания.
  /// -1, если нет зоны.
  /// </summary>
  public int CompletionZoneID = -1;

  /// <summary>
  /// id диалога.
  /// </summary>
  public int DialogNPCID = -1;

  /// <summary>
  /// id NPC квестодателя (для диалога).
  /// </summary>
  public int QuestGiverID = -1;

  /// <summary>
  /// Иконка для сообщения об активации задания.
  /// </summary>
  public string MessageIconPath = string.Empty;

  /// <summary>
  /// Звук, который проигрывается при активации задания.
  /// </summary>
  public string ActivationSoundPath = string.Empty;

  /// <summary>
  /// Звук, который проигрывается при завершении задания.
  /// </summary>
  public string CompletionSoundPath = string.Empty;

  /// <summary>
  /// Список заданий, которые необходимо выполнить для активации текущего задания.
  /// </summary>
  public List<int> RequiredQuestIDsList = new List<int>(1);
  #endregion

  #region Награды
  /// <summary>
  /// Список рецептов, которые разблокируются при выполнении задания.
  /// </summary>
  public List<int> UnlockedRecipeIDsList = new List<int>(1);

  /// <summary>
  /// Список рецептов, которые будут изучены при выполнении задания.
  /// </summary>
  public List<int> LearnedRecipeIDsList = new List<int>(1);

  /// <summary>
  /// id списка награды на варианты с предметами.
  /// -1 если награда не выпадает.
  /// </summary>
  public int RewardDropListID = -1;

  /// <summary>
  /// Разблокируемый аспект игрового процесса.
  /// </summary>
  public UnlockedActionTypes UnlockedActionType = UnlockedActionTypes.NONE;

  /// <summary>
  /// Удаление предметов после выполнения задания.
  /// Ключ - ID прототипа предмета.
  /// Значение - количество предметов, которые необходимо удалить.
  /// </summary>
  public Dictionary<int, int> ItemsRemovedOnCompletionMap = new Dictionary<int, int>();
  #endregion

  #region ISerializable

  /// <summary>
  /// Сохранение в поток.
  /// </summary>
  public void Save(BinaryWriter writer)
  {
    // The field order must match Load exactly, because the stream carries no field names. Enums
    // are written as byte or int widths that Load reads back the same way.
    writer.Write(SupportedMapIDs.Count);
    for (int i = 0; i < SupportedMapIDs.Count; ++i)
      writer.Write(SupportedMapIDs[i]);

    writer.Write(QuestTaskID);
    writer.Write(IsTutorialQuest);
    writer.Write(IsFinalTutorialQuest);
    writer.Write(IsGeneratedQuest);
    writer.Write(CanAbandon);
    writer.Write(IsIndicationForbidden);
    writer.Write(AllowSpecialIndication);
    writer.Write(IsProgressHidden);
    writer.Write(IsSkipped);
    writer.Write(IsPrimaryQuest);
    writer.Write(ShowCheckpointIndication);
    writer.Write(IsFinalPrimaryQuest);
    writer.Write(CompleteTaskAfterSurge);
    writer.Write(bCheckForZombies);
    writer.Write(IsAutoSwitch);
    writer.Write((int)TaskType);
    writer.Write(TargetID);
    writer.Write(TargetObjectsCount);
    writer.Write((byte)UnlockedActionType);
    writer.Write((byte)UIHilightedElementType);
    writer.Write((byte)UIHilightType);
    writer.Write(UIHilightTimeout);
    writer.Write(TimeLimit);
    writer.Write(CooldownTime.Ticks);
    writer.Write(SkillPoints);
    writer.Write(RewardDropListID);
    writer.Write(RequiredLevel);
    writer.Write(RequiredDay);
    writer.Write(ActivationZoneID);
    writer.Write(CompletionZoneID);
    writer.Write(DialogNPCID);
    writer.Write(QuestGiverID);
    writer.Write(MinHour);
    writer.Write(MaxHour);
    writer.Write(MessageIconPath);
    writer.Write(ActivationSoundPath);
    writer.Write(CompletionSoundPath);

    writer.Write(RequiredQuestIDsList.Count);
    for (int i = 0; i < RequiredQuestIDsList.Count; ++i)
      writer.Write(RequiredQuestIDsList[i]);

    writer.Write(UnlockedRecipeIDsList.Count);
    for (int i = 0; i < UnlockedRecipeIDsList.Count; ++i)
      writer.Write(UnlockedRecipeIDsList[i]);

    writer.Write(LearnedRecipeIDsList.Count);
    for (int i = 0; i < LearnedRecipeIDsList.Count; ++i)
      writer.Write(LearnedRecipeIDsList[i]);

    writer.Write(LinkedLocationsSet.Count);
    foreach(var one in LinkedLocationsSet)
      writer.Write(one);

    writer.Write(ItemsRemovedOnCompletionMap.Count);
    foreach(var pair in ItemsRemovedOnCompletionMap)
    {
      writer.Write(pair.Key);
      writer.Write(pair.Value);
    }

    writer.Write(SaveCheckpointData);
  }

  /// <summary>
  /// Загрузка из потока.
  /// </summary>
  public void Load(BinaryReader reader)
  {
    SupportedMapIDs.Clear();
    int supportedMapsCount = reader.ReadInt32();
    for (int i = 0; i < supportedMapsCount; ++i)
    {
      var mapID = reader.ReadInt32();
      SupportedMapIDs.Add(mapID);
    }

    QuestTaskID = reader.ReadInt32();
    IsTutorialQuest = reader.ReadBoolean();
    IsFinalTutorialQuest = reader.ReadBoolean();
    IsGeneratedQuest = reader.ReadBoolean();
    CanAbandon = reader.ReadBoolean();
    IsIndicationForbidden = reader.ReadBoolean();
    AllowSpecialIndication = reader.ReadBoolean();
    IsProgressHidden = reader.ReadBoolean();
    IsSkipped = reader.ReadBoolean();
    IsPrimaryQuest = reader.ReadBoolean();
    ShowCheckpointIndication = reader.ReadBoolean();
    IsFinalPrimaryQuest = reader.ReadBoolean();
    CompleteTaskAfterSurge = reader.ReadBoolean();
    bCheckForZombies = reader.ReadBoolean();
    IsAutoSwitch = reader.ReadBoolean();
    TaskType = (TaskTypes)reader.ReadInt32();
    TargetID = reader.ReadInt32();
    TargetObjectsCount = reader.ReadInt32();
    UnlockedActionType = (UnlockedActionTypes)reader.ReadByte();
    UIHilightedElementType = (UIHilightedElementTypes)reader.ReadByte();
    UIHilightType = (UIHilightTypes)reader.ReadByte();
    UIHilightTimeout = reader.ReadSingle();
    TimeLimit = reader.ReadSingle();
    CooldownTime = new TimeSpan(reader.ReadInt64());
    SkillPoints = reader.ReadInt32();
    RewardDropListID = reader.ReadInt32();
    RequiredLevel = reader.ReadInt32();
    RequiredDay = reader.ReadInt32();
    ActivationZoneID = reader.ReadInt32();
    CompletionZoneID = reader.ReadInt32();
    DialogNPCID = reader.ReadInt32();
    QuestGiverID = reader.ReadInt32();
    MinHour = reader.ReadByte();
    MaxHour = reader.ReadByte();
    MessageIconPath = reader.ReadString();
    ActivationSoundPath = reader.ReadString();
    CompletionSoundPath = reader.ReadString();

    RequiredQuestIDsList.Clear();
    var requiredQuestsCount = reader.ReadInt32();
    for (int i = 0; i < requiredQuestsCount; ++i)
    {
      var requiredQuestID = reader.ReadInt32();
      RequiredQuestIDsList.Add(requiredQuestID);
    }

    UnlockedRecipeIDsList.Clear();
    var unlockedRecipesCount = reader.ReadInt32();
    for (int i = 0; i < unlockedRecipesCount; ++i)
    {
      var recipeID = reader.ReadInt32();
      UnlockedRecipeIDsList.Add(recipeID);
    }

    LearnedRecipeIDsList.Clear();
    var learnedRecipesCount = reader.ReadInt32();
    for (int i = 0; i < learnedRecipesCount; ++i)
    {
      var recipeID = reader.ReadInt32();
      LearnedRecipeIDsList.Add(recipeID);
    }

    LinkedLocationsSet.Clear();
    int linkedLocationsCount = reader.ReadInt32();
    for (int i = 0; i < linkedLocationsCount; ++i)
    {
      var locationID = reader.ReadInt32();
      LinkedLocationsSet.Add(locationID);
    }

    ItemsRemovedOnCompletionMap.Clear();
    var removedItemsCount = reader.ReadInt32();
    for(int i = 0; i < removedItemsCount; ++i)
    {
      var id = reader.ReadInt32();
      var count = reader.ReadInt32();
      ItemsRemovedOnCompletionMap.Add(id, count);
    }

    SaveCheckpointData = reader.ReadBoolean();
  }

  #endregion

  /// <summary>
  /// are all conditions for task activation met?
  /// </summary>
  /// <returns><c>true</c>, if conditions were met, <c>false</c> otherwise.</returns>
  public bool AreConditionsMet(Player player, int questGiver = -1, bool bCheckMobs = true)
  {
    var mode = GlobalPlayerData.S.CurrentGameMode;
    // The quest giver must match exactly; -1 matches only quests without a giver. Skipped quests
    // stay available only in GameAdvanced mode. These checks run before NoLimits, so NoLimits
    // cannot override them.
    if (QuestGiverID != questGiver || (IsSkipped && mode != CommonNetwork.GameModes.GameAdvanced))
      return false;

    if (NoLimits)
      return true;

    var playerData = player.PlayerData;
    // A quest with an empty LinkedLocationsSet never activates, because the loaded location must
    // be in the set.
    if (playerData.Level < RequiredLevel || playerData.Day < RequiredDay || playerData.IsQuestTaskCompleted(QuestTaskID) || !LinkedLocationsSet.Contains(player.LoadedLocationID))
      return false;

    if (ActivationZoneID >= 0 && !QuestZoneTrigger.HasPlayerEnteredZone(ActivationZoneID))
      return false;

    // Every linked location's level requirement must be met, not only the one currently loaded.
    foreach (var locationID in LinkedLocationsSet)
    {
      var locationData = LocationsManager.S[locationID];
      if (player.PlayerData.Level < locationData.RequiredLevel)
        return false;
    }

    // Prerequisite quests are ignored in multiplayer mode.
    if (RequiredQuestIDsList.Count > 0 && mode != CommonNetwork.GameModes.GameMultiplayer)
    {
      for (int i = 0; i < RequiredQuestIDsList.Count; ++i)
        if (!playerData.IsQuestTaskCompleted(RequiredQuestIDsList[i]))
          return false;
    }

    // Workaround: If a quest with dialog stopps exactly where bots are present, then the quest is broken.
    if (bCheckForZombies && questGiver != -1 && BetterAI.IsDangerousMobNearPlayer(GameSettings.S.SqrMaxDangerousMobCheckDistance))
      return false;

    return true;
  }

  #region Генерация
  /// <summary>
  /// Сгенерировать экземпляр задания.
  /// </summary>
  public QuestTaskData GenerateTask(Player player, bool bGenerateRewards = true)
  {
    var task = new QuestTaskData(player);

    task.ID = QuestTaskID;
    task.Type = TaskType;
    task.IsTutorialQuest = IsTutorialQuest;
    task.IsGeneratedQuest = IsGeneratedQuest;
    task.CanAbandon = CanAbandon;
    task.IsIndicationForbidden = IsIndicationForbidden;
    task.IsProgressHidden = IsProgressHidden;
    task.IsPrimaryQuest = IsPrimaryQuest;
    task.CompleteTaskAfterSurge = CompleteTaskAfterSurge;
    task.CheckForZombies = bCheckForZombies;
    task.TargetID = TargetID;
    task.TargetObjectsCount = TargetObjectsCount;
    task.CompletionZoneID = CompletionZoneID;
    task.MinHour = MinHour;
    task.MaxHour = MaxHour;

    for (int i = 0; i < UnlockedRecipeIDsList.Count; ++i)
      task.UnlockedRecipeIDsList.Add(UnlockedRecipeIDsList[i]);

    foreach(var locationID in LinkedLocationsSet)
      task.LinkedLocations.Add(locationID);

    task.ExperienceReward = 0;
    task.MonetaryReward = 0;
    task.SkillPointsReward = SkillPoints;
    int rewardDropListID = RewardDropListID;

    if (IsGeneratedQuest)
    {
      var template = QuestTemplatesManager.S.GetQuestTemplate(QuestTaskID);
      if (template != null)
      {
        var variant = template.GetRandomVariant();
        if (variant != null)
        {
          task.TargetID = variant.EntityID;
          var tempAmountMin = variant.AmountRange[0];
          var tempAmountMax = variant.AmountRange[1];
          // The int overload of Random.Range excludes the upper bound, hence +1 so the maximum can
          // be rolled.
          task.TargetObjectsCount = tempAmountMin == tempAmountMax ? tempAmountMin : UnityEngine.Random.Range(tempAmountMin, tempAmountMax + 1);

          // A variant time limit of -1 means no limit; any other value is converted from game
          // hours to real seconds.
          task.Duration = variant.TimeLimit == -1f ? -1f : DayController.GHoursToRSeconds(variant.TimeLimit);
          task.UseSpecialSpawn = template.UseSpecialSpawn;

          if (variant.ScaleReward)
          {
            // The reward scales by rolled count over the minimum. Example: range 5..10, roll 8, 20
            // points gives 8/5 = 1.6, so 32 points. A minimum of 0 divides by zero, giving
            // infinity or NaN, which goes into the rounding.
            var multiplityDivisor = (float)task.TargetObjectsCount / tempAmountMin;
            task.SkillPointsReward = Mathf.RoundToInt(variant.RewardSkillPoints * multiplityDivisor);
          }
          else
            task.SkillPointsReward = variant.RewardSkillPoints;

          // Calculate number of text extensions.
          int maxExtensionIndex = -1;
          // Extension texts are probed by index until the first empty one. With texts at 0..2,
          // index 3 is empty, so maxExtensionIndex is 2 and one of 0..2 is picked. If none are
          // empty within 128, the index stays -1 and no extension is chosen.
          for (int i = 0; i < 128; ++i)
          {
            var extensionText = UI.GetQuestTaskText(QuestTaskID, i, string.Empty);
            if (0 == extensionText.Length)
            {
              maxExtensionIndex = i - 1;
              break;
            }
          }

          if (maxExtensionIndex >= 0)
            task.LocalizationExtensionIndex = UnityEngine.Random.Range(0, maxExtensionIndex + 1);

          // For generated quests, the descriptor's own drop list is replaced by the variant's
          // threshold map, so with no matching key there is no reward chest.
          rewardDropListID = -1;

          foreach (var pair in variant.RewardDropListIDsMap)
          {
            // Ключи (необходимое количество убийств) используются как пороговые значения.
            if (task.TargetObjectsCount >= pair.Key)
              rewardDropListID = pair.Value;
          }
        }
        else
          Debug.LogError("FATAL generated quest logic failure - failed to get template variant for generated quest " + QuestTaskIdentifiers.S.GetValue(QuestTaskID));
      }
      else
        Debug.LogError("FATAL generated quest logic failure - failed to get template for generated quest " + QuestTaskIdentifiers.S.GetValue(QuestTaskID));
    }
    else
      task.CompletionTime = TimeLimit > 0 ? Time.time + DayController.GHoursToRSeconds(TimeLimit) : 0f;

    // Drop list ID 0 is treated like -1 here, so only positive IDs produce a chest. The chest
    // arrives through a callback and may be set after this method returns.
    if (bGenerateRewards && rewardDropListID > 0)
    {
      var downloadDropList = new Action<ItemsStorage>((ItemsStorage chest) =>
      {
        task.RewardsChest = chest;
      });

      GameClient.player.GenerateChest(rewardDropListID, downloadDropList);
    }

    return task;
  }
  #endregion
}
public class QuestTasksSettings : ISerializable
{
  /// <summary> Список дескрипторов заданий. </summary>
  private List<QuestTaskDescriptor> QuestDescriptorsList = new List<QuestTaskDescriptor>(100);

  /// <summary> Таблица поиска дескрипторов по идентификаторам. </summary>
  Dictionary<int, QuestTaskDescriptor> questDescriptorsMap = new Dictionary<int, QuestTaskDescriptor>();
  /// <summary> Таблица поиска дескрипторов по идентификаторам игровых карт. </summary>
  Dictionary<int, List<QuestTaskDescriptor>> mapIDDescriptorsMap = new Dictionary<int, List<QuestTaskDescriptor>>();

  // Хэш активационных зон всех заданий.
  private HashSet<int> QuestActivationZones = new HashSet<int>();

  private static QuestTasksSettings instance = null;

  /// <summary>
  /// Singleton.
  /// </summary>
  public static QuestTasksSettings S
  {
    get
    {
      if (instance == null)
        createInstance();
      return instance;
    }
  }

  /// <summary>
  /// Пересоздать синглтон.
  /// Будет перезагружена вся информация.
  /// </summary>
  public static void Reload()
  {
    if (IsInitialized)
    {
      instance.Clear();
      instance.LoadData();
    }
    else
      createInstance();
  }

  /// <summary>
  /// Выяснить, инициализирован ли синглтон.
  /// </summary>
  public static bool IsInitialized
  {
    get
    {
      return null != instance;
    }
  }

  /// <summary>
  /// Выяснить, является ли эта зона активационной для какого-то из заданий.
  /// </summary>
  /// <param name="zoneID">Идентификатор зоны.</param>
  public bool IsQuestActivationZone(int zoneID)
  {
    return this.QuestActivationZones.Contains(zoneID);
  }

  // Кэшированные счетчики обучающих заданий для разных типов игры.
  private Dictionary<CommonNetwork.GameModes, int> tutorialQuestsCountMap = new Dictionary<CommonNetwork.GameModes, int>();
  public int GetTutorialQuestsCount(CommonNetwork.GameModes mode)
  {
    int tutorialQuestsCount = 0;

    if (!tutorialQuestsCountMap.TryGetValue(mode, out tutorialQuestsCount))
    {
      for (int i = 0; i < QuestDescriptorsList.Count; ++i)
      {
        var descriptor = QuestDescriptorsList[i];
        if (descriptor.IsTutorialQuest)
        {
          for (int j = 0; j < descriptor.SupportedMapIDs.Count; ++j)
          {
            var map = MapsDescriptions.S.GetMapByID(descriptor.SupportedMapIDs[j]);
            if (map != null && map.Mode == mode)
            {
              ++tutorialQuestsCount;
              break;
            }
          }
        }
      }

      // Counts are cached per mode until Clear, so they do not follow changes to MapsDescriptions
      // made after the first call.
      tutorialQuestsCountMap.Add(mode, tutorialQuestsCount);
    }

    return tutorialQuestsCount;
  }

  /// <summary>
  /// Returns the first tutorial quest for this mode that lists currentQuestID as a prerequisite, in
  /// load order, or null if none does.
  /// </summary>
  public QuestTaskDescriptor GetNextTutorialQuestDescriptor(CommonNetwork.GameModes mode, int currentQuestID)
  {
    for (int i = 0; i < QuestDescriptorsList.Count; ++i)
    {
      var descriptor = QuestDescriptorsList[i];
      if (descriptor.IsTutorialQuest)
      {
        for (int j = 0; j < descriptor.SupportedMapIDs.Count; ++j)
        {
          var map = MapsDescriptions.S.GetMapByID(descriptor.SupportedMapIDs[j]);
          if (map != null && map.Mode == mode)
          {
            for (int k = 0; k < descriptor.RequiredQuestIDsList.Count; ++k)
              if (descriptor.RequiredQuestIDsList[k] == currentQuestID)
                return descriptor;

            // Only the first map matching the mode is examined for each descriptor.
            break;
          }
        }
      }
    }

    return null;
  }

  /// <summary>
  /// Создать синглтон.
  /// </summary>
  private static void createInstance()
  {
    instance = new QuestTasksSettings();
    instance.LoadData();
  }

  /// <summary>
  /// Очистка данных.
  /// </summary>
  public void Clear()
  {
    this.QuestDescriptorsList.Clear();
    this.questDescriptorsMap.Clear();
    this.mapIDDescriptorsMap.Clear();
    this.QuestActivationZones.Clear();
    tutorialQuestsCountMap.Clear();
  }

  /// <summary>
  /// Получить список дескрипторов всех заданий.
  /// </summary>
  public List<QuestTaskDescriptor> GetDescriptorsForAllMaps()
  {
    return this.QuestDescriptorsList;
  }

  /// <summary>
  /// Получить перечень дескрипторов заданий для поддерживаемой карты.
  /// </summary>
  /// <param name="mapID">Идентификатор поддерживаемой карты.</param>
  public List<QuestTaskDescriptor> GetDescriptors(int mapID)
  {
    List<QuestTaskDescriptor> result;
    if (this.mapIDDescriptorsMap.TryGetValue(mapID, out result))
      return result;
    else
      return null;
  }
  /// <summary>
  /// Получить дескриптор игрового задания.
  /// </summary>
  /// <param name="id">Идентификатор задания.</param>
  public QuestTaskDescriptor GetQuestDescriptor(int id)
  {
    QuestTaskDescriptor result;
    if(this.questDescriptorsMap.TryGetValue(id, out result))
      return result;
    return null;
  }

  #region Работа с игровым окружением.
  /// <summary>
  /// Загрузка данных по игровым заданиям.
  /// </summary>
  bool LoadData()
  {
    // загружаем данные:
    return Useful.LoadUpdatableData("QuestTasks", "Data", this, 0.0);
  }
  #endregion

  #region ISerializable
  /// <summary>
  /// Сохранение данных.
  /// </summary>
  public void Save(BinaryWriter writer)
  {
    writer.Write(QuestDescriptorsList.Count);
    for (int i = 0; i < this.QuestDescriptorsList.Count; ++i)
    {
      var descriptor = this.QuestDescriptorsList[i];
      descriptor.Save(writer);
    }
  }
  /// <summary>
  /// Загрузка данных.
  /// </summary>
  public void Load(BinaryReader reader)
  {
    var descriptorsCount = reader.ReadInt32();
    for (int i = 0; i < descriptorsCount; ++i)
    {
      var descriptor = new QuestTaskDescriptor();
      descriptor.Load(reader);
      this.QuestDescriptorsList.Add(descriptor);

      // Dictionary.Add throws on a duplicate QuestTaskID, which stops loading partway. The list is
      // not cleared here, so Reload clears first.
      this.questDescriptorsMap.Add(descriptor.QuestTaskID, descriptor);

      for (int k = 0; k < descriptor.SupportedMapIDs.Count; ++k)
      {
        var mapID = descriptor.SupportedMapIDs[k];
        List<QuestTaskDescriptor> mapDescriptorsList;
        if (!this.mapIDDescriptorsMap.TryGetValue(mapID, out mapDescriptorsList))
        { // Создаем список дескрипторов для карты.
          mapDescriptorsList = new List<QuestTaskDescriptor>();
          this.mapIDDescriptorsMap.Add(mapID, mapDescriptorsList);
        }
        // Помещаем дискриптор задания в список.
        mapDescriptorsList.Add(descriptor);
      }

      // Добавляем зону активации.
      if(descriptor.ActivationZoneID >= 0)
        this.QuestActivationZones.Add(descriptor.ActivationZoneID);
    }
  }
  #endregion
}
/// <summary>
/// Класс для хранения шаблона для создания квеста.
/// </summary>
public class QuestTemplate : ISerializable
{
  public int totalWeight;

  public bool UseSpecialSpawn = false;

  public TaskTypes TaskType = TaskTypes.UNKNOWN;

  public List<QuestTemplateVariant> VariantsList = new List<QuestTemplateVariant>();

  public void PrepareData()
  {
    totalWeight = 0;

    for (int i = 0; i < VariantsList.Count; ++i)
      totalWeight += VariantsList[i].Weight;

    // Sorting is ascending by weight, so the lightest variant comes first and is the fallback
    // below.
    VariantsList.Sort(WeightComparator);
  }

  public QuestTemplateVariant GetRandomVariant()
  {
    if (VariantsList.Count == 0)
      return null;

    // With all weights zero, the pick is uniform over the variants.
    if (totalWeight == 0)
    {
      int rnd = UnityEngine.Random.Range(0, (int)VariantsList.Count);
      return VariantsList[rnd];
    }

    // Weighted pick over cumulative ranges. Example: weights 1 and 3 give ranges [0,0.25] and
    // [0.25,1]; a draw of 0.25 selects the first.
    float rand = UnityEngine.Random.Range(0.0f, 1.0f);
    float sumWeight = 0.0f;
    for (int i = 0; i < VariantsList.Count; ++i)
    {
      var variant = VariantsList[i];
      float probability = sumWeight + (float)variant.Weight / (float)totalWeight;

      if (rand >= sumWeight && rand <= probability)
        return variant;

      sumWeight = probability;
    }

    // Reached only through float rounding at the top of the range.
    return VariantsList[0];
  }

  public static int WeightComparator(QuestTemplateVariant a, QuestTemplateVariant b)
  {
    if (!System.Object.ReferenceEquals(a, b))
    {
      if (a.Weight < b.Weight)
        return -1;
      if (a.Weight > b.Weight)
        return 1;
    }

    return 0;
  }

  public virtual void Save(BinaryWriter writer)
  {
    // totalWeight is stored rather than recomputed; Load restores it without sorting or calling
    // PrepareData.
    writer.Write(totalWeight);
    writer.Write((byte)TaskType);
    writer.Write(UseSpecialSpawn);
    writer.Write(VariantsList.Count);

    for (int i = 0; i < VariantsList.Count; ++i)
      VariantsList[i].Save(writer);
  }

  public virtual void Load(BinaryReader reader)
  {
    totalWeight = reader.ReadInt32();
    TaskType = (TaskTypes)reader.ReadByte();
    UseSpecialSpawn = reader.ReadBoolean();

    VariantsList.Clear();
    int variantsCount = reader.ReadInt32();

    for (int i = 0; i < variantsCount; ++i)
    {
      var variant = new QuestTemplateVariant();
      variant.Load(reader);
      VariantsList.Add(variant);
    }
  }
}
/// <summary>
/// Описывает вариацию шаблонного квеста.
/// </summary>
public class QuestTemplateVariant : ISerializable
{
  /// <summary>
  /// Время, за которое необходимо выполнить задание.
  /// </summary>
  public float TimeLimit = 0f;

  /// <summary>
  /// Идентификатор сущности, убийства которых необходимо выполнить.
  /// </summary>
  public int EntityID = -1;

  /// <summary>
  /// Словарь, с указанием какого дроплиста необходимо использовать при превышении ключа словаря (нужного количество убийств на квест).
  /// </summary>
  public Dictionary<int, int> RewardDropListIDsMap = new Dictionary<int, int>();

  /// <summary>
  /// Максимальное и минимальное количество сущностей, убийства которых необходимо выполнить.
  /// </summary>
  public int[] AmountRange = new int[2];

  /// <summary>
  /// Количество очков для прокачки, за которые засчитается квест.
  /// </summary>
  public int RewardSkillPoints = -1;

  /// <summary>
  /// Вес данного задания (частота встречи на фоне других шаблонов однотипных квестов).
  /// </summary>
  public int Weight = 0;

  /// <summary>
  /// Присутствует ли масштабирование наград с увеличением числа требуемых убийств.
  /// </summary>
  public bool ScaleReward = true;

  public void Save(BinaryWriter writer)
  {
    writer.Write(EntityID);
    writer.Write(AmountRange[0]);
    writer.Write(AmountRange[1]);
    writer.Write(TimeLimit);
    writer.Write(RewardSkillPoints);
    writer.Write(Weight);
    writer.Write(ScaleReward);

    writer.Write(RewardDropListIDsMap.Count);
    foreach(var pair in RewardDropListIDsMap)
    {
      writer.Write(pair.Key);
      writer.Write(pair.Value);
    }
  }

  public void Load(BinaryReader reader)
  {
    EntityID = reader.ReadInt32();
    AmountRange[0] = reader.ReadInt32();
    AmountRange[1] = reader.ReadInt32();
    TimeLimit = reader.ReadSingle();
    RewardSkillPoints = reader.ReadInt32();
    // Stream layout must match Save: entity, min, max, time, points, weight, scale flag, then
    // key/value pairs.
    Weight = reader.ReadInt32(); 
    ScaleReward = reader.ReadBoolean();

    RewardDropListIDsMap.Clear();
    var dropsCount = reader.ReadInt32();
    for(int i = 0; i < dropsCount; ++i)
    {
      var ammount = reader.ReadInt32();
      var listID = reader.ReadInt32();

      RewardDropListIDsMap.Add(ammount, listID);
    }
  }
}
/// <summary>
/// Храосит темлпейты квестов для возможности на лету генерировать квесты с целью спавна "локальных" мобов.
/// </summary>
public class QuestTemplatesManager : ISerializable
{
  public Dictionary<int, QuestTemplate> QuestTemplatesMap = new Dictionary<int, QuestTemplate>();

  private static QuestTemplatesManager instance = null;

  /// <summary>
  /// Singleton.
  /// </summary>
  public static QuestTemplatesManager S
  {
    get
    {
      if (instance == null)
        createInstance();

      return instance;
    }
  }

  /// <summary>
  /// Пересоздать синглтон.
  /// Будет перезагружена вся информация.
  /// </summary>
  public static void Reload()
  {
    // Reload does not clear the map first; Load clears it itself.
    if (instance != null)
      instance.LoadData();
    else
      createInstance();
  }

  /// <summary>
  /// Создать синглтон.
  /// </summary>
  private static void createInstance()
  {
    instance = new QuestTemplatesManager();
    instance.LoadData();
  }

  public QuestTemplate GetQuestTemplate(int id)
  {
    QuestTemplate result;
    if (QuestTemplatesMap.TryGetValue(id, out result))
      return result;
    return null;
  }

  // Загрузка данных
  bool LoadData()
  {
    return Useful.LoadUpdatableData("QuestTemplates", "Data", this, 0.0);
  }

  // Реализация интерфейса ISerializable 
  public void Save(BinaryWriter writer)
  {
    writer.Write(QuestTemplatesMap.Count);

    foreach(var pair in QuestTemplatesMap)
    {
      writer.Write((int)pair.Key);
      pair.Value.Save(writer);
    }
  }

  public void Load(BinaryReader reader)
  {
    QuestTemplatesMap.Clear();
    var templatesCount = reader.ReadInt32();
    for (int i = 0; i < templatesCount; ++i)
    {
      var id = reader.ReadInt32();
      var template = new QuestTemplate();
      template.Load(reader);

      QuestTemplatesMap.Add(id, template);
    }
  }
}
public class PlayerActivityTracker : ISerializable
{
  private byte version = 0;

  private int consecutiveGamingDaysCount = 0;

  private int currentGameSessionsCount = 0;

  private DateTime nextConsecutiveGamingDayTime = DateTime.MinValue;

  private HashSet<int> processedPivotalDaysSet = new HashSet<int>();

  private static bool bInitialized = false;
  private static bool bCanProcessGameSessions = false;
  private static DateTime nextGameSessionTime = DateTime.MinValue;

  public static void AllowGameSessionsProcessing(GameSettings gameSettings)
  {
    // Only takes effect after OnGameStart has set bInitialized; before that, the call does nothing
    // and sessions stay blocked.
    if (bInitialized)
    {
      bCanProcessGameSessions = true;
      // A session counts only after GameSessionDurationInMinutes of time measured by
      // Useful.GetCurrentTime from this call.
      nextGameSessionTime = Useful.GetCurrentTime().AddMinutes(gameSettings.GameSessionDurationInMinutes);
    }
  }

  public static void BlockGameSessionsProcessing()
  {
    bCanProcessGameSessions = false;
    nextGameSessionTime = DateTime.MinValue;
  }

  public static void DebugSkipGameSessionTime(double minutes)
  {
    if(bCanProcessGameSessions)
      nextGameSessionTime = nextGameSessionTime.AddMinutes(-minutes);
  }

  public void DebugSkipConsecutiveGamingDayTime(double hours)
  {
    nextConsecutiveGamingDayTime = nextConsecutiveGamingDayTime.AddHours(-hours);
  }

  public void Save(BinaryWriter writer)
  {
    // The field order here must match Load exactly: version byte, two ints, ticks, then the count
    // and the days.
    writer.Write(version);
    writer.Write(consecutiveGamingDaysCount);
    writer.Write(currentGameSessionsCount);
    writer.Write(nextConsecutiveGamingDayTime.Ticks);

    writer.Write(processedPivotalDaysSet.Count);
    foreach (var day in processedPivotalDaysSet)
      writer.Write(day);
  }

  public void Load(BinaryReader reader)
  {
    // This local shadows the field, so the field keeps its default and the read value is only used
    // to keep the stream position in step.
    byte version = reader.ReadByte();
    consecutiveGamingDaysCount = reader.ReadInt32();
    currentGameSessionsCount = reader.ReadInt32();

    var ticks = reader.ReadInt64();
    nextConsecutiveGamingDayTime = new DateTime(ticks);

    processedPivotalDaysSet.Clear();
    int processedValuesCount = reader.ReadInt32();
    for (int i = 0; i < processedValuesCount; ++i)
    {
      var value = reader.ReadInt32();
      processedPivotalDaysSet.Add(value);
    }
  }

  public void OnGameStart(GameSettings gameSettings)
  {
    bInitialized = true;

    // A zero counter means no saved state, so a fresh streak starts at day 1 with its first
    // boundary 24 hours away. Loaded state is kept as it is.
    if (0 == consecutiveGamingDaysCount)
    {
      var now = Useful.GetCurrentTime();
      consecutiveGamingDaysCount = 1;
      nextConsecutiveGamingDayTime = now.AddHours(24f);
      currentGameSessionsCount = 0;
    }

    AllowGameSessionsProcessing(gameSettings);
  }

  public void Tick(GameSettings gameSettings)
  {
    // Nothing runs before OnGameStart has set the counter to at least 1, or before server time has
    // been synced once, so that local clock values never move the streak.
    if (0 == consecutiveGamingDaysCount || !Useful.WasServerTimeEverSyncked())
      return;

    var now = Useful.GetCurrentTime();

    bool bTriggered = false;

    if (now >= nextConsecutiveGamingDayTime)
    {
      // The day boundary is checked before sessions, so a session that completes in the same tick
      // as a day change is dropped: blocking processing below clears bCanProcessGameSessions and
      // nextGameSessionTime before the session check runs.
      if((now - nextConsecutiveGamingDayTime).TotalHours > 24)// Player missed more than a day.
        consecutiveGamingDaysCount = 1;// Restart.
      else if (currentGameSessionsCount < gameSettings.GameSessionsLimitPerDay)// Player has not played enough.
        consecutiveGamingDaysCount = 1;// Restart.
      else
        ++consecutiveGamingDaysCount;// Increment.

      // The next boundary is measured from the moment of detection, not from the old boundary, so
      // a late tick shifts every later day. A gap just over 24 hours past the boundary (48 hours
      // from the last reset) counts as a missed day.
      nextConsecutiveGamingDayTime = now.AddHours(24);
      currentGameSessionsCount = 0;
      // After a day rollover or a counted session, processing stays blocked until
      // AllowGameSessionsProcessing runs again, so at most one session is counted per allowance.
      BlockGameSessionsProcessing();

      bTriggered = true;
    }
    
    if (bCanProcessGameSessions && now >= nextGameSessionTime)
    {
      ++currentGameSessionsCount;
      BlockGameSessionsProcessing();

      bTriggered = true;
    }

    if (bTriggered)
      onDataChanged(gameSettings);
  }

  private void onDataChanged(GameSettings gameSettings)
  {
    bool bSave = false;

    for (int i = 0; i < gameSettings.PlayerActivityTrackingPivotalDaysList.Count; ++i)
    {
      int days = gameSettings.PlayerActivityTrackingPivotalDaysList[i];
      // A pivotal day counts once the streak has passed it, or on that exact day once the daily
      // session quota is met; processedPivotalDaysSet keeps each marker reported only once, even
      // after the streak restarts. Example with days 3 and a limit of 2: on day 3 the marker fires
      // after the second session.
      if(consecutiveGamingDaysCount > days || (consecutiveGamingDaysCount == days && currentGameSessionsCount >= gameSettings.GameSessionsLimitPerDay))
      {
        if (!processedPivotalDaysSet.Contains(days))
        {
          // The event number is the position in the pivotal list plus one, not the day count, so
          // reordering the list renames the events.
          var eventName = "Activity Marker " + (i + 1);

          AppsFlyer.TrackEvent(eventName, string.Empty);
          AppMetrica.Instance.ReportEvent(eventName);

          processedPivotalDaysSet.Add(days);

          bSave = true;
        }
      }
    }

    // Saving happens only when a new marker was reported, so the set of reported days is persisted
    // right after reporting.
    if (bSave)
      GlobalPlayerData.S.SaveData();
  }
}
