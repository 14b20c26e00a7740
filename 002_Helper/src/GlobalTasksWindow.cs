/*
 * Shows a tabbed window with global tasks, quest tasks, statistics and a log. Both task tabs share
 * one list view, while statistics and the log each have their own. Changing the Filter property
 * swaps which list is visible and rebuilds the list for the chosen tab. Start picks the first tab
 * from the static RequestedFilter and only then creates the tab buttons. While the window exists
 * it listens to the task manager's change events. Update refreshes the visible task rows, or the
 * game-time row, once per real second. Close passes the static OnClosed callback on to the windows
 * manager.
 */
using UnityEngine;
using System;

public class GlobalTasksWindow : UIWindow
{
    /// <summary>
    /// Each value is stored boxed in a tab button's UserData and cast back when that button is
    /// checked. NONE means no tab was requested, and Start turns it into QUEST_TASKS.
    /// </summary>
    public enum Filters
    {
        NONE                    = 0,

        GLOBAL_TASKS            = 1,
        QUEST_TASKS             = 2,
        STATISTICS              = 3,
        LOG                     = 4
    }

    /// <summary>
    /// Read once in Start. Because it is static, it keeps its value from one window instance to the
    /// next.
    /// </summary>
    public static Filters RequestedFilter = Filters.QUEST_TASKS;
    public static LocationData Location = null;
    /// <summary>
    /// Used once: Close hands it to UIWindowsManager.OnAnimationsEnd and then clears it.
    /// </summary>
    public static Action OnClosed = null;

    public UIControlsGroup FilterButtonsGroup;
    public UIListView GlobalTasksListView;
    public UIListView StatisticsListView;
    public UIListView LogListView;
    public UICustomButton CloseButton;
    public UILabel HeaderLabel;
    public UILabel NoItemsLabel;
    public UILabel NoLogEntriesLabel;
    public GameObject FilterButtonPrefab;

    /// <summary>
    /// Serves both GLOBAL_TASKS and QUEST_TASKS. Only the Filter value decides which tasks
    /// fillTasksList puts into it.
    /// </summary>
    private UIList<UIGlobalTaskItem, GlobalTaskItemsListConfigurator> globalTaskItemsList;
    private UIList<UICharacteristic, StatisticsListConfigurator> statisticsList;
    private UIList<UILogItem, LogEntriesListConfigurator> logList;
    /// <summary>
    /// Holds the tab buttons in the order registerFilter created them. selectFilter searches this
    /// list by UserData.
    /// </summary>
    private BetterList<UICheckButton> filtersList = new BetterList<UICheckButton>();
    /// <summary>
    /// Scratch lists that are cleared and refilled by each fillTasksList call.
    /// </summary>
    private BetterList<GlobalTaskData> tempTasksList = new BetterList<GlobalTaskData>();
    private BetterList<QuestTaskData> tempQuestsList = new BetterList<QuestTaskData>();

    /// <summary>
    /// Built once when the class loads and indexed by TaskTypes cast to int. GlobalTasksComparator
    /// reads it.
    /// </summary>
    private static int[] taskTypePriorities = createTaskTypePriorities();

    private BoxCollider2D BoxCollision;

    /// <summary>
    /// Starts at the enum default NONE. Start never assigns NONE, so its first assignment always
    /// counts as a change and fills a list.
    /// </summary>
    private Filters filter;
    /// <summary>
    /// Static so that the static determingQuestPriority can read the selected quest ID. It is set
    /// in Awake and cleared in OnDestroy, so sorting quests needs a live window.
    /// </summary>
    private static Player player = null;

    /// <summary>
    /// A deadline in realtimeSinceStartup seconds. It starts at 0, so the first Update on a task or
    /// statistics tab refreshes at once.
    /// </summary>
    private float refreshTime;
    private float nextHotKeyTime = -1f;
    private static int animationTickCount = 0;
    /// <summary>
    /// -1 means "not computed yet". The minimap value is fetched on the first statistics fill and
    /// reused after that for the life of this instance.
    /// </summary>
    private int FOWDiscoveryPercent = -1;

    /// <summary>
    /// The game-time row, kept so Update can change only that row. It stays null until the
    /// statistics tab has been filled once.
    /// </summary>
    private StatisticsListConfigurator gameTimeConfigurator;

    /// <summary>
    /// The setter only acts when the value changes. It shows the one list that belongs to the new
    /// tab and hides the "no log entries" label, which fillLogList may show again. It then rebuilds
    /// the chosen list. The task tabs rebuild with bSaveScrolling false, so switching tabs scrolls
    /// back to the top.
    /// </summary>
    public Filters Filter
    {
        get
        {
            return filter;
        }
        private set
        {
            if (filter != value)
            {
                filter = value;
                globalTaskItemsList.Visible = (filter != Filters.STATISTICS) && (filter != Filters.LOG);
                statisticsList.Visible = (filter == Filters.STATISTICS);
                logList.Visible = (filter == Filters.LOG);
                NoLogEntriesLabel.Visible = false;

                if (filter == Filters.LOG)
                {
                    fillLogList();
                }
                else if (filter == Filters.STATISTICS)
                {
                    fillStatisticsList();
                }
                else
                {
                    fillTasksList(false);
                }
            }
        }
    }

    /// <summary>
    /// Creates the three lists here, because the Filter setter that Start calls needs them to
    /// exist. The player must also be captured before the event subscriptions below are added.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        player = GameClient.player;

        HeaderLabel.text = Locale.Instance.Get("UI/Tasks/Header");
        NoItemsLabel.text = Locale.Instance.Get("UI/Tasks/NoQuests");
        NoLogEntriesLabel.text = Locale.Instance.Get("UI/Log/NoEntries");

        globalTaskItemsList = new UIList<UIGlobalTaskItem, GlobalTaskItemsListConfigurator>(GlobalTasksListView);
        statisticsList = new UIList<UICharacteristic, StatisticsListConfigurator>(StatisticsListView);
        logList = new UIList<UILogItem, LogEntriesListConfigurator>(LogListView);

        CloseButton.onClickAction = onCloseButtonClick;
        // These handlers are removed in OnDestroy. Each one only rebuilds the list when its own
        // tab is showing.
        player.tasksManager.OnGlobalTasksChanged += onGlobalTasksChanged;
        player.tasksManager.OnQuestTasksChanged += onQuestTasksChanged;
        BoxCollision = GetComponent<BoxCollider2D>();
        UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);
    }

    private void Start()
    {
        // Filter is set before the buttons are registered, so registerFilter can mark the
        // requested tab as checked. No request (NONE) opens the quest tab.
        Filter = RequestedFilter != Filters.NONE ? RequestedFilter : Filters.QUEST_TASKS;

        // In survival mode no quest tab button is created.
        if (!GlobalPlayerData.S.IsSurvivalMode())
        {
            registerFilter(Filters.QUEST_TASKS);
        }

        registerFilter(Filters.LOG);
        registerFilter(Filters.GLOBAL_TASKS);
        registerFilter(Filters.STATISTICS);

        // Run once, after all the buttons have been added, so the group lays them out together.
        FilterButtonsGroup.Reposition();

        UI.ModifyClippingRegionYOffset(GlobalTasksListView, 10);
        UI.ModifyClippingRegionYOffset(StatisticsListView, 10);
        UI.ModifyClippingRegionYOffset(LogListView, 10);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Unsubscribes from the manager while player is still set, and only then clears the static
        // reference.
        player.tasksManager.OnGlobalTasksChanged -= onGlobalTasksChanged;
        player.tasksManager.OnQuestTasksChanged -= onQuestTasksChanged;
        player = null;
    }

    protected override void Update()
    {
        base.Update();

        // On the task tabs, every visible row's configurator is refreshed at most once per real
        // second. For example, if refreshTime is 12.0 and Update runs at 12.03, the rows refresh
        // and the next refresh is due at 13.03.
        if ((Filter == Filters.GLOBAL_TASKS) || (Filter == Filters.QUEST_TASKS))
        {
            if ((refreshTime <= Time.realtimeSinceStartup))
            {
                for (int i = 0; i < globalTaskItemsList.VisibleItemsList.size; i++)
				{
					var configurator = globalTaskItemsList.VisibleItemsList[i];
                    configurator.Refresh();
                }

                refreshTime = Time.realtimeSinceStartup + 1;
            }
        }
        else if ((Filter == Filters.STATISTICS) && (gameTimeConfigurator != null) && (refreshTime <= Time.realtimeSinceStartup))
        {
            gameTimeConfigurator.Value = getGameTime();
            statisticsList.UpdateItem(gameTimeConfigurator, false);
            refreshTime = Time.realtimeSinceStartup + 1;
        }
    }

    protected override void tickAnimation()
    {
        base.tickAnimation();

        // Counts ticks only while the workaround is required. The first tick just advances the
        // counter. The second tick toggles each list view and each of its controls off and on.
        // After that the counter is 2 or more, matches no case, and nothing more happens.
        if (Useful.IsUIPanelsHackRequired())
        {
            switch (animationTickCount)
            {
                case 0:
                {
                    animationTickCount++;
                }
                break;

                case 1:
                {
                    animationTickCount++;

                    // Hack for UIPanels
                    GlobalTasksListView.CachedGameObject.SetActive(false);
                    GlobalTasksListView.CachedGameObject.SetActive(true);
                    LogListView.CachedGameObject.SetActive(false);
                    LogListView.CachedGameObject.SetActive(true);
                    StatisticsListView.CachedGameObject.SetActive(false);
                    StatisticsListView.CachedGameObject.SetActive(true);

                    for (int i = 0; i < globalTaskItemsList.ControlsList.size; i++ )
					{
						var item = globalTaskItemsList.ControlsList[i];
                        item.CachedGameObject.SetActive(false);
                        item.CachedGameObject.SetActive(true);
                    }

                    for (int i = 0; i < logList.ControlsList.size; i++)
                    {
                        var item = logList.ControlsList[i];
                        item.CachedGameObject.SetActive(false);
                        item.CachedGameObject.SetActive(true);
                    }

                    for (int i = 0; i < statisticsList.ControlsList.size; i++)
                    {
                        var item = statisticsList.ControlsList[i];
                        item.CachedGameObject.SetActive(false);
                        item.CachedGameObject.SetActive(true);
                    }
                }
                break;
            }
        }
    }
    
    protected override void onScreenResize()
    {
        UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);
        base.onScreenResize();
    }

    private void registerFilter(Filters filterType)
    {
        // The button is created under the group from the prefab. The tab type is stored in
        // UserData so the check handler and selectFilter can tell the buttons apart.
        UICheckButton btn = UI.AddUIObject<UICheckButton>(FilterButtonsGroup.CachedGameObject, FilterButtonPrefab);
        btn.UserData = filterType;
        // This depends on Filter already being set, which Start does before any button is
        // registered.
        btn.IsChecked = (filterType == Filter);

        switch (filterType)
        {
            case Filters.GLOBAL_TASKS:
            btn.Text = Locale.Instance.Get("UI/GlobalTasks/Header");
            break;

            case Filters.LOG:
            btn.Text = Locale.Instance.Get("UI/Log/Header");
            break;

            case Filters.QUEST_TASKS:
            btn.Text = Locale.Instance.Get("UI/QuestTasks/Header");
            break;

            case Filters.STATISTICS:
            btn.Text = Locale.Instance.Get("UI/Statistics/Header");
            break;
        }

        // Registers the handler after the initial IsChecked is set.
        btn.onCheckAction = onFilterButtonCheck;
        filtersList.Add(btn);
    }

    private void selectFilter(Filters filterType)
    {
        // Only checks the first button whose stored tab matches, and leaves the other buttons
        // alone here. If no button matches, nothing changes.
        for (int i = 0; i < filtersList.size; i++)
        {
            UICheckButton filterBtn = filtersList[i];

            if ((Filters)filterBtn.UserData == filterType)
            {
                filterBtn.IsChecked = true;
                break;
            }
        }
    }

    public void Refresh()
    {
        // Rebuilds the task list and keeps the current scroll position.
        fillTasksList(true);
    }

    public void AbandonOptionalQuest(QuestTaskData questTask)
    {
        // The manager drops the quest first, the HUD is told next if it exists, and the list is
        // rebuilt last so it no longer contains that quest.
        player.tasksManager.AbandonOptionalQuest(questTask);

        if (HUD.Instance != null)
        {
            HUD.Instance.OnPlayerAbandonedSecondaryQuestTask(questTask);
        }

        fillTasksList(true);
    }

    private void onGlobalTasksChanged()
    {
        if (Filter == Filters.GLOBAL_TASKS)
        {
            fillTasksList(true);
        }
    }

    private void onQuestTasksChanged()
    {
        if (Filter == Filters.QUEST_TASKS)
        {
            fillTasksList(true);
        }
    }

    /// <summary>
    /// Rebuilds the shared task list for the current tab. With bSaveScrolling true, the scroll
    /// position is saved before Clear and restored after the new rows are added. With false, it is
    /// reset right after Clear. The list is locked for the whole rebuild, and every existing
    /// control is Reset before it is refilled.
    /// </summary>
    private void fillTasksList(bool bSaveScrolling = true)
    {
        if (bSaveScrolling)
        {
            globalTaskItemsList.SaveScrollingPosition();
        }

        globalTaskItemsList.IsLocked = true;
        globalTaskItemsList.Clear();

        if (!bSaveScrolling)
        {
            globalTaskItemsList.ResetScrolling();
        }

		for (int i = 0; i < globalTaskItemsList.ControlsList.size; i++)
		{
			globalTaskItemsList.ControlsList[i].Reset();
		}

        switch (Filter)
        {
            case Filters.GLOBAL_TASKS:
            {
                tempTasksList.Clear();

                // Completed global tasks come from their stored IDs. Each one is regenerated from
                // its descriptor and marked COMPLETED, and IDs with no descriptor or that don't
                // support the current game mode are skipped. These rows come before the unfinished
                // tasks, and each group is sorted on its own.
                foreach (var descriptorID in GlobalPlayerData.S.CompletedGlobalTaskIDs)
                {
                    var descriptor = GlobalTasksSettings.S.GetDescriptor(descriptorID);

                    if ((descriptor != null) && descriptor.SupportedGameModesList.Contains(GlobalPlayerData.S.CurrentGameMode))
                    {
                        var taskData = descriptor.GenerateTask(player, false);
                        taskData.State = BaseTaskData.States.COMPLETED;
                        tempTasksList.Add(taskData);
                    }
                }

                tempTasksList.Sort(GlobalTasksComparator);

                for (int i = 0; i < tempTasksList.size; i++)
                {
                    addListItem(tempTasksList[i]);
                }

                tempTasksList.Clear();

                // Only tasks that are not completed are taken from the manager, so a completed
                // task is not listed a second time.
                var globalTasks = player.tasksManager.GlobalTasks;

                for (int i = 0; i < globalTasks.Count; i++)
                {
                    var globalTask = globalTasks[i];

                    if (globalTask.State != BaseTaskData.States.COMPLETED)
                    {
                        tempTasksList.Add(globalTask);
                    }
                }

                tempTasksList.Sort(GlobalTasksComparator);

                for (int i = 0; i < tempTasksList.size; i++)
                {
                    addListItem(tempTasksList[i]);
                }
            }
            break;

            case Filters.QUEST_TASKS:
            {
                var questTasks = player.tasksManager.QuestTasks;
                tempQuestsList.Clear();

                // The daily quest comes only from CurrentDailyQuest, and the loop below skips
                // every daily quest, so a daily quest appears at most once.
                var dailyQuest = player.tasksManager.CurrentDailyQuest;
                
                if (dailyQuest != null)
                {
                    tempQuestsList.Add(dailyQuest);
                }

                foreach (var questTask in questTasks)
                {
                    if (questTask.IsDaily)
                    {
                        continue;
                    }
                    else if ((questTask.State == BaseTaskData.States.ACTIVE) || ((questTask.State == BaseTaskData.States.COMPLETED) && !questTask.IsDelivered))
                    {
                        if (questTask.IsTaken)
                        {
                            tempQuestsList.Add(questTask);
                        }
                    }
                }

                // Sorting reorders the daily quest too, so it ends up by priority and not in first
                // place.
                tempQuestsList.Sort(QuestsComparator);
                
                for (int i = 0; i < tempQuestsList.Count; i++)
                {
                    addListItem(tempQuestsList[i]);
                }
            }
            break;
        }

        if (bSaveScrolling)
        {
            globalTaskItemsList.RestoreScrollingPosition();
        }

        globalTaskItemsList.IsLocked = false;

        // The "no items" text only shows on the quest tab. An empty global-tasks tab shows no
        // message.
        NoItemsLabel.Visible = (Filter == Filters.QUEST_TASKS) && (globalTaskItemsList.ItemsCount == 0);
    }

    private void fillLogList(bool bSaveScrolling = true)
    {
        // The log list always scrolls back to the top, and the entries are added in the order
        // LogEntriesList holds them.
        logList.IsLocked = true;
        logList.Clear();
        logList.ResetScrolling();

        for (int i = 0; i < player.PlayerData.LogEntriesList.size; i++)
        {
            addLogEntry(player.PlayerData.LogEntriesList[i]);
        }

        logList.IsLocked = false;
        NoLogEntriesLabel.Visible = logList.ItemsCount == 0;
        NoItemsLabel.Visible = false;
    }

    /// <summary>
    /// Rebuilds the statistics rows in a fixed order. A call with an empty key adds a blank row,
    /// which addStatistic turns into a separator with no title. The rows can be rebuilt at any time
    /// without losing the minimap percentage, which is computed only on the first call.
    /// </summary>
    private void fillStatisticsList()
    {
        statisticsList.IsLocked = true;
        statisticsList.Clear();
        statisticsList.ResetScrolling();

        if (FOWDiscoveryPercent == -1)
        {
            FOWDiscoveryPercent = MiniMapWindow.GetFOWDiscoveryPercent();
        }

        var skillPoints = GlobalPlayerData.S.SkillPoints.ToString();

        // Pooled points are added in brackets, so 12 skill points with 3 pooled show as "12 (+3)".
        if (player.PlayerData.PooledSkillPoints > 0)
        {
            skillPoints += " (+" + player.PlayerData.PooledSkillPoints + ")";
        }

        addStatistic("UI/Statistics/TotalSkillPoints", skillPoints);
        addStatistic("UI/Statistics/TotalGoldTokens", GlobalPlayerData.S.GoldTokens.ToString());
        addStatistic("UI/Statistics/TotalCrystals", GlobalPlayerData.S.Crystals.ToString());
        addStatistic(string.Empty, string.Empty);
        // Kept so Update can refresh the game time every second without rebuilding the list.
        gameTimeConfigurator = addStatistic("UI/Statistics/GameTime", getGameTime());
        addStatistic("UI/Statistics/GameSessions", player.PlayerStatistics.GameSessionsCount.ToString("0"));
        addStatistic("UI/Statistics/FOWDiscoveryPercent", FOWDiscoveryPercent + "%");
        addStatistic("UI/Statistics/DistanceTraveled", player.PlayerStatistics.TravelledDistance.ToString("0"));
        // The stored total is divided by 1000 and shown with two decimals, so 2500 shows as
        // "2.50".
        addStatistic("UI/Statistics/TotalPickedItemsWeight", (player.PlayerStatistics.TotalPickedItemsWeight / 1000.0f).ToString("0.00"));
        addStatistic(string.Empty, string.Empty);
        addStatistic("UI/Statistics/Survial/DaysRecord", player.PlayerStatistics.SurvivedDaysRecord.ToString());
        // Day 1 shows 0 survived days.
        addStatistic("UI/Statistics/Survial/Days", (player.PlayerData.Day - 1).ToString());
        addStatistic("UI/Statistics/Survial/Hours", Mathf.FloorToInt((DayController.S.CurrentFullTime / 60) - 24 - DayController.S.StartTime).ToString());

        // The tutorial has no deaths row at all. The story modes use their own per-mode counters,
        // and every other mode uses the player's statistics.
        if (GlobalPlayerData.S.CurrentGameMode != CommonNetwork.GameModes.TUTORIAL)
        {
            switch (GlobalPlayerData.S.CurrentGameMode)
            {
                case CommonNetwork.GameModes.STORY:
                {
                    addStatistic("UI/Statistics/TotalDeathsCount", GlobalPlayerData.S.Story1ModeCurrentDeathsCount.ToString());
                }
                break;

                case CommonNetwork.GameModes.STORY2:
                {
                    addStatistic("UI/Statistics/TotalDeathsCount", GlobalPlayerData.S.Story2ModeCurrentDeathsCount.ToString());
                }
                break;

                case CommonNetwork.GameModes.TUTORIAL:
                {
                    addStatistic("UI/Statistics/TotalDeathsCount", GlobalPlayerData.S.TutorialModeCurrentDeathsCount.ToString());
                }
                break;

                default:
                {
                    addStatistic("UI/Statistics/TotalDeathsCount", player.PlayerStatistics.TotalDeathsCount.ToString());
                }
                break;
            }
        }

        addStatistic(string.Empty, string.Empty);

        // Quest-task rows appear only outside survival mode, and the tutorial also leaves out the
        // secondary-quest row.
        if (!GlobalPlayerData.S.IsSurvivalMode())
        {
            addStatistic("UI/Statistics/CompletedPrimaryTasks", player.PlayerData.GetCompletedQuestTasksCount(true) + " / " + player.PlayerData.GetRegisteredQuestTasks(true));

            if (GlobalPlayerData.S.CurrentGameMode != CommonNetwork.GameModes.TUTORIAL)
            {
                addStatistic("UI/Statistics/CompletedSecondaryTasks", player.PlayerData.GetCompletedQuestTasksCount(false) + " / " + player.PlayerData.GetRegisteredQuestTasks(false));
            }
        }

        addStatistic("UI/Statistics/CompletedGlobalTasks", GlobalPlayerData.S.GetCompletedGlobalTasksCount(GlobalPlayerData.S.CurrentGameMode) + " / " + GlobalPlayerData.S.GetRegisteredGlobalTasks(GlobalPlayerData.S.CurrentGameMode));

        if (GlobalPlayerData.S.CurrentGameMode != CommonNetwork.GameModes.TUTORIAL)
        {
            addStatistic("UI/Statistics/SecretRecipesFound", player.PlayerData.GetLearnedRecipesCount() + " / " + RecipesManager.S.GetHiddenRecipesCount());  
        }

        var blueprintsCount = BlueprintsManager.S.GetBlueprintsCount(GlobalPlayerData.S.CurrentGameMode);

        // The blueprints row is added only when the current game mode has any blueprints.
        if (blueprintsCount > 0)
        {
            addStatistic("UI/Statistics/AssembledBlueprints", player.PlayerData.GetAssembledBlueprintsCount() + " / " + blueprintsCount);
        }

        addStatistic(string.Empty, string.Empty);
        addStatistic("UI/Statistics/TotalFoundItems", player.PlayerStatistics.TotalFoundItems.ToString());
        addStatistic("UI/Statistics/TotalCraftedItems", player.PlayerStatistics.TotalCraftedItems.ToString());
        addStatistic("UI/Statistics/TotalConstructionsBuilt", player.PlayerStatistics.TotalConstructionsBuilt.ToString());
        addStatistic("UI/Statistics/TotalCollectedPoints", player.PlayerStatistics.TotalCollectedSkillPoints.ToString());
        addStatistic("UI/Statistics/TotalSkillPointsSpent", GlobalPlayerData.S.TotalSkillPointsSpent.ToString());
        addStatistic("UI/Statistics/TotalGoldTokensSpent", GlobalPlayerData.S.TotalGoldTokensSpent.ToString());
        addStatistic("UI/Statistics/TotalCrystalsSpent", GlobalPlayerData.S.TotalCrystalsSpent.ToString());
        addStatistic(string.Empty, string.Empty);
        addStatistic("UI/Statistics/ItemsUsed", player.PlayerStatistics.TotalUsedItems.ToString());
        addStatistic("UI/Statistics/ItemsFedToCampfire", player.PlayerStatistics.TotalItemsFedToCampfire.ToString());
        addStatistic("UI/Statistics/ItemsThrownAway", player.PlayerStatistics.TotalThrownAwayItems.ToString());
        addStatistic("UI/Statistics/ThrowableWeaponsUsageCount", player.PlayerStatistics.ThrowableWeaponsUsageCount.ToString());
        addStatistic(string.Empty, string.Empty);
        addStatistic("UI/Statistics/TotalMobsKilled", player.PlayerStatistics.TotalMobsKilled.ToString());
        addStatistic("UI/Statistics/ChoppedTrees", player.PlayerStatistics.TotalChoppedTrees.ToString());
        addStatistic("UI/Statistics/CrushedRocks", player.PlayerStatistics.TotalCrushedRocks.ToString());
        addStatistic("UI/Statistics/DestroyedBushes", player.PlayerStatistics.TotalDestroyedBushes.ToString());
        addStatistic("UI/Statistics/DestroyedMushrooms", player.PlayerStatistics.TotalDestroyedMushrooms.ToString());
        addStatistic("UI/Statistics/GrassPicked", player.PlayerStatistics.TotalGrassPicked.ToString());

        // The fish row appears only on the secondary map type.
        if (Useful.GetCurrentMapType() == MapTypes.SECONDARY)
        {
            addStatistic("UI/Statistics/CaughtFish", player.PlayerStatistics.TotalCaughtFishCount.ToString());    
        }

        addStatistic(string.Empty, string.Empty);
        addStatistic("UI/Statistics/TotalBrokenWeapons", player.PlayerStatistics.TotalBrokenWeaponsCount.ToString());
        addStatistic("UI/Statistics/BrokenArmors", player.PlayerStatistics.TotalBrokenArmorsCount.ToString());
        addStatistic("UI/Statistics/InsanitySeizuresCount", player.PlayerStatistics.TotalInsanitySeizuresCount.ToString());
        addStatistic(string.Empty, string.Empty);
        addStatistic("UI/Statistics/BackstabsCount", player.PlayerStatistics.TotalBackstabsCount.ToString());
        addStatistic("UI/Statistics/TotalInflictedDamage", Mathf.RoundToInt(player.PlayerStatistics.TotalInflictedDamage).ToString());
        addStatistic("UI/Statistics/TotalSustainedDamage", Mathf.RoundToInt(player.PlayerStatistics.TotalSustainedDamage).ToString());
        addStatistic(string.Empty, string.Empty);
        addStatistic("UI/Statistics/MaxInflictedDamage", Mathf.RoundToInt(player.PlayerStatistics.MaxInflictedDamage).ToString());
        addStatistic("UI/Statistics/MaxTakenDamage", Mathf.RoundToInt(player.PlayerStatistics.MaxTakenDamage).ToString());
        addStatistic("UI/Statistics/InteractiveObjectHitsCount", player.PlayerStatistics.InteractiveObjectHitsCount.ToString());

        statisticsList.IsLocked = false;
        NoItemsLabel.Visible = false;
    }

    private void addListItem(QuestTaskData questTask)
    {
        var configurator = new GlobalTaskItemsListConfigurator();
        configurator.Owner = this;
        // The task object itself is used as the UniqueID. Only CurrentQuestTask is set, so
        // UpdateData binds the row as a quest.
        configurator.UniqueID = questTask;
        configurator.CurrentQuestTask = questTask;

        globalTaskItemsList.Add(configurator);
    }

    private void addListItem(GlobalTaskData globalTask)
    {
        var configurator = new GlobalTaskItemsListConfigurator();
        configurator.Owner = this;
        configurator.UniqueID = globalTask;
        // Only CurrentGlobalTask is set, and UpdateData checks that field before the quest field.
        configurator.CurrentGlobalTask = globalTask;

        globalTaskItemsList.Add(configurator);
    }

    private void addLogEntry(LogEntry entry)
    {
        var configurator = new LogEntriesListConfigurator();
        configurator.UniqueID = entry;
        configurator.Entry = entry;

        logList.Add(configurator);
    }

    private StatisticsListConfigurator addStatistic(string localizationKey, string value)
    {
        var configurator = new StatisticsListConfigurator();
        // Each row is a new configurator that is its own UniqueID, so blank separator rows with
        // the same empty text never share an ID.
        configurator.UniqueID = configurator;
        configurator.Title = localizationKey.Length > 0 ? Locale.Instance.Get(localizationKey) : string.Empty;
        configurator.Value = value;

        statisticsList.Add(configurator);

        return configurator;
    }

    private string getGameTime()
    {
        // Days are folded into the hours so the value doesn't roll over. For example, 90061
        // seconds is 1 day, 1 hour, 1 minute and 1 second, which gives hours 25, minutes 1 and
        // seconds 1. Each part goes through UI.ConvertTime and they are joined with colons.
        var time = TimeSpan.FromSeconds(player.PlayerStatistics.TotalGameTime);
        return UI.ConvertTime(time.Hours + (24 * time.Days)) + ":" + UI.ConvertTime(time.Minutes) + ":" + UI.ConvertTime(time.Seconds);
    }

    /// <summary>
    /// Builds a table up to PICK_MUSHROOMS, the highest task type; UNKNOWN would be out of range in
    /// GlobalTasksComparator.
    /// </summary>
    private static int[] createTaskTypePriorities()
    {
        var priorities = new int[(int)TaskTypes.PICK_MUSHROOMS + 1];

        // Any index below the array length that is not assigned here keeps the default 0, the same
        // as WOOD.
        priorities[(int)TaskTypes.WOOD] = 0;
        priorities[(int)TaskTypes.EXPLORE_DUNGEON] = 1;
        priorities[(int)TaskTypes.EQUIP_CLOTHING] = 2;
        priorities[(int)TaskTypes.EQUIP_ARMOR] = 3;
        priorities[(int)TaskTypes.KILL_MOB] = 4;
        priorities[(int)TaskTypes.FEED] = 5;
        priorities[(int)TaskTypes.CRAFT_RECIPE] = 6;
        priorities[(int)TaskTypes.CRAFTS_COUNT] = 7;
        priorities[(int)TaskTypes.EAT] = 8;
        priorities[(int)TaskTypes.CONSTRUCT] = 9;
        priorities[(int)TaskTypes.QUENCH] = 10;
        priorities[(int)TaskTypes.LEARN_RECIPE] = 11;
        priorities[(int)TaskTypes.POINTS_COLLECTED] = 12;
        priorities[(int)TaskTypes.POINTS_SPENT] = 13;
        priorities[(int)TaskTypes.DESTROY_MUSHROOMS] = 14;
        priorities[(int)TaskTypes.DESTROY_BUSHES] = 15;
        priorities[(int)TaskTypes.PICK_MUSHROOMS] = 16;

        return priorities;
    }

    /// <summary>
    /// Orders tasks by their type's position in taskTypePriorities, lowest first, so a WOOD task
    /// (0) comes before a KILL_MOB task (4). Tasks of the same type compare equal.
    /// </summary>
    public static int GlobalTasksComparator(GlobalTaskData data, GlobalTaskData anotherData)
    {
        var q1 = taskTypePriorities[(int)data.Type];
        var q2 = taskTypePriorities[(int)anotherData.Type];

        if (q1 < q2)
        {
            return -1;
        }
        else if (q1 > q2)
        {
            return 1;
        }
                            
        return 0;
    }

    /// <summary>
    /// Lower priority numbers sort first. Quests with the same priority compare equal, with no
    /// further tie-break.
    /// </summary>
    public static int QuestsComparator(QuestTaskData quest, QuestTaskData anotherQuest)
    {
        int q1 = determingQuestPriority(quest);
        int q2 = determingQuestPriority(anotherQuest);

        if (q1 < q2)
        {
            return -1;
        }
        else if (q1 > q2)
        {
            return 1;
        }
        
        return 0;
    }

    /// <summary>
    /// Checks run in order, and the first match wins. The quest selected by the player gets 0 even
    /// if it is primary, a primary quest gets 1, daily 2, special 3, any other quest 4, and a
    /// generated quest 5.
    /// </summary>
    private static int determingQuestPriority(QuestTaskData quest)
    {
        if (quest.ID == player.PlayerData.SelectedQuestID)
        {
            return 0;
        }
        else if (quest.IsPrimaryQuest)
        {
            return 1;
        }
        else if (quest.IsDaily)
        {
            return 2;
        }
        else if (quest.IsSpecial)
        {
            return 3;
        }
        else
        {
            return quest.IsGeneratedQuest ? 5 : 4;
        }
    }

    private void onFilterButtonCheck(UICheckButton button)
    {
        // Only reacts when a button becomes checked. Unchecking a button leaves the current tab as
        // it is.
        if (button.IsChecked)
        {
            Filter = (Filters)(int)button.UserData;
        }
    }

    private void onCloseButtonClick(UICustomButton button)
    {
        // The close button uses the TOP animation, while other callers of Close pass their own.
        Close(AnimationTypes.TOP);
    }

    public override void Close(AnimationTypes animationType)
    {
        // Hands the callback to the windows manager before the base close starts, and clears it so
        // a later window does not run it again.
        if (OnClosed != null)
        {
            UIWindowsManager.OnAnimationsEnd = OnClosed;
            OnClosed = null;
        }

        base.Close(animationType);
    }

}
