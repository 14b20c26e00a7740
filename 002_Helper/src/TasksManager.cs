/*
 * Keeps a player's four kinds of tasks (plain tasks, challenge tasks, global tasks and quest
 * tasks) and moves them forward in response to time and game events. Each kind lives in its own
 * collection. Challenge, global and quest tasks also keep an ID set, which the refresh passes
 * check so the same descriptor is not started twice. Tick does the time-driven work each frame: it
 * ticks plain tasks, expires and starts challenge and global tasks, runs the delayed or requested
 * quest refresh, and rotates the daily contract. The On... handlers are called by gameplay code;
 * they add progress to matching active tasks and show HUD messages, while Save and Load keep all
 * of this state in one fixed stream order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using CommonNetwork;

/// <summary>
/// Implements Save and Load as a matched pair. Every block Save writes must be read back by Load in
/// the same position, or every later read in the stream is misaligned.
/// </summary>
public class TasksManager : ISerializable
{
    /// <summary>
    /// Save format number, written first by Save. Load gates its blocks on the number it reads
    /// back: generated quests need at least 1, one block exists only at exactly 2 and is read and
    /// thrown away, the special-contract cooldown needs 3, and the daily-contract expiration needs
    /// 4.
    /// </summary>
    protected const byte version = 4;
    
    public Player player;
    
    public ContractsBoard contractsBoard;
    
    /// <summary>
    /// Raised when the challenge list gains or loses entries. Every raise in this class is preceded
    /// by a null check, so having no subscriber is allowed.
    /// </summary>
    public System.Action OnChallengeTasksChanged;
    /// <summary>
    /// Raised when the global list changes, by refreshGlobalTasks, ResetGlobalTasks and
    /// CompleteGlobalTask.
    /// </summary>
    public System.Action OnGlobalTasksChanged;
    /// <summary>
    /// Raised after a quest refresh takes new quests, after a quest is completed, and by
    /// ProcessCustomQuestTaking.
    /// </summary>
    public System.Action OnQuestTasksChanged;

    /// <summary>
    /// Invoked as the last step of OnQuestTaskCompleted, after global-task progress for the quest
    /// has been counted.
    /// </summary>
    public System.Action<QuestTaskData> OnQuestTaskCompletion;
    /// <summary>
    /// Invoked only from OnQuestTaskDeliveryStarted. The quest is passed through unchanged.
    /// </summary>
    public System.Action<QuestTaskData> OnQuestTaskDeliveryStart;

    /// <summary>
    /// Backing flag for ShouldPlayerReturnToBase. Load sets it from completedFetchTasks,
    /// OnTaskCompleted raises it, and the fetch-decrement paths clear it once the counter reaches
    /// zero or below.
    /// </summary>
    private bool bPlayerShouldReturnToBase = false;

    /// <summary>
    /// Plain tasks, searched in list order. Several handlers stop at the first matching entry, so
    /// list order decides which of two matching tasks gets the progress.
    /// </summary>
    private List<TaskData> tasksList = new List<TaskData>();
    public List<TaskData> Tasks
    {
        get { return tasksList; }
    }
    
    /// <summary>
    /// Challenge tasks, capped by GameSettings.S.ChallengeTasksLimit whenever new ones are started.
    /// Completed entries stay here until CompleteChallengeTask removes them.
    /// </summary>
    private List<ChallengeTaskData> challengeTasksList = new List<ChallengeTaskData>();
    public List<ChallengeTaskData> ChallengeTasks
    {
        get { return challengeTasksList; }
    }
    
    /// <summary>
    /// Global tasks, capped by GameSettings.S.GlobalTasksLimit when new ones are started.
    /// </summary>
    private List<GlobalTaskData> globalTasksList = new List<GlobalTaskData>();
    public List<GlobalTaskData> GlobalTasks
    {
        get { return globalTasksList; }
    }
    
    /// <summary>
    /// Quest tasks in a hash set, so the iteration order is not the order in which quests were
    /// taken. The handlers that loop over it must not add or remove entries while they enumerate
    /// it, unless they leave the loop right away.
    /// </summary>
    private HashSet<QuestTaskData> questTasksSet = new HashSet<QuestTaskData>();
    public HashSet<QuestTaskData> QuestTasks
    {
        get { return questTasksSet; }
    }
    
    /// <summary>
    /// These ID sets sit beside the collections and answer "already running?" questions in constant
    /// time. refreshChallengeTasks, refreshGlobalTasks and refreshQuestTasks skip any descriptor
    /// whose ID is here, so an ID left behind after its task is gone blocks that descriptor from
    /// starting again.
    /// </summary>
    private HashSet<int> challengeTaskIDs = new HashSet<int>();
    private HashSet<int> globalTaskIDs = new HashSet<int>();
    private HashSet<int> questTaskIDs = new HashSet<int>();
    
    /// <summary>
    /// Maps a challenge descriptor ID to the Time.time at which refreshChallengeTasks turns it into
    /// a live challenge task. Entries are added when a descriptor has a positive ActivationDelay.
    /// </summary>
    private Dictionary<int, float> delayedChallengeTasksMap = new Dictionary<int, float>();
    /// <summary>
    /// Maps a quest giver ID to the data for its generated quest. RegisterGeneratedQuestData fills
    /// it, and AbandonOptionalQuest and RemoveGeneratedQuestData empty it.
    /// </summary>
    private Dictionary<int, GeneratedQuestData> generatedQuestsMap = new Dictionary<int, GeneratedQuestData>();
    
    /// <summary>
    /// Absolute wall-clock end of the special-contract cooldown, compared against
    /// Useful.GetCurrentTime rather than Time.time, so it is saved as ticks and stays valid across
    /// sessions. DateTime.MinValue means no cooldown has ever been set.
    /// </summary>
    private DateTime specialContractCooldownEndTime = DateTime.MinValue;
    /// <summary>
    /// Absolute wall-clock time at which the current daily contract runs out. Tick sets it six
    /// hours ahead each time it rotates the daily quest; DateTime.MinValue makes
    /// GetDailyContractTTL return zero.
    /// </summary>
    private DateTime daiylContractExpirationTime = DateTime.MinValue;
    
    /// <summary>
    /// Time.time at which the next quest refresh runs. Zero means no refresh is pending, which is
    /// why Tick tests for a value above zero and the zone handlers only set it when it is zero.
    /// </summary>
    private float nextQuestTasksRefreshTime = 0f;
    /// <summary>
    /// Throttles the daily-contract check in Tick to at most once per second, but only after the
    /// server time has been synced.
    /// </summary>
    private float nextDailyContractsRefreshTime = 0f;
    
    public bool ShouldPlayerReturnToBase
    {
        get { return bPlayerShouldReturnToBase; }

        // Private, so only the fetch-task bookkeeping in this class can change the flag. The
        // setter assigns only when the value differs and raises nothing.
        private set
        {
            if (bPlayerShouldReturnToBase != value)
            {
                bPlayerShouldReturnToBase = value;
            }
            return;
        }
    }

    /// <summary>
    /// Count of completed fetch tasks that have not yet been reported, removed or revoked.
    /// OnTaskCompleted increments it, and RemoveTask, RevokeTask and ReportCompletedTask decrement
    /// it.
    /// </summary>
    private int completedFetchTasks = 0;
    
    /// <summary>
    /// Both values are overwritten at the end of every Tick from that frame's scan of the quest
    /// set, so between ticks they reflect the last scan.
    /// </summary>
    public QuestTaskData CurrentDailyQuest { get; private set; }
    public QuestTaskData CurrentSpecialContract { get; private set; }
    
    /// <summary>
    /// Scratch collections reused between calls. tempIDsList gathers the delayed challenge IDs to
    /// drop, and tempItemsList is handed to TakePlayerItems.
    /// </summary>
    private BetterList<int> tempIDsList = new BetterList<int>();
    private BetterList<Item> tempItemsList = new BetterList<Item>();
    
    /// <summary>
    /// Starts true, so the first Tick that gets past refreshQuestTasks' mode and spawner checks
    /// takes every eligible quest. It is cleared when refreshQuestTasks gets past those checks or
    /// when ProcessCustomQuestTaking runs.
    /// </summary>
    public bool RefreshQuestsRequest = true;
    
    public TasksManager(Player player)
    {
        this.player = player;
        // The contracts board is owned by this manager and shares its player. Save and Load put
        // its data first in the stream, right after the version byte.
        contractsBoard = new ContractsBoard(player);
    }
    
    /// <summary>
    /// Clears tasks, ID sets, fetch counters and refresh timers. It leaves the recover-inventory tasks (the bags
    /// dropped at the death that restarts the game), delayedChallengeTasksMap, generatedQuestsMap and both contract
    /// DateTimes untouched.
    /// </summary>
    public void Reset()
    {
        // RemoveAll with this predicate keeps every RECOVER_INVENTORY task, so the
        // dropped-inventory tasks outlive the reset.
        tasksList.RemoveAll(task => task.Type != TaskTypes.RECOVER_INVENTORY);
        challengeTasksList.Clear();
        challengeTaskIDs.Clear();
        globalTasksList.Clear();
        globalTaskIDs.Clear();
        questTasksSet.Clear();
        questTaskIDs.Clear();
        bPlayerShouldReturnToBase = false;
        completedFetchTasks = 0;
        nextQuestTasksRefreshTime = 0f;

        nextDailyContractsRefreshTime = 0f;
        
        contractsBoard.Reset();
    }
    
    public void Save(BinaryWriter writer)
    {
        // The version always written is the current constant, so Save produces only the newest
        // layout. Load is what has to cope with older streams.
        writer.Write(version);
        
        // Written first after the version because Load reads the board back at the same position.
        contractsBoard.Save(writer);
        writer.Write(completedFetchTasks);
        // Stored as the time remaining rather than an absolute time, because Time.time restarts
        // each session. If no refresh was pending, this is a negative number (0 - Time.time), and
        // Load turns it back into zero.
        writer.Write(nextQuestTasksRefreshTime - Time.time);
        
        // Each delay is stored as time remaining, the same way as the quest refresh time. An entry
        // that is already overdue is saved as a negative number, and on Load it becomes a moment
        // in the past, so it activates on the first challenge refresh.
        writer.Write(delayedChallengeTasksMap.Count);
        foreach (KeyValuePair<int, float> item in delayedChallengeTasksMap)
        {
            writer.Write(item.Key);
            writer.Write(item.Value - Time.time);
        }
        
        // Each entry is written as the giver ID followed by the data's own Save. Load reads the ID
        // first and then calls GeneratedQuestData.Load to mirror this.
        writer.Write(generatedQuestsMap.Count);
        foreach (KeyValuePair<int, GeneratedQuestData> item in generatedQuestsMap)
        {
            writer.Write(item.Key);
            item.Value.Save(writer);
        }
        
        // All plain tasks are written, including RECOVER_INVENTORY ones, and Load rebuilds the
        // list from exactly this block.
        writer.Write(tasksList.Count);
        for (int i = 0; i < tasksList.Count; i++)
        {
            tasksList[i].Save(writer);
        }
        
        writer.Write(challengeTasksList.Count);
        for (int i = 0; i < challengeTasksList.Count; i++)
        {
            challengeTasksList[i].Save(writer);
        }
        
        writer.Write(globalTasksList.Count);
        for (int i = 0; i < globalTasksList.Count; i++)
        {
            globalTasksList[i].Save(writer);
        }
        
        // Quest tasks are written in the set's iteration order. Load adds them back to a set, so
        // their order has no meaning.
        writer.Write(questTasksSet.Count);
        foreach (QuestTaskData questTask in questTasksSet)
        {
            questTask.Save(writer);
        }

        // Raw ticks. DateTime.MinValue has zero ticks, so an unset time round-trips through new
        // DateTime(0) back to MinValue.
        writer.Write(specialContractCooldownEndTime.Ticks);
        writer.Write(daiylContractExpirationTime.Ticks);
    }
    
    /// <summary>
    /// Expects a stream written by Save with the same or an older version. Each block is read in
    /// Save's order, and blocks missing from older versions are skipped on the version byte.
    /// </summary>
    public void Load(BinaryReader reader)
    {
		// Clears every plain task, including RECOVER_INVENTORY ones, because Save wrote all of
		// them and they are read back below.
		tasksList.Clear();
		
        byte saveVersion = reader.ReadByte();
        
        contractsBoard.Load(reader);
        completedFetchTasks = reader.ReadInt32();
        // Adds the saved remaining delay to the current clock. A saved value of zero or less means
        // no refresh is pending, so the time stays zero.
        float questRefreshDelay = reader.ReadSingle();
        nextQuestTasksRefreshTime = questRefreshDelay > 0f ? Time.time + questRefreshDelay : 0f;
	    // The return-to-base flag is not stored. It is derived from the restored fetch counter, so
	    // a save with two completed fetch tasks loads with the flag set.
	    this.ShouldPlayerReturnToBase = (completedFetchTasks > 0);
        
        // Drops the board's taken-task records after the board is loaded. The plain-task loop
        // below then registers every generated task again, so the board matches the restored list.
        contractsBoard.ClearTakenTasks();
        
        delayedChallengeTasksMap.Clear();
        int delayedChallengeTasksCount = reader.ReadInt32();
        for (int i = 0; i < delayedChallengeTasksCount; i++)
        {
            int taskID = reader.ReadInt32();
            // Adds the current clock to the saved remaining delay. A value of 30 saved and
            // Time.time at 5 on load gives an activation time of 35.
            float activationTime = Time.time + reader.ReadSingle();
            delayedChallengeTasksMap.Add(taskID, activationTime);
        }
        
        // Streams from version 0 have no generated-quest block. For them the existing map is kept
        // as it was.
        if (saveVersion >= 1)
        {
            generatedQuestsMap.Clear();
            int generatedQuestsCount = reader.ReadInt32();
            for (int i = 0; i < generatedQuestsCount; i++)
            {
                // The giver ID comes before the quest data in the stream, so it must be read
                // before generatedQuest.Load.
                GeneratedQuestData generatedQuest = new GeneratedQuestData(player);
                
                int questGiverID = reader.ReadInt32();
                generatedQuest.Load(reader);
                
                generatedQuestsMap.Add(questGiverID, generatedQuest);
            }
        }
        
        // Present in every version, so it is read without a version check.
        int tasksCount = reader.ReadInt32();
        for (int i = 0; i < tasksCount; i++)
        {
            TaskData task = new TaskData(player);
            task.Load(reader);
            tasksList.Add(task);
            
            // Generated plain tasks are the ones the contracts board tracks, so each one is
            // registered again with the board.
            if (task.IsGenerated)
            {
                contractsBoard.RegisterTakenTask(task);
            }
        }
        
        // The list and its ID set are cleared together and refilled together, keeping them in
        // step.
        challengeTasksList.Clear();
        challengeTaskIDs.Clear();
        int challengeTasksCount = reader.ReadInt32();
        for (int i = 0; i < challengeTasksCount; i++)
        {
            ChallengeTaskData challengeTask = new ChallengeTaskData(player);
            challengeTask.Load(reader);
            challengeTasksList.Add(challengeTask);
            challengeTaskIDs.Add(challengeTask.ID);
        }
        
        globalTasksList.Clear();
        globalTaskIDs.Clear();
        int globalTasksCount = reader.ReadInt32();
        for (int i = 0; i < globalTasksCount; i++)
        {
            GlobalTaskData globalTask = new GlobalTaskData(player);
            // The task is read in full before the completion check, so the stream stays aligned
            // even when the task is then dropped.
            globalTask.Load(reader);
            
            // don't load tasks that were completed
            GlobalTaskDescriptor descriptor = GlobalTasksSettings.S.GetDescriptor(globalTask.ID);
            // Skips a task whose descriptor no longer exists or which the global player data
            // already counts as completed. Such a task leaves no entry in the list or the ID set.
            if (descriptor == null || GlobalPlayerData.S.IsGlobalTaskCompleted(globalTask.ID)) continue;
            
            globalTasksList.Add(globalTask);
            globalTaskIDs.Add(globalTask.ID);
        }
        
        questTasksSet.Clear();
        questTaskIDs.Clear();
        int questTasksCount = reader.ReadInt32();
        for (int i = 0; i < questTasksCount; i++)
        {
            QuestTaskData questTask = new QuestTaskData(player);
            questTask.Load(reader);
            // Restores the quest ID set from the loaded tasks, so refreshQuestTasks does not start
            // these descriptors again.
            questTasksSet.Add(questTask);
            questTaskIDs.Add(questTask.ID);
        }
        
        // Only version 2 streams have this block: a count followed by pairs of an int and a long.
        // They are read and thrown away so that the reads after them start at the right position.
        if (saveVersion == 2)
        {
            int generatedQuestResetsCount = reader.ReadInt32();
            for (int i = 0; i < generatedQuestResetsCount; i++)
            {
                int questGiverID = reader.ReadInt32();
                long resetTime = reader.ReadInt64();
            }
        }
        // Older streams leave specialContractCooldownEndTime unchanged by the load.
        if (saveVersion >= 3)
        {
            long specialContractCooldownEndTicks = reader.ReadInt64();

            specialContractCooldownEndTime = new DateTime(specialContractCooldownEndTicks);
        }
        // A version 3 stream ends before this value, so the daily expiration keeps whatever value
        // it had before Load was called.
        if (saveVersion >= 4)
        {
            long dailyContractEndTicks = reader.ReadInt64();

            daiylContractExpirationTime = new DateTime(dailyContractEndTicks);
        }
    }
    
    /// <summary>
    /// Runs once per frame from the owner, in this order: tick plain tasks, update challenges,
    /// update global tasks, handle the quest timer and expiries, refresh quests, then rotate the
    /// daily contract. CurrentDailyQuest and CurrentSpecialContract are published last.
    /// </summary>
    public void Tick()
    {
        for (int i = 0; i < tasksList.Count; i++)
        {
            TaskData task = tasksList[i];
            task.Tick();
        }
        
        // The challenge refresh can save a checkpoint, so it runs before any quest state changes
        // this frame.
        refreshChallengeTasks();
        refreshGlobalTasks();

        bool bRefreshRewards = false;
        
        // The refresh timer fires once. With PrimaryQuestsDelay at 10 and a quest completed at
        // Time.time 100, the timer is 110; the first Tick at or after 110 resets it to zero and
        // asks for a refresh.
        if (nextQuestTasksRefreshTime > 0f && Time.time >= nextQuestTasksRefreshTime)
        {
            nextQuestTasksRefreshTime = 0f;
            bRefreshRewards = true;
        }
        
        // Despite its name, this holds the non-expired daily generated quest found in the scan, or
        // the newly created one further down. It is what becomes CurrentDailyQuest.
        QuestTaskData expiredDailyQuest = null;
        QuestTaskData activeSpecialContract = null;
        
        // The scan stops at the first expired quest it handles, so on that frame daily and special
        // quests later in the set are not seen. CurrentDailyQuest or CurrentSpecialContract can
        // then be null for one frame.
        foreach (QuestTaskData questTask in questTasksSet)
        {
            if (questTask.IsExpired)
            {
                // For a HOLD_OUT quest, running out the timer is the goal, so expiry completes it
                // instead of failing it.
                if (questTask.Type == TaskTypes.HOLD_OUT)
                {
                    questTask.State = BaseTaskData.States.COMPLETED;

                    // Same scheduling as CompleteQuestTask: primary quests, or any quest in
                    // second-map mode, delay the next refresh by PrimaryQuestsDelay seconds.
                    if (questTask.IsPrimaryQuest || GlobalPlayerData.S.IsSecondMapMode())
                    {
                        nextQuestTasksRefreshTime = Time.time + GameSettings.S.PrimaryQuestsDelay;
                    }
                    // Leaving here means only one expired quest is handled per frame. It also ends
                    // the enumeration before the set could be enumerated further after the failure
                    // branch removes an entry.
                    break;
                }
                else if (null != HUD.Instance)
                {
                    questTask.State = BaseTaskData.States.FAILED;
                    // Removes the quest from the set but not its ID. Only the optional-quest
                    // branch below clears the ID, through AbandonOptionalQuest, so a failed
                    // primary or adventure quest is not generated again by refreshQuestTasks.
                    questTasksSet.Remove(questTask);

                    // In adventure mode any quest failure ends the run. The message box's only
                    // button returns to the game menu.
                    if (CommonNetwork.GameModes.ADVENTURE == GlobalPlayerData.S.CurrentGameMode)
                    {
                        UIMessageBoxSettings settings = new UIMessageBoxSettings();
                        settings.Mode = UIMessageBox.Modes.OK;

                        settings.Message = Locale.Instance.Get("UI/Messages/AdventureFail");
                        settings.LeftButtonText = Locale.Instance.Get("UI/Global/Ok");
                        settings.OnLeftButtonClick = () =>
                        {
                            Useful.ReturnToGameMenu();
                        };

                        UIMessageBox.Show(settings);
                    }
                    else if (!questTask.IsPrimaryQuest)
                    {
                        // Frees the quest ID, the quest giver's story entry and any
                        // generated-quest data, then tells the HUD and shows the failure message
                        // with the quest title.
                        AbandonOptionalQuest(questTask);
                        HUD.Instance.OnPlayerAbandonedSecondaryQuestTask(questTask);

                        UI.ShowSimpleMessageBox(string.Format(Locale.Instance.Get("UI/FailedQuest"), questTask.Title));
                    }
                    break;
                }
            }
            else if (questTask.IsGeneratedQuest)
            {
                if (questTask.IsDaily)
                {
                    expiredDailyQuest = questTask;
                }
                else if (questTask.IsSpecial)
                {
                    activeSpecialContract = questTask;
                }
            }
        }

        bool bForbidTasksProcessing = false;
        
        // Refreshes either on an explicit request or when the delayed timer has just fired.
        // bForbidTasksProcessing comes back true when an auto-switch quest already made the HUD
        // process its active task.
        if (RefreshQuestsRequest || bRefreshRewards)
        {
            refreshQuestTasks(out bForbidTasksProcessing);
        }

        // Avoids a second ProcessActiveTask call in the same frame after an auto-switch. It only
        // happens for refreshes started by the timer.
        if (bRefreshRewards && !bForbidTasksProcessing && null != HUD.Instance)
        {
            HUD.Instance.ProcessActiveTask(true);
        }

        // Runs at most once per second, and only when a DayController exists. If the server time
        // was never synced, the throttle time is not moved, so the check is tried again on every
        // frame until sync succeeds.
        if (Time.time >= nextDailyContractsRefreshTime && DayController.HasInstance())
        {
            bool bServerTimeSynked = Useful.WasServerTimeEverSyncked();
            if (bServerTimeSynked)
            {
                // Zero when the expiration time is unset or has passed. This one value both fails
                // an overdue daily quest and allows a new one.
                TimeSpan dailyQuestTtl = GetDailyContractTTL();
                // A daily quest that is not completed when time runs out is failed, removed and
                // abandoned. Clearing the local variable lets the block below create the next one
                // in the same pass.
                if (expiredDailyQuest != null && expiredDailyQuest.State != BaseTaskData.States.COMPLETED && dailyQuestTtl == TimeSpan.Zero)
                {
                    expiredDailyQuest.State = BaseTaskData.States.FAILED;
                    questTasksSet.Remove(expiredDailyQuest);
                    AbandonOptionalQuest(expiredDailyQuest);
                    expiredDailyQuest = null;
                }

                // A completed daily quest still in the set keeps this variable non-null, so no new
                // daily quest is made until CompleteQuestTask removes the finished one.
                if (expiredDailyQuest == null && dailyQuestTtl == TimeSpan.Zero)
                {
                    // Asks for a random available descriptor without registering data; a null
                    // result means none is available right now.
                    QuestTaskDescriptor dailyQuestDescriptor = QuestGiver.GetAvailableQuestDescriptor(6, bSelectRandom: true, bRegisterData: false);
            
                    if (dailyQuestDescriptor != null)
                    {
                        expiredDailyQuest = dailyQuestDescriptor.GenerateTask(player);
                        // The daily mark is set before registration, so RegisterQuestTask and the
                        // player's TakeQuestTask already see a daily quest.
                        expiredDailyQuest.IsDaily = true;
                    
                        RegisterQuestTask(dailyQuestDescriptor, expiredDailyQuest);
                        // Spawners are told about the new quest straight away, as
                        // refreshQuestTasks does after quests that need a checkpoint.
                        MasterSpawner.S.UpdateSpawnersQuest();

                        player.PlayerData.WasDailyQuestReported = false;
                    }

                    DateTime currentTime = Useful.GetCurrentTime();
                    // The expiration moves six hours ahead even when no descriptor was found, so
                    // the next attempt waits for that window. A rotation at 09:30 gives 15:30.
                    daiylContractExpirationTime = currentTime.AddHours(6);
                }

                // Reached only after a successful server-time sync. The daily block then rests for
                // one second of game time.
                nextDailyContractsRefreshTime = Time.time + 1f;
            }
        }
        
        // Published on every Tick, so these become null as soon as a frame's scan no longer finds
        // the quests.
        CurrentDailyQuest = expiredDailyQuest;
        CurrentSpecialContract = activeSpecialContract;
    }
    
    /// <summary>
    /// Always raises OnChallengeTasksChanged, even when the list was already empty. The refresh on
    /// the next Tick may start challenges again from the descriptors.
    /// </summary>
    public void ResetChallengeTasks(bool bResetCompletedTaskIDs)
    {
        challengeTasksList.Clear();
        challengeTaskIDs.Clear();

        if (bResetCompletedTaskIDs)
        {
            // Clearing the player's completed-challenge map is optional and separate from clearing
            // the live list.
            player.PlayerData.ClearCompletedChallengeTasksMap();
        }

        if (null != OnChallengeTasksChanged)
        {
            OnChallengeTasksChanged();
        }
    }
    
    /// <summary>
    /// Mirrors ResetChallengeTasks for global tasks, with completion kept in the global player data
    /// instead of the per-player data.
    /// </summary>
    public void ResetGlobalTasks(bool bResetCompletedTaskIDs)
    {
        globalTasksList.Clear();
        globalTaskIDs.Clear();

        if (bResetCompletedTaskIDs)
        {
            GlobalPlayerData.S.ClearCompletedGlobalTaskIDs();
        }

        if (null != OnGlobalTasksChanged)
        {
            OnGlobalTasksChanged();
        }
    }
    
    /// <summary>
    /// True only for a quest that is taken, has this ID, is active and was taken in the location
    /// the player has loaded. A completed, failed or elsewhere-taken quest returns false.
    /// </summary>
    public bool IsQuestTaskActive(int questTaskID)
    {
        foreach (QuestTaskData questTask in questTasksSet)
        {
            if (questTask.IsTaken &&
                questTask.ID == questTaskID &&
                questTask.State == BaseTaskData.States.ACTIVE &&
                questTask.TakenLocationID == player.LoadedLocationID
               )
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A cooldown end of DateTime.MinValue is never later than now, so an unset cooldown reads as
    /// not on cooldown.
    /// </summary>
    public bool IsSpecialContractOnCooldown()
    {
        DateTime currentTime = Useful.GetCurrentTime();

        if (specialContractCooldownEndTime > currentTime) return true;
        
        return false;
    }

    /// <summary>
    /// Moves the end time earlier by the given hours, and leaves an unset cooldown unset. Reducing
    /// past the current time simply ends the cooldown, because IsSpecialContractOnCooldown then
    /// returns false.
    /// </summary>
    public void ReduceSpecialContractCooldown(float hours)
    {
        if (specialContractCooldownEndTime != DateTime.MinValue)
        {
            specialContractCooldownEndTime = specialContractCooldownEndTime.AddHours(-hours);
        }
    }

    /// <summary>
    /// Remaining cooldown. It is never negative, because times already past give TimeSpan.Zero.
    /// </summary>
    public TimeSpan GetSpecialCooldownTTL()
    {
        DateTime currentTime = Useful.GetCurrentTime();
        if (specialContractCooldownEndTime > currentTime) return specialContractCooldownEndTime - currentTime;
        
        return TimeSpan.Zero;
    }
    
    /// <summary>
    /// Remaining daily-contract time, floored at zero. Tick treats zero as the trigger for failing
    /// the old daily quest and making a new one.
    /// </summary>
    public TimeSpan GetDailyContractTTL()
    {
        DateTime currentTime = Useful.GetCurrentTime();
        if (daiylContractExpirationTime > currentTime) return daiylContractExpirationTime - currentTime;

        return TimeSpan.Zero;
    }
    
    /// <summary>
    /// Uses only the Hours and Minutes components, so seconds are dropped. A TTL of 5h 42m 30s is
    /// shown through ConvertTime(5) and ConvertTime(42), joined by a colon in the short form or
    /// passed to the "UI/OfferTTL" format otherwise.
    /// </summary>
    public string GetDailyContractTTLString(Locale locale, bool bShort = false)
    {
        TimeSpan ttl = GetDailyContractTTL();
        
        return bShort ? UI.ConvertTime(ttl.Hours) + ":" + UI.ConvertTime(ttl.Minutes) : string.Format(locale.Get("UI/OfferTTL"), UI.ConvertTime(ttl.Hours), UI.ConvertTime(ttl.Minutes));
    }

    /// <summary>
    /// Same rule as ReduceSpecialContractCooldown: DateTime.MinValue stays unset. Cutting past now
    /// makes the TTL zero, and the next daily check in Tick then rotates the quest.
    /// </summary>
    public void ReduceDailyContractTime(float hours)
    {
        if (daiylContractExpirationTime != DateTime.MinValue)
        {
            daiylContractExpirationTime = daiylContractExpirationTime.AddHours(-hours);
        }
    }

    /// <summary>
    /// Clears the quest set, its IDs and the player's completed-quest IDs, then refreshes at once
    /// so every descriptor whose conditions now hold is taken again. The auto-switch flag that
    /// comes back is ignored here.
    /// </summary>
    public void ResetQuestTasks()
    {
        questTasksSet.Clear();
        questTaskIDs.Clear();

        player.PlayerData.ClearCompletedQuestTaskIDs();

        bool bForbidTasksProcessing = false;
        refreshQuestTasks(out bForbidTasksProcessing);
    }

    public void AbandonOptionalQuest(QuestTaskData questTask)
    {
        // Removes both the quest and its ID, so the descriptor can be generated again by a later
        // refresh if its conditions hold.
        questTasksSet.Remove(questTask);
        questTaskIDs.Remove(questTask.ID);
        
        QuestTaskDescriptor descriptor = QuestTasksSettings.S.GetQuestDescriptor(questTask.ID);
        if (null != descriptor)
        {
            // A negative QuestGiverID means the quest has no giver, so there is no giver entry or
            // generated data to clean up.
            if (descriptor.QuestGiverID >= 0)
            {
                // If this giver has an entry in the player's STORY2 available-quests map, it is
                // dropped along with the quest.
                bool bALTBookQuest = player.PlayerData.STORY2AvailableNPCQuestsMaps.ContainsKey(descriptor.QuestGiverID);
                if (bALTBookQuest)
                {
                    player.PlayerData.STORY2AvailableNPCQuestsMaps.Remove(descriptor.QuestGiverID);
                }
                
                if (descriptor.IsGeneratedQuest)
                {
                    // Generated quests also lose their per-giver data. Missing data is fine,
                    // because RemoveGeneratedQuestData does nothing for an unknown key.
                    RemoveGeneratedQuestData(descriptor.QuestGiverID);
                }
            }
        }
    }
    
    //--------------------------------------------------------------------------
    // Generated Quests
    //--------------------------------------------------------------------------

    public GeneratedQuestData GetGeneratedQuestData(int questGiverID)
    {
        // Returns null when this giver has no generated quest recorded.
        GeneratedQuestData resultData = null;

        return generatedQuestsMap.TryGetValue(questGiverID, out resultData) ? resultData : null;
    }
    
    public void RegisterGeneratedQuestData(int questGiverID, QuestTaskData generatedQuest)
    {
        // Creates fresh data for the giver. Dictionary.Add throws if the giver already has an
        // entry, so callers must remove the old one first.
        GeneratedQuestData generatedQuestData = new GeneratedQuestData(player);
        generatedQuestData.Quest = generatedQuest;
        // ResetTime is a Time.time value: now plus the notice board refresh time, with
        // GameSettings.S.NoticeBoardRefreshTime converted from game hours to real seconds by
        // DayController. OnSkippedHours later moves it earlier.
        generatedQuestData.ResetTime = Time.time + DayController.GHoursToRSeconds(GameSettings.S.NoticeBoardRefreshTime);
        generatedQuestsMap.Add(questGiverID, generatedQuestData);
    }
    
    /// <summary>
    /// Unknown giver IDs are ignored.
    /// </summary>
    public void RemoveGeneratedQuestData(int questGiverID)
    {
        if (generatedQuestsMap.ContainsKey(questGiverID))
        {
            generatedQuestsMap.Remove(questGiverID);
        }
    }
    
    //--------------------------------------------------------------------------
    
    private void refreshChallengeTasks()
    {
        // Does three passes over the challenge tasks: it settles active challenges (completes or
        // expires them), activates at most one overdue delayed challenge, then starts new
        // challenges from the descriptors up to the limit. Any change raises the event and saves a
        // checkpoint.
        bool bNewTasksTaken = false;
        
        // remove expired challenge tasks and process completed ones
        for (int i = challengeTasksList.Count - 1; i >= 0; i--)
        {
            // The loop walks backwards, so removing the current element does not shift any element
            // still to be visited.
            ChallengeTaskData challengeTask = challengeTasksList[i];
            if (challengeTask.State == BaseTaskData.States.ACTIVE)
            {
                // Challenges that cannot be completed early finish here once their count reaches
                // the target. With a target of 10, a CurrentAmount of 10 or more marks the task
                // COMPLETED, and it stays in the list until CompleteChallengeTask removes it.
                if (!challengeTask.CanBeCompletedPrematurely &&
                    challengeTask.TargetObjectsCount > 0 &&
                    challengeTask.CurrentAmount >= challengeTask.TargetObjectsCount)
                {
                    challengeTask.State = BaseTaskData.States.COMPLETED;
                    bNewTasksTaken = true;
                }
                else
                {
                    // Expiry is checked only for challenges that did not just reach their target
                    // in this pass.
                    if (challengeTask.IsExpired)
                    {
                        // A HOLD_OUT challenge succeeds by lasting until expiry, so expiry
                        // completes it.
                        if (challengeTask.Type == TaskTypes.HOLD_OUT)
                        {
                            challengeTask.State = BaseTaskData.States.COMPLETED;
                            bNewTasksTaken = true;
                        }
                        else
                        {
                            // The FAILED state is set only while a HUD exists, but the task and
                            // its ID are removed either way.
                            if (null != HUD.Instance)
                            {
                                challengeTask.State = BaseTaskData.States.FAILED;
                            }
                            challengeTasksList.Remove(challengeTask);
                            challengeTaskIDs.Remove(challengeTask.ID);
                            
                            bNewTasksTaken = true;
                        }
                    }
                }
            }
        }
        
        // determine if some delayed challenge tasks can be activated
        tempIDsList.Clear();
        // Activation times are compared with the current Time.time. The loop stops after the first
        // due entry, so each call activates at most one delayed challenge, and the ID is removed
        // after the loop because a Dictionary cannot be changed while a foreach walks it.
        foreach (KeyValuePair<int, float> pair in delayedChallengeTasksMap)
        {
            if (Time.time >= pair.Value)
            {
                ChallengeTaskDescriptor descriptor = ChallengeTasksSettings.S.GetDescriptor(pair.Key);

                // The descriptor is looked up again by its ID, and GenerateTask builds a fresh
                // task for this player.
                ChallengeTaskData challengeTask = descriptor.GenerateTask(player);
                challengeTasksList.Add(challengeTask);
                challengeTaskIDs.Add(challengeTask.ID);
                
                tempIDsList.Add(pair.Key);
                bNewTasksTaken = true;
                break;
            }
        }
        
        // Removes the activated ID from the delayed map, so the same delay is not triggered again
        // on the next pass.
        for (int i = 0; i < tempIDsList.size; i++)
        {
            delayedChallengeTasksMap.Remove(tempIDsList[i]);
        }
        
        // query possible challenge tasks and activate new ones
        List<ChallengeTaskDescriptor> descriptors = ChallengeTasksSettings.S.ChallengeTaskDescriptors;
        // Descriptors are tried in settings order, so when the limit is close, earlier descriptors
        // get the free slots first.
        for (int i = 0; i < descriptors.Count; i++)
        {
            // The limit is checked before each descriptor. Delayed entries do not count toward it
            // until they are activated. Challenges start only in a level (with a player to save).
            if (challengeTasksList.Count >= GameSettings.S.ChallengeTasksLimit || FPSPlayer.Instance == null)
            {
                break;
            }
            
            ChallengeTaskDescriptor descriptor = descriptors[i];
            // Skips descriptors already live or already waiting, which keeps one task per
            // descriptor between the list and the delayed map.
            if (!challengeTaskIDs.Contains(descriptor.ID) &&
                !delayedChallengeTasksMap.ContainsKey(descriptor.ID) &&
                descriptor.AreConditionsMet(player))
            {
                // With an ActivationDelay of 30 at Time.time 100, the descriptor waits in the
                // delayed map until 130. A delay of zero or less starts the task at once.
                if (descriptor.ActivationDelay > 0f)
                {
                    delayedChallengeTasksMap.Add(descriptor.ID, Time.time + descriptor.ActivationDelay);
                }
                else
                {
                    ChallengeTaskData challengeTask = descriptor.GenerateTask(player);
                    challengeTasksList.Add(challengeTask);
                    challengeTaskIDs.Add(challengeTask.ID);
                    
                    bNewTasksTaken = true;
                }
            }
        }

        if (bNewTasksTaken && null != OnChallengeTasksChanged)
        {
            OnChallengeTasksChanged();
        }

        // Any change, whether a completion, failure, delayed activation or new task, triggers a
        // full save: helper data, client data and a checkpoint.
        if (bNewTasksTaken)
        {
            if (null != HUD.Instance)
            {
                HUD.Instance.ShowCheckpointSaveIndicator();
            }
            FPSPlayer.Instance.SaveHelperData();
            GameClient.S.saveData();
            GameClient.S.SaveCheckpoint(true, true);
        }
    }
    
    private void refreshGlobalTasks()
    {
        // Works like the challenge refresh without the completion and delayed passes. It only
        // drops expired tasks and starts new ones, raises the event on change, and does not save.
        bool bNewTasksTaken = false;
        
        // remove expired global tasks
        for (int i = globalTasksList.Count - 1; i >= 0; i--)
        {
            GlobalTaskData globalTask = globalTasksList[i];
            if (globalTask.State == BaseTaskData.States.ACTIVE)
            {
                if (globalTask.IsExpired)
                {
                    // As with challenges, the FAILED state and the HUD message need a HUD, but
                    // removal happens without one too.
                    if (null != HUD.Instance)
                    {
                        globalTask.State = BaseTaskData.States.FAILED;
                        HUD.Instance.ShowMessage(new HUD.MessageData(globalTask), false);
                    }
                    globalTasksList.Remove(globalTask);
                    globalTaskIDs.Remove(globalTask.ID);
                    
                    bNewTasksTaken = true;
                }
            }
        }
		
		// query possible global tasks and activate new ones
        List<GlobalTaskDescriptor> descriptors = GlobalTasksSettings.S.GetDescriptors(GlobalPlayerData.S.CurrentGameMode);
        // GetDescriptors can return null for a game mode with no global tasks, and then nothing
        // new is started.
        if (null != descriptors)
        {
            for (int i = 0; i < descriptors.Count; i++)
            {
                if (globalTasksList.Count >= GameSettings.S.GlobalTasksLimit)
                {
                    break;
                }

                GlobalTaskDescriptor descriptor = descriptors[i];
                // The duplicate check uses the descriptor's GlobalTaskID, while the set is filled
                // from the generated task's ID.
                if (!globalTaskIDs.Contains(descriptor.GlobalTaskID) && descriptor.AreConditionsMet(player))
                {
                    GlobalTaskData globalTask = descriptor.GenerateTask(player);
					// The deadline comes from server time, not Time.time. A TimeLimit of 60 means
					// one hour from now on the server clock.
					globalTask.ExpirationTime = ServerTime.Now.AddMinutes(globalTask.TimeLimit);
                    globalTasksList.Add(globalTask);
                    globalTaskIDs.Add(globalTask.ID);

                    bNewTasksTaken = true;
                }
            }
        }

        if (bNewTasksTaken && null != OnGlobalTasksChanged)
        {
            OnGlobalTasksChanged();
        }
    }
    
    private void refreshQuestTasks(out bool bForbidTasksProcessing)
    {
        // Set to true only when an auto-switch quest has already made the HUD process its active
        // task, and Tick reads it to skip a second call.
        bForbidTasksProcessing = false;
        
        CommonNetwork.GameModes gameMode = GlobalPlayerData.S.CurrentGameMode;
        // Outside adventure and arena modes, quests are taken only when the player data allows
        // them.
        if (CommonNetwork.GameModes.ADVENTURE != gameMode && CommonNetwork.GameModes.Arena != gameMode && !player.PlayerData.AreQuestTasksAllowed) return;
        // These early returns leave RefreshQuestsRequest unchanged. A pending request therefore
        // retries on every Tick until the mode check passes and the spawner is ready.
        if (!MasterSpawner.IsReady) return;
        
        bool bNewTasksTaken = false;
        bool bCheckpointSaveRequired = false;
        bool bRespawnRequired = false;
        
		bool showCheckpointIndication = true;
		bool saveCheckpointData = true;
		
        List<QuestTaskDescriptor> descriptors = QuestTasksSettings.S.GetDescriptors(GlobalPlayerData.S.CurrentMapID);
        if (null != descriptors)
        {
            for (int i = 0; i < descriptors.Count; i++)
            {
                QuestTaskDescriptor descriptor = descriptors[i];
                // Every eligible descriptor for the current map is taken in a single pass, with no
                // limit. The ID set stops a descriptor from being taken twice.
                if (!questTaskIDs.Contains(descriptor.QuestTaskID) && descriptor.AreConditionsMet(player))
                {
                    QuestTaskData questTask = GenerateQuestTask(descriptor);
                    bNewTasksTaken = true;
                    
                    // When several primary or tutorial quests are taken in one pass, the
                    // checkpoint indicator and save flags of the last one decide what happens.
                    if (questTask.IsPrimaryQuest || GlobalPlayerData.S.CurrentGameMode == CommonNetwork.GameModes.TUTORIAL)
                    {
                        bCheckpointSaveRequired = true;
						showCheckpointIndication = descriptor.ShowCheckpointIndication;
						saveCheckpointData = descriptor.SaveCheckpointData;
                    }
                    
                    // Auto-switch quests become the HUD's active task at once, and the HUD is told
                    // that an optional quest was taken.
                    if (descriptor.IsAutoSwitch && null != HUD.Instance)
                    {
                        HUD.Instance.ProcessActiveTask(true);
                        HUD.Instance.OnTakeOptionalQuest(questTask);
                        bForbidTasksProcessing = true;

                        // An auto-switched quest with a positive RequiredDay needs a spawner
                        // update even when no checkpoint save is needed.
                        if (descriptor.RequiredDay > 0)
                        {
                            bRespawnRequired = true;
                        }
                    }
                }
            }
        }
		
		// Cleared only after the checks above pass, so the request counts as served even when no
		// descriptor matched.
		RefreshQuestsRequest = false;
		
        if (bNewTasksTaken && null != OnQuestTasksChanged)
        {
            OnQuestTasksChanged();
        }
        
        // The save needs a primary or tutorial quest taken in this pass and a last such descriptor
        // that allows checkpoint data to be saved.
        if (bCheckpointSaveRequired && saveCheckpointData)
        {
			if (showCheckpointIndication && null != HUD.Instance)
			{
				HUD.Instance.ShowCheckpointSaveIndicator();
			}
            FPSPlayer.Instance.SaveHelperData();
            GameClient.S.saveData();
            GameClient.S.SaveCheckpoint(true, true);
        }

        // Spawners are refreshed for any primary or tutorial quest, even when the descriptor
        // turned off the checkpoint save.
        if (bCheckpointSaveRequired || bRespawnRequired)
        {
            MasterSpawner.S.UpdateSpawnersQuest();
        }
        
        // Called on every refresh that gets past the checks, whether or not a quest was taken.
        if (null != OutburstController.S)
        {
            OutburstController.S.QuestTaken();
        }
    }
    
    public QuestTaskData GenerateQuestTask(QuestTaskDescriptor descriptor)
    {
        // Generates the task from the descriptor, then registers it through the same path Tick
        // uses for daily quests.
        QuestTaskData questTask = descriptor.GenerateTask(player);
        return RegisterQuestTask(descriptor, questTask);
    }
    
    /// <summary>
    /// Adds the quest, hands it to the player with the loaded location, applies the descriptor's
    /// side effects (recipes, unlocked actions, UI highlight), and sets the quest's starting
    /// progress from the current game state. It returns the same quest object it was given.
    /// </summary>
    public QuestTaskData RegisterQuestTask(QuestTaskDescriptor descriptor, QuestTaskData questTask)
    {
        questTasksSet.Add(questTask);
        questTaskIDs.Add(questTask.ID);
        
        // The taken location recorded here is what the event handlers compare with
        // player.LoadedLocationID when they decide whether a quest gets progress.
        player.TakeQuestTask(questTask, player.LoadedLocationID);
        
        // Recipes listed on the descriptor are learned as soon as the quest is taken.
        for (int i = 0; i < descriptor.LearnedRecipeIDsList.Count; i++)
        {
            int recipeID = descriptor.LearnedRecipeIDsList[i];
            player.PlayerData.LearnRecipe(recipeID);
        }
        
        // Only these two unlock types change player data; any other value is ignored here.
        switch (descriptor.UnlockedActionType)
        {
            case QuestTaskDescriptor.UnlockedActionTypes.ALLOW_INVENTORY_ACCESS:
                player.PlayerData.IsInventoryAvailable = true;
                if (null != HUD.Instance)
                {
                    HUD.Instance.OnFunctionalityUnlock(descriptor.UnlockedActionType);
                }
                break;
            
            case QuestTaskDescriptor.UnlockedActionTypes.ALLOW_THROWABLE_WEAPONS:
                player.PlayerData.IsWeaponThrowingAvailable = true;
                if (null != HUD.Instance)
                {
                    HUD.Instance.OnFunctionalityUnlock(descriptor.UnlockedActionType);
                }
                break;
        }
        
        // Highlighting is skipped only for NONE. Every other type adds a highlight with the
        // descriptor's target and timeout.
        if (descriptor.UIHilightedElementType != QuestTaskDescriptor.UIHilightedElementTypes.NONE)
        {
            UIHilight.AddToScene(descriptor.UIHilightedElementType, descriptor.UIHilightType, descriptor.TargetID, descriptor.UIHilightTimeout);
        }

        // Starting progress reflects what the player already has, so a quest can begin partly or
        // fully done.
        switch (questTask.Type)
        {
            case TaskTypes.FIND_ITEM:
                // The whole inventory amount of the target item counts toward the quest when it is
                // taken.
                questTask.CurrentAmount = player.Inventory.GetTotalAmount(questTask.TargetID);
                break;
            
            case TaskTypes.LEARN_RECIPE:
                BookItem bookItem = (BookItem)ShopsManager.S.GetAnyShopItem(questTask.TargetID);
                
                if (null != bookItem)
                {
                    // A book whose LinkedRecipeIDs list is empty counts as all learned, so such a
                    // quest is completed right away.
                    bool bAllRecipesLearned = true;
                
                    for (int i = 0; i < bookItem.LinkedRecipeIDs.Count; i++)
                    {
                        if (!player.PlayerData.IsRecipeLearned(bookItem.LinkedRecipeIDs[i]))
                        {
                            bAllRecipesLearned = false;
                            break;
                        }
                    }
                    
                    if (bAllRecipesLearned)
                    {
                        questTask.State = BaseTaskData.States.COMPLETED;
                    }
                }
            break;
            
            case TaskTypes.USE_ITEM:
                // Counts objects of the target item already placed in the world. A null item or an
                // item type not listed below leaves the count at zero.
                Item item = ShopsManager.S.GetAnyShopItem(questTask.TargetID);
                int allItemsCount = 0;
                if (item != null)
                {
                    switch (item.Type)
                    {
                        case Item.Types.ANVIL:
                            allItemsCount = Anvil.GetAnvilsCount(item.ID);
                        break;
                        
                        case Item.Types.CAMPFIRE:
                            allItemsCount = Campfire.GetCampfiresCount(item.ID, false);
                        break;
                        
                        case Item.Types.FIREPLACE:
                            allItemsCount = Fireplace.GetFireplacesCount(item.ID, false);
                        break;
                        
                        case Item.Types.FUMATORY:
                            allItemsCount = Fumatory.GetFumatoriesCount(item.ID, false);
                        break;
                        
                        case Item.Types.LAB_BENCH:
                            allItemsCount = LabBench.GetLabBenchesCount(item.ID);
                        break;
                        
                        case Item.Types.METAL_WORKBENCH:
                            allItemsCount = MetalWorkbench.GetMetalWorkbenchesCount(item.ID);
                        break;
                        
                        case Item.Types.POT_STILL:
                            allItemsCount = PotStill.GetPotStillsCount(item.ID);
                        break;
                        
                        case Item.Types.SANCTUARY:
                            allItemsCount = Sanctuary.GetSanctuariesCount(item.ID);
                        break;
                        
                        case Item.Types.SIMPLE_CONSTRUCTION:
                            allItemsCount = SimpleConstruction.GetSimpleConstructionsCount(item.ID, false);
                        break;
                        case Item.Types.SPAWN_CONSTRUCT:
                            allItemsCount = SpawnerConstruct.GetSpawnerConstructsCount(item.ID);
                        break;
                        
                        case Item.Types.STOVE:
                            allItemsCount = Stove.GetStovesCount(item.ID, false);
                        break;
                        
                        case Item.Types.TRAP:
                            allItemsCount = TrapTrigger.GetTrapsCount(item.ID);
                        break;
                        
                        case Item.Types.TURRET:
                            allItemsCount = Turret.GetTurretsCount(item.ID);
                        break;
                        
                        case Item.Types.WAREHOUSE:
                            allItemsCount = WarehouseTrigger.GetWarehouseCount(item.ID);
                        break;
                        
                        case Item.Types.WORKBENCH:
                            allItemsCount = Workbench.GetWorkbenchesCount(item.ID);
                        break;
                    }
                }
                questTask.CurrentAmount = allItemsCount;
            break;
        }
        
        return questTask;
    }
    
    public void ProcessCustomQuestTaking(QuestTaskDescriptor descriptor)
    {
        // Covers the bookkeeping after a quest is taken outside refreshQuestTasks. It clears the
        // request, notifies listeners, saves a checkpoint if the descriptor wants one, and always
        // updates spawners and the HUD's active task.
        RefreshQuestsRequest = false;
        
        if (null != OnQuestTasksChanged)
        {
            OnQuestTasksChanged();
        }

        if (descriptor.SaveCheckpointData)
        {
            if (descriptor.ShowCheckpointIndication && null != HUD.Instance)
            {
                HUD.Instance.ShowCheckpointSaveIndicator();
            }

            FPSPlayer.Instance.SaveHelperData();
            GameClient.S.saveData();
            GameClient.S.SaveCheckpoint(true, true);
        }

        MasterSpawner.S.UpdateSpawnersQuest();
		
        if (null != OutburstController.S)
        {
            OutburstController.S.QuestTaken();
        }
        
        if (null != HUD.Instance)
        {
            HUD.Instance.ProcessActiveTask(true);
        }
    }
    
    public void AddTask(TaskData task)
    {
		// The deadline is set from server time when the task is added. A TimeLimit of 30 means
		// half an hour from now on the server clock.
		task.ExpirationTime = ServerTime.Now.AddMinutes(task.TimeLimit);
        // Points the task back at this manager's player, whatever player it had before.
        task.player = player;
        tasksList.Add(task);

        if (null != HUD.Instance)
        {
            // The HUD shows the new task before its starting progress is counted.
            HUD.Instance.ShowMessage(new HUD.MessageData(task), false);
        }
        
        // for the cases where the available amounts of a Find-and-Give task are already in the player's inventory
        List<Item> items = player.Inventory.GetItemsByID(task.TargetID);
        if (null != items)
        {
            // All stacks of the target item add up. Stacks of 2 and 3 raise CurrentAmount by 5 on
            // top of whatever the task already held.
            for (int i = 0; i < items.Count; i++)
            {
                Item item = items[i];
                task.CurrentAmount += item.Amount;
            }
        }
        
        // checkTaskCompletion only reads the state and returns whether it is COMPLETED; its result
        // is not used here.
        checkTaskCompletion(task);
    }
    
    public void RemoveTask(TaskData task)
    {
        // Only completed fetch tasks were counted by OnTaskCompleted, so only they lower the
        // counter here. The flag clears when the counter reaches zero or below.
        if (task.State == BaseTaskData.States.COMPLETED && task.IsFetchTask)
        {
            completedFetchTasks--;
            if (completedFetchTasks <= 0)
            {
                this.ShouldPlayerReturnToBase = false;
            }
        }

        // Unlike RevokeTask, this does not release the task from the contracts board.
        tasksList.Remove(task);
    }
    
    public bool ContainsTask(TaskData task)
    {
        // Uses the list's Contains, so the lookup goes through the task type's equality.
        return tasksList.Contains(task);
    }
    
    public int CountTasksByState(BaseTaskData.States state, int locationID)
    {
        // A negative locationID counts tasks in every location, and any other value counts only
        // tasks with that LocationID. The same filter applies to the GetTasks and GetTasksCount
        // overloads below.
        int count = 0;
        for (int i = 0; i < tasksList.Count; i++)
        {
            TaskData task = tasksList[i];
            if (task.LocationID == locationID || locationID < 0)
            {
                if (task.State == state)
                {
                    count++;
                }
            }
        }
        return count;
    }

    public void GetTasks(TaskTypes type, int locationID, ref List<TaskData> list)
    {
        // The caller's list is cleared first, so it ends up holding only this call's matches and
        // can be reused between calls without new allocations.
        list.Clear();
        for (int i = 0; i < tasksList.Count; i++)
        {
            TaskData task = tasksList[i];
            if (task.LocationID == locationID || locationID < 0)
            {
                if (task.Type == type)
                {
                    list.Add(task);
                }
            }
        }
    }

    public void GetTasks(TaskTypes type, BaseTaskData.States state,
                         int locationID, ref List<TaskData> list)
    {
        list.Clear();
        for (int i = 0; i < tasksList.Count; i++)
        {
            TaskData task = tasksList[i];
            if (task.LocationID == locationID || locationID < 0)
            {
                if (task.Type == type && task.State == state)
                {
                    list.Add(task);
                }
            }
        }
    }

    /// <summary>
    /// With a negative locationID this equals tasksList.Count.
    /// </summary>
    public int GetTasksCount(int locationID)
    {
        int count = 0;
        for (int i = 0; i < tasksList.Count; i++)
        {
            TaskData task = tasksList[i];
            if (task.LocationID == locationID || locationID < 0)
            {
                count++;
            }
        }
        return count;
    }

    public int GetTasksCount(TaskTypes type, int locationID)
    {
        int count = 0;
        for (int i = 0; i < tasksList.Count; i++)
        {
            TaskData task = tasksList[i];
            if (task.LocationID == locationID || locationID < 0)
            {
                if (task.Type == type)
                {
                    count++;
                }
            }
        }
        return count;
    }

    public int GetTasksCount(TaskTypes type, int locationID,
                             BaseTaskData.States state)
    {
        int count = 0;
        for (int i = 0; i < tasksList.Count; i++)
        {
            TaskData task = tasksList[i];
            if (task.LocationID == locationID || locationID < 0)
            {
                if (task.Type == type && task.State == state)
                {
                    count++;
                }
            }
        }
        return count;
    }

    public void GiveItems(ItemsStorage chest)
    {
        if (null != chest)
        {
            // The loop ends only when the chest's item count drops to zero, so it relies on
            // AddItem taking chest[0] out of the chest each time.
            while(chest.ItemsCount > 0)
            {
                player.Inventory.AddItem(chest[0]);
            }
        }
    }
    
    public void ReportCompletedTask(TaskData task)
    {
        // Only tasks that are no longer active are handled. Active tasks pass through with no
        // effect, and a failed task is only released from the board below.
        if (task.State != BaseTaskData.States.ACTIVE)
        {
            if (task.State == BaseTaskData.States.COMPLETED)
            {
                // Marking the task reported comes before the HUD message, so the message is built
                // from the reported task.
                task.IsReported = true;
                
                if (null != HUD.Instance)
                {
                    HUD.Instance.ShowMessage(new HUD.MessageData(task), false);
                }

                if (task.Type == TaskTypes.FIND_ITEM)
                {
                    List<Item> itemsByID = player.Inventory.GetItemsByID(task.TargetID);
                    if (null != itemsByID)
                    {
                        // we need to remove those items as we've done with them
                        int remainingDeliveryAmount = task.TargetObjectsCount;
                        // Takes the target count from the stacks in inventory order. For a target
                        // of 5 with stacks of 3 and 4, the first drops to 0, leaving 2 to take,
                        // and the second drops to 2.
                        for (int i = 0; i < itemsByID.Count; i++)
                        {
                            Item item = itemsByID[i];
                            int amount = Math.Min(remainingDeliveryAmount, item.Amount);
                            item.Amount -= amount;
                            remainingDeliveryAmount -= amount;

                            if (remainingDeliveryAmount <= 0) break;
                        }
                    }
                }
                
                // Completed fetch tasks pay out here: the counter goes down, and the player gets
                // the experience, in-game money and any reward chest.
                if (task.IsFetchTask)
                {
                    completedFetchTasks--;
                    if (completedFetchTasks <= 0)
                    {
                        this.ShouldPlayerReturnToBase = false;
                    }

                    player.PlayerData.AddExperience(task.RewardsData.Experience);
                    player.PlayerData.AddMoney(Item.CurrencyTypes.Ingame, task.RewardsData.Money);
                    if (task.RewardsData.Chest != null)
                    {
                        GiveItems(task.RewardsData.Chest);
                    }
                }
            }
            
            // Both completed and failed tasks are released from the contracts board, but the task
            // stays in tasksList.
            contractsBoard.RemoveTakenTask(task);
        }
    }
    
    public bool CompleteChallengeTask(ChallengeTaskData challengeTask)
    {
        // The player decides whether the report succeeds. Only then are the task and its ID
        // removed and listeners told.
        if (player.ReportCompletedChallengeTask(challengeTask))
        {
            challengeTasksList.Remove(challengeTask);
            challengeTaskIDs.Remove(challengeTask.ID);
            if (null != OnChallengeTasksChanged)
            {
                OnChallengeTasksChanged();
            }

            return true;
        }

        return false;
    }
    
    public bool CompleteGlobalTask(GlobalTaskData globalTask)
    {
        // Same contract as CompleteChallengeTask, for global tasks.
        if (player.ReportCompletedGlobalTask(globalTask))
        {
            globalTasksList.Remove(globalTask);
            globalTaskIDs.Remove(globalTask.ID);
            if (null != OnGlobalTasksChanged)
            {
                OnGlobalTasksChanged();
            }

            return true;
        }

        return false;
    }
    
    public bool CompleteQuestTask(QuestTaskData questTask)
    {
        // When the player refuses the report, nothing changes here and false is returned.
        if (player.ReportCompletedQuestTask(questTask))
        {
            if (questTask.IsGeneratedQuest)
            {
                QuestTaskDescriptor descriptor = QuestTasksSettings.S.GetQuestDescriptor(questTask.ID);
                // Any generated quest whose descriptor has a nonzero CooldownTime starts the
                // special-contract cooldown, set to the current time plus that cooldown. A
                // cooldown of 12 hours completed at 08:00 ends at 20:00.
                if (null != descriptor && descriptor.CooldownTime != TimeSpan.Zero)
                {
                    DateTime currentTime = Useful.GetCurrentTime();
                    specialContractCooldownEndTime = currentTime.Add(descriptor.CooldownTime);
                }
            }

            questTasksSet.Remove(questTask);
            questTaskIDs.Remove(questTask.ID);

            if (null != OnQuestTasksChanged)
            {
                OnQuestTasksChanged();
            }
            
            // Primary quests, or any quest in second-map mode, schedule a delayed refresh through
            // the timer in Tick. Other quests refresh at once, and the auto-switch flag that comes
            // back is ignored.
            if (questTask.IsPrimaryQuest || GlobalPlayerData.S.IsSecondMapMode())
            {
                nextQuestTasksRefreshTime = Time.time + GameSettings.S.PrimaryQuestsDelay;
            }
            else
            {
                bool bForbidTasksProcessing = false;
                refreshQuestTasks(out bForbidTasksProcessing);
            }
            
            return true;
        }

        return false;
    }
    
    public bool IsQuestProcessed(int questTaskID)
    {
        // True for any ID in the set, whatever the quest's state. IDs can also stay here after a
        // failed quest has left the quest set.
        return questTaskIDs.Contains(questTaskID);
    }
    
    public void ForcedQuestTaskRemoval(QuestTaskData questTask)
    {
        // Removes the quest and its ID with no events, saves or cleanup of giver data.
        questTasksSet.Remove(questTask);
        questTaskIDs.Remove(questTask.ID);
    }

    /// <summary>
    /// Lowers the fetch counter only for completed fetch tasks, since only those were counted.
    /// </summary>
    public void RevokeTask(TaskData task)
    {
        if (task.State == BaseTaskData.States.COMPLETED && task.IsFetchTask)
        {
            completedFetchTasks--;
            if (completedFetchTasks <= 0)
			{
				this.ShouldPlayerReturnToBase = false;
			}
        }
        
        // Differs from RemoveTask by also releasing the task from the contracts board.
        contractsBoard.RemoveTakenTask(task);
        tasksList.Remove(task);
    }
    
    public bool CheckIfOnTask(Item item)
    {
        for (int i = 0; i < tasksList.Count; i++)
        {
            TaskData task = tasksList[i];
            // A negative loaded location makes tasks from every location count.
            if (task.LocationID == player.LoadedLocationID || player.LoadedLocationID < 0)
            {
                if (task.State == BaseTaskData.States.ACTIVE &&
                    task.Type == TaskTypes.FIND_ITEM &&
                    task.TargetID == item.ID)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool CheckIfOnTask(int mobID)
    {
        for (int i = 0; i < tasksList.Count; i++)
        {
            TaskData task = tasksList[i];
            // Same location rule as the item overload, matching active KILL_MOB tasks by mob ID.
            if (task.LocationID == player.LoadedLocationID || player.LoadedLocationID < 0)
            {
                if (task.State == BaseTaskData.States.ACTIVE &&
                    task.Type == TaskTypes.KILL_MOB &&
                    task.TargetID == mobID)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Passes an inventory change to every kind of task. A positive amount is a gain and a negative
    /// one a loss. Plain tasks stop at the first one that takes the pickup, while the other kinds
    /// all receive it.
    /// </summary>
    public void OnItemPickup(Item item, int amount, bool bFromPlayerWarehouse = false)
    {
        for (int i = 0; i < tasksList.Count; i++)
        {
            TaskData task = tasksList[i];
            if (task.LocationID == player.LoadedLocationID || player.LoadedLocationID < 0)
            {
                // Only one plain task in the loaded location gets each pickup. Two tasks for the
                // same item are filled one after the other.
                if (processItemPickup(task, item, amount))
                {
                    break;
                }
            }
        }

        for (int i = 0; i < challengeTasksList.Count; i++)
        {
            ChallengeTaskData challengeTask = challengeTasksList[i];
            processItemPickup(challengeTask, item, amount);
        }
        
        // Global tasks count only gains, and not items that come from the player's warehouse.
        if (amount > 0 && !bFromPlayerWarehouse)
        {
            for (int i = 0; i < globalTasksList.Count; i++)
            {
                GlobalTaskData globalTask = globalTasksList[i];
                processItemPickup(globalTask, item, amount);
            }
        }
        
        foreach (QuestTaskData questTask in questTasksSet)
        {
            if (questTask.IsTaken && questTask.TakenLocationID == player.LoadedLocationID)
            {
                // A completed find-and-deliver quest that has not been delivered still follows
                // losses, so dropping the items before delivery lowers its CurrentAmount again.
                bool bProcessFoundAndDeliverTask = (
                                                    amount < 0 &&
                                                    questTask.CompletionZoneID >= 0 &&
                                                    questTask.State == BaseTaskData.States.COMPLETED &&
                                                    !questTask.IsDelivered
                                                   );
                
                processItemPickup(questTask, item, amount, bProcessFoundAndDeliverTask);
            }
        }
    }
    
    private bool processItemPickup(BaseTaskData task, Item item, int amount, bool bProcessCompletedTask = false)
    {
        // The task must be a FIND_ITEM task for this item whose progress is not blocked. The state
        // check comes next.
        if (task.Type == TaskTypes.FIND_ITEM && task.TargetID == item.ID && !task.IsProgressBlocked())
        {
            if (task.State == BaseTaskData.States.ACTIVE ||
                (bProcessCompletedTask && task.State == BaseTaskData.States.COMPLETED))
            {
                // Negative amounts are added as they are, lowering the count.
                task.CurrentAmount += amount;

                if (amount > 0 && task.State != BaseTaskData.States.COMPLETED)
                {
                    HUD.Instance.ShowMessage(new HUD.MessageData(task), false);
                }
                    
                // Completion is checked only after a gain. A loss never completes a task.
                if (amount > 0)
                {
                    checkTaskCompletion(task);
                }
                // True means the pickup was applied to this task, which is what stops the
                // plain-task loop in OnItemPickup.
                return true;
            }
        }
        return false;
    }
    
    public void OnSurgeEnd()
    {
        foreach (QuestTaskData questTask in questTasksSet)
        {
            // Applies only to quests flagged to finish after a surge that were taken in the loaded
            // location.
            if (questTask.CompleteTaskAfterSurge && questTask.IsTaken && questTask.TakenLocationID == player.LoadedLocationID)
            {
                // Zone quests are completed directly. Any other type has its count set to the
                // target instead, and completion follows from that count.
                if (questTask.Type == TaskTypes.REACH_ZONE)
                {
                    questTask.State = BaseTaskData.States.COMPLETED;
                }
                else
                {
                    questTask.CurrentAmount = questTask.TargetObjectsCount;
                }
            }
        }
    }

    public void onPlasmPickup(int amount)
    {
        // Zero or negative amounts are ignored, so plasm progress never goes down.
        if (amount <= 0) return;
        
        for (int i = 0; i < globalTasksList.Count; i++)
        {
            GlobalTaskData globalTask = globalTasksList[i];
            // Every active GATHER_PLASM global task gets the whole amount, whatever its TargetID.
            if (globalTask.State == BaseTaskData.States.ACTIVE && globalTask.Type == TaskTypes.GATHER_PLASM)
            {
                globalTask.CurrentAmount += amount;
                HUD.Instance.ShowMessage(new HUD.MessageData(globalTask), false);
                checkTaskCompletion(globalTask);
            }
        }
    }

    public void OnDayChanged()
    {
        // Each new day adds one to SURVIVE tasks. Among plain tasks only the first matching one in
        // the loaded location advances.
        for (int i = 0; i < tasksList.Count; i++)
        {
            TaskData task = tasksList[i];
            if (task.LocationID == player.LoadedLocationID || player.LoadedLocationID < 0)
            {
                if (processDayChange(task))
                {
                    break;
                }
            }
        }
        
        for (int i = 0; i < challengeTasksList.Count; i++)
        {
            ChallengeTaskData challengeTask = challengeTasksList[i];
            processDayChange(challengeTask);
        }
        
        for (int i = 0; i < globalTasksList.Count; i++)
        {
            GlobalTaskData globalTask = globalTasksList[i];
            processDayChange(globalTask);
        }
        
        foreach (QuestTaskData questTask in questTasksSet)
        {
            if (questTask.IsTaken && questTask.TakenLocationID == player.LoadedLocationID)
            {
                processDayChange(questTask);
            }
        }
        
        // A checkpoint is saved on every day change, whether or not any task advanced.
        if (null != HUD.Instance)
        {
            HUD.Instance.ShowCheckpointSaveIndicator();
        }
        FPSPlayer.Instance.SaveHelperData();
        GameClient.S.saveData();
        GameClient.S.SaveCheckpoint(true, true);
    }
    
    public void OnSkippedHours(byte hours)
    {
        // Converts the skipped game hours to real seconds and moves every pending Time.time
        // deadline earlier by that amount, as if the time had passed.
        float timeOffset = DayController.GHoursToRSeconds(hours);
        foreach (QuestTaskData questTask in questTasksSet)
        {
            // A CompletionTime of zero or less means there is no pending time, so it is left
            // alone.
            if (questTask.CompletionTime > 0f)
            {
                questTask.CompletionTime -= timeOffset;
                // A time pushed to zero or below would read as having no pending time on the next
                // check, so it is pinned to the current time. With CompletionTime at 100 and an
                // offset of 150, the task gets Time.time and completes at once.
                if (questTask.CompletionTime <= 0f)
                {
                    questTask.CompletionTime = Time.time;
                }
            }
        }
        for (int i = 0; i < challengeTasksList.Count; i++)
        {
            ChallengeTaskData challengeTask = challengeTasksList[i];
            if (challengeTask.CompletionTime > 0f)
            {
                challengeTask.CompletionTime -= timeOffset;
                if (challengeTask.CompletionTime <= 0f)
                {
                    challengeTask.CompletionTime = Time.time;
                }
            }
        }
        foreach (KeyValuePair<int, GeneratedQuestData> item in generatedQuestsMap)
        {
            // Generated-quest reset times are moved earlier with no lower bound, so skipped hours
            // can bring a notice board reset forward.
            item.Value.ResetTime -= timeOffset;
        }
        for (int i = 0; i < ConstructionPlaceholderTrigger.AllPlaceholders.Count; i++)
        {
            ConstructionPlaceholder placeholder = ConstructionPlaceholderTrigger.AllPlaceholders[i].Placeholder;
            // Only constructions actively in progress move forward. Paused or idle placeholders
            // keep their start time.
            if (!placeholder.IsConstructionInProgress() || placeholder.IsCraftPaused)
            {
                continue;
            }
            
            // An earlier start time makes the construction count as having been built for the
            // skipped time.
            placeholder.CraftStartTime -= timeOffset;
        }
    }
    
    public void OnMobKilled(int mobID, MobFamilyTypes mobFamilyType)
    {
        // The mob's localized name is looked up by the identifier MobIdentifiers gives for this
        // mob ID.
        string nameString = Locale.Instance.Get("ID/" + MobIdentifiers.S.GetValue(mobID));
        int familyType = (int)mobFamilyType;
        
        // The popup color marks whether the kill counts toward any current task. That check uses
        // the same location and state filters as the progress pass below.
        Color killTextColor = isMobAQuestTarget(mobID, familyType)
                            ? UIColors.Instance.KilledQuestMobColor
                            : UIColors.Instance.KilledMobColor;

        MonsterDescription monster = MonstersDescriptions.S.GetMonsterByID(mobID);
        // A monster with no description or an empty icon name shows the popup without an icon.
        string textureName = monster != null && monster.IconName.Length > 0 ? monster.IconName : null;

        HUD.Instance.ShowPopupMessage(String.Format(Locale.Instance.Get("UI/KilledMob"), nameString), 1f,
            killTextColor, "Mobs", textureName,
            string.Empty, "strikeout",UIPopupLabel.IconAlignTypes.LEFT, true);

        for (int i = 0; i < tasksList.Count; i++)
        {
            TaskData task = tasksList[i];
            if (task.LocationID == player.LoadedLocationID || player.LoadedLocationID < 0)
            {
                // Only the first matching plain task gets the kill. Challenge tasks advance
                // without a HUD message, and global and taken quest tasks advance with one.
                if (processMobKill(task, mobID, familyType, true))
                {
                    break;
                }
            }
        }

        for (int i = 0; i < challengeTasksList.Count; i++)
        {
            ChallengeTaskData challengeTask = challengeTasksList[i];
            processMobKill(challengeTask, mobID, familyType, false);
        }

        for (int i = 0; i < globalTasksList.Count; i++)
        {
            GlobalTaskData globalTask = globalTasksList[i];
            processMobKill(globalTask, mobID, familyType, true);
        }

        foreach (QuestTaskData questTask in questTasksSet)
        {
            if (questTask.IsTaken && questTask.TakenLocationID == player.LoadedLocationID)
            {
                processMobKill(questTask, mobID, familyType, true);
            }
        }

        // The player's kill tally is updated for every kill, whether or not any task matched.
        player.PlayerData.CompleteSomething(CompletionType.MonsterKilled);
    }
    
    private bool isMobAQuestTarget(int mobID, int mobFamilyType)
    {
        // Read-only check that uses the same filters as the progress pass in OnMobKilled, so the
        // popup color agrees with what will advance.
        for (int i = 0; i < tasksList.Count; i++)
        {
            TaskData task = tasksList[i];
            if (task.LocationID == player.LoadedLocationID || player.LoadedLocationID < 0)
            {
                if (ShouldMobBeProcessed(task, mobID, mobFamilyType))
                {
                    return true;
                }
            }
        }

        for (int i = 0; i < challengeTasksList.Count; i++)
        {
            ChallengeTaskData challengeTask = challengeTasksList[i];
            if (ShouldMobBeProcessed(challengeTask, mobID, mobFamilyType))
            {
                return true;
            }
        }

        for (int i = 0; i < globalTasksList.Count; i++)
        {
            GlobalTaskData globalTask = globalTasksList[i];
            if (ShouldMobBeProcessed(globalTask, mobID, mobFamilyType))
            {
                return true;
            }
        }

        foreach (QuestTaskData questTask in questTasksSet)
        {
            if (questTask.IsTaken && questTask.TakenLocationID == player.LoadedLocationID && 
                ShouldMobBeProcessed(questTask, mobID, mobFamilyType))
            {
                return true;
            }
        }
        
        return false;
    }

    private bool ShouldMobBeProcessed(BaseTaskData task, int mobID, int mobFamilyType)
    {
        // Matches either a specific mob by ID for KILL_MOB or a mob family by its numeric enum
        // value for KILL_MOB_FAMILY. The task must be active and not blocked.
        return task.State == BaseTaskData.States.ACTIVE &&
               !task.IsProgressBlocked() &&
               ((task.Type == TaskTypes.KILL_MOB && task.TargetID == mobID) ||
                (task.Type == TaskTypes.KILL_MOB_FAMILY && task.TargetID == mobFamilyType)
               );
    }
    
    private bool processMobKill(BaseTaskData task, int mobID, int mobFamilyType, bool bShowMessage)
    {
        if (ShouldMobBeProcessed(task, mobID, mobFamilyType))
        {
            // Each kill adds exactly one, whatever the task's target count.
            task.CurrentAmount++;

            // The message is skipped when bShowMessage is false, which only happens for challenge
            // tasks.
            if (task.State != BaseTaskData.States.COMPLETED && bShowMessage)
            {
                HUD.Instance.ShowMessage(new HUD.MessageData(task), false);
            }

            checkTaskCompletion(task);
            
            return true;
        }
        
        return false;
    }
    
    private bool processDayChange(BaseTaskData task)
    {
        // Only active, unblocked SURVIVE tasks count days. The target is not checked, so any such
        // task advances.
        if (task.State == BaseTaskData.States.ACTIVE && task.Type == TaskTypes.SURVIVE && !task.IsProgressBlocked())
        {
            task.CurrentAmount++;

            if (task.State != BaseTaskData.States.COMPLETED)
            {
                HUD.Instance.ShowMessage(new HUD.MessageData(task), false);
            }

            checkTaskCompletion(task);

            return true;
        }
        
        return false;
    }
    
    public void OnDestroyedInteractiveObject(EntityController.EntityTypes entityType)
    {
        // The localized name and the icon both come from the entity type's enum name.
        string nameString = Locale.Instance.Get("InteractiveObjects/" + entityType);
        Color destructionTextColor = isInteractiveEntityAQuestTarget(entityType)
                                   ? UIColors.Instance.KilledQuestInteractiveObjectColor
                                   : UIColors.Instance.KilledInteractiveObjectColor;
        
        // Lowercases the enum name and then capitalizes its first letter, so a name "ABC" becomes
        // the texture name "Abc".
        string texName = entityType.ToString().ToLower();
        texName = texName[0].ToString().ToUpper() + texName.Substring(1, texName.Length - 1);

        HUD.Instance.ShowPopupMessage(String.Format(Locale.Instance.Get("UI/DestroyedInteractiveObject"), nameString), 0.5f, destructionTextColor, "InteractiveObjects", texName, string.Empty, "strikeout", UIPopupLabel.IconAlignTypes.LEFT, true);

        // Plain tasks are not scanned for destroyed objects. Only challenge, global and taken
        // quest tasks advance.
        for (int i = 0; i < challengeTasksList.Count; i++)
        {
            ChallengeTaskData challengeTask = challengeTasksList[i];
            processInteractiveObjectDestruction(challengeTask, entityType);
        }

        for (int i = 0; i < globalTasksList.Count; i++)
        {
            GlobalTaskData globalTask = globalTasksList[i];
            processInteractiveObjectDestruction(globalTask, entityType);
        }
        
        foreach (QuestTaskData questTask in questTasksSet)
        {
            if (questTask.IsTaken && questTask.TakenLocationID == player.LoadedLocationID)
            {
                processInteractiveObjectDestruction(questTask, entityType);
            }
        }
    }
    
    private bool isInteractiveEntityAQuestTarget(EntityController.EntityTypes entityType)
    {
        for (int i = 0; i < challengeTasksList.Count; i++)
        {
            ChallengeTaskData challengeTask = challengeTasksList[i];
            if (ShouldInteractiveEntityBeProcessed(challengeTask, entityType))
            {
                return true;
            }
        }

        for (int i = 0; i < globalTasksList.Count; i++)
        {
            GlobalTaskData globalTask = globalTasksList[i];
            if (ShouldInteractiveEntityBeProcessed(globalTask, entityType))
            {
                return true;
            }
        }

        foreach (QuestTaskData questTask in questTasksSet)
        {
            if (questTask.IsTaken && questTask.TakenLocationID == player.LoadedLocationID && 
                ShouldInteractiveEntityBeProcessed(questTask, entityType))
            {
                return true;
            }
        }
        
        return false;
    }
    
    private bool ShouldInteractiveEntityBeProcessed(BaseTaskData task, EntityController.EntityTypes entityType)
    {
        // The target is compared with the entity type's integer value.
        return task.State == BaseTaskData.States.ACTIVE &&
               task.Type == TaskTypes.KILL_OBJECT &&
               task.TargetID == (int)entityType &&
               !task.IsProgressBlocked();
    }
    
    private bool processInteractiveObjectDestruction(BaseTaskData task, EntityController.EntityTypes entityType)
    {
        if (ShouldInteractiveEntityBeProcessed(task, entityType))
        {
            task.CurrentAmount++;

            if (task.State != BaseTaskData.States.COMPLETED)
            {
                HUD.Instance.ShowMessage(new HUD.MessageData(task), false);
            }

            checkTaskCompletion(task);
            
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Entering a quest activation zone schedules a quest refresh for the next Tick, unless a
    /// refresh is already pending. Entering a zone also completes taken REACH_ZONE quests for that
    /// zone and marks completed quests delivered at their completion zone.
    /// </summary>
    public void OnQuestZoneEntered(int zoneID)
    {
        if (QuestTasksSettings.S.IsQuestActivationZone(zoneID) && nextQuestTasksRefreshTime == 0f)
        {
            nextQuestTasksRefreshTime = Time.time;
        }
        
        // Resets the throttle used by OnQuestZoneStay, so the first frame of staying can show the
        // "asleep" message again.
        nextNightMessageShowTime = 0f;
        bool bDangerousMobNearPlayer = BetterAI.IsDangerousMobNearPlayer(GameSettings.S.SqrMaxDangerousMobCheckDistance);
        byte currentHour = DayController.S.CurrentHour;
        
        foreach (QuestTaskData questTask in questTasksSet)
        {
            if (questTask.IsTaken && questTask.TakenLocationID == player.LoadedLocationID)
            {
                // A bound of 255 means there is no bound on that side. With MinHour 8 and MaxHour
                // 20, hours 8 to 19 pass, while 7 and 20 do not.
                bool bCorrespondingActionCanBePerformed = (
                                                            (questTask.MinHour == 255 || currentHour >= questTask.MinHour) &&
                                                            (questTask.MaxHour == 255 || currentHour < questTask.MaxHour)
                                                          );
                
                if (questTask.State == BaseTaskData.States.ACTIVE && questTask.Type == TaskTypes.REACH_ZONE && questTask.TargetID == zoneID)
                {
                    if (bCorrespondingActionCanBePerformed)
                    {
                        // When CheckForZombies is set, a dangerous mob within the configured
                        // squared distance blocks completion. The player must clear the area and
                        // trigger the zone again.
                        if (!questTask.CheckForZombies || !bDangerousMobNearPlayer)
                        {
                            questTask.State = BaseTaskData.States.COMPLETED;
                        }
                    }
                    else
                    {
                        // On entry the message is shown every time. Only OnQuestZoneStay throttles
                        // it.
                        HUD.Instance.ShowInfoMessage(Locale.Instance.Get("Message/SecondStory/SparksIsAsleep"), 2f);
                    }
                }

                // Checked after the reach check in the same pass. A quest whose target zone is
                // also its completion zone can be completed and delivered on the same entry.
                if (questTask.CompletionZoneID >= 0 && questTask.CompletionZoneID == zoneID && questTask.State == BaseTaskData.States.COMPLETED)
                {
                    if (bCorrespondingActionCanBePerformed)
                    {
                        if (!questTask.CheckForZombies || !bDangerousMobNearPlayer)
                        {
                            questTask.IsDelivered = true;
                        }
                    }
                    else
                    {
                        HUD.Instance.ShowInfoMessage(Locale.Instance.Get("Message/SecondStory/SparksIsAsleep"), 2f);
                    }
                }
            }
        }
    }
    
    public void OnQuestZoneExit(int zoneID)
    {
        // Clears the throttle, so the message shows immediately on the next entry or stay.
        nextNightMessageShowTime = 0f;
    }

    /// <summary>
    /// Time.time before which OnQuestZoneStay does not repeat the "asleep" message. Zero lets it
    /// show at once.
    /// </summary>
    private float nextNightMessageShowTime = 0f;
    public void OnQuestZoneStay(int zoneID)
    {
        // Runs the same checks as OnQuestZoneEntered on each frame the player stays, so a quest
        // whose hour window opens or whose area is cleared while the player waits still completes.
        if (QuestTasksSettings.S.IsQuestActivationZone(zoneID) && nextQuestTasksRefreshTime == 0f)
        {
            nextQuestTasksRefreshTime = Time.time;
        }
        
        bool bDangerousMobNearPlayer = BetterAI.IsDangerousMobNearPlayer(GameSettings.S.SqrMaxDangerousMobCheckDistance);
        byte currentHour = DayController.S.CurrentHour;
        
        foreach (QuestTaskData questTask in questTasksSet)
        {
            if (questTask.IsTaken && questTask.TakenLocationID == player.LoadedLocationID)
            {
                bool bCorrespondingActionCanBePerformed = (
                                                            (questTask.MinHour == 255 || currentHour >= questTask.MinHour) &&
                                                            (questTask.MaxHour == 255 || currentHour < questTask.MaxHour)
                                                          );
                
                if (questTask.State == BaseTaskData.States.ACTIVE && questTask.Type == TaskTypes.REACH_ZONE && questTask.TargetID == zoneID)
                {
                    if (bCorrespondingActionCanBePerformed)
                    {
                        if (!questTask.CheckForZombies || !bDangerousMobNearPlayer)
                        {
                            questTask.State = BaseTaskData.States.COMPLETED;
                        }
                    }
                    else if (Time.time >= nextNightMessageShowTime)
                    {
                        HUD.Instance.ShowInfoMessage(Locale.Instance.Get("Message/SecondStory/SparksIsAsleep"), 2f);
                        // The next message may show 1.9 seconds later, just before the 2-second
                        // message ends, so it appears continuous while the player waits outside
                        // the allowed hours.
                        nextNightMessageShowTime = Time.time + 1.9f;
                    }
                }

                if (questTask.CompletionZoneID >= 0 && questTask.CompletionZoneID == zoneID && questTask.State == BaseTaskData.States.COMPLETED)
                {
                    if (bCorrespondingActionCanBePerformed)
                    {
                        if (!questTask.CheckForZombies || !bDangerousMobNearPlayer)
                        {
                            questTask.IsDelivered = true;
                        }
                    }
                    else if (Time.time >= nextNightMessageShowTime)
                    {
                        HUD.Instance.ShowInfoMessage(Locale.Instance.Get("Message/SecondStory/SparksIsAsleep"), 2f);
                        nextNightMessageShowTime = Time.time + 1.9f;
                    }
                }
            }
        }
    }
    
    public void OnPlayerLearnedRecipe(int recipeID)
    {
        // Rechecks every active taken LEARN_RECIPE quest against its book's whole recipe list. The
        // quest completes only when all linked recipes are learned, not just the one passed in.
        foreach (QuestTaskData questTask in questTasksSet)
        {
            if (questTask.IsTaken &&
                questTask.TakenLocationID == player.LoadedLocationID &&
                questTask.State == BaseTaskData.States.ACTIVE &&
                questTask.Type == TaskTypes.LEARN_RECIPE)
            {
                BookItem bookItem = (BookItem)ShopsManager.S.GetAnyShopItem(questTask.TargetID);

                if (null != bookItem)
                {
                    bool bAllRecipesLearned = true;

                    for (int i = 0; i < bookItem.LinkedRecipeIDs.Count; i++)
                    {
                        if (!player.PlayerData.IsRecipeLearned(bookItem.LinkedRecipeIDs[i]))
                        {
                            bAllRecipesLearned = false;
                            break;
                        }
                    }

                    if (bAllRecipesLearned)
                    {
                        questTask.State = BaseTaskData.States.COMPLETED;
                    }
                }
            }
        }
    }
    
    public void OnPlayerOpenedGenericDoor()
    {
        // Any active, unblocked OPEN_DOOR task advances, whatever its target. Plain and challenge
        // tasks are not scanned.
        for (int i = 0; i < globalTasksList.Count; i++)
        {
            GlobalTaskData globalTask = globalTasksList[i];
            processGenericDoorOpening(globalTask);
        }
        
        foreach (QuestTaskData questTask in questTasksSet)
        {
            if (questTask.IsTaken && questTask.TakenLocationID == player.LoadedLocationID)
            {
                processGenericDoorOpening(questTask);
            }
        }
    }
    
    private bool processGenericDoorOpening(BaseTaskData task)
    {
        // No HUD message is shown for door progress.
        if (task.State == BaseTaskData.States.ACTIVE && task.Type == TaskTypes.OPEN_DOOR && !task.IsProgressBlocked())
        {
            task.CurrentAmount++;
            checkTaskCompletion(task);
            
            return true;
        }
        
        return false;
    }
    
    public void OnPlayerOpenedLootBox(WarehouseTrigger.Types type)
    {
        int lootBoxType = (int)type;

        for (int i = 0; i < globalTasksList.Count; i++)
        {
            GlobalTaskData globalTask = globalTasksList[i];
            processLootBoxOpening(globalTask, lootBoxType);
        }

        foreach (QuestTaskData questTask in questTasksSet)
        {
            if (questTask.IsTaken && questTask.TakenLocationID == player.LoadedLocationID)
            {
                processLootBoxOpening(questTask, lootBoxType);
            }
        }
    }
    
    private bool processLootBoxOpening(BaseTaskData task, int type)
    {
        // The loot box type is matched as the integer value of the warehouse trigger's type.
        if (task.State == BaseTaskData.States.ACTIVE && task.Type == TaskTypes.OPEN_LOOTBOX && task.TargetID == type && !task.IsProgressBlocked())
        {
            task.CurrentAmount++;
            checkTaskCompletion(task);
            
            return true;
        }
        
        return false;
    }
    
    public void OnPlayerUsedItem(Item itemData)
    {
        if (Tasks != null)
        {
            for (int taskIndex = 0; taskIndex < Tasks.Count; ++taskIndex)
            {
                TaskData taskData = Tasks[taskIndex];
                SubTaskData subTask = taskData.GetSubTask(SubTaskData.Types.FORBID_ITEMS_USAGE, BaseTaskData.States.ACTIVE);

                // A FORBID_ITEMS_USAGE subtask fails when the used item's type is the forbidden
                // one. For weapons it fails only when the weapon's melee status equals
                // IsMeleeWeaponUsageForbidden, so with that flag true a melee swing fails it and a
                // ranged shot does not.
                if (subTask != null && subTask.ForbiddenItemUsageType == itemData.Type)
                {
                    if (itemData.Type == Item.Types.WEAPON)
                    {
                        WeaponItem weapon = (WeaponItem)itemData;
                        bool bIsMelee = WeaponItem.IsMeleeWeapon(weapon.WeaponType);
                        if (bIsMelee == subTask.IsMeleeWeaponUsageForbidden)
                        {
                            subTask.State = BaseTaskData.States.FAILED;
                        }
                    }
                    else
                    {
                        subTask.State = BaseTaskData.States.FAILED;
                    }
                }
            }
        }
        
        // After the subtask checks, USE_ITEM progress goes to challenge, global and taken quest
        // tasks. Plain tasks only have their subtasks checked.
        for (int i = 0; i < challengeTasksList.Count; i++)
        {
            ChallengeTaskData challengeTask = challengeTasksList[i];
            processItemUsage(challengeTask, itemData);
        }
        
        for (int i = 0; i < globalTasksList.Count; i++)
        {
            GlobalTaskData globalTask = globalTasksList[i];
            processItemUsage(globalTask, itemData);
        }
        
        foreach (QuestTaskData questTask in questTasksSet)
        {
            if (questTask.IsTaken && questTask.TakenLocationID == player.LoadedLocationID)
            {
                processItemUsage(questTask, itemData);
            }
        }
    }
    
    private bool processItemUsage(BaseTaskData task, Item item)
    {
        // Each use of the exact item ID adds one to an active, unblocked USE_ITEM task.
        if (task.State == BaseTaskData.States.ACTIVE && task.Type == TaskTypes.USE_ITEM &&
            task.TargetID == item.ID && !task.IsProgressBlocked())
        {
            task.CurrentAmount++;
            if (task.State != BaseTaskData.States.COMPLETED)
            {
                HUD.Instance.ShowMessage(new HUD.MessageData(task), false);
            }
            checkTaskCompletion(task);
            return true;
        }
        return false;
    }
    
    public void OnPlayerBlownItem(int itemID)
    {
        for (int i = 0; i < challengeTasksList.Count; i++)
        {
            ChallengeTaskData challengeTask = challengeTasksList[i];
            processItemBlowUp(challengeTask, itemID);
        }
        
        for (int i = 0; i < globalTasksList.Count; i++)
        {
            GlobalTaskData globalTask = globalTasksList[i];
            processItemBlowUp(globalTask, itemID);
        }
        
        foreach (QuestTaskData questTask in questTasksSet)
        {
            if (questTask.IsTaken && questTask.TakenLocationID == player.LoadedLocationID)
            {
                processItemBlowUp(questTask, itemID);
            }
        }
    }
    
    private bool processItemBlowUp(BaseTaskData task, int itemID)
    {
        // Counts blown-up items by ID. Unlike most handlers, the HUD message is shown even when
        // the count brings the task to completion.
        if (task.State == BaseTaskData.States.ACTIVE &&
            task.Type == TaskTypes.BLOW_ITEM &&
            task.TargetID == itemID && !task.IsProgressBlocked())
        {
            task.CurrentAmount++;

            HUD.Instance.ShowMessage(new HUD.MessageData(task), false);

            checkTaskCompletion(task);
            
            return true;
        }
        
        return false;
    }
    
    public void OnPlayerWentToSleep(int itemID)
    {
        for (int i = 0; i < challengeTasksList.Count; i++)
        {
            ChallengeTaskData challengeTask = challengeTasksList[i];
            processPlayerWentToSleep(challengeTask, itemID);
        }
        
        for (int i = 0; i < globalTasksList.Count; i++)
        {
            GlobalTaskData globalTask = globalTasksList[i];
            processPlayerWentToSleep(globalTask, itemID);
        }
        
        foreach (QuestTaskData questTask in questTasksSet)
        {
            if (questTask.IsTaken && questTask.TakenLocationID == player.LoadedLocationID)
            {
                processPlayerWentToSleep(questTask, itemID);
            }
        }
    }
    
    private bool processPlayerWentToSleep(BaseTaskData task, int itemID)
    {
        // A sleep counts for SLEEP tasks whose target is the item slept in.
        if (task.State == BaseTaskData.States.ACTIVE &&
            task.Type == TaskTypes.SLEEP &&
            task.TargetID == itemID && !task.IsProgressBlocked())
        {
            task.CurrentAmount++;

            HUD.Instance.ShowMessage(new HUD.MessageData(task), false);

            checkTaskCompletion(task);
            
            return true;
        }
        
        return false;
    }
    
    public void OnPlayerAttacked(WeaponItem weaponData)
    {
        // Same weapon rule as the weapon branch of OnPlayerUsedItem, applied to attacks. Only
        // plain tasks' FORBID_ITEMS_USAGE subtasks are checked.
        for (int i = 0; i < Tasks.Count; i++)
        {
            TaskData task = Tasks[i];
            SubTaskData subTask = task.GetSubTask(SubTaskData.Types.FORBID_ITEMS_USAGE, BaseTaskData.States.ACTIVE);
            if (subTask != null && subTask.ForbiddenItemUsageType == weaponData.Type)
            {
                bool bIsMelee = WeaponItem.IsMeleeWeapon(weaponData.WeaponType);
                if (bIsMelee == subTask.IsMeleeWeaponUsageForbidden)
                {
                    subTask.State = BaseTaskData.States.FAILED;
                }
            }
        }
    }
    
    public void OnPlayerInjuredBot()
    {
        for (int i = 0; i < Tasks.Count; i++)
        {
            TaskData task = Tasks[i];
            // Any direct damage by the player fails every active NO_DIRECT_DAMAGE subtask on plain
            // tasks.
            SubTaskData subTask = task.GetSubTask(SubTaskData.Types.NO_DIRECT_DAMAGE, BaseTaskData.States.ACTIVE);
            if (subTask != null)
            {
                subTask.State = BaseTaskData.States.FAILED;
            }
        }
    }
    
    public void OnBotInjuredPlayer()
    {
        for (int i = 0; i < Tasks.Count; i++)
        {
            TaskData task = Tasks[i];
            // Any damage taken from a bot fails every active NO_DAMAGE_FROM_BOTS subtask on plain
            // tasks.
            SubTaskData subTask = task.GetSubTask(SubTaskData.Types.NO_DAMAGE_FROM_BOTS, BaseTaskData.States.ACTIVE);
            if (subTask != null)
            {
                subTask.State = BaseTaskData.States.FAILED;
            }
        }
    }
    
    public void OnTaskCompleted(TaskData task)
    {
        // Only fetch tasks raise the counter. The flag is then set whenever the counter is
        // positive, including when a non-fetch task completes while earlier fetch tasks are still
        // unreported.
        if (task.IsFetchTask)
        {
            completedFetchTasks++;
        }
        if (completedFetchTasks > 0)
        {
            this.ShouldPlayerReturnToBase = true;
        }

        // Every completed plain task also counts as an achievement completion for the player.
        player.PlayerData.CompleteSomething(CompletionType.Achievement);

        onTaskFinished(task);
    }
    
    public void OnTaskFailed(TaskData task)
    {
        onTaskFinished(task);
    }
    
    private void onTaskFinished(TaskData task)
    {
        // Finishing a RECOVER_INVENTORY task, whether it completed or failed, deletes the saved
        // dropped-inventory file for that task's user index when the file exists.
        if (task.Type == TaskTypes.RECOVER_INVENTORY)
        {
            string path = NativePlugin.GetDocumentsDirectory() + FPSPlayer.GetDroppedInventoryFolder() + "/" + FPSPlayer.GetDroppedInventoryFileName(task.UserIndex);
            if (Useful.IsFileExists(path))
            {
                File.Delete(path);
            }
        }
    }
    
    public void OnChallengeTaskCompleted(ChallengeTaskData challengeTask)
    {
        // The completion is registered in the player data before the removal attempt, even if the
        // player then refuses the report in CompleteChallengeTask.
        player.PlayerData.RegisterCompletedChallengeTask(challengeTask.ID);
        CompleteChallengeTask(challengeTask);
    }

    public void OnGlobalTaskCompleted(GlobalTaskData globalTask)
    {
        // Registered in the global player data, which is what Load checks to drop completed global
        // tasks.
        GlobalPlayerData.S.RegisterCompletedGlobalTask(globalTask.ID);
        CompleteGlobalTask(globalTask);
    }

    public void OnQuestTaskCompleted(QuestTaskData questTask)
    {
        // A find-item quest with a completion zone takes the items from the player at completion.
        // TargetObjectsCount is passed by reference, so TakePlayerItems may change it.
        if (questTask.CompletionZoneID >= 0 && questTask.Type == TaskTypes.FIND_ITEM)
        {
            player.TakePlayerItems(questTask.TargetID, RecipeData.InteractionTypes.DEFAULT, ref tempItemsList, ref questTask.TargetObjectsCount);
        }
        
        // Only story quests are recorded as completed. Generated quests can therefore be handed
        // out again.
        if (!questTask.IsGeneratedQuest)
        {
            player.PlayerData.RegisterCompletedQuestTask(questTask.ID, bTutorialQuest: questTask.IsTutorialQuest);
            GlobalPlayerData.S.RegisterCompletedStoryQuest(questTask.ID);
        }
        
        // check for Quest Type global task progress
        TaskTypes type = TaskTypes.PRIMARY_QUEST_COMPLETION;
        // Generated quests count as contract completions, other non-primary quests as secondary
        // quest completions, and the rest as primary quest completions. Global tasks of the
        // matching type get one step of progress.
        if (questTask.IsGeneratedQuest)
        {
            type = TaskTypes.CONTRACT_COMPLETION;
        }
        else if (!questTask.IsPrimaryQuest)
        {
            type = TaskTypes.SECONDARY_QUEST_COMPLETION;
        }

        for (int i = 0; i < globalTasksList.Count; i++)
        {
            GlobalTaskData globalTask = globalTasksList[i];
            processQuestCompletion(globalTask, type, questTask.ID);
        }

        if (OnQuestTaskCompletion != null)
        {
            OnQuestTaskCompletion(questTask);
        }
    }
    
    private bool processQuestCompletion(BaseTaskData task, TaskTypes taskType, int targetID)
    {
        // Progress needs an active, unblocked global task of the exact completion type.
        if (task.State == BaseTaskData.States.ACTIVE && task.Type == taskType && !task.IsProgressBlocked())
        {
            // -1 means any quest will do also
            if (task.TargetID == -1 || task.TargetID == targetID)
            {
                task.CurrentAmount++;

                checkTaskCompletion(task);

                return true;
            }
        }

        return false;
    }

    public void OnQuestTaskDeliveryStarted(QuestTaskData questTask)
    {
        // Passes the quest straight to subscribers, with no state change here.
        if (OnQuestTaskDeliveryStart != null)
        {
            OnQuestTaskDeliveryStart(questTask);
        }
    }

    public void OnPlayerDeath()
    {
        // Plain tasks count only when completed and in the current client location, or marked with
        // location -1. Their died-after-completion flag is then set on the player.
        for (int i = 0; i < tasksList.Count; i++)
        {
            TaskData task = tasksList[i];
            if (task.State == BaseTaskData.States.COMPLETED)
            {
                if (task.LocationID == GameClient.S.CurrentLocationID || task.LocationID == -1)
                {
                    player.SetDiedAfterCompletionTaskFlag(task);
                }
            }
        }
        
        foreach (QuestTaskData questTask in questTasksSet)
        {
            // Quest tasks in the loaded location are flagged whatever their state, unlike plain
            // tasks.
            if (questTask.IsTaken && questTask.TakenLocationID == player.LoadedLocationID)
            {
                player.SetDiedAfterCompletionTaskFlag(questTask);
            }
        }
    }

    private bool checkTaskCompletion(BaseTaskData task)
    {
        // Only reads the state and changes nothing. Every caller in this class ignores the result.
        if (task.State == BaseTaskData.States.COMPLETED)
        {
            return true;
        }

        return false;
    }
}
