using System;
using System.Collections.Generic;
using System.IO;
using Soomla.Store;

/// <summary>
/// Реализует данные, относящиеся к глобальному игроку (аккаунт).
/// </summary>
public class GlobalPlayerData : ISerializable
{
    // Save file name.
    private const string ProfileFileName = "global.bin";
    // Save format version.
    private byte version = 30;

    // Members.
    public Locale.Languages GameLanguage;
    public CommonNetwork.GameModes CurrentGameMode;
    public Dictionary<CommonNetwork.GameModes, GlobalModeData> ModesData;
    public int SkillPoints { get; private set; }
    public int GoldTokens { get; private set; }     
    public int Crystals { get; private set; }

    public int CurrentMapID;
    public Dictionary<int, List<int>> MapToCharacterIDs;
    public int AdventurePoints;
    // teh deads
    public int DeathsCount;
    public int ServerUserId = -1;
    // Bought currency counters.
    public long TotalCrystalsSpent = 0;
    public long TotalGoldTokensSpent = 0;    
    public long TotalSkillPointsSpent = 0;    
    public int RealMoneyPurchasesCount;
    // Story mode specific.
    public int Story1ModeCheckpointActiveTaskID = -1;
    public int Story1ModeCurrentDeathsCount;     
    public int Story2ModeCheckpointActiveTaskID = -1;
    public int Story2ModeCurrentDeathsCount;
    public int TutorialModeCheckpointActiveTaskID = -1;
    public int TutorialModeCurrentDeathsCount;
    public int MaxSurvivedDaysInStory1Mode;
    public int MaxSurvivedDaysInSurvival1Mode;
    public int MaxSurvivedDaysInStory2Mode;
    public int MaxSurvivedDaysInSurvival2Mode;
    public int MaxSurvivedDaysInTutorialMode;
    public CommonNetwork.ClientValidationStatus ValidationStatus;    

    public bool HasPlayerRatedGame;
    public int NextRateDay;

    public bool PlayerSkippedTutorial;
    public bool WasTutorialModeCompleted;
    public bool IsCurrentTutorialModeCompleted;

    public bool IsPrivacyPolicyConfirmed;
    public bool AreTermsOfUseConfirmed;
    public bool IsAgeConfirmed;

    // IAP containers with rewarded currency which purchases was
    // processed server-side but not updated locally.
    public Dictionary<int, int> SynchedIAPContainersMap =
        new Dictionary<int, int>();

    // Cooldown endings for daily rewards containers.
    Dictionary<int, DateTime> IAPContainerCooldownsMap =
        new Dictionary<int, DateTime>();
    
    // Lookup tables
    public HashSet<CommonNetwork.GameModes> AvailableGameModes =
        new HashSet<CommonNetwork.GameModes>()
    {
        CommonNetwork.GameModes.TUTORIAL,
        CommonNetwork.GameModes.STORY,
        CommonNetwork.GameModes.STORY2
    };
    public HashSet<int> CompletedAdventureIDs = new HashSet<int>();
    public HashSet<int> CompletedGlobalTaskIDs = new HashSet<int>();
    public HashSet<int> CompletedStoryQuestIDs = new HashSet<int>();
    public HashSet<int> ActivatedSpecialGameAdOfferIDs = new HashSet<int>();
    public HashSet<int> CompletedSpecialGameAdOfferIDs = new HashSet<int>();
    public HashSet<int> LearnedSkillIDs = new HashSet<int>();
    public HashSet<int> PurchasedCharacterIDs = new HashSet<int>();
    public HashSet<int> PurchasedMaps = new HashSet<int>();
    public HashSet<Tips> ViewedTipTypes = new HashSet<Tips>();
    public enum Tips
    {
        CONSTRUCTION_TIP,
        ITEM_DESTRUCTION_CONFIRMATION,
        PREMIUM_ITEM_PURCHASE_CONFIRMATION,
        REQUIRED_CONSTRUCTION_CONFIRMATION,
        REQUIRED_CONSTRUCTION_INTERACTION_CONFIRMATION
    }

    // Settings.
    public PlayerSettingsData Settings = new PlayerSettingsData();    
    public HotKeySettingsData HotKeySettings = new HotKeySettingsData();    
    // Actions track.
    public PlayerActivityTracker ActivityTracker = new PlayerActivityTracker();

    // Singletone.
    private static GlobalPlayerData instance = null;
    /// <summary>
    /// The first access creates the instance and then loads it from disk, so the first use can be
    /// slow and can also save, through purchase recovery.
    /// </summary>
    public static GlobalPlayerData S 
    {
        get
        {
            // A lazy singleton with no locking, so it must first be used from a single thread.
            // Calling createInstance again through ResetAndOverrideCrystals or onFailedToLoadData
            // replaces the instance, so any reference kept from before then points at old data.
            if (instance == null)
            {
                createInstance();
                initialize();
            }

            return instance;
        }
    }
    /// <summary>
    /// This does not trigger loading, unlike S.
    /// </summary>
    public static bool IsInitialized
    {
        get
        {
            return (instance != null);
        }
    }

    public static bool DoesSaveExist()
    {
        return Useful.DoesFileExist(ProfileFileName);
    }

    // Constructors.        
    public GlobalPlayerData()
    {        
        ModesData = new Dictionary<CommonNetwork.GameModes, GlobalModeData>();
        MapToCharacterIDs = new Dictionary<int, List<int>>();
        // Server ID.
        ServerUserId = -1;
        // Story mode.
        Story1ModeCheckpointActiveTaskID = -1;
        Story2ModeCheckpointActiveTaskID = -1;
        TutorialModeCheckpointActiveTaskID = -1;
    }

    // Create a blank instance.
    private static void createInstance()
    {        
        instance = new GlobalPlayerData();
        // Mode data.
        instance.ModesData.Add(CommonNetwork.GameModes.ADVENTURE, new GlobalModeData());
        // Modes are added in a fixed order. The save file stores one mode block per entry in that
        // order, with no ids, so this order is part of the file format.
        instance.ModesData.Add(CommonNetwork.GameModes.STORY, new GlobalModeData());
        instance.ModesData.Add(CommonNetwork.GameModes.STORY2, new GlobalModeData());
        instance.ModesData.Add(CommonNetwork.GameModes.SURVIVAL, new GlobalModeData());
        instance.ModesData.Add(CommonNetwork.GameModes.SURVIVAL2, new GlobalModeData());
        instance.ModesData.Add(CommonNetwork.GameModes.TUTORIAL, new GlobalModeData());
        // Default language.
        instance.GameLanguage = Locale.GetDeviceLanguage();
        // 12h format.
        instance.Settings.UseTwelveHourFormat =
            (instance.GameLanguage == Locale.Languages.ENGLISH ||
            instance.GameLanguage == Locale.Languages.FRENCH);
    }

    // Initialize.
    private static void initialize()
    {
        // Loading overwrites the blank instance that createInstance just made. Any field the file
        // does not hold keeps its default from there.
        DeserializationResults res =
            Useful.LoadFile(ProfileFileName, instance.LoadData);
        // A corrupt or outdated file is thrown away: the instance is rebuilt blank, and purchases
        // are recovered again from the store balances.
        if ((res == DeserializationResults.CRITICAL_FAILURE) ||
            (res == DeserializationResults.VERSIONS_MISMATCH))
        {
            instance.onFailedToLoadData(res);
        }
        else if (res == DeserializationResults.DATA_NOT_FOUND)
        {
            // Если это первый запуск и данные игры не найдены, то пересобираем
            // данные о покупках, чтобы выдать игроку приобретённые ранее
            // единицы игровой валюты. Это нужно для того, чтобы помочь тем
            // игрокам, которые делали покупки, но по каким-либо причинам не
            // получили этих покупок, т.к. при их совершении возникала ошибка.
            // Сделано только для навыков и жетонов, для кристаллов это
            // неоднозначный вопрос.
            instance.recoverPurhasedSkillPointsAndTokens();
            // Выдаём новым игрокам валюту для запуска.
            instance.GainCurrency(CommonNetwork.CurrencyType.SKILL_POINTS,
                150, CommonNetwork.CurrencyChangeReason.Purchase);            
        }

        // Every path except a clean load, including a missing file, resets graphics quality to its
        // defaults.
        if (res != DeserializationResults.LOADED_DATA)
        {
            instance.Settings.SetDefaultQuality();
        }
    } 

    // Is one of story modes.
    public bool IsStoryMode()
    {
        return IsStoryMode(CurrentGameMode);
    }

    public bool IsStoryMode(CommonNetwork.GameModes gameMode)
    {
        // TutorialStory counts as a story mode here, and in IsTutorialStoryMode too.
        return (gameMode == CommonNetwork.GameModes.STORY) ||
            (gameMode == CommonNetwork.GameModes.STORY2) ||
            (gameMode == CommonNetwork.GameModes.TUTORIAL);
    }

    // Is first story mode or tutorial story mode.
    public bool IsTutorialStoryMode()
    {
        // StoryModeSingle counts as a tutorial story mode too, as well as TutorialStory.
        return CurrentGameMode == CommonNetwork.GameModes.STORY ||
            CurrentGameMode == CommonNetwork.GameModes.TUTORIAL;
    }

    // Is one of survival modes.
    public bool IsSurvivalMode()
    {
        return IsSurvivalMode(CurrentGameMode);
    }

    public bool IsSurvivalMode(CommonNetwork.GameModes gameMode)
    {
        return (gameMode == CommonNetwork.GameModes.SURVIVAL) ||
            (gameMode == CommonNetwork.GameModes.SURVIVAL2);
    }

    // Is one of second map modes.
    public bool IsSecondMapMode()
    {
        return CurrentGameMode == CommonNetwork.GameModes.STORY2 ||
            CurrentGameMode == CommonNetwork.GameModes.SURVIVAL2;
    }

    // Get stats currency amount.
    public int GetCurrency(CommonNetwork.CurrencyType type)
    {
        switch (type)
        {
            case CommonNetwork.CurrencyType.CRYSTALS:
                return Crystals;
            case CommonNetwork.CurrencyType.GOLD_TOKENS:
                return GoldTokens;
            case CommonNetwork.CurrencyType.SKILL_POINTS:
                return SkillPoints;            
        }

        return 0;
    }

    // Spend currency.
    public void SpendCurrency(CommonNetwork.CurrencyType currencyType, int cost,
        CommonNetwork.CurrencyChangeReason reason)
    {
        switch (currencyType)
        {
            case CommonNetwork.CurrencyType.CRYSTALS:
                Crystals -= cost;                
                TotalCrystalsSpent += cost;
                break;
            case CommonNetwork.CurrencyType.GOLD_TOKENS:
                GoldTokens -= cost;                
                TotalGoldTokensSpent += cost;
                break;
            case CommonNetwork.CurrencyType.SKILL_POINTS:
                SkillPoints -= cost;                
                TotalSkillPointsSpent += cost;
                break;            
        }

        if (ServerCurrencyStatisticsManager.Instance != null)
        {
            ServerCurrencyStatisticsManager.Instance.Change(currencyType,
                -cost, reason);
        }
    }

    // Gain currency.
    public void GainCurrency(CommonNetwork.CurrencyType currencyType, int cost,
        CommonNetwork.CurrencyChangeReason reason)
    {
        switch (currencyType)
        {
            case CommonNetwork.CurrencyType.CRYSTALS:
                Crystals += cost;
                break;
            case CommonNetwork.CurrencyType.GOLD_TOKENS:
                GoldTokens += cost;
                break;
            case CommonNetwork.CurrencyType.SKILL_POINTS:
                SkillPoints += cost;
                break;            
        }

        // Сервер не ловит изменения валюты, связанной с покупкой айтемов в
        // магазинах. Данная проблема не могла быть решена радикально ввиду
        // большого количества задействованного для этого кода. Поэтому было
        // принято решение не отправлять на сервер данные об изменении валюты,
        // вочзнаграждённой в такие магазины.
        if (reason != CommonNetwork.CurrencyChangeReason.Purchase &&
            ServerConnection.Instance.UseServer &&
            ServerCurrencyStatisticsManager.Instance != null)
        {
            ServerCurrencyStatisticsManager.Instance.Change(currencyType,
                cost, reason);
        }
    }

    // Дневной контейнер можно купить?
    public bool CanPurchaseAdContainer(IAPContainer container,
        out TimeSpan ttl)
    {
        ttl = TimeSpan.Zero;
        // Only containers paid for with ads have a cooldown. All other kinds return false here.
        if (container.CurrencyType != CommonNetwork.CurrencyType.AD)
        {
            return false;
        }

        DateTime cdEnd = DateTime.MinValue;        

        // A container with no recorded cooldown can be bought at once, and ttl stays zero.
        if (!IAPContainerCooldownsMap.TryGetValue(container.ID, out cdEnd))
        {
            return true;
        }

        DateTime now = Useful.GetCurrentTime();
        // ttl is negative once the cooldown has passed. Callers should read it only while the
        // result is false.
        ttl = cdEnd - now;

        return (now >= cdEnd);        
    }

    // Обработка покупки дневного контейнера
    public void ProcessAdContainerPurchase(IAPContainer container)
    {
        DateTime now = Useful.GetCurrentTime();
        // Cooldown is counted in hours from now. For example, a Cooldown of 24 bought at 10:00
        // opens again at 10:00 the next day.
        IAPContainerCooldownsMap[container.ID] =
            now.AddHours(container.Cooldown);
    }

    // Сдвиг всех кулдаунов на указанное количество часов в строну завершения
    // текущих
    public void DebugModifyCooldownEndTime(int hours)
    {
        Dictionary<int, DateTime> mapCopy =
            new Dictionary<int, DateTime>();
        foreach (KeyValuePair<int, DateTime> pair in IAPContainerCooldownsMap)
        {
            // A positive value pulls each ending earlier by that many hours. A negative value
            // pushes it later.
            mapCopy.Add(pair.Key, pair.Value.AddHours(-hours));
        }
        IAPContainerCooldownsMap = mapCopy;
    }

    // Проверим, доступен ли игровой режим для игрока.
    public bool IsGameModeUnlocked(CommonNetwork.GameModes gameMode)
    {
        return AvailableGameModes.Contains(gameMode);
    }

    // Открывает игровой режим для игрока. Возвращает true, если режим был
    // закрыт ранее.
    public bool UnlockGameMode(CommonNetwork.GameModes gameMode)
    {
        if (!AvailableGameModes.Contains(gameMode))
        {
            AvailableGameModes.Add(gameMode);
            return true;
        }

        return false;
    }

    // Обрабатывает повторное прохождение карты после её завершения.
    public bool IsAdventureCompleted(int mapID)
    {
        return CompletedAdventureIDs.Contains(mapID);
    }

    // Регистрирует исследованную приключенческую карту в игровых данных.
    public void RegisterCompletedAdventure(int mapID)
    {
        CompletedAdventureIDs.Add(mapID);
    }

    // Глобальная задача выполнена?
    public bool IsGlobalTaskCompleted(int globalTaskID)
    {
        return CompletedGlobalTaskIDs.Contains(globalTaskID);
    }

    // Регистрация выполнения глобальной задачи
    public void RegisterCompletedGlobalTask(int globalTaskID)
    {
        // Adding to a HashSet already ignores duplicates, so this check changes no behaviour.
        if (IsGlobalTaskCompleted(globalTaskID))
        {
            return;
        }

        CompletedGlobalTaskIDs.Add(globalTaskID);
    }

    // Количество доступных задач данного игрового режима
    public int GetRegisteredGlobalTasks(CommonNetwork.GameModes gameMode)
    {
        List<GlobalTaskDescriptor> gameTaskIDs =
            GlobalTasksSettings.S.GetDescriptors(gameMode);

        // Returns 0 for a mode that has no task descriptors.
        return gameTaskIDs != null ? gameTaskIDs.Count : 0;
    }

    // Количество выполненных задач игрового режима
    public int GetCompletedGlobalTasksCount(CommonNetwork.GameModes gameMode)
    {
        int count = 0;
        foreach (int taskID in CompletedGlobalTaskIDs)
        {
            GlobalTaskDescriptor descriptor =
                GlobalTasksSettings.S.GetDescriptor(taskID);
            // Tasks whose descriptors no longer exist are not counted, even though their ids stay
            // in the set.
            if (descriptor != null &&
                descriptor.SupportedGameModesList.Contains(gameMode))
            {
                ++count;
            }
        }

        return count;
    }

    // Получение данных текущего режима.
    public GlobalModeData GetModeData(CommonNetwork.GameModes mode)
    {
        GlobalModeData data = null;
        // This reads from the singleton, not from this object, so calling it on a replaced
        // instance returns the current instance's data.
        if (!instance.ModesData.TryGetValue(mode, out data))
        {
            UnityEngine.Debug.LogError(
                "Global player data logic failure - can't get modes data" +
                " for mode " + mode);
            return null;
        }

        return data;
    }

    // Сброс прогресса с сохранением кристаллов.
    public void ResetAndOverrideCrystals(int newCrystalsCount)
    {
        // Сохраняем список прочитанных предупреждений.
        HashSet<Tips> viewedTipTypes = ViewedTipTypes;
        // Сохраняем игровые настройки.
        PlayerSettingsData settings = Settings;
        int userServerId = ServerUserId;  
        // Save language.
        Locale.Languages lang = GameLanguage;
        // Пересоздаём глобальные данные игрока.
        createInstance();
        // Восстанавливаем список прочитанных предупреждений.
        instance.ViewedTipTypes = viewedTipTypes;
        // Восстанавливаем игровые настройки.
        instance.Settings = settings;
        instance.ServerUserId = userServerId;
        // Switch language.
        instance.GameLanguage = lang;
        // Устанавливаем количесто кристаллов, которые должны остаться.
        instance.Crystals = newCrystalsCount;
        // Обнуляем остальную валюту.
        instance.GoldTokens = 0;
        // Tokens and skill points are set to zero directly, so they are not counted as spending
        // and nothing is sent to the server.
        instance.SkillPoints = 0;
        // Сохраняем данные в файл. Важно именно при пересоздании игрока
        // оставить старые параметры, иначе данные считаются некорректными и
        // потрёт все данные, из-за чего игрокам в 16 миссии могли выдаваться
        // призы уже в первой.
        instance.SaveData();
    }

    // Сброс покупок контейнеров с покупкой за виртуальную валюту
    public void ResetPurchasedForVirtualCurrencyIAPContainers(
        CommonNetwork.GameModes mode)
    {        
        // The mode argument is ignored. Containers are cleared for CurrentGameMode.
        GlobalModeData data = GetModeData(CurrentGameMode);
        if (data != null)
        {
            data.PurchasedForVirtualCurrencyContainersMap.Clear();
            SaveData();
        }
    }

    // Отменяет регистрацию выполненных задач.
    public void ClearCompletedGlobalTaskIDs()
    {
        CompletedGlobalTaskIDs.Clear();
    }
    
    // Registering of completed story mode quest.
    public bool WasStoryQuestEverCompleted(int questTaskID)
    {
        return CompletedStoryQuestIDs.Contains(questTaskID);
    }
    public void RegisterCompletedStoryQuest(int questTaskID)
    {
        CompletedStoryQuestIDs.Add(questTaskID);
    }
    // Registering of special game ad offers.
    public bool WasSpecialGameAdOfferActivated(int offerID)
    {
        return ActivatedSpecialGameAdOfferIDs.Contains(offerID);
    }
    public void RegisterSpecialGameAdOfferActivation(int offerID)
    {
        ActivatedSpecialGameAdOfferIDs.Add(offerID);
    }

    public bool WasSpecialGameAdOfferCompleted(int offerID)
    {
        return CompletedSpecialGameAdOfferIDs.Contains(offerID);
    }

    public void RegisterSpecialGameAdOfferCompletion(int offerID)
    {
        CompletedSpecialGameAdOfferIDs.Add(offerID);
    }

    
    // Registering of learned skills.
    public bool IsSkillLearned(int skillID)
    {
        return LearnedSkillIDs.Contains(skillID);
    }

    public void RegisterSkill(Skill skill)
    {
        LearnedSkillIDs.Add(skill.ID);
    }

    // Проверим, купил ли игрок персонажа.
    public bool IsCharacterPurchased(int characterID)
    {
        return PurchasedCharacterIDs.Contains(characterID);
    }

    // Помечает персонажа купленным.
    public void RegisterPurchasedCharacter(int characterID)
    {
        PurchasedCharacterIDs.Add(characterID);
    }

    // Проверяет, был ли куплен уровень
    public bool IsMapPurchased(int mapID)
    {
        return PurchasedMaps.Contains(mapID);
    }

    // Помечает уровень купленным
    public void RegisterPurchasedMap(int mapID)
    {
        PurchasedMaps.Add(mapID);
    }

    // Проверка, необходимо показывать сообщение до конца.
    public bool ShouldTipBeShown(Tips tipType)
    {
        return !ViewedTipTypes.Contains(tipType);
    }

    // Отметка показывающегося сообщения в списке просмотренных.
    public void RegisterViewedTip(Tips tipType)
    {
        ViewedTipTypes.Add(tipType);
        // Так как метод вызывается в любом случае вконце логики настроек,
        // сохраняем данные в файл.
        SaveData();
    }

    // Отмечает просмотренным пакет. Не отмечает искусственно выданные (не
    // тратит реальную валюту) контейнеры. В случае, если контейнер уже был
    // помечен просмотренным, обновляется количество реальной валюты, которую
    // получит игрок в случае покупки пакета.
    public void RegisterGlobalIAPContainerPurchase(int containerID,
        int actualBalance)
    {
        // Overwrites with the latest balance rather than adding to it, so recording the same
        // container twice keeps one value.
        if (SynchedIAPContainersMap.ContainsKey(containerID))
        {
            SynchedIAPContainersMap[containerID] = actualBalance;
        }
        else
        {
            SynchedIAPContainersMap.Add(containerID, actualBalance);
        }
    }

    // Отмечает просмотренным пакет. Не отмечает искусственно выданные (не
    // тратит реальную валюту) контейнеры.
    public void RegisterIAPContainerPurchasedForVirtualCurrency(int containerID)
    {
        GlobalModeData data = GetModeData(CurrentGameMode);
        if (data == null)
        {
            return;
        }

        if (data.PurchasedForVirtualCurrencyContainersMap.ContainsKey(
            containerID))
        {
            // Counts how many times the container was bought in the current mode. The first
            // purchase starts the count at 1.
            ++data.PurchasedForVirtualCurrencyContainersMap[containerID];
        }
        else
        {
            data.PurchasedForVirtualCurrencyContainersMap.Add(
                containerID, 1);
        }
    }
    
    // Save and load.
    public void SaveData()
    {
        Useful.SaveFile(ProfileFileName, Save);
    } 
    private bool LoadData(BinaryReader reader)
    {
        Load(reader);
        // Always reports success. Failures come out only through onFailedToLoadData.
        return true;
    }
    // Reload.
    public void Reload()
    {
        initialize();
    }

    public void Save(BinaryWriter writer)
    {
        UsefulServer.SaveEncodedData(SaveDelegate, writer);
    }   
    public void Load(BinaryReader reader)
    {
        // On a decode failure the instance is rebuilt, but the call to LoadData that started this
        // still returns true.
        if (!UsefulServer.LoadEncodedData(LoadDelegate, reader))
        {
            onFailedToLoadData(DeserializationResults.CRITICAL_FAILURE);
        }
    }    

    // Can player rate the game.
    public bool CanRateGame(int currentDay)
    {
        // Player already rated the game.
        if (HasPlayerRatedGame)
        {
            return false;
        }

        bool can = false;
        // First time, check days count.
        if (NextRateDay == 0)
        {
            can = (currentDay ==
                (WasTutorialModeCompleted ? 2 : 3));
        }
        // Other times, check if next rate day came.
        else
        {
            can = (currentDay == NextRateDay);
        }
        
        return can;
    }

    // Rate day failed.
    public void ProcessReportFail()
    {
        // Each failed prompt moves the next one along: 0 goes to 5, 5 to 7, and 7 to -1. A day is
        // never -1, so prompting stops after the third time. Other values are left unchanged.
        switch (NextRateDay)
        {
            case 0:
                NextRateDay = 5;
                break;
            case 5:
                NextRateDay = 7;
                break;
            case 7:
                NextRateDay = -1;
                break;
        }
    }
   
    // Reinitialize settings.
    void onFailedToLoadData(DeserializationResults result)
    {
        // This swaps in a new singleton. The object this method runs on is left stale, so the
        // later calls go through instance.
        createInstance();
        instance.recoverPurhasedSkillPointsAndTokens();
        if (result == DeserializationResults.CRITICAL_FAILURE)
        {
            FPSPlayer.ReportCorruptedGlobalSave = true;
        }
        else if (result == DeserializationResults.VERSIONS_MISMATCH)
        {
            FPSPlayer.ReportSaveVersionsMismatch = true;
        }

        // Any failed load marks the client as not genuine. The flag telling it to check first is
        // also set here.
        GameClient.CouldCheckGenuine = true;
        GameClient.IsGenuine = false;

        UnityEngine.Debug.LogError("Could not load global data");
    }

    // Восстановить покупки навыков и жетонов.
    void recoverPurhasedSkillPointsAndTokens()
    {
        // Each store item that still has a positive balance is paid back as container.Amount times
        // that balance. For example, a container with Amount 100 and a balance of 3 gives 300.
        VirtualGood[] virtGoods = GameLauncher.SoomlaGoods;
        int skillPoints = 0;
        int goldTokens = 0;
        int crystals = 0;        
        for (int i = 0; i < virtGoods.Length; ++i)
        {
            VirtualGood good = virtGoods[i];
            int balance = good.GetBalance();
            // Only items with a positive balance count. Zero or negative balances add nothing.
            if (balance <= 0)
            {
                continue;
            }

            int containerID =
                IAPIdentifiers.S.FindIDByValue(good.ItemId);
            IAPContainer container = IAPData.S[containerID];
            // Реальные деньги решено не компенсировать, в силу
            // неоднозначности ситуаций.
            if (container == null ||
                container.Type !=
                    IAPContainer.EntityTypes.ITEM)
            {
                continue;
            }

            Item item = ShopsManager.S.GetAnyShopItem(
                container.EntityID);
            if (item == null ||
                item.Type != Item.Types.SPECIAL)
            {
                continue;
            }

            // Увеличиваем количество потраченных очков и жетонов.
            SpecialItem darItem = (SpecialItem)item;
            switch (darItem.SpecialType)
            {
                case SpecialItem.Types.CRYSTALS:
                    crystals += container.Amount * balance;

                    // Records the balance as synced, so the same purchases are known as already
                    // paid out.
                    RegisterGlobalIAPContainerPurchase(containerID,
                        balance);

                    break;
                case SpecialItem.Types.GOLD_TOKENS:
                    goldTokens += container.Amount * balance;

                    RegisterGlobalIAPContainerPurchase(containerID,
                        balance);

                    break;
                case SpecialItem.Types.SKILL_POINTS:
                    skillPoints += container.Amount * balance;

                    RegisterGlobalIAPContainerPurchase(containerID,
                        balance);

                    break;
            }
        }

        // Выводим сообщения в консоль, чтобы при дебаге было видно о двух
        // реализованных ветках.
        bool dirty = false;
        // Gains are booked as Refund, so they do reach the server statistics, unlike ItemPurchase.
        if (crystals > 0)
        {            
            UnityEngine.Debug.Log("Reocevered " + crystals +
                " purchased crystals!");
            dirty = true;
            GainCurrency(CommonNetwork.CurrencyType.CRYSTALS,
                crystals,
                CommonNetwork.CurrencyChangeReason.Refund);
        }
        if (goldTokens > 0)
        {
            UnityEngine.Debug.Log("Reocevered " + goldTokens +
                " purchased gold tokens!");

            dirty = true;
            GainCurrency(CommonNetwork.CurrencyType.GOLD_TOKENS,
                goldTokens,
                CommonNetwork.CurrencyChangeReason.Refund);
        }
        if (skillPoints > 0)
        {
            UnityEngine.Debug.Log("Reocevered " + skillPoints +
                " purchased skill points!");

            dirty = true;
            GainCurrency(CommonNetwork.CurrencyType.SKILL_POINTS,
                skillPoints,
                CommonNetwork.CurrencyChangeReason.Refund);            
        }

        if (dirty)
        {
            // This goes through S rather than this. During initialize the instance already exists,
            // so S does not load the file again.
            S.SaveData();
        }        
    }
   
    public int GetCharID()
    {
        // When the mode is Undefined, character 0 is returned. For any other mode missing from
        // ModesData, GetModeData returns null and the next line throws.
        if (CurrentGameMode == CommonNetwork.GameModes.NONE)
        {
            return 0;
        }

        GlobalModeData data = GetModeData(CurrentGameMode);
        return data.CurrentCharacterID;
    }
    
    // Save/load delegates.
    void SaveDelegate(BinaryWriter writer)
    {
        // The current version byte is written first. LoadDelegate uses it to gate every later
        // read, so any added field must go at the end of its section and be read only for the new
        // version.
        writer.Write(version);
        // Language
        writer.Write((byte)GameLanguage);        
        // Mode
        writer.Write((byte)CurrentGameMode);
        // Map
        writer.Write(CurrentMapID);
        // Map to characters list
        int mapsCount = MapToCharacterIDs.Count;
        // Each map is written as its id, then a count, then that many character ids.
        writer.Write(mapsCount);
        foreach (KeyValuePair<int, List<int>> pair in MapToCharacterIDs)
        {
            writer.Write(pair.Key);
            int charsCount = pair.Value.Count;
            writer.Write(charsCount);
            for (int i = 0; i < charsCount; ++i)
            {
                writer.Write(pair.Value[i]);
            }
        }
        // Server user id
        writer.Write(ServerUserId);
        // Fields.
        saveFields(writer);
        // Collections.
        saveCollections(writer);
        // Settings.
        Settings.Save(writer);
        // Activity.
        ActivityTracker.Save(writer);
    }
    // Local data saving.
    void saveFields(BinaryWriter writer)
    {
        // Tutorial.
        writer.Write(Story1ModeCheckpointActiveTaskID);
        writer.Write(Story1ModeCurrentDeathsCount);
        // Story mode.
        writer.Write(Story2ModeCheckpointActiveTaskID);
        writer.Write(Story2ModeCurrentDeathsCount);
        // Tutorial story mode.
        writer.Write(TutorialModeCheckpointActiveTaskID);
        writer.Write(TutorialModeCurrentDeathsCount);
        // Adventure
        writer.Write(AdventurePoints);
        // Skill
        writer.Write(SkillPoints);
        writer.Write(GoldTokens);
        writer.Write(Crystals);
        // Deaths
        writer.Write(DeathsCount);
        //  Records
        writer.Write(MaxSurvivedDaysInStory1Mode);
        writer.Write(MaxSurvivedDaysInSurvival1Mode);
        writer.Write(MaxSurvivedDaysInStory2Mode);
        writer.Write(MaxSurvivedDaysInSurvival2Mode);
        writer.Write(MaxSurvivedDaysInTutorialMode);                
        // Eng server validation.
        writer.Write((byte)ValidationStatus);
        // Currency expenditure.
        writer.Write(TotalCrystalsSpent);
        writer.Write(TotalGoldTokensSpent);
        writer.Write(TotalSkillPointsSpent);
        writer.Write(RealMoneyPurchasesCount);
        // Player rated game.
        writer.Write(HasPlayerRatedGame);
        writer.Write(NextRateDay);
        // Tutorial skipped.
        writer.Write(PlayerSkippedTutorial);
        // Tutorial was completed.
        writer.Write(WasTutorialModeCompleted);
        // Current tutorial was completed.
        writer.Write(IsCurrentTutorialModeCompleted);
        // User confirmed that privacy policy was read.
        writer.Write(IsPrivacyPolicyConfirmed);
        // User confirmed that terms of use was read.
        writer.Write(AreTermsOfUseConfirmed);
        // User confirmed that he is older than 13.
        writer.Write(IsAgeConfirmed);
    }
    // Collections saving.
    void saveCollections(BinaryWriter writer)
    {
        // Synched IAP containers
        writer.Write(SynchedIAPContainersMap.Count);
        foreach (KeyValuePair<int, int> pair in SynchedIAPContainersMap)
        {
            writer.Write(pair.Key);
            writer.Write(pair.Value);
        }
        // IAP cooldowns.
        writer.Write(IAPContainerCooldownsMap.Count);
        foreach (KeyValuePair<int, DateTime> pair in
            IAPContainerCooldownsMap)
        {
            writer.Write(pair.Key);
            // Only ticks are written, so the DateTime Kind is lost on the way back in.
            writer.Write(pair.Value.Ticks);
        }
        // Available game modes.
        writer.Write(AvailableGameModes.Count);
        foreach (CommonNetwork.GameModes mode in AvailableGameModes)
        {
            // Modes and tips are written as one byte each, so their enum values must stay under
            // 256.
            writer.Write((byte)mode);
        }
        // Completed adventure IDs
        writer.Write(CompletedAdventureIDs.Count);
        foreach (int id in CompletedAdventureIDs)
        {
            writer.Write(id);
        }
        // Completed global task IDs.
        writer.Write(CompletedGlobalTaskIDs.Count);
        foreach (int id in CompletedGlobalTaskIDs)
        {
            writer.Write(id);
        }
        // Completed story quests IDs.
        writer.Write(CompletedStoryQuestIDs.Count);
        foreach (int id in CompletedStoryQuestIDs)
        {
            writer.Write(id);
        }
        // Activated special offers.
        writer.Write(ActivatedSpecialGameAdOfferIDs.Count);
        foreach (int id in ActivatedSpecialGameAdOfferIDs)
        {
            writer.Write(id);
        }
        // Completed special offers.
        writer.Write(CompletedSpecialGameAdOfferIDs.Count);
        foreach (int id in CompletedSpecialGameAdOfferIDs)
        {
            writer.Write(id);
        }
        // Learned skills.
        writer.Write(LearnedSkillIDs.Count);
        foreach (int id in LearnedSkillIDs)
        {
            writer.Write(id);
        }
        // Purchased characters.
        writer.Write(PurchasedCharacterIDs.Count);
        foreach (int id in PurchasedCharacterIDs)
        {
            writer.Write(id);
        }
        // Purchased maps.
        writer.Write(PurchasedMaps.Count);
        foreach (int id in PurchasedMaps)
        {
            writer.Write(id);
        }
        // Viewed tips.
        writer.Write(ViewedTipTypes.Count);
        foreach (Tips tip in ViewedTipTypes)
        {
            writer.Write((byte)tip);
        }
        // Mode data.
        foreach (KeyValuePair<CommonNetwork.GameModes, GlobalModeData> pair in
            ModesData)
        {
            pair.Value.Save(writer);
        }
    }

    // Load.
    void LoadDelegate(BinaryReader reader)
    {
        // The file's version byte is read into a local that hides the field, so the field keeps 30
        // and the next save always writes the current format. Every read below must stay in
        // exactly the order SaveDelegate writes it, gated by the version that first wrote that
        // value.
        byte version = reader.ReadByte();

        // Language
        if (version >= 10)
        {
            GameLanguage = (Locale.Languages)reader.ReadByte();
        }

        // Mode
        CurrentGameMode = (CommonNetwork.GameModes)reader.ReadByte();        
        // Map.
        CurrentMapID = reader.ReadInt32();
        // Selected character.
        if (version < 9)
        {
            reader.ReadInt32();
        }
        // Map to characters.
        MapToCharacterIDs.Clear();
        if (version >= 6)
        {
            int mapsCount = reader.ReadInt32();
            for (int i = 0; i < mapsCount; ++i)
            {
                int mapID = reader.ReadInt32();
                int charsCount = reader.ReadInt32();
                List<int> charIDs = new List<int>();
                for (int j = 0; j < charsCount; ++j)
                {
                    charIDs.Add(reader.ReadInt32());
                }

                MapToCharacterIDs.Add(mapID, charIDs);
            }
        }
        else
        {
            // Просто предыдущему и стартовому персонажу.
            List<int> charIDs = new List<int>();
            charIDs.Add(0);
            MapToCharacterIDs.Add(CurrentMapID, charIDs);
        }
        // Cerver user id.
        if (version >= 19)
        {
            ServerUserId = reader.ReadInt32();
        }
        // Fields.
        loadFields(reader, version);
        // Collections.
        loadCollections(reader, version);        
        // Settings
        Settings.Load(reader);
        // Действия игрока.
        if (version >= 23)
        {
            ActivityTracker.Load(reader);
        }
    }

    // Local data loading.
    void loadFields(BinaryReader reader, byte curVersion)
    {
        // Story mode.
        Story1ModeCheckpointActiveTaskID = reader.ReadInt32();
        // Story mode current deaths.
        if (curVersion >= 4)
        {
            Story1ModeCurrentDeathsCount = reader.ReadInt32();
        }
        // Story mode.
        if (curVersion >= 6)
        {
            Story2ModeCheckpointActiveTaskID = reader.ReadInt32();
        }
        // Story mode current deaths.
        if (curVersion >= 6)
        {
            Story2ModeCurrentDeathsCount = reader.ReadInt32();
        }
        // Tutorial mode.
        if (curVersion >= 15)
        {
            TutorialModeCheckpointActiveTaskID = reader.ReadInt32();
        }
        // Tutorial story mode current deaths.
        if (curVersion >= 15)
        {
            TutorialModeCurrentDeathsCount = reader.ReadInt32();
        }
        // Adventure.
        AdventurePoints = reader.ReadInt32();
        // Skill points.
        SkillPoints = reader.ReadInt32();
        if (curVersion >= 11)
        {
            GoldTokens = reader.ReadInt32();               
        }
        // Crystals
        if (curVersion >= 12)
        {
            Crystals = reader.ReadInt32();
        }
        // No statistics in versions before 3        
        if (curVersion >= 3)
        {
            DeathsCount = reader.ReadInt32();                        
        }
        // Story mode records.
        MaxSurvivedDaysInStory1Mode = reader.ReadInt32();               
        // Survival mode records.
        MaxSurvivedDaysInSurvival1Mode = reader.ReadInt32();
        if (curVersion >= 6)
        {
            MaxSurvivedDaysInStory2Mode = reader.ReadInt32();
        }
        if (curVersion >= 6)
        {
            MaxSurvivedDaysInSurvival2Mode = reader.ReadInt32();
        }
        if (curVersion >= 15)
        {
            MaxSurvivedDaysInTutorialMode = reader.ReadInt32();
        }
        // Validation status.
        if (curVersion >= 26)
        {
            ValidationStatus =
                (CommonNetwork.ClientValidationStatus)reader.ReadByte();
        }
        // Currency expenditure.
        if (curVersion >= 13)
        {
            TotalCrystalsSpent = reader.ReadInt64();
            TotalGoldTokensSpent = reader.ReadInt64();
        }
        // A version byte of 0 is the only case that skips this, since the byte is unsigned.
        if (curVersion >= 1)
        {
            TotalSkillPointsSpent = reader.ReadInt64();
        }
        if (curVersion >= 21)
        {
            RealMoneyPurchasesCount = reader.ReadInt32();
        }
        // Report result.
        HasPlayerRatedGame = reader.ReadBoolean();
        if (curVersion >= 20)
        {
            NextRateDay = reader.ReadInt32();
        }

        // Skip tutorial.
        if (curVersion >= 18)
        {
            PlayerSkippedTutorial = reader.ReadBoolean();
        }
        // Tutorial completed.
        if (curVersion >= 16)
        {
            WasTutorialModeCompleted = reader.ReadBoolean();
        }
        // Current tutorial completed.
        if (curVersion >= 17)
        {
            IsCurrentTutorialModeCompleted = reader.ReadBoolean();
        }
        // Бонусный сундук больше не используется, значение пропускается.
        if (curVersion < 6)
        {
            reader.ReadBoolean();
        }
        // Only files written at version 27 carry this extra boolean, so it is read and dropped for
        // that one version only. Widening the condition would shift every later read by one byte.
        if (curVersion == 27)
        {
            reader.ReadBoolean();
        }
        // Pirvacy policy and terms of use confirmation.
        if (curVersion >= 28)
        {
            IsPrivacyPolicyConfirmed = reader.ReadBoolean();
            AreTermsOfUseConfirmed = reader.ReadBoolean();
        }
        if (curVersion >= 30)
        {
            IsAgeConfirmed = reader.ReadBoolean();
        }
    }
    // Collections loading.
    void loadCollections(BinaryReader reader, byte curVersion)
    {
        // Synched IAP containers.
        if (curVersion >= 2)
        {
            SynchedIAPContainersMap.Clear();
            int mapSize = reader.ReadInt32();
            for (int i = 0; i < mapSize; ++i)
            {
                int containerID = reader.ReadInt32();
                int value = reader.ReadInt32();
                // Duplicate container ids are skipped, so the first value wins and a repeated key
                // cannot throw.
                if (!SynchedIAPContainersMap.ContainsKey(containerID))
                {
                    SynchedIAPContainersMap.Add(containerID, value);
                }
            }
        }
        // IAP cooldowns.
        if (curVersion >= 22)
        {
            IAPContainerCooldownsMap.Clear();
            int mapSize = reader.ReadInt32();
            for (int i = 0; i < mapSize; ++i)
            {
                int containerID = reader.ReadInt32();
                long value = reader.ReadInt64();
                // Ticks are turned back into a DateTime with the default Kind. Only the tick count
                // is saved, so the Kind is not kept.
                IAPContainerCooldownsMap.Add(containerID, new DateTime(value));
            }
        }
        // Available game modes.
        AvailableGameModes.Clear();
        int availableGameModesCount = reader.ReadInt32();
        for (int i = 0; i < availableGameModesCount; ++i)
        {
            CommonNetwork.GameModes mode = (CommonNetwork.GameModes)reader.ReadByte();
            AvailableGameModes.Add(mode);
        }
        // Completed adventure IDs.
        CompletedAdventureIDs.Clear();
        int adventuresCount = reader.ReadInt32();
        for (int i = 0; i < adventuresCount; ++i)
        {
            int id = reader.ReadInt32();
            CompletedAdventureIDs.Add(id);
        }
        // Completed global task IDs.
        CompletedGlobalTaskIDs.Clear();
        int globalTasksCount = reader.ReadInt32();
        for (int i = 0; i < globalTasksCount; ++i)
        {
            int id = reader.ReadInt32();            
            CompletedGlobalTaskIDs.Add(id);
        }
        // Completed story quest IDs.
        CompletedStoryQuestIDs.Clear();
        int storyQuestsCount = reader.ReadInt32();
        for (int i = 0; i < storyQuestsCount; ++i)
        {
            int id = reader.ReadInt32();
            CompletedStoryQuestIDs.Add(id);
        }
        // Activated special offers.
        ActivatedSpecialGameAdOfferIDs.Clear();
        if (curVersion >= 25)
        {
            int offersCount = reader.ReadInt32();
            for (int i = 0; i < offersCount; ++i)
            {
                int offerID = reader.ReadInt32();
                ActivatedSpecialGameAdOfferIDs.Add(offerID);
            }
        }
        // Completed special offers.
        CompletedSpecialGameAdOfferIDs.Clear();
        if (curVersion >= 24)
        {
            int offersCount = reader.ReadInt32();
            for (int i = 0; i < offersCount; ++i)
            {
                int offerID = reader.ReadInt32();
                CompletedSpecialGameAdOfferIDs.Add(offerID);
            }
        }
        // Learned skills.
        LearnedSkillIDs.Clear();
        int skillsCount = reader.ReadInt32();
        for (int i = 0; i < skillsCount; ++i)
        {
            int id = reader.ReadInt32();
            LearnedSkillIDs.Add(id);
        }
        // Purchased characters.
        if (curVersion >= 7)
        {
            PurchasedCharacterIDs.Clear();
            int charsCount = reader.ReadInt32();
            for (int i = 0; i < charsCount; ++i)
            {
                int id = reader.ReadInt32();
                PurchasedCharacterIDs.Add(id);
            }
        }
        // Purchased maps.
        if (curVersion >= 8)
        {
            PurchasedMaps.Clear();
            int mapsCount = reader.ReadInt32();
            for (int i = 0; i < mapsCount; ++i)
            {
                int id = reader.ReadInt32();
                PurchasedMaps.Add(id);
            }
        }
        // Viewed tips.
        ViewedTipTypes.Clear();
        int tipsCount = reader.ReadInt32();
        for (int i = 0; i < tipsCount; ++i)
        {
            Tips tip = (Tips)reader.ReadByte();
            ViewedTipTypes.Add(tip);
        }
        // Mode data.
        if (curVersion >= 6)
        {
            // Relies on ModesData enumerating in the same order as when it was saved. Both sides
            // go through the dictionary that createInstance fills in a fixed order with no
            // removals, so insertion order matches. Adding or reordering modes there changes the
            // file layout.
            foreach (KeyValuePair<CommonNetwork.GameModes, GlobalModeData> pair in
                ModesData)
            {
                // Из сохранения была убрана во второй версии обучения, т.к.
                // сохранили данные для последней сессии.
                if (curVersion < 15 && pair.Key == CommonNetwork.GameModes.TUTORIAL)
                {
                    continue;
                }
                pair.Value.Load(reader);
            }
        }
        else
        {
            // Files before version 6 hold only these three mode blocks, in this order. The other
            // modes keep the blank data from createInstance.
            instance.ModesData[CommonNetwork.GameModes.ADVENTURE].Load(reader);
            // This runs on the instance being loaded, which is always the singleton while LoadData
            // runs through initialize.
            instance.ModesData[CommonNetwork.GameModes.STORY].Load(reader);
            instance.ModesData[CommonNetwork.GameModes.SURVIVAL].Load(reader);
        }        
    }   
}
