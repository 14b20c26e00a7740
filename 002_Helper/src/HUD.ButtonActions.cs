/*
 * Turns task, sub-task, global-task and quest-task state into localized HUD text, and handles the
 * HUD's button clicks. The click handlers open windows, use belt items and campfire fuel, and
 * build, cancel or upgrade construction placeholders. They also speed up running activations or
 * recharges with gold tokens or an ad, and run the mob push-off callbacks. Several handlers share
 * the active task, the nearest placeholder trigger and the scratch collections
 * tempRequirementsMap, tempItemsList and tempIDsList. The bBlockNearbyConstructionShortcutsUpdate
 * flag is raised around inventory changes, and nearby shortcuts are refreshed once afterwards.
 * OnMobKickStateChange must register callbacks before onPushOffButtonClick can run them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Region = UISprite.Region;

public partial class HUD : CachedMonoBehaviour, ISupportGamePad
{
    /// <summary>
    /// Recover-inventory tasks are handled by state alone. Other tasks are checked in a fixed
    /// order: failed, then reported, then completed, then in progress. So a failed task that is
    /// also reported shows the failure text.
    /// </summary>
    private void processTaskMessage(TaskData task)
    {
        if (task.Type == TaskTypes.RECOVER_INVENTORY)
        {
            switch (task.State)
            {
                case BaseTaskData.States.ACTIVE:
                    // Both casts truncate toward zero. With 125 seconds left, minutes is 2 and
                    // seconds is 125 - 120 = 5. After expiry both values are zero or negative, so
                    // no time text is built.
                    TimeSpan timeUntilExpiration = task.ExpirationTime - ServerTime.Now;
                    int minutes = (int)timeUntilExpiration.TotalMinutes;
                    int seconds = (int)timeUntilExpiration.TotalSeconds - minutes * 60;
                    string time = string.Empty;

                    if (minutes > 0)
                    {
                        time += minutes + " " + locale.Get("UI/LostBagExpirationMessageMinutes");
                    }

                    if (seconds > 0)
                    {
                        if (time.Length > 0)
                        {
                            time += " ";
                        }

                        time += (seconds + " " + locale.Get("UI/LostBagExpirationMessageSeconds"));
                    }

                    // When neither unit is positive, the label is left showing whatever it had
                    // before.
                    if (time.Length > 0)
                    {
                        MessageLabel.text = locale.Get("UI/LostBagExpirationMessage").Replace("{x}", time);
                    }
                    break;
                case BaseTaskData.States.COMPLETED:
                    MessageLabel.text = locale.Get("UI/LostBagSuccessfulRecoveryMessage");
                    break;
                case BaseTaskData.States.FAILED:
                    MessageLabel.text = locale.Get("UI/LostBagRecoveryFailedMessage");
                    break;
            }
        }
        else if (task.State == BaseTaskData.States.FAILED)
        {
            string failureMessage = locale.Get("UI/TaskFailed");
            if (task.IsExpired)
            {
                failureMessage += " " + locale.Get("UI/TaksExpired");
            }

            MessageLabel.text = failureMessage + " " + locale.Get("UI/Tasls/ReturnToBase");
        }
        else if (task.IsReported)
        {
            MessageLabel.text = locale.Get("UI/TaskReported");
        }
        else if (task.State == BaseTaskData.States.COMPLETED)
        {
            MessageLabel.text = locale.Get("UI/TaskCompleted");
        }
        else
        {
            // FIND_ITEM tasks look up an item name under the "Items/" prefix. Every other task
            // type reaching this branch is treated as a mob and uses the "ID/" prefix.
            string nameId = task.Type == TaskTypes.FIND_ITEM ? ItemIdentifiers.S.GetValue(task.TargetID) : MobIdentifiers.S.GetValue(task.TargetID);
            string name = locale.Get(task.Type == TaskTypes.FIND_ITEM ? "Items/" + nameId : "ID/" + nameId);
            // Once progress exists, the status format gets current amount, target count and name.
            // Before that, the plain format gets only target count and name.
            if (task.CurrentAmount > 0)
            {
                string message = locale.Get(task.Type == TaskTypes.FIND_ITEM ? "UI/FindItemTaskStatus" : "UI/KillMobTaskStatus");
                MessageLabel.text = string.Format(message, task.CurrentAmount.ToString(), task.TargetObjectsCount.ToString(), name);
            }
            else
            {
                string message2 = locale.Get(task.Type == TaskTypes.FIND_ITEM ? "UI/FindItemTask" : "UI/KillMobTask");
                MessageLabel.text = string.Format(message2, task.TargetObjectsCount.ToString(), name);
            }
        }
    }

    /// <summary>
    /// Only a failed sub-task changes the label; other states leave it as it was.
    /// </summary>
    private void processSubTaskMessage(SubTaskData subTask)
    {
        if (subTask.State == BaseTaskData.States.FAILED)
        {
            MessageLabel.text = string.Format(locale.Get("UI/SubTaskFailure"), subTask.Description);
        }
    }

    /// <summary>
    /// Global tasks go through showQuestMessage instead of MessageLabel. Any state other than
    /// completed or failed leaves the message empty, and nothing is shown.
    /// </summary>
    private void processGlobalTaskMessage(GlobalTaskData globalTask)
    {
        string message = string.Empty;

        switch (globalTask.State)
        {
            case BaseTaskData.States.COMPLETED:
                message = string.Format(locale.Get("UI/CompletedGlobalTask"), globalTask.Description);
                break;
            case BaseTaskData.States.FAILED:
                message = string.Format(locale.Get("UI/ExpiredGlobalTask"), globalTask.Description);
                break;
        }

        if (message.Length > 0)
        {
            showQuestMessage(message, false, true);
        }
    }

    /// <summary>
    /// Only active quest tasks get progress text, and only for the five listed task types. Other
    /// states and types leave the label unchanged.
    /// </summary>
    private void processQuestTaskMessage(QuestTaskData questTask)
    {
        switch (questTask.State)
        {
            case BaseTaskData.States.ACTIVE:
                switch (questTask.Type)
                {
                    case TaskTypes.FIND_ITEM:
                        string itemName = locale.Get("Items/" + ItemIdentifiers.S.GetValue(questTask.TargetID));
                        MessageLabel.text = string.Format(locale.Get("UI/QuestFindItemTaskStatus"), questTask.CurrentAmount.ToString(), questTask.TargetObjectsCount.ToString(), itemName);
                        break;
                    case TaskTypes.KILL_MOB:
                        string mobName = locale.Get("ID/" + MobIdentifiers.S.GetValue(questTask.TargetID));
                        MessageLabel.text = string.Format(locale.Get("UI/QuestKillMobTaskStatus"), questTask.CurrentAmount.ToString(), questTask.TargetObjectsCount.ToString(), mobName);
                        break;
                    case TaskTypes.KILL_OBJECT:
                        // TargetID is cast to EntityController.EntityTypes, and the enum value's
                        // name becomes part of the localization key.
                        string objectName = locale.Get("InteractiveObjects/" + ((EntityController.EntityTypes)questTask.TargetID));
                        MessageLabel.text = string.Format(locale.Get("UI/QuestDestroyInteractiveObjectStatus"), questTask.CurrentAmount.ToString(), questTask.TargetObjectsCount.ToString(), objectName);
                        break;
                    case TaskTypes.SURVIVE:
                        MessageLabel.text = string.Format(locale.Get("UI/QuestSurvivalTaskStatus"), questTask.CurrentAmount.ToString(), questTask.TargetObjectsCount.ToString());
                        break;
                    case TaskTypes.USE_ITEM:
                        string itemName2 = locale.Get("Items/" + ItemIdentifiers.S.GetValue(questTask.TargetID));
                        MessageLabel.text = string.Format(locale.Get("UI/QuestUseItemTaskStatus"), questTask.CurrentAmount.ToString(), questTask.TargetObjectsCount.ToString(), itemName2);
                        break;
                }
                break;
        }
    }

    private void onInventoryButtonCheck(UICheckButton button)
    {
        if (bForbidWindowsOpening)
        {
            return;
        }

        // The button is disabled and the end-of-animation callback is set before the window opens
        // or closes. This way the callback sees the animation started here and enables the button
        // again.
        InventoryButton.IsClickable = false;
        UIWindowsManager.OnAnimationsEnd = onInventoryWindowAnimationEnd;

        InventoryWindow window = UIWindowsManager.GetOpenedWindow<InventoryWindow>();
        // The window opens only if it is not open and the button is checked. It closes only if it
        // is open and the button is unchecked.
        if (window == null && button.IsChecked)
        {
            UIWindowsManager.OpenWindow<InventoryWindow>(UIWindow.AnimationTypes.TOP);
        }
        else if (window != null && !button.IsChecked)
        {
            UIWindowsManager.CloseWindow(window, UIWindow.AnimationTypes.TOP);
        }
    }

	private void onInventoryWindowAnimationEnd()
	{
		InventoryButton.IsClickable = true;
		// Clearing the callback stops later animations of other windows from running this handler
		// again.
		UIWindowsManager.OnAnimationsEnd = null;
	}

    public void OpenMiniMapWindow()
    {
        OpenMiniMapWindow(activeTask);
    }

    /// <summary>
    /// Opens the mini map only if the current location is in LocationsMap and either a grid or
    /// GridStreaming exists; otherwise nothing happens. The window's static fields are set before
    /// OpenWindow so it can read them when it opens.
    /// </summary>
    public void OpenMiniMapWindow(QuestTaskData currentQuest)
    {
        LocationData locationData = null;

        if (LocationsManager.S.LocationsMap.TryGetValue(GameClient.S.CurrentLocationID, out locationData))
        {
            if (Grid.grid != null || GridStreaming.S != null)
            {
                MiniMapWindow.Location = locationData;
                MiniMapWindow.CurrentQuest = currentQuest;
                UIWindowsManager.OpenWindow<MiniMapWindow>(UIWindow.AnimationTypes.FADE);
            }
        }
    }

    public void OpenLogWindow()
    {
        // The filter is a static field and must be set before the window opens.
        GlobalTasksWindow.RequestedFilter = GlobalTasksWindow.Filters.LOG;
        UIWindowsManager.OpenWindow<GlobalTasksWindow>(UIWindow.AnimationTypes.TOP);
    }

    public void OpenTasksWindow()
    {
        // Survival mode opens on the global tasks filter; any other mode uses no filter.
        GlobalTasksWindow.RequestedFilter = globalPlayerData.IsSurvivalMode() ? GlobalTasksWindow.Filters.GLOBAL_TASKS : GlobalTasksWindow.Filters.NONE;
        UIWindowsManager.OpenWindow<GlobalTasksWindow>(UIWindow.AnimationTypes.TOP);
    }

	private void onArtifactIndicatorButtonClick(UICustomButton button)
	{
		// The button is cast to UIArtifactIndicatorButton. The info window opens only when the
		// button holds an artifact.
		UIArtifactIndicatorButton indicatorButton = (UIArtifactIndicatorButton)button;
		if (indicatorButton.Artifact != null)
		{
			ItemInfoWindow.CurrentItem = indicatorButton.Artifact;
            UIWindowsManager.OpenWindow<ItemInfoWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
		}
	}

	private void onSlotButtonClick(UICustomButton button)
	{
		UIBeltButton beltButton = (UIBeltButton)button;
		Item item = beltButton.CurrentItem;
		if (item == null)
		{
			return;
		}

		// Among expiring items, every inventory instance with the same ID is compared, and the one
		// with the earliest ExpirationTime is used. For example, if the belt item expires at 500
		// and another stack expires at 300, the 300 stack is used.
		if (item.Expires)
		{
			List<Item> itemsList = player.Inventory.GetItemsByID(item.ID);
			if (itemsList != null)
			{
				for (int i = 0; i < itemsList.Count; i++)
				{
					Item sameItem = itemsList[i];
					if (sameItem.ExpirationTime < item.ExpirationTime)
					{
						item = sameItem;
					}
				}
			}
		}

		// After the use, the slot is refilled only if the used instance reached zero amount. It is
		// refilled with the first remaining inventory item with that ID, without looking at bUsed.
		player.UseItem(item, delegate(bool bUsed)
		{
			if (item.Amount != 0)
			{
				return;
			}
			List<Item> itemsList2 = player.Inventory.GetItemsByID(item.ID);
			if (itemsList2 != null && itemsList2.Count > 0)
			{
				// slotIndex stays 0 if the button is not in slotButtons. The target slot is
				// BeltItem1 plus the index, so the third button maps to BeltItem1 + 2.
				int slotIndex = 0;
				for (int j = 0; j < slotButtons.size; j++)
				{
					UIBeltButton slotButton = slotButtons.buffer[j];
					if (slotButton == beltButton)
					{
						slotIndex = j;
						break;
					}
				}
				player.AutoEquipItem(itemsList2[0], (int)InventorySlots.MainSlotGroupIDs.BeltItem1 + slotIndex);
			}
		});
	}

	private void onTaskDetailsQuestLogButtonClick(UICustomButton button)
	{
        if (activeTask == null)
        {
            return;
        }

        OpenLogWindow();
    }

    private void onTaskDetailsFocusButtonClick(UICustomButton button)
    {
        // The task check button is unchecked only when UI.ProcessQuestTaskFocus reports success
        // for the active task.
        if (activeTask != null && UI.ProcessQuestTaskFocus(activeTask))
        {
            ActiveTaskCheckButton.IsChecked = false;
        }
    }

    private void onTaskRefuseButtonClick(UICustomButton button)
    {
        if (activeTask == null)
        {
            return;
        }

        var settings = new UIMessageBoxSettings();
        settings.Mode = UIMessageBox.Modes.YES_NO;
        settings.Message = locale.Get("UI/Messages/OptionalQuestRefusalConfirmation");
        settings.LeftButtonText = locale.Get("UI/Global/No");
        settings.RightButtonText = locale.Get("UI/Global/Yes");
        // activeTask is read when Yes is clicked, not when the box is shown. The No button is
        // given no callback here.
        settings.OnRightButtonClick = () =>
        {
            player.tasksManager.AbandonOptionalQuest(activeTask);
            OnPlayerAbandonedSecondaryQuestTask(activeTask);
        };

        UIMessageBox.Show(settings);
    }

	/// <summary>
	/// Returns true only when nothing is missing after filling the placeholder. Bonus recipes start
	/// construction straight away without ingredients. For other recipes, each ingredient is topped
	/// up from the player's inventory, and any shortfall is collected into tempRequirementsMap,
	/// which is cleared first so old entries never leak in.
	/// </summary>
	public bool BuildPlaceholder(ConstructionPlaceholderTrigger trigger)
	{
		bool bConstructionReady = false;
		bool bShowMessageBox = false;

		tempRequirementsMap.Clear();

		if (trigger.Placeholder.Recipe.IsBonusRecipe)
		{
			ConstructionPlaceholderTrigger.NearestPlaceholder = null;
			Item resultItem = shopManager.GetAnyShopItem(trigger.Placeholder.Recipe.ResultingItemID);
			player.StartBuildingConstruction(trigger.Placeholder, resultItem, trigger.Placeholder.Recipe);
		}
		else
		{
			foreach (KeyValuePair<int, int> ingredient in trigger.Placeholder.Recipe.RequiredIngredientsMap)
			{
				// GetTotalAmount gives the amount already held by the placeholder. If 5 are needed
				// and 2 are held, missingAmount is 3 and the player is asked for those 3.
				int totalAmount = trigger.Placeholder.GetTotalAmount(ingredient.Key, true);
				int missingAmount = ingredient.Value - totalAmount;

				if (missingAmount <= 0)
				{
					continue;
				}

				player.TakePlayerItems(ingredient.Key, RecipeData.InteractionTypes.DEFAULT, ref tempItemsList, ref missingAmount);
				// missingAmount is passed by ref and is read afterwards as what is still lacking.
				// If the player gave one of the 3 units, it is 2, and amountToAdd is 5 - 2 - 2 =
				// 1.
				int amountToAdd = ingredient.Value - totalAmount - missingAmount;
				Item itemForIngredient = shopManager.GetAnyShopItem(ingredient.Key);
				if (itemForIngredient == null)
				{
					itemForIngredient = artifactsDescriptions.GetItemByID(ingredient.Key);
				}

				// With ShopWindow.NoCraftLimits set, the number of units added is the amount still
				// missing, not the amount taken from the player.
				if (ShopWindow.NoCraftLimits)
				{
					amountToAdd = missingAmount;
				}

				// Each unit is added as its own clone with Amount 1.
				for (int i = 0; i < amountToAdd; i++)
				{
					Item ingredientItem = itemForIngredient.Clone();
					ingredientItem.Amount = 1;
					trigger.Placeholder.AddItem(ingredientItem);
				}

				// Any shortfall is recorded and makes the method show the missing-ingredients box
				// and return false.
				if (missingAmount > 0)
				{
					tempRequirementsMap.Add(ingredient.Key, missingAmount);
					bShowMessageBox = true;
				}
			}
		}

		// The campfire fuel buttons are refreshed in both branches, because the placeholder
		// contents may have changed.
		updateCampfireFuelButtons();

		if (bShowMessageBox)
		{
			UI.ShowNotEnoughIngredientsMessageBox(tempRequirementsMap, trigger.Placeholder.Recipe.ResultingItemID);
		}
		else
		{
			bConstructionReady = true;
		}

		return bConstructionReady;
	}

    /// <summary>
    /// Computes the gold-token price of finishing every running craft of the recipe. The base price
    /// depends on item type: artifact activation or recharge, battery, or box unlocking for
    /// anything else. The base is then scaled by how much craft time is left. It returns 1 when
    /// nothing of this recipe is being crafted.
    /// </summary>
    private int calculateActivationOrRechargeCompletionCost(RecipeData recipe, Item item)
    {
        var costInGoldTokens = 0;

        if (item.Type == Item.Types.ARTIFACT)
        {
            costInGoldTokens = recipe.InteractionType == RecipeData.InteractionTypes.ACTIVATION ? GameSettings.S.ArtifactActivationSpeedupCostInGoldTokens : GameSettings.S.ArtifactRechargeSpeedupCostInGoldTokens;
        }
        else if (item.Type == Item.Types.BATTERY)
        {
            costInGoldTokens = GameSettings.S.BatteryRechargeSpeedupCostInGoldTokens;
        }
        else
        {
            costInGoldTokens = GameSettings.S.BoxUnlockingSpeedupCostInGoldTokens;
        }

        BetterList<CraftedItemData> craftedItemsList = null;

        if (!player.CraftedItemsMap.TryGetValue(recipe.ID, out craftedItemsList) || craftedItemsList.size == 0)
        {
            return 1;
        }

        var speedUpFactor = 1.0f;
        var totalRemainingTime = 0.0f;

        // Remaining times of all running crafts are added up, but the divisor uses the speed
        // multiplier of the first one. With base 10 and a 100 s craft with 30 s left, 0.3 rounds
        // to 3 tokens. Two crafts with 80 s left each give 16, which is clamped to 10.
        for (var i = 0; i < craftedItemsList.size; i++)
        {
            var craftedItem = craftedItemsList.buffer[i];
            totalRemainingTime += craftedItem.CraftStartTime + recipe.GetActualCraftTime(craftedItem.CraftSpeeMultiplier) - Time.time;
            if (i == 0)
            {
                speedUpFactor = craftedItem.CraftSpeeMultiplier;
            }
        }

        var relativeRemainingTime = totalRemainingTime / recipe.GetActualCraftTime(speedUpFactor);

        // Overdue crafts give negative remaining time, and the clamp keeps the price at least 1.
        return Mathf.Clamp(Mathf.RoundToInt(costInGoldTokens * relativeRemainingTime), 1, costInGoldTokens);
    }

    /// <summary>
    /// Moves each running craft's start time back by its actual craft time, so at the current
    /// Time.time every entry reads as just finished. Returns false when there is nothing to move.
    /// </summary>
    private bool completeActivationOrRecharge(RecipeData recipe)
    {
        BetterList<CraftedItemData> craftedItemsList = null;

        if (!player.CraftedItemsMap.TryGetValue(recipe.ID, out craftedItemsList) || craftedItemsList.size == 0)
        {
            return false;
        }

        for (var i = 0; i < craftedItemsList.size; i++)
        {
            var craftedItem = craftedItemsList.buffer[i];
            craftedItem.CraftStartTime = Time.time - recipe.GetActualCraftTime(craftedItem.CraftSpeeMultiplier);
        }

        return true;
    }

    private bool completeActivationOrRechargeWithGoldTokens(int cost, RecipeData recipe, UIMessageBoxSettings settings)
    {
        // When tokens fall short, the special-offer shop opens and false is returned. When the
        // shop closes, the box's close-on-left-click flag is recomputed, so a later click closes
        // the box once enough tokens were bought.
        if (GlobalPlayerData.S.GoldTokens < cost)
        {
            ShopWindow.RequestedFilter = ShopWindow.Filters.SPECIAL_IAP_ITEMS;
            ShopWindow.SpecialShopMode = true;
            ShopWindow.OnClosed = () =>
            {
                settings.CloseWindowOnLeftButtonClick = GlobalPlayerData.S.GoldTokens >= cost;
            };
            UIWindowsManager.OpenWindow<ShopWindow>(UIWindow.AnimationTypes.TOP);

            return false;
        }

        // Tokens are spent only if a running craft was actually completed. True is still returned
        // when there was nothing to complete.
        if (completeActivationOrRecharge(recipe))
        {
            GlobalPlayerData.S.SpendCurrency(CommonNetwork.CurrencyType.GOLD_TOKENS, cost, CommonNetwork.CurrencyChangeReason.BOOK_SPEED_UP);
        }

        return true;
    }

    public void CancelNearestPlaceholderConstructionBuilding()
	{
		// Placeholders with a manual recipe ID (anything but -1) are not cancelled through this
		// path.
		if (nearestPlaceholderTrigger.ManualPlaceholderRecipeID != -1)
		{
			return;
		}

		CancelConstructionBulding(nearestPlaceholderTrigger);
	}

	/// <summary>
	/// Clears every reference to the trigger: the HUD's nearest trigger, the static nearest
	/// placeholder, and the player's current interactive entity when it is this trigger. It then
	/// returns the placeholder's items to the inventory, recomputes nearby construction and
	/// destroys the trigger's object.
	/// </summary>
	public void CancelConstructionBulding(ConstructionPlaceholderTrigger placeholderTrigger)
	{
		if (placeholderTrigger == null)
		{
			return;
		}

		if (placeholderTrigger == nearestPlaceholderTrigger)
		{
			nearestPlaceholderTrigger = null;
		}

		if (placeholderTrigger == ConstructionPlaceholderTrigger.NearestPlaceholder)
		{
			ConstructionPlaceholderTrigger.NearestPlaceholder = null;
		}

		IInteractiveEntity interactiveEntity = null;
		FPSPlayer.Instance.CanInteractWithConstruction(out interactiveEntity);
		// The object cast makes this a reference comparison between the trigger and the interface
		// value.
		if ((object)placeholderTrigger == interactiveEntity)
		{
			FPSPlayer.Instance.ResetCurrentInteractiveEntity();
		}

		// The flag is raised while items move into the inventory and lowered again before
		// determineNearbyConstruction runs once at the end.
		bBlockNearbyConstructionShortcutsUpdate = true;
		// Index 0 is read on every pass, and the loop ends only once the placeholder reports no
		// items.
		while (placeholderTrigger.Placeholder.ItemsCount > 0)
		{
			player.Inventory.AddItem(placeholderTrigger.Placeholder[0], true);
		}
		bBlockNearbyConstructionShortcutsUpdate = false;

		determineNearbyConstruction();

		Destroy(placeholderTrigger.CachedGameObject);
	}

	private void onCraftShortcutButtonClick(UICustomButton button)
	{
		UICraftShortcutButton shortcutButton = (UICraftShortcutButton)button;
		switch (shortcutButton.SpecialType)
		{
			case UICraftShortcutButton.SpecialTypes.BUILD_BUTTON:
				BuildPlaceholder(nearestPlaceholderTrigger);
				break;
			case UICraftShortcutButton.SpecialTypes.BUILD_CANCEL_BUTTON:
				CancelNearestPlaceholderConstructionBuilding();
				break;
			case UICraftShortcutButton.SpecialTypes.MATERIAL_FOR_AD_BUTTON:
				// On a watched ad, the bonus-material ad cooldown starts. Then every ingredient
				// the placeholder still lacks is collected, and one of them is picked at random
				// and added as a single unit. The nearby construction shortcuts are then forced to
				// update.
				Useful.ShowAdvertisement(true, delegate
				{
					// this.settings is the HUD's settings field, which holds the cooldown hours.
					player.PlayerData.NextBonusMaterialAdTime = Useful.GetCurrentTime().AddHours(this.settings.AdCooldownBonusMaterialHours);
					tempIDsList.Clear();
					foreach (KeyValuePair<int, int> ingredient in nearestPlaceholderTrigger.Placeholder.Recipe.RequiredIngredientsMap)
					{
						int requiredAmount = ingredient.Value;
						int totalAmount = nearestPlaceholderTrigger.Placeholder.GetTotalAmount(ingredient.Key, true);
						if (totalAmount < requiredAmount)
						{
							tempIDsList.Add(ingredient.Key);
						}
					}
					int randomID = UnityEngine.Random.Range(0, tempIDsList.Count);
					Item item = ShopsManager.S.GetAnyShopItem(tempIDsList[randomID]);
					if (item != null)
					{
						item = item.Clone();
						item.Amount = 1;
						nearestPlaceholderTrigger.Placeholder.AddItem(item);
						bForceNearbyConstructionUpdate = true;
						NearbyConstructionType = RecipeData.Types.CONSTRUCTION;
					}
					AnalyticsEventsManager.TrackAdEvent(AdEventTypes.MATERIAL_FOR_AD, AdEventStatusTypes.AD_SHOWN);
				}, delegate(bool bSkipped)
				{
					if (!bSkipped)
					{
						UI.ShowSimpleMessageBox(locale.Get("UI/NoAdOffer"));
						AnalyticsEventsManager.TrackAdEvent(AdEventTypes.MATERIAL_FOR_AD, AdEventStatusTypes.NO_OFFER);
					}
					else
					{
						AnalyticsEventsManager.TrackAdEvent(AdEventTypes.MATERIAL_FOR_AD, AdEventStatusTypes.AD_CANCELLED);
					}
				});
				break;
			case UICraftShortcutButton.SpecialTypes.NONE:
				{
					RecipeData currentRecipe = shortcutButton.CurrentRecipe;
					Item currentItem = shortcutButton.CurrentItem;
					player.PlayerData.MarkRecipeAsViewed(currentRecipe.ID);

					bool bIsItemCraft = currentRecipe.Type != RecipeData.Types.CONSTRUCTION;
					bool bShowShopTabForIngredients = false;
					// Construction recipes never count as being crafted, and other recipes count
					// only if they have an entry in CraftedItemsMap.
					bool bAlreadyBeingCrafted = currentRecipe.Type != RecipeData.Types.CONSTRUCTION && player.CraftedItemsMap.ContainsKey(currentRecipe.ID);

					// A running activation or recharge opens a speed-up box instead of crafting
					// again. The left button pays gold tokens, and the right button shows an ad or
					// the ad cooldown.
					if (bAlreadyBeingCrafted && (currentRecipe.InteractionType == RecipeData.InteractionTypes.ACTIVATION || currentRecipe.InteractionType == RecipeData.InteractionTypes.RECHARGE))
					{
						bool bCanSpeedUpWithAnAd = false;
						TimeSpan cooldown = TimeSpan.Zero;

						if (GameClient.AreAdsAllowed)
						{
							// The ad option needs ads to be allowed, server time synced, Unity Ads
							// initialized, the client able to show an ad, and the artifact ad off
							// cooldown. CanShowAd also outputs the cooldown used for the button
							// label.
							bCanSpeedUpWithAnAd = Useful.WasServerTimeEverSyncked() && GameLauncher.IsUnityAdsInitialized && GameClient.S.CanShowAdvertisement(true) && player.PlayerData.CanShowAd(AdActionTypes.ARTIFACTS, out cooldown);
						}

						UIMessageBoxSettings settings = new UIMessageBoxSettings();
						// The first character is lower-cased so the title can sit inside a
						// sentence, for example "Battery" becomes "battery". An empty title is
						// left as it is.
						string itemName = currentItem.Title.Length > 0 ? currentItem.Title.Substring(0, 1).ToLower() + currentItem.Title.Substring(1, currentItem.Title.Length - 1) : currentItem.Title;
						string messageKey = string.Empty;

						if (currentItem.Type == Item.Types.ARTIFACT)
						{
							messageKey = currentRecipe.InteractionType == RecipeData.InteractionTypes.ACTIVATION ? "UI/ArtifactActivationSpeedup" : "UI/ArtifactRechargingSpeedup";
						}
                        else if (currentItem.Type == Item.Types.BATTERY)
                        {
                            messageKey = "UI/BatteryRechargeSpeedup";
                        }
                        else if (currentItem.Type == Item.Types.RESURRECTION)
                        {
                            messageKey = "UI/ResurrectionArtifactActivationSpeedup";
                        }
                        else
                        {
                            messageKey = "UI/BoxUnlockingSpeedup";
                        }

						settings.Mode = UIMessageBox.Modes.YES_NO;
						settings.Message = string.Format(locale.Get(messageKey), itemName);
						settings.HeaderText = locale.Get("UI/Services/SpeedupActivation");
						settings.MakeButtonWithNoCallbackUnclickable = true;
						settings.UseLeftTextureButton = true;
						settings.LeftTextureButtonIconName = "golden_token";
                        int cost = calculateActivationOrRechargeCompletionCost(currentRecipe, currentItem);
						settings.LeftButtonText = cost.ToString();

						if (bCanSpeedUpWithAnAd)
						{
							settings.RightButtonText = locale.Get("UI/Resurrection/Ad");
						}
						else
						{
							// With no cooldown the button reads "-". Otherwise it shows the hours
							// and minutes components, so 1 h 5 min passes 1 and 5 to ConvertTime.
							settings.RightButtonText = cooldown == TimeSpan.Zero ? "-" : UI.ConvertTime(cooldown.Hours) + ":" + UI.ConvertTime(cooldown.Minutes);
						}

						// The box closes on the left click only when the player already has enough
						// tokens. Otherwise it stays open while the shop opens, and the shop's
						// close callback may change this flag.
						settings.CloseWindowOnLeftButtonClick = GlobalPlayerData.S.GoldTokens >= cost;
						settings.OnLeftButtonClick = () => 
						{
							// settings is captured so the shop's close callback can change the
							// same box settings.
							completeActivationOrRechargeWithGoldTokens(cost, currentRecipe, settings);
						};

						// The right button gets a callback only when an ad can be shown; with
						// MakeButtonWithNoCallbackUnclickable set, it has none otherwise.
						if (bCanSpeedUpWithAnAd)
						{
							settings.OnRightButtonClick = () =>
							{
								Useful.ShowAdvertisement(true, delegate
								{
									player.PlayerData.NextArtfictsAdTime = Useful.GetCurrentTime().AddHours(this.settings.AdCooldownArtifactHours);
									completeActivationOrRecharge(currentRecipe);
									AnalyticsEventsManager.TrackAdEvent(AdEventTypes.ARTIFACT_ACTIVATION, AdEventStatusTypes.AD_SHOWN);
								}, delegate(bool bSkipped)
								{
									if (!bSkipped)
									{
										UI.ShowSimpleMessageBox(locale.Get("UI/NoAdOffer"));
										AnalyticsEventsManager.TrackAdEvent(AdEventTypes.ARTIFACT_ACTIVATION, AdEventStatusTypes.NO_OFFER);
									}
									else
									{
										AnalyticsEventsManager.TrackAdEvent(AdEventTypes.ARTIFACT_ACTIVATION, AdEventStatusTypes.AD_CANCELLED);
									}
								});
							};
						}

						UIMessageBox.Show(settings);
						return;
					}

					// && binds tighter than ||, so the store opens when a shop item lacks
					// collectibles for crafting. It also opens when the recipe is already being
					// crafted, cannot be crafted, or needs a construction the player is not near.
					if (currentItem.ShopInfo != null && bIsItemCraft && !player.DoesPlayerHaveEnoughCollectiblesForPurchase(currentItem, currentRecipe, out bShowShopTabForIngredients) || (bAlreadyBeingCrafted || !player.CanRecipeBeCrafted(currentRecipe) || !player.IsPlayerNearRequiredConstruction(currentRecipe)))
					{
						StoreButton.IsChecked = true;
						break;
					}

					if (bIsItemCraft)
					{
						StartItemCrafting(currentRecipe, currentItem);
					}
					else if (!bIsItemCraft && player.BuildConstructionPlaceholder(currentItem, currentRecipe, true))
					{
						shortcutButton.SetData(null, null, 0.0f);
					}
				}
				break;
			case UICraftShortcutButton.SpecialTypes.PUDDLE_SHORTCUT:
				{
					Dictionary<int, int> exchangeMapRef = null;
					// The exchange map follows the puddle type the player stands in, acid or
					// water. The current item's ID is looked up in it to find the item it turns
					// into.
					switch (FPSPlayer.Instance.PuddleZoneType)
					{
						case WaterFreeZoneTrigger.ZoneTypes.ACID:
							exchangeMapRef = this.settings.AcidPuddleExchangeMap;
							break;
						case WaterFreeZoneTrigger.ZoneTypes.WATER:
							exchangeMapRef = this.settings.WaterPuddleExhchangeMap;
							break;
					}

					int idForExchange = -1;
					if (exchangeMapRef.TryGetValue(shortcutButton.CurrentItem.ID, out idForExchange))
					{
						Item exchange = shopManager.GetAnyShopItem(idForExchange);
						if (exchange != null)
						{
							string iconName = shortcutButton.CurrentItem.IconName;
							string title = shortcutButton.CurrentItem.Title;
							int amount = 1;
							// One unit is asked for. amount reaches 0 only when it was taken, and
							// only then are the popups shown and the exchange item added and
							// auto-equipped with slot -1.
							player.TakePlayerItems(shortcutButton.CurrentItem.ID, RecipeData.InteractionTypes.DEFAULT, ref tempItemsList, ref amount);
							if (amount == 0)
							{
								exchange = exchange.Clone();
								exchange.Amount = 1;

								ShowPopupMessage(title + " -1", 1f, uiColors.ExpiredItemMessageColor, "Items", iconName, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT, true);
								ShowPopupMessage(PopupMessageAnimationTypes.FROM_CENTER_TO_INVENTORY, exchange.Title, 1f, uiColors.ItemPickupMessageColor, "Items", exchange.IconName, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT, true);

								player.Inventory.AddItem(exchange, true);
								player.AutoEquipItem(exchange, -1);
							}
						}
					}

					break;
				}
			case UICraftShortcutButton.SpecialTypes.UPGRADE_BUTTON:
				// When the block can be upgraded, an upgrade placeholder is built at its position
				// and rotation. The old block then vanishes through its FarmingController if it
				// has one, or is destroyed. Otherwise the upgrade recipe's ingredient requirements
				// are shown.
				if (bFenceCanBeUpgraded)
				{
					// The transform is read before the block is removed, and the reference is
					// cleared before nearby construction is recomputed.
					Transform tr = nearestUpgradableConstructionBlock.CachedTransform;
					player.BuildConstructionUpgradePlaceholder(nearestUpgradableConstructionBlock.UpgradeRecipeID, tr.position, tr.localRotation.eulerAngles);

					FarmingController farmingController = nearestUpgradableConstructionBlock.GetComponent<FarmingController>();
					if (farmingController != null)
					{
						farmingController.StartVanishing();
					}
					else
					{
						Destroy(nearestUpgradableConstructionBlock.CachedGameObject);
					}
					nearestUpgradableConstructionBlock = null;

					determineNearbyConstruction();
				}
				else
				{
					RecipeData recipe = recipesManager[nearestUpgradableConstructionBlock.UpgradeRecipeID];
					UI.ShowNotEnoughIngredientsMessageBox(recipe.RequiredIngredientsMap, recipe.ResultingItemID, recipe);
				}
				break;
		}
	}

	/// <summary>
	/// Buys one unit through the item's shop data while the shortcut update flag is raised. Unless
	/// the purchase was force-crafted, it starts a blocking craft if the recipe needs one, shows
	/// the used ingredients, and refreshes the nearby shortcuts once.
	/// </summary>
	public void StartItemCrafting(RecipeData recipe, Item item)
	{
		bool bItemForceCrafted = false;
		int itemShopID = shopManager.GetItemShopDataID(item.ID);
		ShopData shopData = shopManager.GetShopData(itemShopID);

		bBlockNearbyConstructionShortcutsUpdate = true;
		player.BuyItem(shopData, item, recipe, 1, ref bItemForceCrafted, false);
		bBlockNearbyConstructionShortcutsUpdate = false;

		if (!bItemForceCrafted)
		{
			if (recipe.IsBlockingCraft)
			{
				StartCrafting(recipe, null);
			}

			ShowUsedIngredientsMessages(recipe);

			if (nearbyConstructionType != RecipeData.Types.NONE)
			{
				updateNearbyConstructionShortcuts(nearbyConstructionType, true);
			}
		}
	}

	/// <summary>
	/// With a nearby placeholder, UserData is an IngredientData. Owned fuel moves one unit into the
	/// placeholder; otherwise the recipe's requirements or the item info are shown. Without a
	/// placeholder, UserData is an item ID and the item is used directly.
	/// </summary>
	private void onCampfireFuelButtonClick(UICustomButton button)
	{
		if (ConstructionPlaceholderTrigger.NearestPlaceholder != null)
		{
			IngredientData data = (IngredientData)button.UserData;
			List<Item> itemsList = player.Inventory.GetItemsByID(data.ItemID);
			if (itemsList != null && itemsList.Count > 0)
			{
				// One unit moves into the placeholder as a clone, and the first inventory stack's
				// Amount is decreased by one.
				Item ingredient = itemsList[0].Clone();
				ingredient.Amount = 1;
				ConstructionPlaceholderTrigger.NearestPlaceholder.Placeholder.AddItem(ingredient);
				itemsList[0].Amount--;
				updateCampfireFuelButtons();
			}
			else if (data.Recipe != null)
			{
				Item item = shopManager.GetAnyShopItem(data.ItemID);
				if (item == null)
				{
					item = artifactsDescriptions.GetItemByID(data.ItemID);
				}

				bool bShowShopTabForIngredients = false;
				bool bHasBuiltRequiredConstructions = player.HasPlayerBuiltRequiredConstruction(data.Recipe, false);
				// Nearness to the required construction is checked only when it has been built at
				// all.
				bool bIsNearRequiredConstruction = bHasBuiltRequiredConstructions && player.IsPlayerNearRequiredConstruction(data.Recipe);
				bool bHasCollectiblesForPurchase = player.DoesPlayerHaveEnoughCollectiblesForPurchase(item, data.Recipe, out bShowShopTabForIngredients);

				if (!bHasBuiltRequiredConstructions || !bIsNearRequiredConstruction || !bHasCollectiblesForPurchase)
				{
					// Any unmet condition shows the missing ingredients. Otherwise the item info
					// window opens with the recipe forced.
					UI.ShowNotEnoughIngredientsMessageBox(data.Recipe.RequiredIngredientsMap, data.ItemID, data.Recipe);
				}
				else
				{
					ItemInfoWindow.ForceRecipe = true;
					ItemInfoWindow.CurrentItemRecipe = data.Recipe;
					UI.ShowItemInformationWindow(item);
				}
			}
			else
			{
				Item item2 = shopManager.GetAnyShopItem(data.ItemID);
				if (item2 == null)
				{
					item2 = artifactsDescriptions.GetItemByID(data.ItemID);
				}

				ItemInfoWindow.ForceRecipe = true;
				ItemInfoWindow.CurrentItemRecipe = null;
				UI.ShowItemInformationWindow(item2);
			}
		}
		else
		{
			int itemID = (int)button.UserData;
			List<Item> itemsList2 = player.Inventory.GetItemsByID(itemID);
			if (itemsList2 != null && itemsList2.Count > 0)
			{
				Item usedItem = itemsList2[0];
				// If the first stack sits in a slot, a stack with SlotID 0 is preferred. For
				// example, a first stack in slot 3 and a second in slot 0 makes the second one
				// used.
				if (usedItem.SlotID > 0)
				{
					for (int i = 1; i < itemsList2.Count; i++)
					{
						Item item3 = itemsList2[i];
						if (item3.SlotID == 0)
						{
							usedItem = item3;
							break;
						}
					}
				}

				player.UseItem(usedItem, null);
			}
			updateCampfireFuelButtons();
		}
	}

	private void onSpecialOfferButtonClick(UICustomButton button)
	{
		// UserData is either a contract quest task or a SpecialOfferData.
		QuestTaskData contract = button.UserData as QuestTaskData;
		if (contract != null)
		{
			ContractWindow.Contract = contract;
			// A special contract with CompletionTime 0 opens in NEW mode; any other contract opens
			// as ACTIVE.
			ContractWindow.Mode = (contract.IsSpecial && contract.CompletionTime == 0f) ? ContractWindow.Modes.NEW : ContractWindow.Modes.ACTIVE;

			UIWindowsManager.OpenWindow<ContractWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
		}
		else
		{
			SpecialOfferData offerData = (SpecialOfferData)button.UserData;
			if (offerData != null)
			{
				// Offers with ad data open the ad offer window; other offers open the plain
				// special offer window.
				if (offerData.AdOfferData != null)
				{
					SpecialGameAdOfferWindow.OfferData = offerData;
                    UIWindowsManager.OpenWindow<SpecialGameAdOfferWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
				}
				else
				{
					SpecialOfferWindow.OfferData = offerData;
                    UIWindowsManager.OpenWindow<SpecialOfferWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
				}
			}
		}
	}

	private void onPushOffButtonClick(UICustomButton button)
	{
		// Every registered kick callback runs once. The map is then emptied and the button hidden,
		// so a second press does nothing until mobs register again.
		foreach (Action callback in pushOffCallbacksMap.Values)
		{
			callback();
		}

		pushOffCallbacksMap.Clear();
		PushOffButton.Visible = false;
	}

	/// <summary>
	/// Callbacks are keyed by the mob's Transform. A mob that can no longer be kicked is removed,
	/// so its callback will not run on the next push-off.
	/// </summary>
	public void OnMobKickStateChange(Transform mob, bool bKickIsPossible, Action kickCallback)
	{
		if (bKickIsPossible)
		{
			pushOffCallbacksMap.Add(mob, kickCallback);
		}
		else
		{
			pushOffCallbacksMap.Remove(mob);
		}
	}
}
