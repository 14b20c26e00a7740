/*
 * Drives parts of the in-game HUD: the night message banner and its icon button, the treasure
 * detector blink, and pooled world-space labels, clocks, progress bars and buttons. It also covers
 * the crafting and QTE start/end flow, the fishing mini-game, damage marks, crosshair scale and
 * position animation, target registration, debuff notifications and weapon switching on empty
 * ammo. Each 3D component is taken with a get3D* method, which pops from a per-kind BetterList
 * cache or creates one from a prefab. A matching Free* or animation-end handler hides it and
 * pushes it back, so callers must free what they register. Night messages queue up in
 * nightObjectMessagesQueue. A click on the banner button is resolved by testing the runtime type
 * of the button's UserData, which showOverridenNightMessage sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class HUD : CachedMonoBehaviour, ISupportGamePad
{
    // NIGHT MESSAGES

    private void showOverridenNightMessage(string message, Item item = null, BlueprintData blueprint = null, QuestTaskData quest = null, QuestTaskDescriptor secondaryQuestDescriptor = null)
    {
        // Centre pivot is the starting point for every call; only the text-only branch below
        // switches it to Left.
        NightMessageLabel.pivot = UIWidget.Pivot.Center;
        
        // Any one attached object (item, blueprint, quest or descriptor) makes room for the icon
        // button beside the label; with none, the label is re-laid out to span the row.
        if (item != null || blueprint != null || quest != null || secondaryQuestDescriptor != null)
        {
            NightMessageLabel.width = defaultNightMessageLabelWidth;
            Useful.RepositionX(NightMessageLabel.cachedTransform, xDefaultNightMessageLabelPosition, true);
            // Texture layer 0 of the button is the icon whose size and position each branch below
            // sets, so a reused button does not keep the previous message's layout.
            UITexture cachedButtonIcon = (UITexture)NightMessageButton.GetTexture(0);

            if (quest != null || secondaryQuestDescriptor != null)
            {
                // A QuestTaskData takes precedence over a descriptor when both are passed; the
                // descriptor is read only when quest is null.
                TaskTypes taskType = quest != null ? quest.Type : secondaryQuestDescriptor.TaskType;
                int taskTargetID = quest != null ? quest.TargetID : secondaryQuestDescriptor.TargetID;
                string overlaySpriteName = string.Empty;
                // GetTaskIcon fills the button's DynamicIconSubFolder directly through the out
                // argument and returns the icon name, plus an overlay sprite name for layer 1.
                string iconName = UI.GetTaskIcon(taskType, taskTargetID, out NightMessageButton.DynamicIconSubFolder, out overlaySpriteName);
                NightMessageButton.DynamicIcon = iconName;
                NightMessageButton.SetSpritesForLayer(1, overlaySpriteName, null, null, null, null);
                
                if (quest != null)
                {
                    // UserData keeps the attached object so onNightMessageButtonClick can tell the
                    // message kind back apart by type tests in the same quest, descriptor,
                    // blueprint, item order.
                    NightMessageButton.UserData = quest;
                }
                else
                {
                    NightMessageButton.UserData = secondaryQuestDescriptor;
                }

                // Quest icons get a fixed 50x50 size centred at the origin, while item and
                // blueprint icons use the stored default size and position.
                cachedButtonIcon.width = 50;
                cachedButtonIcon.height = 50;
                UI.RepositionXY(cachedButtonIcon, 0, 0, true);
            }
            else
            {
                NightMessageButton.DynamicIconSubFolder = "Items";
                // In this branch quest and descriptor are null and at least one of blueprint or
                // item is set, so when blueprint is null item is known to be non-null here.
                NightMessageButton.DynamicIcon = blueprint != null ? (blueprint.IconName) : (item.IconName);
                // Layer 1 is set to "dummy" so an overlay left by an earlier quest message does
                // not stay on an item icon.
                NightMessageButton.SetSpritesForLayer(1, "dummy", null, null, null, null);

                if (blueprint != null)
                {
                    NightMessageButton.UserData = blueprint;
                }
                else
                {
                    NightMessageButton.UserData = item;
                }

                cachedButtonIcon.width = Mathf.RoundToInt(defaultNightMessageButtonIconSize.x);
                cachedButtonIcon.height = Mathf.RoundToInt(defaultNightMessageButtonIconSize.y);
                UI.RepositionXY(cachedButtonIcon, defaultNightMessageButtonIconPos.x, defaultNightMessageButtonIconPos.y, true);
            }
        }
        else
        {
            // Text-only layout: label moved to x 0, left-aligned, and 20 wider than the default
            // because no button sits beside it.
            Useful.RepositionX(NightMessageLabel.cachedTransform, 0f, true);
            NightMessageLabel.pivot = UIWidget.Pivot.Left;
            NightMessageLabel.width = defaultNightMessageLabelWidth + 20;
        }

        NightMessageLabel.text = message;
        NightMessageLabel.Visible = true;
        NightMessageBackground.Visible = true;
        // Same condition as the branch above, so the button is visible exactly when an object was
        // attached.
        NightMessageButton.Visible = item != null || blueprint != null || quest != null || secondaryQuestDescriptor != null;
        // The radar indicator and its collider are turned off together, so
        // onNightMessageIndicatorCollisionClick cannot fire while an overridden message is up.
        NightMessageIndicator.Visible = false;
        NightMessageIndicatorCollision.BoxCollision.enabled = false;
        // Ends with the state set to NONE and the timer zeroed; if the previous mode was CAMPFIRE,
        // today's day is also recorded.
        resetNightMessage();
    }

    /// <summary>
    /// сБРАСЫВАЕМ СТАТУС ОТОБРАЖЕНИЯ ТЕКУЩЕГО НОЧНОГО СООБЩЕНИЯ ДО СОСТОЯНИЯ "NONE"
    /// </summary>
    private void resetNightMessage()
    {
        // Only a campfire message stamps lastShownCampfireNightMessageDay, using the player's
        // current day.
        if (oldNightMessageMode == NightMessageModes.CAMPFIRE)
        {
            lastShownCampfireNightMessageDay = player.PlayerData.Day;
        }

        nightMessageState = NightMessageStates.NONE;
        nightMessageTime = 0;
    }

    /// <summary>
    /// ОБРАБАТЫВАЕМ НАЖАТИЕ НА КНОПКУ ПРИВЯЗАННУЮ К ИКОНКЕ ТЕКУЩЕГО НОЧНОГО СООБЩЕНИЯ
    /// </summary>
    /// <param name="button">Кнопка</param>
    private void onNightMessageButtonClick(UICustomButton button)
    {
        // Each later type test runs only when every earlier one failed, so at most one of the four
        // locals ends up non-null; the order matches the precedence in showOverridenNightMessage.
        QuestTaskData clickableQuestTaskData = button.UserData as QuestTaskData;

        QuestTaskDescriptor secondaryQuestTaskData = clickableQuestTaskData == null ? (button.UserData as QuestTaskDescriptor) : null;

        // A null UserData leaves all four locals null and falls to the final else, which is the
        // text-only campfire or outburst case.
        BlueprintData clickableBlueprintData = clickableQuestTaskData == null && secondaryQuestTaskData == null ? (button.UserData as BlueprintData) : null;
        
        /// Если мы кликнули на предмет
        Item clickableItem = clickableQuestTaskData == null && secondaryQuestTaskData == null && clickableBlueprintData == null ? (Item)button.UserData : null;
        
        if(clickableQuestTaskData != null)
        {
            // Quest tasks open the contract window in confirmation mode for that task.
            ContractWindow.Contract = clickableQuestTaskData;
            ContractWindow.Mode = ContractWindow.Modes.CONFIRMATION;
            UIWindowsManager.OpenWindow<ContractWindow>();
            
            // The clicked message is treated as the head of nightObjectMessagesQueue, so index 0
            // is dropped and unreadBookNotificationEndTime is cleared.
            nightObjectMessagesQueue.RemoveAt(0);
            unreadBookNotificationEndTime = 0;
        }
        else if (secondaryQuestTaskData != null)
        {
            // The descriptor is first turned into a concrete QuestTaskData. Then the tasks manager
            // records the take, and the generated task is passed to OnTakeOptionalQuest.
            QuestTaskData generatedQuestTask = player.tasksManager.GenerateQuestTask(secondaryQuestTaskData);
            player.tasksManager.ProcessCustomQuestTaking(secondaryQuestTaskData);
            OnTakeOptionalQuest(generatedQuestTask);

            nightObjectMessagesQueue.RemoveAt(0);
            unreadBookNotificationEndTime = 0;
        }
        else if (clickableBlueprintData != null)
        {
            BlueprintWindow.Blueprint = clickableBlueprintData;
            UIWindowsManager.OpenWindow<BlueprintWindow>();
            nightObjectMessagesQueue.RemoveAt(0);
            unreadBookNotificationEndTime = 0;
        }
        else if (clickableItem != null)
        {
            // Artifacts are auto-equipped if possible. On success the item info window opens in
            // picked-artifact mode; otherwise the inventory button is checked instead.
            if (clickableItem.Type == Item.Types.ARTIFACT)
            {
                if (player.AutoEquipArtifact(clickableItem.ID, true))
                {
					ItemInfoWindow.PickedArtifactMode = true;
                	UI.ShowItemInformationWindow(clickableItem);
				}
				else
				{
					InventoryButton.IsChecked = true;
				}

                // The queue head is dropped whether the equip succeeded or not.
                nightObjectMessagesQueue.RemoveAt(0);
                unreadBookNotificationEndTime = 0;
            }
            else if (clickableItem.Type == Item.Types.BOOK)
            {
                // Books only show their info window; the message stays at the head of the queue
                // and its notification timer is left running. Item types other than artifact and
                // book do nothing.
                UI.ShowItemInformationWindow(clickableItem);
            }
        }
        else
        {
            // With no attached object the recipe comes from the previous mode. OUTBURST uses the
            // sanctuary identifier; any other mode uses the campfire identifier.
            int recipeID = oldNightMessageMode == NightMessageModes.OUTBURST ? settings.OutburstMessageSanctuaryIdentifier : settings.NightMessageCampfireIdentifier;
            RecipeData recipe = recipesManager[recipeID];
            Item recipeResultItem = shopManager.GetAnyShopItem(recipe.ResultingItemID);
            
            // A construction recipe cannot be placed while the player is inside a house. A
            // single-button message box is shown instead, and the method returns before any
            // placeholder is built.
            if (recipe != null
                    && recipe.Type == RecipeData.Types.CONSTRUCTION
                    && FPSPlayer.Instance != null && FPSPlayer.Instance.IsInsideTheHouse)
            {
                UIMessageBox.Show(new UIMessageBoxSettings()
                {
                    Mode = UIMessageBox.Modes.OK,
                    Message = locale.Get("UI/CantBuildInsideAHouse"),
                    LeftButtonText = locale.Get("UI/Global/Ok")
                });
                return;
            }
            // Otherwise a construction placeholder for the recipe's shop item is built, passing
            // true as the last argument.
            player.BuildConstructionPlaceholder(recipeResultItem, recipe, true);
        }
    }

    /// <summary>
    /// ОБРАБАТЫВАЕМ НАЖАТИЕ НА ИКОНКЕ-УКАЗАТЕЛЕ КВЕСТА ОТОБРАЖАЕМОГО НА РАДАРЕ В ТРЕТЬЕМ СУТОЧНОМ СТАТУСЕ
    /// </summary>
    private void onNightMessageIndicatorCollisionClick()
    {
        // Opens the mini map focused on the current activeTask.
        OpenMiniMapWindow(activeTask);
    }

    #region Treasure detector

    private void updateTreasureDetector()
    {
        // Starts false so the indicator ends hidden whenever the detector is not allowed or no
        // treasure lies within the maximum distance.
        bool bTreasureIndicatorVisible = false;

        if (IsTreasureDetectorAllowed)
        {
            // IsTreasureDetectorAllowed is true here, so this is simply the indicator being hidden
            // right now.
            if (TreasureIndicator.Visible != IsTreasureDetectorAllowed)
            {
                // ещё до обновления HUD'а неизвестно, будет ли индикатор обнаружения сокровищ отображаться.
                // Если игрок прошёл достаточно близко к сокровищу, HUD станет видимым с существующим 
                // значением задержки для обновления детектора  => необходимо немедленно обновить индикатор обнаружения сокровищ.
                nextTreasureBlinkTime = 0;
            }

            // расстояние, до которого начинает работать детектор
            float minDistanceSqr = TreasureDetectorMinDistance * TreasureDetectorMinDistance;

            // расстояние, на котором детектор не светится
            float maxDistanceSqr = TreasureDetectorMaxDistance * TreasureDetectorMaxDistance;

            // расстояние до ближайшего сокровища
            float nearestTreasureDistanceSqr = 0;

            // The search is bounded by the squared maximum distance, and the squared distance to
            // the hit comes back through the out argument. Squares avoid a square root.
            if (Treasure.GetNearest(FPSPlayer.Instance.CachedTransform.position, maxDistanceSqr, out nearestTreasureDistanceSqr) != null)
            {
                // насколько близко подошёл игрок к сокровищу
                float distancePercentage = (nearestTreasureDistanceSqr - minDistanceSqr) / (maxDistanceSqr - minDistanceSqr);

                // определяем новое время мигания детектора
                treasureBlinkDuration = TreasureDetectorMinBlinkDuration + distancePercentage * (TreasureDetectorMaxBlinkDuration - TreasureDetectorMinBlinkDuration);

                // Blink time is interpolated on squared distances. For example, min 2 and max 10
                // give 4 and 100; a treasure 6 away gives (36-4)/96 ≈ 0.33, and blink durations
                // 0.2..1.0 give 0.2+0.33*0.8 ≈ 0.47 s. Nearer treasure means faster blinking, and
                // inside the minimum distance the fraction goes below 0.
                bTreasureIndicatorVisible = true;
            }
            else
            {
                // A zero duration makes the check below skip toggling, so the alpha stays where it
                // was.
                treasureBlinkDuration = 0;
            }

            if (treasureBlinkDuration > 0 && Time.time >= nextTreasureBlinkTime)
            {
                // Alpha flips between 0.5 and 0; any value other than 0.5 (such as an initial 1)
                // becomes 0.5 on the next toggle.
                TreasureIndicator.alpha = (TreasureIndicator.alpha == 0.5f) ? 0 : 0.5f;
                // The next toggle is scheduled one blink duration from now, so each half of the
                // blink lasts treasureBlinkDuration.
                nextTreasureBlinkTime = Time.time + treasureBlinkDuration;
            }
        }

        // Visibility is written on every update, so leaving range hides the indicator on the next
        // call.
        TreasureIndicator.Visible = bTreasureIndicatorVisible;
    }

    #endregion

    public void ShowUsedIngredientsMessages(RecipeData recipe)
    {
    }

    #region 3D labels

    /// <summary>
    /// метод, который показывает 3D название предмета на определённой высоте над герем игрока
    /// </summary>
    /// <param name='hostPostion'>
    /// позиция в мировых координатах, относительно которой вызывается 3D метка
    /// </param>
    /// <param name='hostHeight'>
    /// высота, на которую метка перемещается над точной hostPostion
    /// </param>
    /// <param name="isTopmost">
    /// Является ли метка самой верхней, т.е. не затеняется ли она другими ГУИ.
    /// </param>
    public void Show3DLabel(Vector3 hostPostion, float hostHeight, bool bInvert, string text, Color color, float delay = 0f, bool bTopMost = false)
    {
        // A positive delay only queues a Delayed3DLabel carrying the absolute due time Time.time +
        // delay. Zero or negative delays show the label immediately.
        if (delay > 0)
        {
            Delayed3DLabel delayed3DLabel = new Delayed3DLabel(hostPostion, hostHeight, bInvert, text, color, Time.time + delay, bTopMost);
            delayed3DLabelsList.Add(delayed3DLabel);
            return;
        }

        // The label comes from the pool matching bTopMost, or is created under the matching panel.
        ThreeDimensionalLabel currentLabel = get3DLabel(bTopMost);
        // Alpha is forced to 0.5 whatever the caller passed; Color is a struct, so the caller's
        // value is not affected.
        color.a = 0.5f;
        currentLabel.Label.text = text;
        currentLabel.Label.color = color;
        // When the animation finishes, the handler installed in get3DLabel hides the label and
        // returns it to its pool, so animated labels need no Free call.
        currentLabel.StartAnimation(hostPostion, hostHeight, bInvert);
        currentLabel.Visible = true;
    }

    /// <summary>
    /// Метод, добавляющий статическую 3D метку времени над заданной позицией
    /// </summary>
    /// <param name="hostPosition">
    /// позиция в мировых координатах, относительно которой вызывается 3D метка.
    /// </param>
    /// <param name="yOffset">
    /// высота над hostPosition
    /// </param>
    public ThreeDimensionalLabel ShowStatic3DTimeLabel(Vector3 hostPostion, float yOffset, Color color, bool bTopMost = false)
    {
        // Unlike Show3DLabel, no animation is started, so this label stays until the caller passes
        // it to FreeStatic3DLabel.
        ThreeDimensionalLabel currentLabel = get3DLabel(bTopMost);

        currentLabel.Label.color = color;

        currentLabel.Initialize(hostPostion, yOffset);
        currentLabel.Visible = true;

        return currentLabel;
    }

    public ThreeDimensionalClock Register3DClock(Vector3 hostPostion, float yOffset, Color color, TimeRequestDelegate callback)
    {
        ThreeDimensionalClock threeDimensionalClock = get3DClock();

        // The time source is assigned before Initialize and UpdateTime, so the clock has its
        // callback when first updated; FreeStatic3DClock returns it to the pool.
        threeDimensionalClock.TimeRequestCallback = callback;
        threeDimensionalClock.TimeLabel.color = color;
        threeDimensionalClock.Initialize(hostPostion, yOffset);
        threeDimensionalClock.UpdateTime();
        threeDimensionalClock.Visible = true;

        return threeDimensionalClock;
    }

    /// <summary>
    /// Метод, регистрирующий метод с плавающей 3D меткой времени, который будет автоматически обновлять метку в HUD()
    /// </summary>
    /// <param name="hostPosition">
    /// позиция в мировых координатах, относительно которой вызывается 3D метка.
    /// </param>
    /// <param name="yOffset">
    /// высота над hostPosition
    /// </param>
    /// <param name="bTopMost">
    /// Является ли метка самой верхней, т.е. не затеняется ли она другими ГУИ.
    /// </param>
    public ThreeDimensionalLabel Register3DTimeLabel(Vector3 hostPostion, float yOffset, Color color, TimeRequestDelegate callback, bool bTopMost = false)
    {
        ThreeDimensionalLabel currentLabel = get3DLabel(bTopMost);

        // The callback is set before the first UpdateTime; Free3DTimeLabel clears it when the
        // label goes back to the pool.
        currentLabel.TimeRequestCallback = callback;
        currentLabel.Label.color = color;
        currentLabel.Initialize(hostPostion, yOffset);
        currentLabel.UpdateTime();
        currentLabel.Visible = true;

        return currentLabel;
    }

    public ThreeDimensionalProgress Register3DProgress(Vector3 hostPostion, float yOffset, Color color, ProgressDataRequestDelegate callback)
    {
        ThreeDimensionalProgress progress = get3DProgress();

        // As with clocks, the callback is assigned before the first UpdateProgress, and
        // Free3DProgress later clears it.
        progress.ProgressRequestCallback = callback;
        progress.ProgressLabel.color = color;
        progress.Initialize(hostPostion, yOffset);
        progress.UpdateProgress();
        progress.Visible = true;

        return progress;
    }

    /// <summary>
    /// Метод, регистрирующий 3D кнопку
    /// </summary>
    public ThreeDimensionalButton Register3DButton(ThreeDimensionalButtonTypes buttonType, Vector3 hostPostion, float yOffset)
    {
        // The pool, and for new buttons the panel and prefab, are chosen by buttonType. Type is
        // stored on the button so Free3DButton can route it back to the same pool.
        ThreeDimensionalButton button = get3DButton(buttonType);

        button.Type = buttonType;
        button.Initialize(hostPostion, yOffset);
        button.Visible = true;

        return button;
    }

    #region Free 3D components

    /// <summary>
    /// Метод, делающий невидимой статическую 3D метку и добавляющий её в кеш
    /// </summary>
    /// <param name="label">
    /// статическая 3D метка для скрытия
    /// </param>
    public void FreeStatic3DLabel(ThreeDimensionalLabel label)
    {
        // The label returns to the pool named by IsTopMost, which get3DLabel sets on every fetch.
        // Any TimeRequestCallback is left as is here, unlike Free3DTimeLabel.
        label.Reset();
        label.Visible = false;

        if (label.IsTopMost)
        {
            cachedTopMostThreeDimensionalLabels.Add(label);
        }
        else
        {
            cachedThreeDimensionalLabels.Add(label);
        }
    }

    public void FreeStatic3DClock(ThreeDimensionalClock clock)
    {
        // Only hides and pools the clock; its callback stays assigned until the next
        // Register3DClock replaces it.
        clock.Visible = false;
        cachedThreeDimensionalClocks.Add(clock);
    }

    /// <summary>
    /// Метод, делающий невидимой плавающую 3D метку времени и добавляющий её в кеш
    /// </summary>
    /// <param name="label">
    /// плавающая 3D метка времени для скрытия
    /// </param>
    public void Free3DTimeLabel(ThreeDimensionalLabel label)
    {
        label.Reset();
        label.Visible = false;
        // Clearing the callback drops the reference to the time source while the label sits in the
        // pool.
        label.TimeRequestCallback = null;

        if (label.IsTopMost)
        {
            cachedTopMostThreeDimensionalLabels.Add(label);
        }
        else
        {
            cachedThreeDimensionalLabels.Add(label);
        }
    }

    /// <summary>
    /// Метод, делающий невидимой плавающую 3D метку состояния прогресса и добавляющий её в кеш
    /// </summary>
    public void Free3DProgress(ThreeDimensionalProgress progress)
    {
        progress.Visible = false;
        progress.ProgressRequestCallback = null;
        // The callback is cleared before pooling, so a reused progress bar only reads from the
        // callback its next Register3DProgress sets.
        cachedThreeDimensionalProgresses.Add(progress);
    }

    /// <summary>
    /// Метод, делающий невидимой 3D кнопку и добавляющий её в кеш
    /// </summary>
    public void Free3DButton(ThreeDimensionalButton button)
    {
        // Look-at is re-enabled and the click action removed, so a reused button carries no state
        // from its last owner.
        button.AllowLookAt = true;
        button.Visible = false;
        button.Button.onClickAction = null;

        // The pool is picked from the stored Type, so it mirrors the first switch in get3DButton;
        // a type with no case here is not pooled.
        switch (button.Type)
        {
            case ThreeDimensionalButtonTypes.CRAFT:
                cachedThreeDimensionalCraftButtons.Add(button);
                break;
			
			case ThreeDimensionalButtonTypes.DEFAULT:
                cachedThreeDimensionalButtons.Add(button);
				break;
				
			case ThreeDimensionalButtonTypes.INTERACTION:
                cachedThreeDimensionalInteractionButtons.Add(button);
				break;
				
			case ThreeDimensionalButtonTypes.PICKUP:
                cachedThreeDimensionalPickupButtons.Add(button);
				break;
				
			case ThreeDimensionalButtonTypes.TOP_MOST:
                cachedTopMostThreeDimensionalButtons.Add(button);
				break;
        }
    }

    #endregion

    #region Get 3D components
    
    private ThreeDimensionalLabel get3DLabel(bool bTopMost)
    {
        ThreeDimensionalLabel currentLabel = null;
        // The pool is captured by the animation-end lambda below, so an animated label always
        // returns to the list it was created for.
        BetterList<ThreeDimensionalLabel> cachedLabelsList = bTopMost ? cachedTopMostThreeDimensionalLabels : cachedThreeDimensionalLabels;

        if (cachedLabelsList.size > 0)
        {
            // Pop takes the most recently freed label.
            currentLabel = cachedLabelsList.Pop();
        }
        else
        {
            // объект не в кеше, добавляем новый
            if (bTopMost)
            {
                currentLabel = UI.AddUIObject<ThreeDimensionalLabel>
                (
                    TopMostThreeDimensionalLabelsPanel.cachedGameObject,
                    TopMostThreeDimensionalLabelPrefab
                );
            }
            else
            {
                currentLabel = UI.AddUIObject<ThreeDimensionalLabel>
                (
                    ThreeDimensionalLabelsPanel.cachedGameObject,
                    ThreeDimensionalLabelPrefab
                );
            }

            bool bIsPhoneAspectRatio;

            // Only the phone-resolution result matters here; the aspect-ratio out value is not
            // used. On phones new labels get font size 90.
            if (Useful.IsPhoneResolution(out bIsPhoneAspectRatio))
            {
                currentLabel.Label.fontSize = 90;
            }

            // регистрируем событие, вызывающее скрытие 3D метки по окончанию анимации
            currentLabel.OnAnimationEnd = (control) =>
            {
                // Runs on every later animation end of this label too, including after reuse,
                // because the handler is set once at creation.
                control.Visible = false;
                cachedLabelsList.Add(control);
            };
        }

        // Set on each fetch so the Free methods can send the label back to the correct pool.
        currentLabel.IsTopMost = bTopMost;

        return currentLabel;
    }

    private ThreeDimensionalProgress get3DProgress()
    {
        ThreeDimensionalProgress progress = null;

        if (cachedThreeDimensionalProgresses.size > 0)
        {
            // Progress bars share one pool and are always created under the regular 3D labels
            // panel.
            progress = cachedThreeDimensionalProgresses.Pop();
        }
        else
        {
            // объект не в кеше, добавляем новый
            progress = UI.AddUIObject<ThreeDimensionalProgress>
                
            (
                ThreeDimensionalLabelsPanel.cachedGameObject,
                ThreeDimensionalProgressPrefab
            );
        }

        return progress;
    }

    private ThreeDimensionalButton get3DButton(ThreeDimensionalButtonTypes buttonType)
    {
        ThreeDimensionalButton button = null;
        BetterList<ThreeDimensionalButton> cachedButtonsList = null;
        
        // Each button type has its own pool; a type must have a case in this switch and in the one
        // below.
        switch (buttonType)
        {
            case ThreeDimensionalButtonTypes.CRAFT:
                cachedButtonsList = cachedThreeDimensionalCraftButtons;
                break;

            case ThreeDimensionalButtonTypes.DEFAULT:
                cachedButtonsList = cachedThreeDimensionalButtons;
                break;            
            
            case ThreeDimensionalButtonTypes.INTERACTION:
                cachedButtonsList = cachedThreeDimensionalInteractionButtons;
                break;            
            
            case ThreeDimensionalButtonTypes.PICKUP:
                cachedButtonsList = cachedThreeDimensionalPickupButtons;
                break;            
            
            case ThreeDimensionalButtonTypes.TOP_MOST:
                cachedButtonsList = cachedTopMostThreeDimensionalButtons;
                break;
        }

        if (cachedButtonsList.size > 0)
        {
            button = cachedButtonsList.Pop();
        }
        else
        {
            UIPanel parentPanel = null;
            GameObject buttonPrefab = null;

            // INTERACTION and TOP_MOST buttons are created on the top-most panel; CRAFT, DEFAULT
            // and PICKUP go on the regular 3D labels panel.
            switch (buttonType)
            {
                case ThreeDimensionalButtonTypes.CRAFT:
                    parentPanel = ThreeDimensionalLabelsPanel;
                    buttonPrefab = ThreeDimensionalCraftButtonPrefab;
                    break;

                case ThreeDimensionalButtonTypes.DEFAULT:
                    parentPanel = ThreeDimensionalLabelsPanel;
                    buttonPrefab = ThreeDimensionalButtonPrefab;
                    break;

                case ThreeDimensionalButtonTypes.INTERACTION:
                    parentPanel = TopMostThreeDimensionalLabelsPanel;
                    buttonPrefab = ThreeDimensionalInteractionButtonPrefab;
                    break;

                case ThreeDimensionalButtonTypes.PICKUP:
                    parentPanel = ThreeDimensionalLabelsPanel;
                    buttonPrefab = ThreeDimensionalPickupButtonPrefab;
                    break;

                case ThreeDimensionalButtonTypes.TOP_MOST:
                    parentPanel = TopMostThreeDimensionalLabelsPanel;
                    buttonPrefab = ThreeDimensionalTopMostButtonPrefab;
                    break;
            }

            // объект не в кеше, добавляем новый
            button = UI.AddUIObject<ThreeDimensionalButton>(parentPanel.cachedGameObject, buttonPrefab);
        }

        return button;
    }

    private ThreeDimensionalClock get3DClock()
    {
        ThreeDimensionalClock clock = null;

        if (cachedThreeDimensionalClocks.size > 0)
        {
            // Clocks share one pool and are always created under the regular 3D labels panel.
            clock = cachedThreeDimensionalClocks.Pop();
        }
        else
        {
            clock = UI.AddUIObject<ThreeDimensionalClock>
            (
                ThreeDimensionalLabelsPanel.cachedGameObject,
                ThreeDimensionalClockPrefab
            );
        }

        return clock;
    }
    #endregion

    #endregion

    #region Checkpoint save

    /// <summary>
    /// Метод, вызывающийся при сохранении чекпоинта (см. CommonUtility.Quests.RouteBehavior)
    /// </summary>
    public void ShowCheckpointSaveIndicator()
    {
    }

    #endregion
    
    /// <summary>
    /// Метод, срабатывающий при начале создания вещи игроком. (см. CraftController)
    /// </summary>
    public void StartCrafting(RecipeData recipe, ConstructionPlaceholder placeholder = null)
    {
        // The craft sound loops until CancelQTE, PauseConstruction or a successful QTE stops it; a
        // failed QTE leaves it playing.
        AudioClip craftAudioClip = FPSPlayer.Instance.GetRandomCraftSound();
        if (craftAudioClip != null)
        {
            SpecialSoundsSource.loop = true;
            SpecialSoundsSource.clip = craftAudioClip;
            SpecialSoundsSource.Play();
        }

        // For QTE recipes, the ID is kept in QTERecipeID for onCraftingQTEEnd, and the end
        // callback is set before the controller is added to the scene. Other recipes go straight
        // to CraftController with the placeholder.
        if (recipe.IsQTESupported)
        {
            QTERecipeID = recipe.ID;
            QTEController.LinkedRecipe = recipe;
            QTEController.OnQTEEnd = onCraftingQTEEnd;
            QTEController.AddToScene();
        }
        else
        {
            CraftController.AddToScene(recipe, placeholder);
        }
    }

    public void CancelQTE(int recipeID)
    {
        // The sound is stopped before the craft is cancelled on the player.
        if (SpecialSoundsSource.isPlaying)
        {
            SpecialSoundsSource.Stop();
        }

        player.CancelItemCraft(recipeID);
    }

    public void PauseConstruction(ConstructionPlaceholder placeholder)
    {
        if (SpecialSoundsSource.isPlaying)
        {
            SpecialSoundsSource.Stop();
        }

        // Any visible shortcut button whose progress bar is showing this placeholder's recipe is
        // cleared with SetData(null, null, 0).
        for (int i = 0; i < craftShortcutButtons.size; i++)
        {
            UICraftShortcutButton currentButton = craftShortcutButtons.buffer[i];
            if (currentButton.Visible && currentButton.ProgressBar.Visible && currentButton.CurrentRecipe == placeholder.Recipe)
            {
                currentButton.SetData(null, null, 0f);
            }
        }
        // The pause flag is set after the shortcut buttons are cleared.
        placeholder.IsCraftPaused = true;
    }

    private void onCraftingQTEEnd(QTEController.QTEResult result)
    {
        switch (result)
        {
            case QTEController.QTEResult.CANCELLED:
                // Cancelling reuses CancelQTE with the stored recipe ID, which stops the sound and
                // cancels the craft.
                CancelQTE(QTERecipeID);

                break;

            case QTEController.QTEResult.FAILURE:
                // A failed QTE falls back to the regular CraftController without a placeholder,
                // but only while the player's CraftedItemsMap still has an entry keyed by that
                // recipe ID.
                if (player.CraftedItemsMap.ContainsKey(QTERecipeID))
                {
                    RecipeData recipe = recipesManager[QTERecipeID];
                    CraftController.AddToScene(recipe, null);
                }
                
                break;

            case QTEController.QTEResult.SUCCESS:
                if (SpecialSoundsSource.isPlaying)
                {
                    SpecialSoundsSource.Stop();
                }

                // Every crafted entry in every list of the map is scanned, not only the list under
                // the recipe's key.
                foreach (KeyValuePair<int, BetterList<CraftedItemData>> kvp in player.CraftedItemsMap)
                {
                    for (int i = 0; i < kvp.Value.size; i++)
                    {
                        CraftedItemData craftedItem = kvp.Value.buffer[i];
                        if (craftedItem.RecipeID == QTERecipeID)
                        {
                            RecipeData recipe = recipesManager[craftedItem.RecipeID];
                            // Backdating the start by the full actual craft time makes the item
                            // count as finished now. For example, 30 s at the entry's multiplier
                            // gives CraftStartTime = now - 30.
                            craftedItem.CraftStartTime = Time.time - recipe.GetActualCraftTime(craftedItem.CraftSpeeMultiplier);
                        }
                    }
                }

                break;
        }

        // QTERecipeID is reset to -1 after every result, so a later QTE end cannot act on a stale
        // recipe.
        QTERecipeID = -1;
    }

    #region UI Buttons / Windows

    /// <summary>
    /// Метод, вызывающийся после того как были закрыты все окна
    /// </summary>
    public void OnAllWindowsClosure()
    {
        // The flag is raised around the unchecks and lowered afterward, so code reading
        // bForbidWindowsOpening during these IsChecked changes sees true.
        bForbidWindowsOpening = true;

        SpecialStoreButton.IsChecked = false;
        InventoryButton.IsChecked = false;
        InventoryButton.IsClickable = true;
        PauseButton.IsChecked = false;
        StoreButton.IsChecked = false;

        bForbidWindowsOpening = false;
    }

    #endregion

    #region Damage Marks

    /// <summary>
    /// Метод для показа повреждений игроку
    /// </summary>
    /// <param name='damageDirection'>
    /// <c>DamageDirection</c> сторона, ранение с которой имело место быть
    /// </param>
    public void ShowDamageMarks(CharacterDamage.DamageDirection damageDirection)
    {
        // Both marks restart fully opaque; only their visibility depends on the direction.
        LeftDamageMark.alpha = 1f;
        RightDamageMark.alpha = 1f;
        // UNKNOWN_SIDE shows both marks, and LEFT_SIDE or RIGHT_SIDE shows one; any other value
        // shows neither.
        LeftDamageMark.Visible = damageDirection == CharacterDamage.DamageDirection.LEFT_SIDE || damageDirection == CharacterDamage.DamageDirection.UNKNOWN_SIDE;
        RightDamageMark.Visible = damageDirection == CharacterDamage.DamageDirection.RIGHT_SIDE || damageDirection == CharacterDamage.DamageDirection.UNKNOWN_SIDE;
        // The fade length is re-read from settings on every hit, and Start restarts any fade in
        // progress.
        damageMarksInterpolator.Duration = settings.HUDDamageMarksFadeDuration;
        damageMarksInterpolator.Start();
    }

    #endregion

    #region Fish catching

    /// <summary>
    /// Метод, начинающий мини-игру по поимке рыбы.
    /// </summary>
    /// <param name='fishType'>
    /// тип улова.
    /// </param>
    public void StartFishCatchingMiniGame(FishTypes fishType)
    {
        // Height is restored because failed attempts in AttemptToCatchFish shrink the area.
        FishCatchingArea.height = defaultFishCatchingAreaHeight;
        fishingSliderTime = settings.FishingInitialFishingSliderTime;
        string iconName = string.Empty;
        // SMALL, LARGE and POISONOUS share the "fish" icon and WEED uses "weed"; any other type
        // leaves the name empty.
        switch (fishType)
        {
            case FishTypes.SMALL:
            case FishTypes.LARGE:
            case FishTypes.POISONOUS:
                iconName = "fish";
                break;
            case FishTypes.WEED:
                iconName = "weed";
                break;
        }

        UI.LoadDynamicTexture(FishCatchingTexture, "/Items/" + iconName);
        // The area is placed at a random height within the free space of the background. For
        // example, background 400 and area 100 give a range of 150, so y falls in [-150, 150] and
        // the area stays inside.
        float range = (FishCatchingBackground.height - FishCatchingArea.height) * 0.5f;
        float min = -range;
        float max = range;
        float catchingAreaYLocalPosition = Mathf.Lerp(max, min, UnityEngine.Random.Range(0, 1f));
        UI.RepositionY(FishCatchingArea, catchingAreaYLocalPosition, true);
        // The texture is moved to the same y so the icon marks the target area.
        UI.RepositionY(FishCatchingTexture, catchingAreaYLocalPosition, true);

        // Slider timing, direction and miss count are reset before IsFishing is set, and the first
        // update runs right away.
        fishingSliderStartTime = Time.time;
        bReverseFishingSlider = false;
        fishingFailedAttempts = 0;
        IsFishing = true;
        updateFishingMiniGame();
    }

    /// <summary>
    /// Метод, завершающий мини-игру поиска рыбы.
    /// </summary>
    public void CancelFishingMiniGame()
    {
        IsFishing = false;
    }

    public FishCatchResults AttemptToCatchFish(FishController fish)
    {
        // Top and bottom are taken from the area's centre y and height, and the slider counts as a
        // catch if any part of its height overlaps them. For example, area at 0 with height 100
        // spans -50..50; a slider at 60 with height 30 spans 45..75, which overlaps.
        float fishingAreaTop = FishCatchingArea.cachedTransform.localPosition.y + (FishCatchingArea.height / 2);
        float fishingAreaBottom = fishingAreaTop - FishCatchingArea.height;
        float fishingSliderY = FishCatchingSlider.cachedTransform.localPosition.y;
        bool caughtFish = fishingSliderY - FishCatchingSlider.height / 2 <= fishingAreaTop && fishingSliderY + FishCatchingSlider.height / 2 >= fishingAreaBottom;
        if (caughtFish)
        {
            IsFishing = false;
            return FishCatchResults.CAUGHT_FISH;
        }

        fishingFailedAttempts++;

        // The third miss ends the game with FISHING_FAILED; the first two return FAILED_ATTEMPT.
        if (fishingFailedAttempts >= 3)
        {
            IsFishing = false;
            return FishCatchResults.FISHING_FAILED;
        }
        
        // Each miss shrinks the area by 30% with rounding (100, 70, 49) without moving its centre.
        // The slider period also shrinks by the settings multiplier, then the slider restarts.
        FishCatchingArea.height = Mathf.RoundToInt(FishCatchingArea.height - FishCatchingArea.height * 0.3f);
        fishingSliderTime -= fishingSliderTime * settings.FishingSpeedReductionMultiplier;
        fishingSliderStartTime = Time.time;
        bReverseFishingSlider = false;
        updateFishingMiniGame();
        return FishCatchResults.FAILED_ATTEMPT;
    }

    #endregion

    #region Slot / Shortcut buttons

    public UIBeltButton GetSlotButton(int index)
    {
        // Out-of-range indexes, including negative ones, give null instead of throwing.
        return index >= 0 && index < slotButtons.size ? slotButtons.buffer[index] : null;
    }

    public UIBeltButton GetFirstFilledSlotButton()
    {
        for (int i = 0; i < slotButtons.size; i++)
        {
            UIBeltButton btn = slotButtons.buffer[i];

            // Hidden buttons and empty slots are skipped; the first match in belt order wins.
            if (btn.Visible && btn.CurrentItem != null)
            {
                return btn;
            }
        }

        return null;
    }

    public UICustomButton GetSpecificSlotButton(int itemID)
    {
        for (int i = 0; i < slotButtons.size; i++)
        {
            UIBeltButton btn = slotButtons.buffer[i];

            // Matches by item ID, so with duplicates the first visible slot holding that ID is
            // returned.
            if (btn.Visible && btn.CurrentItem != null && btn.CurrentItem.ID == itemID)
            {
                return btn;
            }
        }

        return null;
    }

    public UICustomButton GetFirstVisbileShortcutButton()
    {
        for (int i = 0; i < craftShortcutButtons.size; i++)
        {
            // The first visible craft shortcut in list order wins; null if none are visible.
            UICraftShortcutButton btn = craftShortcutButtons.buffer[i];

            if (btn.Visible)
            {
                return btn;
            }
        }

        return null;
    }

	public UICustomButton GetFirstVisbileCampfireFuelButton()
    {
		for (int i = 0; i < campfireFuelButtons.size; i++)
        {
			// The first visible campfire fuel button in list order wins; null if none are visible.
			UICustomButton btn = campfireFuelButtons.buffer[i];

            if (btn.Visible)
            {
                return btn;
            }
        }

        return null;
    }

    #endregion
    
    /// <summary>
    /// Играем анимацию кнопки InventoryButton. По окончанию - останавливаем и обновляем фоновую текстуру.
    /// </summary>
    public void PlayInventoryButtonAnimation()
    {
        // The animation only starts if the button is shown and not already animating, so repeated
        // calls do not restart it.
        if (InventoryButton.Visible && !inventoryButtonInterpolator.IsActive)
        {
            inventoryButtonInterpolator.Start();
        }
    }

    #region Night Messages

    public void RegisterItemMessage(Item item)
    {
        // Items are queued without the duplicate check that blueprints and quests get.
        nightObjectMessagesQueue.Add(new NightMessageObject(item));
        updateNightMessage();
    }

    public void RegisterBlueprintMessage(BlueprintData blueprint)
    {
        for (int i = 0; i < nightObjectMessagesQueue.size; i++)
        {
            // Compared by reference; the same blueprint object already queued is not added again.
            if (nightObjectMessagesQueue[i].blueprint == blueprint)
            {
                /// Если сообщение НОЧЬ_НЕ ОТОБРАЖАЛ подпункт НОЧЬ_ОТОБРАЖАЕТ с таким же сообщением уже был
                return;
            }
        }

        nightObjectMessagesQueue.Add(new NightMessageObject(blueprint));
        updateNightMessage();
    }

    public void RegisterGeneratedQuestMessage(QuestTaskData questTask)
    {
        for (int i = 0; i < nightObjectMessagesQueue.size; i++)
        {
            // Compared by reference; a quest task already in the queue is ignored.
            if (nightObjectMessagesQueue[i].quest == questTask)
            {
                /// Если сообщение НОЧЬ_НЕ ОТОБРАЖАЛ подпункт НОЧЬ_ОТОБРАЖАЕТ с таким же сообщением уже был
                return;
            }
        }

        nightObjectMessagesQueue.Add(new NightMessageObject(questTask));
        updateNightMessage();
    }

    public void RemoveGeneratedQuestMessage(QuestTaskData questTask)
    {
        for (int i = 0; i < nightObjectMessagesQueue.size; i++)
        {
            NightMessageObject messageObject = nightObjectMessagesQueue[i];
            // The first match ends the search. It is removed only if it is at the head, together
            // with clearing unreadBookNotificationEndTime; a match further back stays queued.
            if (messageObject.quest != null && messageObject.quest == questTask)
            {
                if (i == 0)
                {
                    unreadBookNotificationEndTime = 0;
                    nightObjectMessagesQueue.RemoveAt(0);
                }
                break;
            }
        }
    }

    public void RegisterSecondaryQuestMessage(QuestTaskDescriptor descriptor)
    {
        for (int i = 0; i < nightObjectMessagesQueue.size; i++)
        {
            // Compared by reference; a descriptor already in the queue is not added again.
            if(nightObjectMessagesQueue[i].secondaryQuestDescriptor == descriptor)
            {
                /// Если сообщение НОЧЬ_НЕ ОТОБРАЖАЛ подпункт НОЧЬ_ОТОБРАЖАЕТ с таким же сообщением уже был
                return;
            }
        }

        nightObjectMessagesQueue.Add(new NightMessageObject(descriptor));
        updateNightMessage();
    }

    public void RemoveSecondaryQuestMessage(QuestTaskDescriptor descriptor)
    {
        for (int i = 0; i < nightObjectMessagesQueue.size; i++)
        {
            NightMessageObject messageObject = nightObjectMessagesQueue[i];
            // As with generated quests, only a match at the head is dropped and its notification
            // timer cleared; later matches stay.
            if (messageObject.secondaryQuestDescriptor != null && messageObject.secondaryQuestDescriptor == descriptor)
            {
                if (i == 0)
                {
                    unreadBookNotificationEndTime = 0;
                    nightObjectMessagesQueue.RemoveAt(0);
                }
                break;
            }
        }
    }

    public void OnBookOrArtifactMovedToWarehouse(Item item)
    {
        for (int i = 0; i < nightObjectMessagesQueue.size; i++)
        {
            NightMessageObject messageObject = nightObjectMessagesQueue[i];
            // The queue itself is untouched; when the item's message is at the head, only its
            // notification timer is cleared.
            if (messageObject.item != null && messageObject.item == item)
            {
                if (i == 0)
                {
                    unreadBookNotificationEndTime = 0;
                }
                break;
            }
        }
    }

    #endregion

    #region Targeting

    public void RegisterTarget(IUITarget target, float vanishingTime, bool bForceUpdate = false)
    {
        // CurrentTarget is cleared on every call, whatever happens to the list.
        CurrentTarget = null;
        UITargetData targetData = null;

        for (int i = 0; i < targetsList.size; i++)
        {
            UITargetData currentTargetData = targetsList.buffer[i];

            if (currentTargetData.Target == target)
            {
                // A zero vanishingTime removes the existing entry and refreshes the targets.
                // bForceUpdate with a positive time removes it so a fresh entry is appended below;
                // otherwise the entry is reused.
                if (vanishingTime == 0 || bForceUpdate)
                {
                    targetsList.RemoveAt(i);

                    if (vanishingTime == 0)
                    {
                        updateTargets();
                        return;
                    }

                    break;
                }

                targetData = currentTargetData;
                break;
            }
        }

        // Positive times create the entry if needed, then set its time and refresh. A zero time
        // for an unknown target or any negative time leaves the list unchanged.
        if (vanishingTime > 0)
        {
            if (targetData == null)
            {
                targetData = new UITargetData();
                targetData.Target = target;
                targetsList.Add(targetData);
            }

            targetData.VanishingTime = vanishingTime;
            updateTargets();
        }
    }

    #endregion

    #region Crosshair

    /// <summary>
    /// Метод, изменяющий размер прицела в течение определённого времени.
    /// </summary>
    /// <param name='fStretch'>
    /// Множитель размера прицела.
    /// </param>
    /// <param name='delay'>
    /// Задержка перед началом анимации.
    /// </param>
    public void AnimateCrosshair(float fStretch, float delay = 0)
    {
        if (delay > 0)
        {
            // A delayed request only stores its due time and stretch; a later immediate call
            // overrides it by zeroing delayedCrosshairAnimationTime.
            delayedCrosshairAnimationTime = Time.time + delay;
            delayedCrosshairAnimationStretchMode = fStretch;

            if (crosshairInterpolator.IsActive)
            {
                // A running animation's remaining time is added. For example, delay 0.5 with 0.1 s
                // done of 0.3 gives a due time of now + 0.7.
                delayedCrosshairAnimationTime += crosshairInterpolator.Duration - crosshairInterpolator.TimePassed;
            }

            return;
        }
        else
        {
            if (delayedCrosshairAnimationTime > 0)
            {
                delayedCrosshairAnimationTime = 0;
            }
        }

        // Growing past the current scale uses the stretching duration, and anything else uses the
        // shrinking duration.
        float duration = fStretch > crosshairScaleFactor ? settings.HUDCrosshairStretchingDuration : settings.HUDCrosshairShrinkingDuration;
        if (crosshairInterpolator.IsActive)
        {
            // An interrupted animation resumes from its current value rather than jumping back to
            // its old start.
            crosshairInterpolator.StartValue = crosshairInterpolator.GetValue(0);

            // When the new and previous stretch are both nonzero with the same sign, or nearly
            // equal, the elapsed time is subtracted. Otherwise the duration is scaled by the
            // fraction done. For example, 0.1 s into 0.4: continuing leaves 0.3, reversing gives
            // 0.4*0.25 = 0.1.
            if ((fCrosshairStretchAnimation * fStretch > 0.0001f) || (Mathf.Abs(fCrosshairStretchAnimation - fStretch) < 0.01f))
            {
                duration -= crosshairInterpolator.TimePassed;
            }
            else
            {
                duration *= (crosshairInterpolator.TimePassed / crosshairInterpolator.Duration);
            }
            crosshairInterpolator.Stop();
        }
        else
        {
            crosshairInterpolator.StartValue = crosshairScaleFactor;
        }

        crosshairInterpolator.TargetValue = fStretch;
        crosshairInterpolator.Duration = duration;

        // No animation is started when there is nothing to move; a running animation has already
        // been stopped above, and fCrosshairStretchAnimation keeps its old value.
        if (crosshairInterpolator.TargetValue == crosshairInterpolator.StartValue)
        {
            return;
        }

        crosshairInterpolator.Start();
        fCrosshairStretchAnimation = fStretch;
    }

    /// <summary>
    /// Метод, изменяющий позицию прицела в пространстве.
    /// </summary>
    /// <param name='pos'>
    /// Позиция на который прицел станет указывать.
    /// </param>
    /// <param name='baseDuration'>
    /// Базовая продолжительность анимации. Чем больше, тем продолжительней будет анимация.
    /// </param>
    public void ChangeCrosshairPosition(Vector2 pos, float baseDuration = 2)
    {
        initialCrosshairPosition = new Vector2(Crosshair.cachedTransform.localPosition.x, Crosshair.cachedTransform.localPosition.y);
        // The target is floored to whole units, while the current position is taken as is.
        targetCrosshairPosition.x = Mathf.Floor(pos.x);
        targetCrosshairPosition.y = Mathf.Floor(pos.y);
        float magnitude = (targetCrosshairPosition - initialCrosshairPosition).magnitude;
        // Duration grows with travel distance. For example, 150 units with maxCrosshairDistance
        // 300 and base 2 gives 1 s.
        float duration = magnitude * baseDuration / maxCrosshairDistance;

        crosshairPositionInterpolator.Stop();

        // A zero base duration snaps the crosshair and both auto-attack indicators to pos,
        // unfloored, after stopping any move in progress.
        if (baseDuration == 0)
        {
            UI.RepositionXY(Crosshair, pos.x, pos.y, true);
            UI.RepositionXY(AutoAttackIndicator, pos.x, pos.y, true);
            UI.RepositionXY(AutoAttackBlockedIndicator, pos.x, pos.y, true);
            return;
        }

        // The interpolator runs from 0 to 1 over the computed duration; the start and target
        // positions it moves between are kept in fields.
        crosshairPositionInterpolator.StartValue = 0;
        crosshairPositionInterpolator.TargetValue = 1;
        crosshairPositionInterpolator.Duration = duration;
        crosshairPositionInterpolator.Start();
    }

    #endregion

    /// <summary>
    /// Устанавливаем второй спрайт кнопки FireButton (в котором рисуе таймер до следующего выстрела)
    /// и включаем отображение overlay.
    /// </summary>
    /// <param name="cooldownTime">Время отсчета</param> 
    public void SetAttackButtonCooldown(float cooldownTime)
    {
        // The button stays disabled while the cooldown runs; both the total length and the
        // absolute end time are kept.
        FireButton.IsDisabled = true;

        fireButtonCooldownTime = cooldownTime;
        fireButtonCooldownEndTime = Time.time + cooldownTime;

        // The cooldown layer starts completely filled.
        FireButton.GetSprite( (int)FiringButton.Layer.COOLDOWN ).fillAmount = 1;
    }

	public void OnClickerSound(Transform mob, float period)
	{
		UIDebuffButton currentButton = null;
		// A visible button already tracking this mob wins, even if found after a hidden one.
		// Otherwise the first hidden button is used; if every button is visible and tied to
		// another mob, nothing happens.
		for (int i = 0; i < debuffButtonsList.size; i++) {
			UIDebuffButton btn = debuffButtonsList.buffer[i];
			if (btn.Visible && btn.MobController == mob) {
				currentButton = btn;
				break;
			}
			else if (!btn.Visible && currentButton == null) {
				currentButton = btn;
			}
		}
		if (currentButton != null) {
            // The chosen button is reset for this mob: count 1, the new period, start time now and
            // full alpha.
            currentButton.MobController = mob;
            currentButton.Count = 1;
            currentButton.ClickerSoundPeriod = period;
            currentButton.ClickerSoundStartTime = Time.time;
            currentButton.Alpha = 1;
            currentButton.Visible = true;

            // The debuff group is repositioned so a newly shown button takes its place in the
            // layout.
            DebuffsGroup.Reposition(true);
            clickerNotificationsList.Add(currentButton);
        }
	}

	public void WeaponIsOutOfAmmo()
	{
		// The weapon in the first weapon button is the one that ran out, and its slot is skipped
		// in the search.
		WeaponItem currentWeapon = WeaponButtons[0].CurrentWeapon;
		WeaponItem nextWeapon = null;
		for (int i = 0; i < PrimaryWeaponSlots.Length; i++)
        {
			int slotID = PrimaryWeaponSlots[i];
            if (currentWeapon != null && currentWeapon.SlotID == slotID)
            {
                continue;
            }

            // Empty slots are skipped; a weapon qualifies only if the player has a behaviour for
            // it whose ammo amount is above zero. Slot order decides between candidates.
            WeaponItem weapon = (WeaponItem)player.InventorySlots.GetItemForSlot(slotID);

            if (weapon == null)
            {
                continue;
            }

            WeaponBehavior weaponBehavior = FPSPlayer.Instance.FindWeapon(weapon);
            Item weaponAmmo = weaponBehavior != null ? weaponBehavior.Ammo : null;

            if (weaponAmmo != null && weaponAmmo.Amount > 0)
            {
				nextWeapon = weapon;
                break;
            }
        }

		if (nextWeapon == null)
        {
			// If no other primary slot qualifies, the melee weapon slot's item is used, whatever it holds.
			nextWeapon = (WeaponItem)player.InventorySlots.GetItemForSlot((int)InventorySlots.MainSlotGroupIDs.MeleeWeapon);
		}

		// The chosen weapon, or the melee slot's item as the fallback, is handed to the inventory
		// slots as the active weapon.
		player.InventorySlots.SetWeapon(nextWeapon);
	}
}
