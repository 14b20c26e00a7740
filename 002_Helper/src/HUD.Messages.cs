/*
 * Switches groups of HUD widgets on and off as modes change (task details, fishing, construction,
 * fatigue, auto-attack) and runs the HUD's message channels: plain messages queued behind a
 * visible label, popup labels shown at once or delayed by animation group, an info box with a
 * queued-count badge, mystery box reports and the night message. determineNearbyConstruction picks
 * one nearby construction type and assigns it through NearbyConstructionType, whose setter
 * refreshes placeholder popups, fuel buttons and shortcuts and reschedules the recipe check.
 * updateNightMessage reads nearbyConstructionType, so the nearby check decides whether the
 * construction tip replaces the timed night messages. The setters share fields such as activeTask,
 * taskDetailsClosureTime and the popup lists, so the order of calls changes what ends up visible.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class HUD : CachedMonoBehaviour, ISupportGamePad {
  /// <summary>
  /// The getter reports only the background's visibility. The setter shows or hides the whole
  /// details panel, hides the crosshair while the panel is open, and then re-synchronizes the
  /// keyword collision controls.
  /// </summary>
  bool AreTaskDetailsVisible {
    get {
      return TaskDetailsBackground.Visible;
    }
    set {
      TaskDetailsBackground.Visible = value;
      TaskDetailsDescriptionLabel.Visible = value;
      TaskDetailsGradient.Visible = value;
      Crosshair.Visible = !value;
      // Starts false because the short-circuit below skips IsFocusButtonRequired when hiding or
      // when there is no active task, and the refuse button must then stay hidden.
      bool bHasRefuseButton = false;
      TaskDetailsQuestLogButton.Visible = false;
      // The focus and refuse buttons never show together: focus needs the task to require it and
      // to offer no refuse option.
      TaskDetailsFocusButton.Visible = value && activeTask != null && activeTask.IsFocusButtonRequired(out bHasRefuseButton) && !bHasRefuseButton;
      TaskRefuseButton.Visible = value && bHasRefuseButton;
      TaskDetailsCollisionControl.Visible = value;

      // Places keyword controls just above the description label inside the panel's depth band,
      // e.g. panel depth 2 and label depth 5 give 2 * 1000 + 5 + 1 = 2006.
      int startingDepth = MainPanel.depth * HUD_PANEL_STARTING_DEPTH + TaskDetailsDescriptionLabel.depth + 1;
      // When hiding, emptyOffsetsList is passed instead of offsetsList, so no keyword offsets
      // reach the synchronization.
      BetterList<BaseTaskData.OffsetData> offsetsListRef = value ? offsetsList : emptyOffsetsList;
      UI.SynchronizeKeywordCollisions(TaskDetailsDescriptionLabel.cachedTransform.parent.gameObject, MobKeywordPrefab, startingDepth, ref offsetsListRef, ref keywordControlsList);
    }
  }

  /// <summary>
  /// Write-only. Stores the flag and toggles all four fish-catching widgets together.
  /// </summary>
  public bool IsFishing {
    set {
      bFishing = value;
      FishCatchingBackground.Visible = bFishing;
      FishCatchingArea.Visible = bFishing;
      FishCatchingSlider.Visible = bFishing;
      FishCatchingTexture.Visible = bFishing;
    }
  }
}

public partial class HUD {
  /// <summary>
  /// Entering construction mode closes the task details and the weapons list. In both directions it
  /// toggles action and task widgets and clears shortcut buttons whose recipe does not fit the new
  /// mode.
  /// </summary>
  bool IsConstructionMode {
    set {
      if (value) {
        AreTaskDetailsVisible = false;
        taskDetailsClosureTime = 0f;
        hideWeaponsList();
      }

      CrouchButton.Visible = !value;
      // The run button is hidden whether construction mode is entered or left.
      RunButton.Visible = false;
      WeaponButtons[0].Visible = !value;
      ActiveTaskCheckButton.Visible = !value && activeTask != null;
      // The progress widgets also need IsProgressRequired, and the TTL label below needs a
      // positive CompletionTime.
      ActiveTaskProgressBackground.Visible = !value && activeTask != null && activeTask.IsProgressRequired();
      ActiveTaskCompletionIcon.Visible = !value && activeTask != null;
      ActiveTaskProgressLabel.Visible = !value && activeTask != null && activeTask.IsProgressRequired();
      ActiveTaskTTLLabel.Visible = !value && activeTask != null && activeTask.CompletionTime > 0f;
      if (!value) {
        // Progress is refreshed only on leaving, because the progress widgets can only be visible
        // outside construction mode.
        updateTaskProgress();
      }

      UpdateBelt(false);

      for (int i = 0; i < craftShortcutButtons.size; i++) {
        UICraftShortcutButton craftShortcutButton = craftShortcutButtons.buffer[i];
        // Hidden buttons and special buttons (SpecialType not NONE) are left alone; only regular
        // recipe shortcuts are pruned.
        if (!craftShortcutButton.Visible || craftShortcutButton.SpecialType != UICraftShortcutButton.SpecialTypes.NONE) {
          continue;
        }
        bool bConstructionRecipe = craftShortcutButton.CurrentRecipe.InteractionType == RecipeData.InteractionTypes.CONSTRUCTION_BLOCK;
        // Acts as an exclusive-or. Entering clears every non-construction-block recipe and leaving
        // clears every construction-block one. For example, value true with a CONSTRUCTION_BLOCK
        // recipe keeps the button.
        if (!value && bConstructionRecipe || value && !bConstructionRecipe) {
          if (value) {
            // Only on entering is the recipe's availability report removed before the button is
            // emptied.
            player.PlayerData.RemoveAvailableRecipeReport(craftShortcutButton.CurrentRecipe.ID);
          }
          craftShortcutButton.SetData(null, null, 0f);
        }
      }

      // Sets the next check to now and runs checkRecipes directly, so freed buttons can be
      // refilled at once.
      nextRecipesCheckTime = Time.time;
      checkRecipes();
    }
  }

  /// <summary>
  /// The setter does its work only when the type changes or bForceNearbyConstructionUpdate is set.
  /// It then clears that flag and delays the next recipe check by 0.3 s.
  /// </summary>
  public RecipeData.Types NearbyConstructionType {
    get {
      return nearbyConstructionType;
    }
    set {
      if (nearbyConstructionType != value || bForceNearbyConstructionUpdate) {
        RecipeData.Types oldNearbyConstructionType = nearbyConstructionType;
        nearbyConstructionType = value;

        if (nearbyConstructionType == RecipeData.Types.CONSTRUCTION) {
          ConstructionPlaceholderTrigger oldNearestPlaceholderTrigger = nearestPlaceholderTrigger;
          // Caching the nearest placeholder lets determineNearbyConstruction detect when the
          // player switches placeholders.
          nearestPlaceholderTrigger = ConstructionPlaceholderTrigger.NearestPlaceholder;

          // A popup appears only on a forced update with a previous placeholder, so the first
          // approach to a placeholder (old value null) shows none.
          if (bForceNearbyConstructionUpdate && oldNearestPlaceholderTrigger != null) {
            // The title is looked up among shop items first, then among artifact descriptions.
            Item item = shopManager.GetAnyShopItem(nearestPlaceholderTrigger.Placeholder.Recipe.ResultingItemID);
            if (item == null) {
              item = artifactsDescriptions.GetItemByID(nearestPlaceholderTrigger.Placeholder.Recipe.ResultingItemID);
            }
            ShowPopupMessage(PopupMessageAnimationTypes.FROM_CENTER_TO_PLACEHOLDER_MENU, item.Title, 1f, uiColors.PlaceholderPopupMessageColor, "", "", "", "", UIPopupLabel.IconAlignTypes.LEFT, true);
          }
        }

        updateCampfireFuelButtons();

        bool constructionRelated = nearbyConstructionType != RecipeData.Types.DEFAULT;
        // On returning to DEFAULT, the type that was just left is passed with false; otherwise the
        // new type is passed with true.
        updateNearbyConstructionShortcuts(constructionRelated ? nearbyConstructionType : oldNearbyConstructionType, constructionRelated);

        bForceNearbyConstructionUpdate = false;
        nextRecipesCheckTime = Time.time + 0.3f;
      }
    }
  }

  public MapLoader CurrentZoneExitTrigger {
    get; set;
  }
}

public partial class HUD {
  /// <summary>
  /// Multiplier that gives each panel depth its own band of 1000 widget depths (see the task
  /// details depth calculation).
  /// </summary>
  const int HUD_PANEL_STARTING_DEPTH = 1000;

  /// <summary>
  /// The fire button is hidden while auto-attack is on. Turning auto-attack off also hides the
  /// blocked indicator and empties the attack fill.
  /// </summary>
  public void OnAutoAttackModeChanged(bool bEnableAutoAttack) {
    if (!bEnableAutoAttack) {
      AutoAttackBlockedIndicator.Visible = false;
      AutoAttackIndicator.fillAmount = 0f;
    }

    FireButton.Visible = !bEnableAutoAttack;
  }

  /// <summary>
  /// In the fatigue state, crouch and fire are hidden, the blackout alpha is saved and zeroed, and
  /// touch input and open lists are dropped. Leaving it restores the saved alpha, which is valid
  /// only after an earlier call with true.
  /// </summary>
  public void ProcessFatigueController(bool bFatgiueState) {
    CrouchButton.Visible = !bFatgiueState;
    // Fire also stays hidden when the auto-attack setting is on, matching OnAutoAttackModeChanged.
    FireButton.Visible = !bFatgiueState && !globalPlayerData.Settings.EnableAutoAttack;

    if (bFatgiueState) {
      savedBlackoutPanelAlpha = BlackoutPanel.alpha;
      BlackoutPanel.alpha = 0f;

      JoystickBackground.Visible = false;
      Joystick.Visible = false;
      // Clearing the press flag and setting the touch ID to -1 drops any joystick drag in
      // progress.
      bWasPressed = false;
      joystickTouchID = -1;
      healthCharacteristicInfoShowTime = 0f;
      satiationCharacteristicInfoShowTime = 0f;
      moraleCharacteristicInfoShowTime = 0f;
      staminaCharacteristicInfoShowTime = 0f;
      virusCharacteristicInfoShowTime = 0f;
      // Each list is hidden only if its flag says it is being shown.
      if (bThrowablesListIsBeingShown) {
        hideThrowablesList();
      }

      if (bWeaponsListIsBeingShown) {
        hideWeaponsList();
      }

      if (bQuestsListIsBeingShown) {
        hideQuestsList();
      }

      AreTaskDetailsVisible = false;
      taskDetailsClosureTime = 0f;
    }
    else {
      BlackoutPanel.alpha = savedBlackoutPanelAlpha;
    }

    // Stamina is redrawn with the current percent in both directions.
    UpdateStamina(staminaPercent);
  }
}

public partial class HUD {
  /// <summary>
  /// If a message is already on the label, the new one is queued in messagesList; otherwise it is
  /// processed at once. Task and subtask sources, or any source when bPreventDupes is set, are
  /// dropped if a queued message has the same source by ==.
  /// </summary>
  public void ShowMessage(MessageData data, bool bPreventDupes = false) {
    if (MessageLabel.Visible) {
      if (data.MessageSource is BaseTaskData || data.MessageSource is SubTaskData || bPreventDupes) {
        for (int i = 0; i < messagesList.size; i++) {
          if (messagesList.buffer[i].MessageSource == data.MessageSource) {
            return;
          }
        }
      }

      // The loop above checks only the queue. This step also drops a string source whose localized
      // text equals what the label currently shows.
      if (bPreventDupes && data.MessageSource is string) {
        string msg = locale.Get((string)data.MessageSource, null);
        if (MessageLabel.text.Equals(msg)) {
          return;
        }
      }

      messagesList.Add(data);
    }
    else {
      processMessage(data);
    }
  }

  /// <summary>
  /// True if any popup is being shown or any popup is waiting in the delayed list.
  /// </summary>
  public bool IsPopupMessageShownOrQueueNotEmpty() {
    return popupMessagesList.size > 0 || delayedPopupMessages.size > 0;
  }

  /// <summary>
  /// Matches exact text: shown popups by label text, delayed ones by their raw message string.
  /// </summary>
  public bool IsPopupMessageShownOrQueued(string message) {
    for (int i = 0; i < popupMessagesList.size; i++) {
      PopupMessageData popupMessageData = popupMessagesList.buffer[i];
      if (popupMessageData.PopupLabel.Label.text == message) {
        return true;
      }
    }

    for (int i = 0; i < delayedPopupMessages.size; i++) {
      DelayedPopupMessageData popupMessageData = delayedPopupMessages.buffer[i];
      if (popupMessageData.message == message) {
        return true;
      }
    }

    return false;
  }

  /// <summary>
  /// Uses the FROM_CENTER_TO_TOP animation.
  /// </summary>
  public void ShowPopupMessage(string message, float TTL, Color color, string iconFolder = "", string iconName = "", string backgroundSpriteName = "", string overlaySpriteName = "", UIPopupLabel.IconAlignTypes alignType = UIPopupLabel.IconAlignTypes.LEFT, bool bForce = true) {
    ShowPopupMessage(PopupMessageAnimationTypes.FROM_CENTER_TO_TOP, message, TTL, color, iconFolder, iconName, backgroundSpriteName, overlaySpriteName, alignType, bForce);
  }
  
  /// <summary>
  /// With bForce set, a message is delayed whenever a popup is showing or the game is paused
  /// (timeScale 0). Without bForce it is shown at once, even over other popups. Delayed start times
  /// are staggered from the latest message in the same animation group.
  /// </summary>
  public void ShowPopupMessage(PopupMessageAnimationTypes animationType, string message, float TTL, Color color, string iconFolder = "", string iconName = "", string backgroundSpriteName = "", string overlaySpriteName = "", UIPopupLabel.IconAlignTypes alignType = UIPopupLabel.IconAlignTypes.LEFT, bool bForce = true) {
    if (bForce && (popupMessagesList.size > 0 || Time.timeScale == 0f)) {
      float time = popupMessagesList.size == 0 || !arePopupAnimationTypesEqual(lastPopupMessageAnimationType, animationType) ? Time.time : lastPopupMessageTime;
      DelayedPopupMessageData? delayedPopupMessageData = null;
      PopupMessageData? popupMessageData = null;

      // Searches from the newest delayed message of the same group. Its activation time plus TTL
      // times the delay factor gives the new time, e.g. 10 + 2 * 0.5 = 11.
      if (delayedPopupMessages.size > 0) {
        for (int i = delayedPopupMessages.size - 1; i >= 0; i--) {
          DelayedPopupMessageData tempPopupMessageData = delayedPopupMessages.buffer[i];
          if (arePopupAnimationTypesEqual(tempPopupMessageData.animationType, animationType)) {
            delayedPopupMessageData = tempPopupMessageData;
            break;
          }
        }
        
        if (delayedPopupMessageData != null) {
          time = delayedPopupMessageData.Value.activationTime + delayedPopupMessageData.Value.TTL * NextPopupMessageDelayFactor;
        }
      }

      if (delayedPopupMessageData == null) {
        // With no delayed match, the newest visible popup in the same group is used, with its
        // interpolator duration in place of TTL.
        for (int i = popupMessagesList.size - 1; i >= 0; i--) {
          PopupMessageData tempPopupMessageData = popupMessagesList.buffer[i];
          if (arePopupAnimationTypesEqual(tempPopupMessageData.AnimationType, animationType)) {
            popupMessageData = tempPopupMessageData;
            break;
          }
        }

        if (popupMessageData != null) {
          time = popupMessageData.Value.ActivationTime + popupMessageData.Value.factorInterpolator.Duration * NextPopupMessageDelayFactor;
        } else { // there is no popup messages with specified animation type
          time = Time.time;
        }
      }

      // Entries are appended in call order, each carrying its computed activation time.
      delayedPopupMessages.Add(new DelayedPopupMessageData(animationType, message, iconFolder, iconName, backgroundSpriteName, overlaySpriteName, alignType, TTL, color, time));
      return;
    }

    // A pooled label is reused when one is available; otherwise a new one is created under
    // PopupLabelsParent.
    bool bQueueIsEmpty = cachedPopupLabelsList.size == 0;
    UIPopupLabel popupLabel = !bQueueIsEmpty ? cachedPopupLabelsList.Pop() : UI.AddUIObject<UIPopupLabel>(PopupLabelsParent, PopupLabelPrefab);

    // Alpha is forced to 0.5 whatever the caller passed. Color is a struct, so the caller's value
    // is unchanged.
    color.a = 0.5f;
    popupLabel.Label.text = message;
    popupLabel.Label.color = color;
    bool bIsPhoneAspectRatio;
    // The size 44 is set only on newly created labels at phone resolution; pooled labels keep the
    // size they already have.
    if (bQueueIsEmpty && Useful.IsPhoneResolution(out bIsPhoneAspectRatio)) {
      popupLabel.Label.fontSize = 44;
    }
    popupLabel.Visible = true;
    popupLabel.SetDynamicIcon(iconFolder, iconName, backgroundSpriteName, overlaySpriteName, alignType);

    // Resets the label to the default position, so a pooled label starts where a new one would.
    Useful.RepositionXY(popupLabel.CachedTransform, defaultPopupLabelPos.x, defaultPopupLabelPos.y, true);
    PopupMessageData data = new PopupMessageData(animationType, popupLabel, TTL);
    popupMessagesList.Add(data);
    // Stored for the grouping checks of later calls.
    lastPopupMessageTime = Time.time;
    lastPopupMessageAnimationType = animationType;
  }

  /// <summary>
  /// Stops every active popup, hides its label and icons and returns the label to the pool, then
  /// empties both queues. lastPopupMessageAnimationType is kept.
  /// </summary>
  public void ResetPopupMessages() {
    for (int i = 0; i < popupMessagesList.size; i++) {
      PopupMessageData data = popupMessagesList[i];
      data.factorInterpolator.Stop();
      data.PopupLabel.Visible = false;
      data.PopupLabel.BackgroundIcon.Visible = false;
      data.PopupLabel.OverlayIcon.Visible = false;
      cachedPopupLabelsList.Add(data.PopupLabel);
    }

    delayedPopupMessages.Clear();
    popupMessagesList.Clear();
    lastPopupMessageTime = 0f;
  }

  /// <summary>
  /// Two types match if they are identical or are on the same side of the default group.
  /// FROM_CENTER_TO_TOP and LEARNED_RECIPE match; FROM_CENTER_TO_TOP and
  /// FROM_CENTER_TO_PLACEHOLDER_MENU do not; any two non-default types match.
  /// </summary>
  bool arePopupAnimationTypesEqual(PopupMessageAnimationTypes animationType, PopupMessageAnimationTypes anotherAnimationType) {
    return animationType == anotherAnimationType || isDefaultAnimation(animationType) == isDefaultAnimation(anotherAnimationType);
  }

  /// <summary>
  /// The default group is exactly these three types.
  /// </summary>
  bool isDefaultAnimation(PopupMessageAnimationTypes animationType) {
    return animationType == PopupMessageAnimationTypes.FROM_CENTER_TO_TOP || animationType == PopupMessageAnimationTypes.FROM_CENTER_TO_INVENTORY || animationType == PopupMessageAnimationTypes.LEARNED_RECIPE;
  }

  /// <summary>
  /// Sets the text, updates the queued-count badge, grows or shrinks the background to fit the
  /// printed text and enables the box. A negative autoClosurePeriod leaves infoMessageClosureTime
  /// unchanged.
  /// </summary>
  public void ShowInfoMessage(string message, float autoClosurePeriod = -1f) {
    InfoMessageLabel.text = message;

    int nQueuedInfoMessages = getQueuedInfoMessagesCount();
    if (nQueuedInfoMessages > 0) {
      // The badge text is updated only for a positive count; with zero, the badge is hidden below
      // and its old text is not rewritten.
      InfoMessageQueueLabel.text = nQueuedInfoMessages.ToString();
    }

    // Read after the text is assigned, so printedSize reflects the new message. For example,
    // printed height 120 against a default of 80 adds 40, and a background default of 150 becomes
    // 190.
    float fHeightDifference = Mathf.Round(InfoMessageLabel.printedSize.y - defaultInfoMessageLabelHeight);
    InfoMessageBackground.height = Mathf.RoundToInt(defaultInfoMessageBackgroundHeight + fHeightDifference);

    InfoMessageBackground.Visible = true;
    InfoMessageLabel.Visible = true;
    InfoMessageCollisionControl.BoxCollision.enabled = true;
    InfoMessageQueueLabelBackground.Visible = nQueuedInfoMessages > 0;
    InfoMessageQueueLabel.Visible = nQueuedInfoMessages > 0;

    // For example, 5 sets infoMessageClosureTime to now plus 5 s; 0 sets it to now.
    if (autoClosurePeriod >= 0) {
      infoMessageClosureTime = Time.time + autoClosurePeriod;
    }
  }

  /// <summary>
  /// Hides the box and disables its collider. The text and infoMessageClosureTime are left as they
  /// are.
  /// </summary>
  public void HideInfoMessage() {
    InfoMessageBackground.Visible = false;
    InfoMessageLabel.Visible = false;
    InfoMessageCollisionControl.BoxCollision.enabled = false;
    InfoMessageQueueLabelBackground.Visible = false;
    InfoMessageQueueLabel.Visible = false;
  }

  public bool IsInfoMessageBeingShown() {
    return InfoMessageLabel.Visible;
  }

  /// <summary>
  /// Helper system queue plus quest messages that do not use the info box, e.g. 2 queued plus 1
  /// such quest message gives 3.
  /// </summary>
  int getQueuedInfoMessagesCount() {
    int nCount = HelperSystem.S.QueuedMessagesCount;

    for (int i = 0; i < questMessagesList.size; i++) {
      if (!questMessagesList.buffer[i].bUseInfoBox) {
        nCount++;
      }
    }

    return nCount;
  }
}
/*
Mystery Box notifications
*/

public partial class HUD {
    /// <summary>
    /// Only appends a report to mysteryBoxReportsList; nothing is shown here.
    /// </summary>
    public void ReportMysteryBoxPurchase(int boxID, Dictionary<int, int> givenItemsMap) {
        mysteryBoxReportsList.Add(new MysteryBoxReportData(boxID, givenItemsMap));
  }
}
public partial class HUD {
  /// <summary>
  /// Priority order: a construction placeholder, then an upgradable block, then a puddle, then
  /// whichever crafting station the comparator puts first. Each step assigns
  /// NearbyConstructionType, so the setter runs only if the type changes or an update is forced.
  /// </summary>
  void determineNearbyConstruction() {
    // Both are cleared on every call, so stale stations or blocks never carry over.
    nearestConstructionsList.Clear();
    nearestUpgradableConstructionBlock = null;

    if (ConstructionPlaceholderTrigger.NearestPlaceholder != null) {
      // A different placeholder forces the setter to run even though the type stays CONSTRUCTION.
      if (nearestPlaceholderTrigger != ConstructionPlaceholderTrigger.NearestPlaceholder) {
        bForceNearbyConstructionUpdate = true;
      }

      NearbyConstructionType = RecipeData.Types.CONSTRUCTION;
      return;
    }

    nearestUpgradableConstructionBlock = ConstructionBlock.GetNearestUpgradableBlock();
    if (nearestUpgradableConstructionBlock != null) {
      NearbyConstructionType = RecipeData.Types.CONSTRUCTION_BLOCK_UPGRADE;
      return;
    }

    if (FPSPlayer.Instance.IsInPuddle) {
      NearbyConstructionType = RecipeData.Types.PUDDLE;
      return;
    }

    Vector3 playerPosition = FPSPlayer.Instance.CachedTransform.position;
    PlayerData playerData = player.PlayerData;

    // Each station the player data reports as near adds one entry with its squared distance.
    if (playerData.IsAroundCamp) {
      float sqDistanceToCampfire = 0f;
      Campfire.GetNearest(playerPosition, true, out sqDistanceToCampfire);
      nearestConstructionsList.Add(new NearestConstructionData(sqDistanceToCampfire, RecipeData.Types.CAMPFIRE));
    }

    if (playerData.IsNearFireplace) {
      float sqDistanceToFireplace = 0f;
      Fireplace.GetNearest(playerPosition, true, out sqDistanceToFireplace);
      nearestConstructionsList.Add(new NearestConstructionData(sqDistanceToFireplace, RecipeData.Types.FIREPLACE));
    }

    if (playerData.IsNearStove) {
      float sqDistanceToStove = 0f;
      Stove.GetNearest(playerPosition, true, out sqDistanceToStove);
      nearestConstructionsList.Add(new NearestConstructionData(sqDistanceToStove, RecipeData.Types.STOVE));
    }

    if (playerData.IsNearFumatory) {
      float sqDistanceToFumatory = 0f;
      Fumatory.GetNearest(playerPosition, true, out sqDistanceToFumatory);
      nearestConstructionsList.Add(new NearestConstructionData(sqDistanceToFumatory, RecipeData.Types.FUMATORY));
    }

    if (playerData.IsNearLabBench) {
      float sqDistanceToLabBench = 0f;
      LabBench.GetNearest(playerPosition, true, out sqDistanceToLabBench);
      nearestConstructionsList.Add(new NearestConstructionData(sqDistanceToLabBench, RecipeData.Types.LAB_BENCH));
    }

    if (playerData.IsNearPotStill) {
      float sqDistanceToPotStill = 0f;
      PotStill.GetNearest(playerPosition, true, out sqDistanceToPotStill);
      nearestConstructionsList.Add(new NearestConstructionData(sqDistanceToPotStill, RecipeData.Types.POT_STILL));
    }

    if (playerData.IsNearAnvil) {
      float sqDistanceToAnvil = 0f;
      Anvil.GetNearest(playerPosition, out sqDistanceToAnvil);
      nearestConstructionsList.Add(new NearestConstructionData(sqDistanceToAnvil, RecipeData.Types.ANVIL));
    }

    if (playerData.IsNearWorkbench) {
      float sqDistanceToWorkbench = 0f;
      Workbench.GetNearest(playerPosition, out sqDistanceToWorkbench);
      nearestConstructionsList.Add(new NearestConstructionData(sqDistanceToWorkbench, RecipeData.Types.WORKBENCH));
    }

    if (playerData.IsNearMetalWorkbench) {
      float sqDistanceToMetalWorkbench = 0f;
      MetalWorkbench.GetNearest(playerPosition, out sqDistanceToMetalWorkbench);
      nearestConstructionsList.Add(new NearestConstructionData(sqDistanceToMetalWorkbench, RecipeData.Types.METAL_WORKBENCH));
    }

    if (nearestConstructionsList.size == 0) {
      NearbyConstructionType = RecipeData.Types.DEFAULT;
    }
    else {
      // NearestConstructionsComparator decides which entry comes first, and that entry's type
      // wins.
      nearestConstructionsList.Sort(NearestConstructionsComparator);
      NearbyConstructionType = nearestConstructionsList[0].Type;
    }
  }
}

public partial class HUD {
  /// <summary>
  /// Queued night objects (blueprints, quests, artifacts, books) come first. Otherwise the
  /// construction tip is shown next to a placeholder, a surge-protected sanctuary notice inside
  /// such a sanctuary, or the outburst or campfire message cycle with a direction indicator.
  /// </summary>
  void updateNightMessage() {
    // The head entry leaves once its running timer expires or it has been processed.
    if (nightObjectMessagesQueue.size > 0 && unreadBookNotificationEndTime != 0f) {
      if (Time.time >= unreadBookNotificationEndTime || isNightMessageObjectProcessed(nightObjectMessagesQueue[0])) {
        unreadBookNotificationEndTime = 0f;
        nightObjectMessagesQueue.RemoveAt(0);
      }
    }

    // Sweeps out processed entries. Removing the head clears the timer, so the next head gets a
    // full duration.
    int i = 0;
    while (i < nightObjectMessagesQueue.size) {
      NightMessageObject nightObject = nightObjectMessagesQueue[i];
      if (isNightMessageObjectProcessed(nightObject)) {
        nightObjectMessagesQueue.RemoveAt(i);
        if (i == 0) {
          unreadBookNotificationEndTime = 0f;
        }
      }
      else {
        i++;
      }
    }

    if (nightObjectMessagesQueue.size > 0) {
      NightMessageObject nightObject = nightObjectMessagesQueue[0];

      if (nightObject.blueprint != null) {
        showOverridenNightMessage(string.Format(locale.Get("UI/BlueprintMessage"), nightObject.blueprint.Title), null, nightObject.blueprint, null, null);
      } else if (nightObject.quest != null) {
        showOverridenNightMessage(string.Format(locale.Get("UI/SecondaryQuest"), nightObject.quest.HilightedTitle), null, null, nightObject.quest, null);
      } else if (nightObject.secondaryQuestDescriptor != null) {
        showOverridenNightMessage(string.Format(locale.Get("UI/SecondaryQuest"), nightObject.secondaryQuestDescriptor.QuestTitle), null, null, null, nightObject.secondaryQuestDescriptor);
      } else if (nightObject.item.Type == Item.Types.ARTIFACT) {
        // Lowercases the first letter for use inside a sentence, e.g. "Amulet" becomes "amulet";
        // an empty title passes through.
        string title = nightObject.item.Title.Length > 0 ? nightObject.item.Title.Substring(0, 1).ToLower() + nightObject.item.Title.Substring(1, nightObject.item.Title.Length - 1) : nightObject.item.Title;
        string artifactMessage = string.Format(locale.Get("UI/InactiveArtifactMessage"), title);
        showOverridenNightMessage(artifactMessage, nightObject.item, null, null, null);
      }
      else if (nightObject.item.Type == Item.Types.BOOK) {
        BookItem bookItem = (BookItem)nightObject.item;
        // Books with linked recipes use the recipe-book text.
        showOverridenNightMessage(locale.Get(bookItem.LinkedRecipeIDs.Count > 0 ? "UI/UnreadRecipeBookMessage" : "UI/UnreadBookMessage"), nightObject.item, null, null, null);
      }

      // The timer starts only once per head entry, so redrawing each call does not extend it.
      if (unreadBookNotificationEndTime == 0f) {
        unreadBookNotificationEndTime = Time.time + settings.HUDNightMessageDuration;
      }
    }
    else {
      if (nearbyConstructionType == RecipeData.Types.CONSTRUCTION) {
        showOverridenNightMessage(locale.Get("UI/Craft/ConstructionsTip"), null, null, null, null);
      }
      else {
        // Returns early, which skips the state cycle and leaves oldNightMessageMode unchanged.
        if (player.PlayerData.IsNearSanctuary) {
          foreach (Sanctuary sanctuary in Sanctuary.AllSanctuaries) {
            if (sanctuary.IsPlayerInside && sanctuary.OffersSurgeProtection) {
              showOverridenNightMessage(locale.Get("UI/ImprovedSanctuaryNotification"), null, null, null, null);
              return;
            }
          }
        }

        NightMessageModes nightMessageMode = NightMessageModes.NONE;

        // -1 marks the limit as not yet computed; it is converted from game hours once.
        if (timeTillOutburstInSecondsLimit == -1f) {
          timeTillOutburstInSecondsLimit = DayController.GHoursToRSeconds(settings.OutburstMessageTimeTillOutburst);
        }

        // Outburst mode needs an instantiated, started controller that is not in an outburst and
        // is within the time limit.
        if (OutburstController.isInstantiated() && OutburstController.S.IsStarted && !OutburstController.S.IsInOutburst && OutburstController.S.SecondsTillOutburst <= timeTillOutburstInSecondsLimit) {
          nightMessageMode = NightMessageModes.OUTBURST;
        }
        else if (Useful.GetCurrentMapType() == MapTypes.PRIMARY) {
          // OR allows a window that wraps midnight, e.g. min 20 and max 6 accept hours 22 and 3
          // but reject 12.
          if (DayController.S.CurrentHour >= settings.NightMessageMinHour || DayController.S.CurrentHour < settings.NightMessageMaxHour) {
            // Up to NightMessageLastDay it can show every night; after that, only once per day,
            // because lastShownCampfireNightMessageDay is set when a visible phase ends.
            if (player.PlayerData.Day <= settings.NightMessageLastDay || player.PlayerData.Day != lastShownCampfireNightMessageDay) {
              if (CraftController.Instance == null && PlaceholderPlacementController.Instance == null && FatigueController.Instance == null && 
                  !player.PlayerData.IsAroundCamp && !player.PlayerData.IsNearFireplace && player.IsConstructionRecipeLearned(Item.Types.CAMPFIRE)) {
                nightMessageMode = NightMessageModes.CAMPFIRE;
              }
            }
          }
        }

        if (nightMessageMode != NightMessageModes.NONE) {
          // Switching directly between modes restarts the cycle.
          if (oldNightMessageMode != NightMessageModes.NONE && oldNightMessageMode != nightMessageMode) {
            resetNightMessage();
          }

          // Cycles NONE, then VISIBLE for HUDNightMessageDuration, then HIDDEN for
          // HUDNightMessageInterval, then VISIBLE again. For example, 5 and 30 give 5 s on and 30
          // s off.
          switch (nightMessageState) {
            case NightMessageStates.NONE:
              nightMessageState = NightMessageStates.VISIBLE;
              nightMessageTime = Time.time + settings.HUDNightMessageDuration;
              break;
            case NightMessageStates.VISIBLE:
              if (Time.time >= nightMessageTime) {
                nightMessageState = NightMessageStates.HIDDEN;
                nightMessageTime = Time.time + settings.HUDNightMessageInterval;
                lastShownCampfireNightMessageDay = player.PlayerData.Day;
              }
              break;
            case NightMessageStates.HIDDEN:
              if (Time.time >= nightMessageTime) {
                nightMessageState = NightMessageStates.VISIBLE;
                nightMessageTime = Time.time + settings.HUDNightMessageDuration;
              }
              break;
          }
        }
        else {
          resetNightMessage();
        }

        RecipeData recipeData = null;
        CachedMonoBehaviour targetPlaceholder = null;
        bool bClosestPlaceholderIsShown = false;
        if (nightMessageMode != NightMessageModes.NONE) {
          if (nightMessageMode == NightMessageModes.OUTBURST) {
            // Targets the nearest sanctuary built from the configured recipe; the text says
            // whether one exists.
            recipeData = recipesManager[settings.OutburstMessageSanctuaryIdentifier];
            Sanctuary closestSanctuary = null;
            foreach (Sanctuary sanctuary in Sanctuary.AllSanctuaries) {
              if (sanctuary.ItemID == recipeData.ResultingItemID) {
                if (closestSanctuary == null || sanctuary.SquareDistanceToPlayer < closestSanctuary.SquareDistanceToPlayer) {
                  closestSanctuary = sanctuary;
                }
              }
            }

            if (closestSanctuary != null) {
              targetPlaceholder = closestSanctuary;
            }

            NightMessageLabel.text = locale.Get(targetPlaceholder == null ? "UI/HUD/OutburstMessage/SanctuaryNotBuilt" : "UI/HUD/OutburstMessage/PlayerIsNotNearSanctuary");
          }
          else if (nightMessageMode == NightMessageModes.CAMPFIRE) {
            // Prefers the nearest active fireplace and falls back to the nearest active campfire.
            recipeData = recipesManager[settings.NightMessageCampfireIdentifier];
            Fireplace closestFireplace = null;
            foreach (Fireplace fireplace in Fireplace.AllFireplaces) {
              if (fireplace.IsActive) {
                if (closestFireplace == null || fireplace.SquareDistanceToPlayer < closestFireplace.SquareDistanceToPlayer) {
                  closestFireplace = fireplace;
                }
              }
            }

            if (closestFireplace != null) {
              targetPlaceholder = closestFireplace;
            }
            else {
              Campfire closestCampfire = null;
              foreach (Campfire campfire in Campfire.AllCampfires) {
                if (campfire.IsActive) {
                  if (closestCampfire == null || campfire.SquareDistanceToPlayer < closestCampfire.SquareDistanceToPlayer) {
                    closestCampfire = campfire;
                  }
                }
              }

              if (closestCampfire != null) {
                targetPlaceholder = closestCampfire;
              }
            }

            NightMessageLabel.text = locale.Get(targetPlaceholder == null ? "UI/HUD/NightMessage/CampfireNotBuilt" : "UI/HUD/NightMessage/PlayerIsNotNearCampfire");
          }

          // With nothing built, the nearest placeholder for the same resulting item becomes the
          // target, and that changes the indicator styling below.
          if (targetPlaceholder == null) {
            ConstructionPlaceholderTrigger closestPlaceholderTrigger = null;
            for (int placeholderIndex = 0; placeholderIndex < ConstructionPlaceholderTrigger.AllPlaceholders.Count; placeholderIndex++) {
              ConstructionPlaceholderTrigger placeholderTrigger = ConstructionPlaceholderTrigger.AllPlaceholders[placeholderIndex];
              if (placeholderTrigger.Placeholder.Recipe.ResultingItemID == recipeData.ResultingItemID) {
                if (closestPlaceholderTrigger == null || placeholderTrigger.SquareDistanceToPlayer < closestPlaceholderTrigger.SquareDistanceToPlayer) {
                  closestPlaceholderTrigger = placeholderTrigger;
                }
              }
            }

            if (closestPlaceholderTrigger != null) {
              targetPlaceholder = closestPlaceholderTrigger;
              bClosestPlaceholderIsShown = true;
            }
          }
        }

        // The indicator needs a target; the button shows only when there is none and is also
        // hidden during the hidden phase.
        bool bIndicatorShouldBeVisible = nightMessageMode != NightMessageModes.NONE && targetPlaceholder != null;

        NightMessageButton.Visible = nightMessageMode != NightMessageModes.NONE && !bIndicatorShouldBeVisible;
        if (nightMessageMode == NightMessageModes.CAMPFIRE || nightMessageMode == NightMessageModes.OUTBURST) {
          if (nightMessageState == NightMessageStates.HIDDEN) {
            NightMessageButton.Visible = false;
          }
        }

        // During the hidden phase, the indicator is dropped if its target is the last placed
        // placeholder.
        if (bIndicatorShouldBeVisible && ConstructionPlaceholderTrigger.LastPlacedPlaceholder != null && nightMessageState == NightMessageStates.HIDDEN) {
          GameObject closestPlaceholderGameObject = ConstructionPlaceholderTrigger.LastPlacedPlaceholder.CachedGameObject;
          if (closestPlaceholderGameObject == targetPlaceholder.CachedGameObject) {
            bIndicatorShouldBeVisible = false;
          }
        }

        if (NightMessageButton.Visible) {
          Item item = shopManager.GetAnyShopItem(recipeData.ResultingItemID);
          if (item == null) {
            item = artifactsDescriptions.GetItemByID(recipeData.ResultingItemID);
          }
          NightMessageButton.DynamicIconSubFolder = "Items";
          NightMessageButton.DynamicIcon = item.IconName;
          NightMessageButton.SetSpritesForLayer(1, "dummy");
          NightMessageButton.UserData = null;

          UITexture userTexture = NightMessageButton.GetTexture(0);
          userTexture.width = Mathf.RoundToInt(defaultNightMessageButtonIconSize.x);
          userTexture.height = Mathf.RoundToInt(defaultNightMessageButtonIconSize.y);
          UI.RepositionXY(userTexture, defaultNightMessageButtonIconPos.x, defaultNightMessageButtonIconPos.y);
        }

        NightMessageLabel.Visible = nightMessageMode != NightMessageModes.NONE && nightMessageState == NightMessageStates.VISIBLE;
        NightMessageBackground.Visible = nightMessageMode != NightMessageModes.NONE && nightMessageState == NightMessageStates.VISIBLE;

        if (NightMessageLabel.Visible) {
          NightMessageLabel.pivot = UIWidget.Pivot.Center;
          NightMessageLabel.width = defaultNightMessageLabelWidth;
          Useful.RepositionX(NightMessageLabel.cachedTransform, xDefaultNightMessageLabelPosition);
        }

        // True whenever visibility flips. It is used only inside the visible branch, so textures
        // reload only when the indicator turns on.
        bool bIndicatorGotVisibleStatus = NightMessageIndicator.Visible != bIndicatorShouldBeVisible;

        NightMessageIndicator.Visible = bIndicatorShouldBeVisible;
        NightMessageIndicatorCollision.BoxCollision.enabled = bIndicatorShouldBeVisible;
        
        if (NightMessageIndicator.Visible) {
          // The clamped target is moved to the player's height, so the angle is measured in the
          // horizontal plane.
          Vector3 positionInWorldSpace = targetPlaceholder.CachedTransform.position;
          clampObjectPosition(ref positionInWorldSpace);
          positionInWorldSpace.y = FPSPlayer.Instance.CachedTransform.position.y;
          float angle = Useful.GetAngleBetweenTwoObjects(FPSPlayer.Instance.CachedTransform, positionInWorldSpace);
          // The arrow turns by -angle while the indicator is moved around the radius by angle.
          Useful.SetRotationZ(NightMessageIndicator.ArrowIndicator.cachedTransform, -angle);
          NightMessageIndicator.Rotate(angle, NightMessageIndicatorRadius);

          if (bIndicatorGotVisibleStatus) {
            Item item = shopManager.GetAnyShopItem(recipeData.ResultingItemID);
            if (item == null) {
              item = artifactsDescriptions.GetItemByID(recipeData.ResultingItemID);
            }
            UI.LoadDynamicTexture(NightMessageIndicator.DynamicTexture, "/Items/" + item.IconName);
            NightMessageIndicator.ArrowIndicator.Phase = bClosestPlaceholderIsShown ? 1 : 0;
            // Placeholder targets copy PlaceholderIndicator's color and shader; built targets use
            // the quest indicator color, a white texture and the default shader. Both use alpha
            // 0.5.
            Color circleColor = bClosestPlaceholderIsShown ? PlaceholderIndicator.DynamicTexture.color : uiColors.QuestIndicatorColor;
            Color textureColor = bClosestPlaceholderIsShown ? PlaceholderIndicator.DynamicTexture.color : Color.white;
            circleColor.a = 0.5f;
            textureColor.a = 0.5f;
            NightMessageIndicator.Circle.color = circleColor;
            NightMessageIndicator.DynamicTexture.color = textureColor;
            NightMessageIndicator.DynamicTexture.shader = bClosestPlaceholderIsShown ? PlaceholderIndicator.DynamicTexture.shader : defaultQuestIndicatorTextureShader;
          }
        }

        // Kept for the mode-change reset on the next call.
        oldNightMessageMode = nightMessageMode;
      }
    }
  }

  public bool CanInteractWithNightMessage() {
    return NightMessageButton.Visible || NightMessageIndicatorCollision.BoxCollision.enabled;
  }

  /// <summary>
  /// The button takes precedence over the indicator collider.
  /// </summary>
  public void InteractWithNightMessage() {
    if (NightMessageButton.Visible) {
      onNightMessageButtonClick(NightMessageButton);
    }
    else if (NightMessageIndicatorCollision.BoxCollision.enabled) {
      onNightMessageIndicatorCollisionClick();
    }
  }

  /// <summary>
  /// An artifact counts as processed when it has a positive SlotID or is no longer in the
  /// inventory, and a book when it is read. Anything else is never processed and leaves the queue
  /// only when its timer runs out.
  /// </summary>
  bool isNightMessageObjectProcessed(NightMessageObject messageObject) {
    if (messageObject.item != null && messageObject.item.Type == Item.Types.ARTIFACT) {
      return messageObject.item.SlotID > 0 || player.Inventory.GetItemsByID(messageObject.item.ID) == null;
    }

    if (messageObject.item != null && messageObject.item.Type == Item.Types.BOOK) {
      BookItem bookItem = (BookItem) messageObject.item;
      return bookItem.IsRead;
    }

    return false;
  }
}
