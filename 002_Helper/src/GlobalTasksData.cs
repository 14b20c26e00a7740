// Binary data descriptors of global tasks

using System;
using System.IO;
using System.Collections.Generic;
using CommonNetwork;

// Describes task and required conditions, but without any state
public class GlobalTaskDescriptor : ISerializable
{
    /// <summary>
    /// Game modes in which this task is offered; each is stored as one byte, and
    /// GlobalTasksSettings lists the descriptor under every mode here.
    /// </summary>
    public List<GameModes> SupportedGameModesList = new List<GameModes>(3);

    /// <summary>
    /// Key of this descriptor in GlobalTasksSettings' ID map and the ID copied into generated
    /// tasks.
    /// </summary>
    public int GlobalTaskID = -1;

    // Ids for achievements
    public string GameCenterID = string.Empty; // iOS
	public string GooglePlayGamesID = string.Empty; // Google Play Games
	public string SteamID = string.Empty; // Steam

    // Global Task data
    // type: kill 10 zombies, pick up 5 herbs, put 3 zombies in sanctuaries
    public TaskTypes TaskType = TaskTypes.UNKNOWN;
    /// <summary>
    /// Its meaning depends on TaskType: an item ID, a mob ID, a mob family value or an entity type,
    /// as GlobalTaskData's description shows.
    /// </summary>
    public int TargetID = -1;
    public int TargetObjectsCount = 0;
    /// <summary>
    /// Starting CurrentAmount of a generated task; SURVIVE tasks overwrite it.
    /// </summary>
    public int DefaultValue = 0;
    public int TimeLimit = 0; // In minutes

        // Single shot tasks will never load pick again, when completed first time
        public bool IsSingleShot = false;

    // Global Task Rewards
    public int RewardItemID = -1;
    /// <summary>
    /// Copied unchanged into each generated task next to RewardItemID.
    /// </summary>
    public int RewardItemAmountOverride = 0;
    /// <summary>
    /// Only values above 0 make GenerateTask request a rewards chest.
    /// </summary>
    public int RewardDropListID = -1;

    // Unlock conditions
    public int RequiredDay = -1;
    /// <summary>
    /// Inclusive [min, max] player level bounds; checked only when max is above 0, so the default
    /// {0, 0} disables it. With {5, 10}, level 11 fails and level 10 passes.
    /// </summary>
    public int[] RequiredLevelsRange = new int[2];
    /// <summary>
    /// Every listed task must already be completed; an empty list imposes nothing.
    /// </summary>
    public List<int> RequiredGlobalTaskIDsList = new List<int>(1);
    /// <summary>
    /// Each condition is stored with a leading type byte so Load can rebuild the right subclass.
    /// </summary>
    public List<ActionCondition> Conditions = new List<ActionCondition>(3);


    public GlobalTaskDescriptor()
    {
    }

    
    /// <summary>
    /// Checks run in a fixed order and the first failing one returns false: level range,
    /// single-shot completion, required day, each condition, then required tasks. The day is read
    /// from GameClient.player, not from the player argument.
    /// </summary>
    public bool AreConditionsMet(Player player)
    {
        // Currently compare skull levels
        if (RequiredLevelsRange[1] > 0)
        {
            if (player.PlayerData.Level < RequiredLevelsRange[0] ||
                player.PlayerData.Level > RequiredLevelsRange[1])
                return false;
        }

        // A single-shot task is never offered again once GlobalPlayerData records it as completed.
        if (IsSingleShot && GlobalPlayerData.S.IsGlobalTaskCompleted(GlobalTaskID))
            return false;

        if (GameClient.player.PlayerData.Day < RequiredDay)
            return false;

        for (int i = 0; i < Conditions.Count; ++i)
            if (!Conditions[i].IsConditionMet())
                return false;

        // Any prerequisite not yet completed rejects the task; both branches after this return
        // true.
        if (RequiredGlobalTaskIDsList.Count > 0)
        {
            for (int i = 0; i < RequiredGlobalTaskIDsList.Count; ++i)
            {
                if (!GlobalPlayerData.S.IsGlobalTaskCompleted(RequiredGlobalTaskIDsList[i]))
                    return false;
            }
            return true;
        }
        return true;
    }

    /// <summary>
    /// Copies the descriptor's target, limits and rewards into a new GlobalTaskData owned by the
    /// given player. The chest is set from inside the GenerateChest callback, so RewardsChest is
    /// filled only once that callback runs, and never when bGenerateRewards is false.
    /// </summary>
    public GlobalTaskData GenerateTask(Player player, bool bGenerateRewards=true)
    {
        GlobalTaskData globalTask = new GlobalTaskData(player);
        globalTask.ID = GlobalTaskID;
        globalTask.Type = TaskType;
        globalTask.TargetID = TargetID;
        globalTask.TargetObjectsCount = TargetObjectsCount;
        globalTask.TimeLimit = TimeLimit;
        globalTask.RewardItemID = RewardItemID;
        globalTask.RewardItemAmountOverride = RewardItemAmountOverride;
        globalTask.CurrentAmount = DefaultValue;

        if (TaskType == TaskTypes.SURVIVE)
            globalTask.CurrentAmount = GameClient.player.PlayerData.Day - 1; // Already survived days are simply skipped

        if (RewardDropListID > 0 && bGenerateRewards)
        {
            player.GenerateChest(RewardDropListID,
                delegate(ItemsStorage chest)
                {
                    globalTask.RewardsChest = chest;
                });
        }
        return globalTask;
    }

    /// <summary>
    /// Field order must match Load exactly; no per-descriptor version is written, so any layout
    /// change affects every stored descriptor.
    /// </summary>
    public void Save(BinaryWriter writer)
    {
        writer.Write(SupportedGameModesList.Count);
        for (int i = 0; i < SupportedGameModesList.Count; ++i)
            writer.Write((byte)SupportedGameModesList[i]);

        writer.Write(GlobalTaskID);
        writer.Write((int)TaskType);
        writer.Write(GameCenterID);
        writer.Write(GooglePlayGamesID);
        writer.Write(SteamID);
        writer.Write(TargetID);
        writer.Write(TargetObjectsCount);
        writer.Write(DefaultValue);
        writer.Write(TimeLimit);
        writer.Write(IsSingleShot);
        writer.Write(RewardItemID);
        writer.Write(RewardItemAmountOverride);
        writer.Write(RewardDropListID);
        writer.Write(RequiredDay);
        
        writer.Write(RequiredLevelsRange[0]);
        writer.Write(RequiredLevelsRange[1]);

        writer.Write(RequiredGlobalTaskIDsList.Count);
        for (int i = 0; i < RequiredGlobalTaskIDsList.Count; ++i)
            writer.Write(RequiredGlobalTaskIDsList[i]);

        writer.Write(Conditions.Count);
        for (int i = 0; i < Conditions.Count; ++i)
        {
            // The type byte goes before the condition's own data so Load can call the factory
            // before reading that data.
            writer.Write((byte)Conditions[i].Type);
            Conditions[i].Save(writer);
        }
    }

    /// <summary>
    /// Unlike the two lists below, SupportedGameModesList is appended to without clearing, so this
    /// expects a fresh descriptor, as GlobalTasksSettings.Load provides.
    /// </summary>
    public void Load(BinaryReader reader)
    {
        int modesCount = reader.ReadInt32();
        for (int i=0; i < modesCount; ++i)
        {
            GameModes mode = (GameModes)reader.ReadByte();
            SupportedGameModesList.Add(mode);
        }

        GlobalTaskID = reader.ReadInt32();
        TaskType = (TaskTypes)reader.ReadInt32();
        GameCenterID = reader.ReadString();
        GooglePlayGamesID = reader.ReadString();
        SteamID = reader.ReadString();
        TargetID = reader.ReadInt32();
        TargetObjectsCount = reader.ReadInt32();
        DefaultValue = reader.ReadInt32();
        TimeLimit = reader.ReadInt32();
        IsSingleShot = reader.ReadBoolean();
        RewardItemID = reader.ReadInt32();
        RewardItemAmountOverride = reader.ReadInt32();
        RewardDropListID = reader.ReadInt32();
        RequiredDay = reader.ReadInt32();

        RequiredLevelsRange[0] = reader.ReadInt32();
        RequiredLevelsRange[1] = reader.ReadInt32();

        RequiredGlobalTaskIDsList.Clear();
        int tasksCount = reader.ReadInt32();
        for (int i = 0; i < tasksCount; ++i)
        {
            int task = reader.ReadInt32();
            RequiredGlobalTaskIDsList.Add(task);
        }

        Conditions.Clear();
        int conditionsAmount = reader.ReadInt32();
        for (int i = 0; i < conditionsAmount; ++i)
        {
            ActionCondition.Types type = (ActionCondition.Types)reader.ReadByte();
            // The factory picks the ActionCondition subclass from the type byte, and that instance
            // then reads its own fields.
            ActionCondition condition = ActionConditionsFactory.CreateCondition(type);
            condition.Load(reader);
            Conditions.Add(condition);
        }
    }
}

// Contain parameters for random generated tasks
public class GlobalTasksSettings : ISerializable
{
    /// <summary>
    /// Format version written as the leading byte of the settings data.
    /// </summary>
    byte version = 0;
    /// <summary>
    /// All descriptors in file order; descriptorsMap and gameModesDescriptorsMap index the same
    /// objects by ID and by game mode.
    /// </summary>
    List<GlobalTaskDescriptor> GlobalTaskDescriptors = new List<GlobalTaskDescriptor>(50);

    Dictionary<int, GlobalTaskDescriptor> descriptorsMap = new Dictionary<int, GlobalTaskDescriptor>();

    Dictionary<GameModes, List<GlobalTaskDescriptor>> gameModesDescriptorsMap = new Dictionary<GameModes, List<GlobalTaskDescriptor>>();

    // Singleton
    private static GlobalTasksSettings instance = null;

    /// <summary>
    /// Created lazily: the first access builds the instance and loads its data.
    /// </summary>
    public static GlobalTasksSettings S
    {
        get {
            if (instance == null)
                createInstance();
            return instance; 
        }
    }

    /// <summary>
    /// Lets callers test for a loaded instance without triggering the load that S would start.
    /// </summary>
    public static bool IsInitialized
    {
        get { return instance != null; }
    }

    /// <summary>
    /// Reloads into the existing instance, so references to the settings object stay valid. The
    /// list from GetDescriptorsForAllGameModes is cleared and refilled in place, while per-mode
    /// lists are rebuilt as new objects, so lists fetched earlier from GetDescriptors keep their
    /// old contents.
    /// </summary>
    public static void Reload()
    {
        if (instance != null)
            instance.LoadData();
        else
            createInstance();
    }

    private static void createInstance()
    {
        instance = new GlobalTasksSettings();
        instance.LoadData();
    }

    // Return success state
    protected bool LoadData()
    {
        // Useful.LoadUpdatableData receives this object as the serializable target; its bool
        // result is returned, and both S and Reload ignore it.
        bool bLoadedFreshVersion =
            Useful.LoadUpdatableData("GlobalTasks", "Data", this, 0.0f);

        return bLoadedFreshVersion;
    }

    public List<GlobalTaskDescriptor> GetDescriptorsForAllGameModes()
    {
        // Returns the internal list itself, so changes made by callers alter the settings.
        return this.GlobalTaskDescriptors;
    }

    public List<GlobalTaskDescriptor> GetDescriptors(GameModes gameMode)
    {
        List<GlobalTaskDescriptor> descriptors = null;

        // Returns null, not an empty list, for a mode that no descriptor supports, so callers must
        // check for null.
        return this.gameModesDescriptorsMap.TryGetValue(gameMode, out descriptors) ?
                descriptors : null;
    }

    public GlobalTaskDescriptor GetDescriptor(int id)
    {
        GlobalTaskDescriptor descriptor = null;
        // Null when no descriptor has this ID.
        return this.descriptorsMap.TryGetValue(id, out descriptor) ?
                descriptor : null;
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);

        writer.Write(GlobalTaskDescriptors.Count);
        for (int i = 0; i < GlobalTaskDescriptors.Count; ++i)
        {
            GlobalTaskDescriptor locData = GlobalTaskDescriptors[i];
            locData.Save(writer);
        }
    }

    public void Load(BinaryReader reader)
    {
        byte fileVersion = reader.ReadByte();

        // The descriptor count is read before the collections are cleared.
        int globalTaskCount = reader.ReadInt32();

        this.GlobalTaskDescriptors.Clear();
        this.descriptorsMap.Clear();
        this.gameModesDescriptorsMap.Clear();

        for (int i = 0; i < globalTaskCount; ++i)
        {
            GlobalTaskDescriptor globalTaskDescriptor = new GlobalTaskDescriptor();
            globalTaskDescriptor.Load(reader);
            this.GlobalTaskDescriptors.Add(globalTaskDescriptor);
            // Dictionary.Add throws on a repeated GlobalTaskID, which stops loading with the
            // collections only partly filled, so IDs must be unique.
            this.descriptorsMap.Add(globalTaskDescriptor.GlobalTaskID, globalTaskDescriptor);

            for (int j = 0; j < globalTaskDescriptor.SupportedGameModesList.Count; ++j )
            {
                GameModes gameMode = globalTaskDescriptor.SupportedGameModesList[j];

                List<GlobalTaskDescriptor> descriptors = null;
                // Creates the list for a mode the first time that mode appears. A descriptor that
                // names the same mode twice is added to that mode's list twice.
                if (!this.gameModesDescriptorsMap.TryGetValue(gameMode, out descriptors))
                {
                    descriptors = new List<GlobalTaskDescriptor>();
                    this.gameModesDescriptorsMap.Add(gameMode, descriptors);
                }

                descriptors.Add(globalTaskDescriptor);
            }
        }
    }
}
