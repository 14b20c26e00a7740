/*
 * Sets up the heads-up display when it starts and decides which quest the HUD shows as the active
 * task. Start hides the standalone controls, reopens a craft or construction that blocks movement,
 * wires button callbacks, and subscribes to inventory, quest, time-of-day and radiation events
 * before calling ProcessActiveTask. getQuests picks at most one primary quest, one optional quest
 * and one contract taken at the loaded location. updateQuestSelector, selectOptimalQuest and
 * selectQuest build on that pick, and OnActiveTaskChange refreshes the task widgets and may open
 * the quest description. showQuestTaskDescription and showQuestMessage refuse to show anything
 * while another window, controller or report is active, so pending items wait in
 * nonShownQuestTasksList or questMessagesList.
 */
using UnityEngine;
using System.Collections.Generic;
using CommonNetwork;

public partial class HUD: CachedMonoBehaviour, ISupportGamePad
{
	/// <summary>
	/// Unity runs this once before the component's first Update, so every default size and handler
	/// set here is in place before any per-frame HUD logic runs.
	/// </summary>
	private void Start()
	{
        // May hold null, because DayController.S is checked for null further down before it is
        // subscribed to.
        dayController = DayController.S;
		
		InventoryWeightLabel_Standalone.Visible = false;
		InventoryButton_Standalone.Visible = false;
		SelectedWeaponDurabilityProgressBar_Standalone.Visible = false;
		StoreButton_Standalone.Visible = false;
		WeaponSelector_Standalone.Visible = false;
		ThrowablesSelector_Standalone.Visible = false;

		// Saved movement blocks mean a blocking craft UI must be reopened. A crafted item whose
		// recipe blocks crafting comes first; a construction still in progress and not paused is
		// the fallback. Each loop breaks on its first match, so at most one CraftController is
		// added.
		if (player.PlayerData.MovementBlocksCount > 0)
		{
			bool bFound = false;

			foreach (KeyValuePair<int, BetterList<CraftedItemData> > kvPair in player.CraftedItemsMap)
			{
				// The keys of CraftedItemsMap are used directly as recipe IDs for the recipes
				// manager.
				RecipeData recipeData = recipesManager[kvPair.Key];

				if (recipeData.IsBlockingCraft)
				{
					CraftController.AddToScene(recipeData);
					bFound = true;
					break;
				}
			}
			
			// Placeholders are searched only when no blocking crafted item was found.
			if (!bFound)
			{
				var placeholdersTriggersList = ConstructionPlaceholderTrigger.AllPlaceholders;
				
				for (int i = 0; i < placeholdersTriggersList.Count; ++i)
				{
					ConstructionPlaceholder placeholder = placeholdersTriggersList[i].Placeholder;
					
					if ((placeholder.IsConstructionInProgress() && !placeholder.IsCraftPaused))
					{
						CraftController.AddToScene(placeholder.Recipe, placeholder);
						break;
					}
				}
			}
		}
		
		PlayerHealthLabel.Alias = null;
		
		JumpButton.Visible = false;
		
		ActiveTaskCheckButton.onPressAction = onActiveTaskPress;
		ThrowableButtons[0].onPressAction = onCurrentThrowablePress;
		
		WeaponButtons[0].onClickAction = onWeaponSelectorButtonClick;
		WeaponButtons[0].ShowBulletsCount = false;
		FireButton.ShowBulletsCount = true;
		
		TimeIndicatorArrow.Visible = false;
		
		RunButton.Visible = false;
		
		// Only the first throwable slot can stay visible. In tutorial story mode it is hidden as
		// well until throwing has been unlocked for the player.
		for (int i = 1; i < ThrowableButtons.Length; ++i)
		{
			ThrowableButtons[i].Visible = false;
		}
		
		if (globalPlayerData.IsTutorialStoryMode() && !player.PlayerData.IsWeaponThrowingAvailable)
		{
			ThrowableButtons[0].Visible = false;
		}
		
		// Extra weapon slots are hidden and never show ammo; the ammo count appears only on
		// FireButton.
		for (int i = 1; i < WeaponButtons.Length; ++i)
		{
			WeaponButtons[i].Visible = false;
			WeaponButtons[i].ShowBulletsCount = false;
		}

		for (int i = 0; i < QuestButtons.Length; ++i)
		{
			QuestButtons[i].Visible = false;
		}
		
		// Applies the saved auto-attack setting, then refreshes the weapon buttons and the
		// restored throwable selection so the HUD matches the loaded player state.
		OnAutoAttackModeChanged(globalPlayerData.Settings.EnableAutoAttack);
		
		onWeaponsChange();
		
		restoreSelectedThrowable();
		
		updateThrowablesSelectorPhase();
		
		// The time indicator button's own collider is turned off. Presses reach
		// onTimeIndicatorButtonPress through the interactive area with a null button, and clicks
		// open the mini map.
		TimeIndicatorButton.BoxCollision.enabled = false;
		
		TimeIndicatorInteractiveArea.OnPressAction = (bPressed) => { onTimeIndicatorButtonPress(null, bPressed); };
		TimeIndicatorInteractiveArea.OnClickAction = OpenMiniMapWindow;
		
		CompassButton.onClickAction = (UIButton) => { OpenMiniMapWindow(); };
		CompassButton.Visible = false;
		
		TaskDetailsQuestLogButton.Text = locale.Get("UI/QuestsLog");
		TaskDetailsQuestLogButton.onClickAction = onTaskDetailsQuestLogButtonClick;
		
		TaskDetailsFocusButton.Text = locale.Get("UI/TaskFocus");
		TaskDetailsFocusButton.onClickAction = onTaskDetailsFocusButtonClick;
		
		TaskRefuseButton.Text = locale.Get("UI/AbandonOptionalQuest");
		TaskRefuseButton.onClickAction = onTaskRefuseButtonClick;
		
		updateInventoryButtonTexture();
		InventoryButton.onCheckAction = onInventoryButtonCheck;
		
		UITexture uiTexture = InventoryButton.GetTexture(0);
		defaultInventoryButtonDynamicTextureSize = new Vector2(uiTexture.width, uiTexture.height);
		
		// In tutorial story mode the inventory button and weight label appear only once inventory
		// access is unlocked. In every other mode they are always visible.
		InventoryButton.Visible = !globalPlayerData.IsTutorialStoryMode() || player.PlayerData.IsInventoryAvailable;
		InventoryWeightLabel.Visible = !globalPlayerData.IsTutorialStoryMode() || player.PlayerData.IsInventoryAvailable;
		
		AllowPlayerJump = globalPlayerData.Settings.AllowPlayerJump;
		
		Joystick.Visible = false;
		JoystickBackground.Visible = false;
		
		uiTexture = StoreButton.GetTexture(0);
		defaultRecipesButtonDynamicTextureSize = new Vector2(uiTexture.width, uiTexture.height);

		uiTexture = SpecialStoreButton.GetTexture(0);
		defaultTasksButtonDynamicTextureSize = new Vector2(uiTexture.width, uiTexture.height);
		
		// These fields keep the widget sizes as they are at start, to serve as the default sizes
		// afterwards.
		defaultTimeIndicatorBackgroundTextureSize = new Vector2(TimeIndicatorBackground.width, TimeIndicatorBackground.height);
		defaultTimeIndicatorArrowTextureSize = new Vector2(TimeIndicatorArrow.width, TimeIndicatorArrow.height);

		defaultHealthIconSize = new Vector2(HealthIcon.width, HealthIcon.height);
		defaultMoraleIconSize = new Vector2(MoraleIcon.width, MoraleIcon.height);
		defaultSatiationIconSize = new Vector2(SatiationIcon.width, SatiationIcon.height);
		defaultStaminaIconSize = new Vector2(StaminaIcon.width, StaminaIcon.height);
		defaultVirusIconSize = new Vector2(VirusIcon.width, VirusIcon.height);

		player.Inventory.onChange += onPlayerInventoryChanged;
		player.Inventory.onItemAdded += onItemAddedToPlayerInventory;
		player.InventorySlots.onSlotChanged += onPlayerInventorySlotsChanged;
		player.InventorySlots.onWeaponIndexChanged += onPlayerInventoryWeaponIndexChanged;
		player.tasksManager.OnQuestTaskCompletion += onQuestTaskCompletion;
		player.tasksManager.OnQuestTaskDeliveryStart += onQuestTaskDeliveryStart;
		
		// With no DayController in the scene, time-of-day updates are skipped. Otherwise the
		// current time is applied at once, so the HUD does not wait for the first change event.
		if (DayController.S != null)
		{
			DayController.S.OnTimeOfTheDayChanged	+= OnTimeOfTheDayChanged;
			
			OnTimeOfTheDayChanged(DayController.S.CurrentDayTime);
		}
		
		// Radiation applies only on secondary maps that have a controller. An activation that
		// already happened is handled immediately, and later ones arrive through OnActivated.
		if (Useful.GetCurrentMapType() == MapTypes.SECONDARY && Debuffs.RadiationController.Contoroller != null)
		{
			if (Debuffs.RadiationController.Contoroller.IsActive)
			{
				onRadiationControllerActivated();
			}

			Debuffs.RadiationController.Contoroller.OnActivated += onRadiationControllerActivated;
		}

		// Looks for a completed quest taken at this location that still needs reporting. It must
		// be a primary quest, or any quest in second-map mode, and not daily or special. A
		// CompletionZoneID of -1 means no zone is required; otherwise the player must have entered
		// that zone. The loop breaks after the first match, so at most one quest is added here.
		HashSet<QuestTaskData> l_QuestTasks = player.tasksManager.QuestTasks;

		foreach (QuestTaskData questTask in l_QuestTasks)
		{
			if (questTask.IsTaken && (questTask.IsPrimaryQuest || globalPlayerData.IsSecondMapMode()) && !questTask.IsDaily && !questTask.IsSpecial && questTask.TakenLocationID == player.LoadedLocationID && questTask.State == BaseTaskData.States.COMPLETED)
			{
				if (questTask.CompletionZoneID == -1 || QuestZoneTrigger.HasPlayerEnteredZone(questTask.CompletionZoneID))
				{
					completedQuestTasksWhichNeedReporting.Add(questTask);
					break;
				}
			}
		}
		
		UICamera.RegisterGlobalEventCallback(onGlobalUIEvent);
		
		// Picks the active task without the unlocked-recipes behaviour.
		ProcessActiveTask(false);
		
		SpecialStoreButton.DynamicIconSubFolder = "CraftFilters";
		SpecialStoreButton.DynamicIcon = "crystal_shop";
		SpecialStoreButton.onCheckAction = onSpecialStoreButtonCheck;
		// The crystal store is unavailable in custom spawn games.
		if (GlobalPlayerData.S.CurrentGameMode == GameModes.SINGLE_PLAYER_CUSTOMGAME_SPAWN)
		{
			SpecialStoreButton.Visible = false;
		}
		
		StoreButton.DynamicIconSubFolder = "HUD";
		StoreButton.DynamicIcon = "recipesIcon";
		StoreButton.onCheckAction = onStoreButtonCheck;
		
		PauseButton.DynamicIconSubFolder = "HUD";
		PauseButton.DynamicIcon = "pauseIcon";
		
		// The construction-mode flag is copied from player data before showEntitiesBeingCrafted
		// runs.
		IsConstructionMode = player.PlayerData.IsConstructionMode;
		showEntitiesBeingCrafted();

		if (GameClient.CouldCheckGenuine)
		{
			if (GameClient.IsGenuine == false)
			{
				ShowPopupMessage("ERROR: Application you are using is not genuine", 60, Color.red);
			}
		}
		
		// Runs once the server connection check succeeds. It marks the HUD as connected, starts
		// daily bonuses and the activity tracker, and schedules the first tracker update one
		// real-time second later.
		System.Action serverConnectionCheckPredicateAction = () =>
		{
			bConnectedToServer = true;
			
			DailyBonusesController.OnGameStart(player);
			
			globalPlayerData.ActivityTracker.OnGameStart(settings);
			
			nextActivityTrackerUpdateTime = Time.realtimeSinceStartup + 1.0f;
		};
		
		serverConnectionCheckCoroutine = Useful.CheckServerConnectionInfinitely(this, serverConnectionCheckPredicateAction);
		
		// Scales the font by 1.5 and rounds: 20 becomes 30, and 17 gives 25.5, which
		// Mathf.RoundToInt rounds to the even value 26.
		FlashbackMessageLabel.fontSize = Mathf.RoundToInt(FlashbackMessageLabel.fontSize * 1.5f);

		if (PlayerFatigue.IsActive(player))
		{
			FatigueController.AddToScene();
		}
	}
	
	/// <summary>
	/// Stretches the touch areas, which are defined for a 1024x768 layout, to the active UI size.
	/// At 1280x720, widthDelta is 256 and heightDelta is -48. The joystick area's x moves by -256
	/// and its width grows by 128, while its y moves by +48 and its height shrinks by 24. Halving
	/// uses integer division, which truncates toward zero, so -47 gives -23.
	/// </summary>
	private void recalculateUIAreas()
	{
        int currentWidth = UIRoot.Root.activeWidth;
        int currentHeight = UIRoot.Root.activeHeight;
		int widthDelta = currentWidth - 1024;
		int heightDelta = currentHeight - 768;
		int halfWidthDelta = widthDelta / 2;
		int halfHeightDelta = heightDelta / 2;

		JoystickMovementArea.x = defaultJoystickMovementArea.x - widthDelta;
		JoystickMovementArea.width = defaultJoystickMovementArea.width + halfWidthDelta;
		JoystickMovementArea.y = defaultJoystickMovementArea.y - heightDelta;
		JoystickMovementArea.height = defaultJoystickMovementArea.height + halfHeightDelta;

		HealthBarArea.x = defaultHealthBarArea.x - halfWidthDelta;
		HealthBarArea.width = defaultHealthBarArea.width + widthDelta;
		HealthBarArea.y = defaultHealthBarArea.y - heightDelta;
		HealthBarArea.height = defaultHealthBarArea.height + halfHeightDelta;

		ThrowablesActiveArea.x = defaultThrowablesActiveArea.x - widthDelta;
		ThrowablesActiveArea.width = defaultThrowablesActiveArea.width + halfWidthDelta;
		ThrowablesActiveArea.y = defaultThrowablesActiveArea.y - heightDelta;
		ThrowablesActiveArea.height = defaultThrowablesActiveArea.height + halfHeightDelta;
	}
	
	/// <summary>
	/// Returns 0 to 3: one count each for a primary quest, an optional quest and a contract. The
	/// quests themselves are discarded.
	/// </summary>
	private int getQuestsCount()
	{
		QuestTaskData primaryQuest = null;
		QuestTaskData optionalQuest = null;
		QuestTaskData contract = null;
		
		return getQuests(out primaryQuest, out optionalQuest, out contract);
	}
	
	/// <summary>
	/// Clears the list, then adds the available quests in the order primary, optional, contract,
	/// leaving out the one that is the same instance as exception. The casts to object force a
	/// reference comparison.
	/// </summary>
	private void getQuests(ref BetterList<QuestTaskData> questsList, BaseTaskData exception = null)
	{
		questsList.Clear();
		
		QuestTaskData primaryQuest = null;
		QuestTaskData optionalQuest = null;
		QuestTaskData contract = null;
		
		getQuests(out primaryQuest, out optionalQuest, out contract);

		if (primaryQuest != null && ((object)primaryQuest) != ((object)exception))
		{
			questsList.Add(primaryQuest);
		}
			
		if (optionalQuest != null && ((object)optionalQuest) != ((object)exception))
		{
			questsList.Add(optionalQuest);
		}
			
		if (contract != null && ((object)contract) != ((object)exception))
		{
			questsList.Add(contract);
		}
	}
	
	/// <summary>
	/// Only taken, non-daily, non-special quests at the loaded location are considered. A later
	/// match overwrites an earlier one of the same kind, so with several candidates the quest kept
	/// is whichever the HashSet enumerates last.
	/// </summary>
	private int getQuests(out QuestTaskData primaryQuest, out QuestTaskData optionalQuest, out QuestTaskData contract)
	{
		int questTasksCount = 0;
		primaryQuest = null;
		optionalQuest = null;
		contract = null;
		
		HashSet<QuestTaskData> l_QuestTasks = player.tasksManager.QuestTasks;

		foreach (QuestTaskData questTask in l_QuestTasks)
		{
			if (!questTask.IsTaken || questTask.IsDaily || questTask.IsSpecial || questTask.TakenLocationID != player.LoadedLocationID)
			{
				continue;
			}
			
			if (questTask.IsPrimaryQuest)
			{
				primaryQuest = questTask;
			}
			else if(questTask.IsGeneratedQuest)
			{
				contract = questTask;
			}
			else
			{
				// In single-player and custom spawn modes, a plain side quest counts as optional
				// only when its descriptor exists and has IsAutoSwitch set. Other modes accept any
				// side quest.
				if (globalPlayerData.CurrentGameMode == GameModes.SINGLE_PLAYER || globalPlayerData.CurrentGameMode == GameModes.SINGLE_PLAYER_CUSTOMGAME_SPAWN)
				{
					QuestTaskDescriptor descriptor = QuestTasksSettings.S.GetQuestDescriptor(questTask.ID);

					if (descriptor == null || !descriptor.IsAutoSwitch)
					{
						continue;
					}
				}

				optionalQuest = questTask;
			}
		}

		if (primaryQuest != null)
		{
			++questTasksCount;
		}
			
		if (optionalQuest != null)
		{
			++questTasksCount;
		}
			
		if (contract != null)
		{
			++questTasksCount;
		}

		return questTasksCount;
	}
	
	/// <summary>
	/// Refreshes the arrow state first, then makes the taken contract the active task;
	/// OnTakeOptionalQuest and TrackQuest follow the same steps.
	/// </summary>
	public void OnTakeContract(QuestTaskData questTask)
	{
		updateQuestSelector();
		
		selectQuest(questTask);
	}
	
	public void OnTakeOptionalQuest(QuestTaskData questTask)
	{
		updateQuestSelector();
		
		selectQuest(questTask);
	}
	
	public void TrackQuest(QuestTaskData questTask)
	{
		updateQuestSelector();
		
		selectQuest(questTask);
	}
	
	/// <summary>
	/// Only the selector arrow is refreshed; the active task is left as it is.
	/// </summary>
	public void OnCompletedContract()
	{
		updateQuestSelector();
	}
	
	/// <summary>
	/// Removes the handler from the old task first, because OnActiveTaskChange subscribes again and
	/// two subscriptions would run updateTaskProgress twice per change. activeTask is not cleared
	/// before the search, so when nothing matches, the previous task stays active.
	/// </summary>
	public void ProcessActiveTask(bool bShowUnlockedRecipes)
	{
		//--- cleanup stuff
		if (activeTask != null)
		{
			activeTask.onProgressChanged -= updateTaskProgress;
		}
		
		HashSet<QuestTaskData> l_QuestTasks = player.tasksManager.QuestTasks;

		foreach (QuestTaskData questTask in l_QuestTasks)
		{
			// The first match wins. It must be a primary quest, or, in custom story mode without
			// the unlocked-recipes display, any taken quest at this location.
			if (questTask.IsTaken && !questTask.IsDaily && !questTask.IsSpecial && questTask.TakenLocationID == player.LoadedLocationID && (questTask.IsPrimaryQuest || (!bShowUnlockedRecipes && globalPlayerData.CurrentGameMode == GameModes.SINGLE_PLAYER_CUSTOMGAME_STORY)))
			{
				activeTask = questTask;
				player.PlayerData.SelectedQuestID = activeTask != null ? activeTask.ID : -1;
				break;
			}
		}
		
		// Once the story quest line is completed, any taken non-daily, non-special quest at this
		// location can become the active task.
		if (globalPlayerData.CurrentGameMode == GameModes.STORY && activeTask == null && !bShowUnlockedRecipes && player.PlayerData.IsQuestLineCompleted())
		{
			foreach (QuestTaskData questTask in l_QuestTasks)
			{
				if (questTask.IsTaken && !questTask.IsDaily && !questTask.IsSpecial && questTask.TakenLocationID == player.LoadedLocationID)
				{
					activeTask = questTask;
					player.PlayerData.SelectedQuestID = activeTask != null ? activeTask.ID : -1;
					break;
				}
			}
		}
		
		OnActiveTaskChange(bShowUnlockedRecipes);
	}
	
	/// <summary>
	/// Task widgets are shown only outside construction mode and only when there is an active task.
	/// The progress widgets also need IsProgressRequired, and the TTL label needs a CompletionTime
	/// above zero.
	/// </summary>
	public void OnActiveTaskChange(bool bShowUnlockedRecipes)
	{
		updateQuestSelector();
		
		if (ActiveTaskCheckButton.IsChecked && activeTask == null)
		{
			ActiveTaskCheckButton.IsChecked = false;
		}
		
		ActiveTaskCheckButton.Visible					= !player.PlayerData.IsConstructionMode && activeTask != null;
		ActiveTaskCheckButton.onCheckAction				= onActiveTaskCheckButtonCheck;
		ActiveTaskProgressBackground.Visible			= !player.PlayerData.IsConstructionMode && activeTask != null && activeTask.IsProgressRequired();
		ActiveTaskCompletionIcon.Visible				= !player.PlayerData.IsConstructionMode && activeTask != null;
		ActiveTaskProgressLabel.Visible					= !player.PlayerData.IsConstructionMode && activeTask != null && activeTask.IsProgressRequired();
		ActiveTaskTTLLabel.Visible						= !player.PlayerData.IsConstructionMode && activeTask != null && activeTask.CompletionTime > 0;
		
		if (activeTask != null)
		{
			// ProcessActiveTask removes this handler from the previous task before this point.
			activeTask.onProgressChanged += updateTaskProgress;

			UI.ConfigureTaskButton(ActiveTaskCheckButton, activeTask);

			ActiveTaskProgressBackground.Phase = activeTask.GetDifficultyPhase();

			updateTaskProgress();

			TaskDetailsBackground.Phase = ActiveTaskProgressBackground.Phase;

			// Places the keyword collision controls one depth step above the description label,
			// within this panel's depth band.
			int widgetDepth = MainPanel.depth * HUD_PANEL_STARTING_DEPTH + TaskDetailsDescriptionLabel.depth + 1;
			// GetEnhancedDescription fills offsetsList, and SynchronizeKeywordCollisions reads it
			// to position the keyword controls, so these two calls must stay in this order.
			TaskDetailsDescriptionLabel.text = activeTask.GetEnhancedDescription(TaskDetailsDescriptionLabel, player.LoadedLocationID, ref offsetsList);
			UI.SynchronizeKeywordCollisions(TaskDetailsDescriptionLabel.cachedTransform.parent.gameObject, MobKeywordPrefab, widgetDepth, ref offsetsList, ref keywordControlsList);

			UI.SetTaskGradientColor(activeTask, TaskDetailsGradient);

			updateTaskProgress();

			// A non-generated quest's description is shown once. If it cannot be shown now, the
			// quest is queued, and the Contains check keeps it from being queued twice.
			if (!activeTask.IsDescriptionShown && !activeTask.IsGeneratedQuest)
			{
				activeTask.ShowUnlockedRecipes = bShowUnlockedRecipes;

				if (!nonShownQuestTasksList.Contains(activeTask))
				{
					if (!showQuestTaskDescription(activeTask))
					{
						nonShownQuestTasksList.Add(activeTask);
					}
				}
			}
		}
		
		// In second-map mode, other unseen side quests are either marked as shown silently or,
		// with unlocked recipes, at most one description is attempted per call. That one attempt
		// uses up the slot even if it fails and is queued. Remaining quests stay unshown and are
		// not queued.
		if (globalPlayerData.IsSecondMapMode())
		{
			bool bShownQuestTaskDescriptionDuringThisCall = false;
			
			HashSet<QuestTaskData> l_QuestTasks = player.tasksManager.QuestTasks;

			foreach (QuestTaskData questTask in l_QuestTasks)
			{
				if (questTask.IsTaken && !questTask.IsPrimaryQuest && !questTask.IsDescriptionShown && questTask.TakenLocationID == player.LoadedLocationID && !questTask.IsGeneratedQuest)
				{
					questTask.ShowUnlockedRecipes = bShowUnlockedRecipes;

					if (!bShowUnlockedRecipes)
					{
						questTask.IsDescriptionShown = true;
					}
					else if (!bShownQuestTaskDescriptionDuringThisCall)
					{
						if (!showQuestTaskDescription(questTask))
						{
							nonShownQuestTasksList.Add(questTask);
						}
					
						bShownQuestTaskDescriptionDuringThisCall = true;
					}
				}
			}
		}
		
		// Any change of task closes the task details panel and resets its closure timer.
		AreTaskDetailsVisible = false;
		taskDetailsClosureTime = 0;
	}
	
	/// <summary>
	/// The arrow phase appears when more than one quest can be switched between. A primary quest
	/// plus a contract gives a count of 2, so the phase is WITH_ARROW.
	/// </summary>
	private void updateQuestSelector()
	{
		int tasksCount = getQuestsCount();
		QuestSelectorPhases phase = tasksCount > 1 ? QuestSelectorPhases.WITH_ARROW : QuestSelectorPhases.DEFAULT;
		
		ActiveTaskCheckButton.Phase = (int)phase;
		
		UI.ConfigureTaskButton(ActiveTaskCheckButton, activeTask);
	}
	
	/// <summary>
	/// Priority is primary quest, then optional quest, then contract. When none exists, nothing
	/// changes unless bForceSelection is set; then selectQuest(null) clears the active task and
	/// SelectedQuestID becomes -1.
	/// </summary>
	private void selectOptimalQuest(bool bForceSelection = false)
	{
		QuestTaskData primaryQuest = null;
		QuestTaskData optionalQuest = null;
		QuestTaskData contract = null;
		
		getQuests(out primaryQuest, out optionalQuest, out contract);

		QuestTaskData questTask = (primaryQuest != null ? primaryQuest : optionalQuest);
		
		if (questTask == null)
		{
			questTask = contract;
		}
		
		if (questTask != null || bForceSelection)
		{
			selectQuest(questTask);
		}
	}
	
	private void selectQuest(QuestTaskData questTask)
	{
		// Must be assigned before OnActiveTaskChange, which reads activeTask to configure the
		// widgets.
		activeTask = questTask;
		
		OnActiveTaskChange(false);
		
		player.PlayerData.SelectedQuestID = questTask != null ? questTask.ID : -1;
	}
	
	/// <summary>
	/// When the abandoned quest was the active one, another quest is chosen. In custom story mode
	/// the choice is forced, so the active task clears when nothing remains. Otherwise only the
	/// arrow state changes.
	/// </summary>
	public void OnPlayerAbandonedSecondaryQuestTask(QuestTaskData questTask)
	{
		if (activeTask == questTask)
		{
			selectOptimalQuest(globalPlayerData.CurrentGameMode == GameModes.SINGLE_PLAYER_CUSTOMGAME_STORY);
		}
		else
		{
			updateQuestSelector();	
		}
	}

	/// <summary>
	/// Lowercases only the first character, using the current culture, so "Zombie" becomes
	/// "zombie". Strings of one character are left unchanged, and a null text fails on Length.
	/// </summary>
	public void SetTargetText(string text)
	{
		//--- lower first letter
		if (text.Length > 1)
		{
			text = text[0].ToString().ToLower() + text.Substring(1, text.Length - 1);
		}

		CurrentTargetLabel.text = text;
	}
	
	/// <summary>
	/// Returns false without showing anything while an advertisement, a window, a controller, a
	/// save or purchase report, or a dead or dying player blocks the screen. Callers then keep the
	/// quest queued.
	/// </summary>
	private bool showQuestTaskDescription(QuestTaskData questTask)
	{
		if (GameLauncher.IsAdvertisementBeingShown || UIWindowsManager.IsAnimating || UIWindowsManager.TopWindow != null || !UIWindowsManager.IsStackEmpty || QTEController.Instance != null || CraftController.Instance != null || PlaceholderPlacementController.Instance != null || IngameMenuController.Instance != null || FPSPlayer.ReportCorruptedGlobalSave || FPSPlayer.ReportCorruptedSave || FPSPlayer.ReportSaveVersionsMismatch || FPSPlayer.ReportSuccessfulIAPTransactionsRecovery || FPSPlayer.ReportFailedIAPTransactionsRecovery || FPSPlayer.IsHorrificDeath || FPSPlayer.Instance == null || FPSPlayer.Instance.IsDead || FPSPlayer.Instance.IsDying || (FatigueController.Instance != null))
		{
			return false;
		}

		// While the activation sound plays, the description is held back until ActivationTime is
		// reached.
		if (questTask != null && questTask.ActivationTime > 0.0f && Time.realtimeSinceStartup < questTask.ActivationTime)
		{
			return false;
		}

		QuestTaskDescriptor descriptor = questTask != null ? QuestTasksSettings.S.GetQuestDescriptor(questTask.ID) : null;

		// On the first call the sound is played, ActivationTime is set to now plus the clip
		// length, and false is returned. For example, a 2.5 s clip at time 100 gives 102.5, and
		// calls before then stop at the check above. If the clip fails to load, the box is shown
		// at once.
		if (descriptor != null && descriptor.ActivationSoundPath.Length > 0 && questTask.ActivationTime == 0.0f)
		{
			AudioClip audioClip = Resources.Load<AudioClip>(descriptor.ActivationSoundPath);
			
			if (audioClip != null)
			{
				NGUITools.PlaySound(audioClip);
				
				questTask.ActivationTime = Time.realtimeSinceStartup + audioClip.length;
				
				return false;
			}
			else
			{
				Debug.LogError("Failed to load audio clip " + descriptor.ActivationSoundPath + "!");
			}
		}
		
		questTask.IsDescriptionShown = true;
		
		UIInfoBoxSettings settings = new UIInfoBoxSettings();
		settings.MessageType = Helper.MessageTypes.QUEST;
		settings.Message = questTask.Description;
		settings.ButtonText = locale.Get("UI/Global/Ok");

		// Earlier end-of-animation handlers are dropped, so only the handler added below runs, and
		// only for these quests.
		UIWindowsManager.OnAnimationsEnd = null;

		if (questTask != null && descriptor != null && descriptor.MessageIconPath.Length > 0)
		{
			settings.CustomIconPostfix = "/" + descriptor.MessageIconPath;
		}

		// Recipe-unlocking quests and choice quests get embedded dialogs. After the window
		// animation ends, the store button starts pulsing and a "learned new recipes" popup may be
		// shown.
		if (questTask.ShowUnlockedRecipes || questTask.Type == TaskTypes.CHOICE)
		{
			embedQuestDialogs(settings, descriptor, questTask, true);
			
			UIWindowsManager.OnAnimationsEnd += () =>
			{
				// ensure pulse animation on special store button
				if (!tasksButtonInterpolator.IsActive)
				{
					tasksButtonInterpolator.Start();
				}

				// show popup message about new recipes unlocked
				HashSet<int> unlockedRecipeIDsSet = this.settings.GetUnlockedRecipeIDsSet();
				bool bAddedNewUnlockedRecipe = false;
				
				// A recipe counts as newly learned when it is linked to this quest, accessible to
				// the player, and not in the unlocked set, or when that set is null. Results that
				// are virtual books are skipped. One match is enough for a single popup, and the
				// popup is skipped if it is already shown or queued.
				foreach (KeyValuePair<int, RecipeData> objective in recipesManager.RecipesMap)
				{
					if (objective.Value.LinkedQuestIDs.Contains(questTask.ID) && player.CanPlayerAccessRecipe(objective.Value))
					{
						if (unlockedRecipeIDsSet == null || !unlockedRecipeIDsSet.Contains(objective.Key))
						{
							// The result item is looked up in the shop first, then in the artifact
							// descriptions.
							Item recipeResultedItem = shopManager.GetAnyShopItem(objective.Value.ResultingItemID) ?? artifactsDescriptions.GetItemByID(objective.Value.ResultingItemID);
							
							if (recipeResultedItem.Type == Item.Types.BOOK)
							{
								BookItem bookItem = (BookItem)recipeResultedItem;
								
								if (bookItem.IsVirtual)
								{
									continue;
								}
							}
							
							bAddedNewUnlockedRecipe = true;
						}
					}
				}

				string unlockedRecipePopupMessage = locale.Get("UI/LearnedNewRecipes");
				
				if (bAddedNewUnlockedRecipe && !IsPopupMessageShownOrQueued(unlockedRecipePopupMessage))
				{
					ShowPopupMessage(PopupMessageAnimationTypes.LEARNED_RECIPE, unlockedRecipePopupMessage, 3, uiColors.AvailableRecipeReportColor);
				}
				
				if (descriptor != null)
				{
					string popupMessageText = string.Empty;
					
					// Only the inventory and throwable-weapon unlock types have a tutorial
					// message; any other type leaves the key empty, so no popup appears.
					switch (descriptor.UnlockedActionType)
					{
						case QuestTaskDescriptor.UnlockedActionTypes.ALLOW_INVENTORY_ACCESS		: popupMessageText = "UI/Tutorial/InventoryBecameAvailableMessage"; break;
						case QuestTaskDescriptor.UnlockedActionTypes.ALLOW_THROWABLE_WEAPONS	: popupMessageText = "UI/Tutorial/ThrowableWeaponsBecameAvailableMessage"; break;
					}
					
					if (popupMessageText.Length > 0)
					{
						ShowPopupMessage(locale.Get(popupMessageText), 3, uiColors.AvailableRecipeReportColor);
					}
				}
			};
		}
		
		UIInfoBox.Show(settings);
		
		return true;
	}
	
	/// <summary>
	/// Uses the same blocking checks, and for a non-info-box message also waits while an info
	/// message is showing. When blocked, the message is queued if bAddToQueue is set, and false is
	/// returned.
	/// </summary>
	private bool showQuestMessage(string message, bool bUseInfoBox, bool bAddToQueue = true)
	{
		if (UIWindowsManager.IsAnimating || UIWindowsManager.TopWindow != null || !UIWindowsManager.IsStackEmpty || QTEController.Instance != null || CraftController.Instance != null || PlaceholderPlacementController.Instance != null || IngameMenuController.Instance != null || FPSPlayer.IsHorrificDeath || FPSPlayer.Instance == null || FPSPlayer.Instance.IsDead || FPSPlayer.Instance.IsDying || (FatigueController.Instance != null) || (!bUseInfoBox && IsInfoMessageBeingShown()) || GameLauncher.IsAdvertisementBeingShown || FPSPlayer.ReportCorruptedGlobalSave || FPSPlayer.ReportCorruptedSave || FPSPlayer.ReportSaveVersionsMismatch || FPSPlayer.ReportSuccessfulIAPTransactionsRecovery || FPSPlayer.ReportFailedIAPTransactionsRecovery)
        {
			if (bAddToQueue)
			{
				questMessagesList.Add(new QuestMessageData(message, bUseInfoBox));
			}
			
			return false;
		}

		if (bUseInfoBox)
		{
			UIInfoBox.Show(new UIInfoBoxSettings { MessageType = Helper.MessageTypes.QUEST, Message = message, ButtonText = locale.Get("UI/Global/Ok") });
		}
		else
		{
			ShowInfoMessage(message, settings.GlobalTaskCompletionMessageAutoClosurePeriod);
		}

		return true;
	}
	
	/// <summary>
	/// The completion icon shows once the task is COMPLETED. The background shows while the task is
	/// completed or needs progress, and the label only while the task is unfinished and needs
	/// progress. IsProgressHidden keeps the background only for the completion icon.
	/// </summary>
	private void updateTaskProgress()
	{
		if (activeTask != null)
		{
			bool isProgressRequired = activeTask.IsProgressRequired();
			ActiveTaskCompletionIcon.Visible	= activeTask.State == BaseTaskData.States.COMPLETED;
			ActiveTaskProgressBackground.Visible = (ActiveTaskCompletionIcon.Visible || isProgressRequired);
			ActiveTaskProgressLabel.Visible		= !ActiveTaskCompletionIcon.Visible && isProgressRequired;
			
			if (activeTask.IsProgressHidden)
			{
				ActiveTaskProgressLabel.Visible			= false;
				ActiveTaskProgressBackground.Visible	= ActiveTaskCompletionIcon.Visible;
			}
			
			if (ActiveTaskProgressLabel.Visible)
			{
				// Hold-out tasks show the time remaining until CompletionTime, measured in game
				// time.
				if (activeTask.Type == TaskTypes.HOLD_OUT)
				{
					ActiveTaskProgressLabel.text	= DayController.RSecondsToString(activeTask.CompletionTime - Time.time);
				}
				else if (activeTask.Type == TaskTypes.LEARN_RECIPE)
				{
					// Research time is summed over every crafted entry of the first research
					// recipe linked to this task. An entry started at 50 with an actual craft time
					// of 30, read at time 60, adds 20 seconds.
					int researchRecipeID = -1;
					foreach (KeyValuePair<int, RecipeData> objective in recipesManager.RecipesMap)
					{
						if(objective.Value.InteractionType == RecipeData.InteractionTypes.RESEARCH && objective.Value.LinkedQuestIDs.Contains(activeTask.ID))
						{
							researchRecipeID = objective.Key;
							break;
						}
					}
					
					RecipeData recipe = recipesManager[researchRecipeID];

					float researchTimeLeft = 0.0f;

					foreach (KeyValuePair<int, BetterList<CraftedItemData> > kvPair in player.CraftedItemsMap)
					{
						BetterList<CraftedItemData> placeholders = kvPair.Value;
						
						if (placeholders != null)
						{
							for (int i = 0; i < placeholders.size; ++i)
							{
								CraftedItemData placeholder = placeholders[i];
								
								if (placeholder.RecipeID == researchRecipeID)
								{
									researchTimeLeft += placeholder.CraftStartTime + recipe.GetActualCraftTime(placeholder.CraftSpeeMultiplier) - Time.time;
								}
							}
						}
					}
					
					ActiveTaskProgressLabel.text = DayController.RSecondsToString(researchTimeLeft);
				}
				else
				{
					// Other task types show the count reached against the target, for example
					// "3/10".
					ActiveTaskProgressLabel.text = activeTask.CurrentAmount + "/" + activeTask.TargetObjectsCount;
				}
			}
		}
	}

	/// <summary>
	/// Completes the quest through the tasks manager. For a primary quest, the best remaining quest
	/// is then chosen and the active task is reprocessed with the pending unlocked-recipes flag.
	/// The flag is cleared afterwards, so it applies to one completion only. Non-primary
	/// completions leave the selection as it is.
	/// </summary>
	private void showQuestTaskCompletionWindow(QuestTaskData questTask)
	{
		player.tasksManager.CompleteQuestTask(questTask);

		if (questTask.IsPrimaryQuest)
		{
			selectOptimalQuest();
			
			ProcessActiveTask(ForcebShowUnlockedRecipes);
			ForcebShowUnlockedRecipes = false;
		}	
	}
}
