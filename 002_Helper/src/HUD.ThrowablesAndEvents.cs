/*
 * Handles the HUD's responses to player input and game events: throwing and picking throwables,
 * the weapon and quest pop-up lists, debuff and artifact indicators, inventory and slot changes,
 * and window buttons. Press handlers store a future Time.time deadline on press and reset it to
 * zero on release, and the show/hide list methods flip paired flags (…IsBeingShown, bWas…Shown) so
 * that a release can tell a tap from a hold. A throw runs ThrowThrowable, then processItemThrowing
 * (possibly after a weapon switch), then onWeaponsUnblocked once the block ends. Inventory events
 * feed onPlayerInventoryChanged, which re-picks the selected throwable and refreshes ammo, belt,
 * selector phases and construction shortcuts. Pooled buttons are reused by finding the first
 * hidden one, and artifacts and debuff types are mapped to their button in a dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class HUD : CachedMonoBehaviour, ISupportGamePad
{
	/// <summary>
	/// Returns the indicator button for an artifact. An artifact that is already mapped keeps its
	/// button. Otherwise it takes the first hidden button from the pool, shows it, relays out the
	/// group and records the mapping. It returns null when the artifact is unmapped and every
	/// pooled button is visible. Configure runs on every call, so calling it again with a mapped
	/// artifact refreshes that artifact's button.
	/// </summary>
	private UIArtifactIndicatorButton indicateAnomaly( ArtifactItem artifact )
	{
		UIArtifactIndicatorButton foundIndicator = null;
		if ( !artifactIndicatorsMap.TryGetValue( artifact, out foundIndicator ) ) {
			for ( int indicatorIndex = 0; indicatorIndex < artifactIndicators.size; indicatorIndex++ ) {
				UIArtifactIndicatorButton artifactIndicator = artifactIndicators.buffer[indicatorIndex];
				if ( !artifactIndicator.Visible ) {
					foundIndicator = artifactIndicator;
					foundIndicator.Visible = true;
					ArtifactIndicatorsGroup.Reposition( true );
					artifactIndicatorsMap.Add( artifact, foundIndicator );
					break;
				}
			}
		}
		if ( foundIndicator != null ) {
			foundIndicator.Configure( artifact );
		}
		return foundIndicator;
	}
	/// <summary>
	/// Undoes indicateAnomaly: stops the animation, hides the button, relays out the group and
	/// drops the mapping so the button can be picked again. An item with no mapping is ignored.
	/// </summary>
	private void stopAnomalyIndication( Item artifactItem )
	{
		UIArtifactIndicatorButton foundIndicator = null;
		if ( artifactIndicatorsMap.TryGetValue( artifactItem, out foundIndicator ) ) {
			foundIndicator.StopAnimation();
			foundIndicator.Visible = false;
			ArtifactIndicatorsGroup.Reposition( true );
			artifactIndicatorsMap.Remove( artifactItem );
		}
	}
	/// <summary>
	/// Starts a throw and returns true, or returns false during the cooldown or when the main
	/// throwable button is empty. For example, a throw at Time.time = 10 sets nextThrowTime to 11.5
	/// and throwingTime to about 11.333, and blocks weapons for the same 1.5 s.
	/// </summary>
	public bool ThrowThrowable()
	{
		if ( Time.time < nextThrowTime ) {
			return false;
		}
		Item ThrowableItem = ThrowableButtons[0].CurrentItem;
		if ( ThrowableItem == null ) {
			return false;
		}
		PlayerWeapons weaponsObject = FPSPlayer.Instance.weaponObj.GetComponent<PlayerWeapons>();
		// If the weapon is already hidden, this block is skipped: previouslySelectedWeaponIndex
		// keeps its old value and no throwing hands are spawned.
		if ( !WeaponBehavior.HideWeapon ) {
			previouslySelectedWeaponIndex = weaponsObject.currentWeapon;
			WeaponBehavior.HideWeapon = true;
			// When another weapon is out, the hands are spawned only after the switch to weapon 0
			// finishes, because processItemThrowing is passed as the SelectWeapon callback. When
			// weapon 0 is already selected, they are spawned right away.
			if ( previouslySelectedWeaponIndex != 0 ) {
				weaponsObject.StartCoroutine( weaponsObject.SelectWeapon( 0, false, processItemThrowing ) );
			} else {
				processItemThrowing();
			}
		}
		AutoAttackBlockedIndicator.Visible = false;
		AutoAttackIndicator.fillAmount = 0.0f;
		ThrowableButtons[0].IsClickable = false;
		WeaponButtons[0].IsClickable = false;
		float FullThrowingDuration = 1.5f;
		FireButton.IsClickable = false;
		// onWeaponsUnblocked is the callback. It destroys the hands, unhides the weapon, reselects
		// the remembered weapon and re-enables the three buttons disabled above.
		FPSPlayer.Instance.BlockWeapons( FullThrowingDuration, () => onWeaponsUnblocked() );
		nextThrowTime = Time.time + FullThrowingDuration;
		throwingTime = Time.time + 1.333333f;
		return true;
	}
	/// <summary>
	/// Creates the throwing-hands object from a Resources prefab and parents it under the player's
	/// weapons object with an identity local transform, so it lines up with the weapon root. If the
	/// load fails, only an error is logged and throwingHandsObject stays as it was.
	/// </summary>
	private void processItemThrowing()
	{
		PlayerWeapons weaponsObject = FPSPlayer.Instance.weaponObj.GetComponent<PlayerWeapons>();
		GameObject throwingHandsPrefab = Resources.Load<GameObject>( "Weapons/ThrowingHands" );
		if ( throwingHandsPrefab == null ) {
			Debug.LogError( "Special weapon prefab Weapons/Throwing can't be loaded!" );
		} else {
			throwingHandsObject = GameObject.Instantiate( throwingHandsPrefab ) as GameObject;
			Transform handsTransform =  throwingHandsObject.transform;
			handsTransform.parent = weaponsObject.transform;
			handsTransform.localPosition = Vector3.zero;
			handsTransform.localRotation = Quaternion.identity;
			handsTransform.localScale = Vector3.one;
		}
	}
	/// <summary>
	/// Moves the main throwable button to the next item in the sorted throwables list, wrapping at
	/// the end. With [A, B, C] and C current, index 3 wraps to 0 and A is chosen. Nothing changes
	/// if the current item is not in the list, or if it is the only entry, because the next item is
	/// then the current one.
	/// </summary>
	public void SelectNextThrowableWeapon()
	{
		Item currentThrowable = ThrowableButtons[0].CurrentItem;
		getAvailableThrowableItems( ref tempThrowableItemsList, null );
		for ( int listIndex = 0; listIndex < tempThrowableItemsList.Count; listIndex++ ) {
			ThrowableItem item = tempThrowableItemsList[listIndex];
			if ( item == currentThrowable ) {
				int nextItemListIndex = listIndex + 1;
				if ( nextItemListIndex >= tempThrowableItemsList.Count ) {
					nextItemListIndex = 0;
				}
				item = tempThrowableItemsList[nextItemListIndex];
				if ( item != currentThrowable ) {
					ThrowableButtons[0].CurrentItem = item;
					// The item ID is saved in player data so restoreSelectedThrowable can pick the
					// same item again later.
					player.PlayerData.SelectedThrowableItemID = item.ID;
				}
				break;
			}
		}
	}
	/// <summary>
	/// Ends a throw. It destroys the spawned hands, unhides the weapon and, if a non-zero weapon
	/// was out before the throw, starts a coroutine to switch back to it. It then makes the weapon,
	/// fire and throwable buttons clickable again.
	/// </summary>
	private void onWeaponsUnblocked()
	{
		if ( throwingHandsObject != null ) {
			Destroy( throwingHandsObject );
			throwingHandsObject = null;
		}
		WeaponBehavior.HideWeapon = false;
		if ( previouslySelectedWeaponIndex != 0 ) {
			PlayerWeapons weaponsObject = FPSPlayer.Instance.weaponObj.GetComponent<PlayerWeapons>();
			weaponsObject.StartCoroutine( weaponsObject.SelectWeapon( previouslySelectedWeaponIndex, false ) );
		}
		WeaponButtons[0].IsClickable = true;
		FireButton.IsClickable = true;
		ThrowableButtons[0].IsClickable = true;
	}
	/// <summary>
	/// When an added item is a component of some blueprint, the blueprint chosen by
	/// FindOptimalBlueprintByComponent for that ID and amount is queued as a HUD message.
	/// </summary>
	private void onItemAddedToPlayerInventory( int itemID, int amount )
	{
		BlueprintData blueprint = bluePrintsManager.FindOptimalBlueprintByComponent( itemID, amount );
		if ( blueprint != null ) {
			RegisterBlueprintMessage( blueprint );
		}
	}
	/// <summary>
	/// Resyncs the HUD with the inventory. Throwable buttons whose item has run out (Amount &lt;=
	/// 0) are cleared and visible ones refreshed. If nothing is selected, the first sorted
	/// throwable is picked; if none exist, the saved selection becomes -1. Then ammo, belt,
	/// selector phases and nearby construction shortcuts are refreshed.
	/// </summary>
	private void onPlayerInventoryChanged()
	{
		bool bWasNoThrowableSelected = true;
		for ( int throwablesButtonIndex = 0; throwablesButtonIndex < ThrowableButtons.Length; throwablesButtonIndex++ ) {
			UIThrowableButton throwablesButton = ThrowableButtons[throwablesButtonIndex];
			if ( throwablesButton.CurrentItem != null && throwablesButton.CurrentItem.Amount <= 0 ) {
				throwablesButton.CurrentItem = null;
			}
			if ( throwablesButton.Visible ) {
				throwablesButton.Refresh();
			}
			if ( throwablesButton.CurrentItem != null ) {
				bWasNoThrowableSelected = false;
			}
		}
		// Re-picks when no button holds an item, or when only the main button is empty. In the
		// latter case a list button may still hold an item, but the main selection is what gets
		// thrown.
		if ( bWasNoThrowableSelected || ThrowableButtons[0].CurrentItem == null ) {
			getAvailableThrowableItems( ref tempThrowableItemsList, null );
			if ( tempThrowableItemsList.size > 0 ) {
				Item item = tempThrowableItemsList[0];
				ThrowableButtons[0].CurrentItem = item;
				player.PlayerData.SelectedThrowableItemID = item.ID;
			} else {
				player.PlayerData.SelectedThrowableItemID = -1;
			}
		}
		for ( int weaponsButtonIndex = 0; weaponsButtonIndex < WeaponButtons.Length; weaponsButtonIndex++ ) {
			UIWeaponButton weaponsButton = WeaponButtons[weaponsButtonIndex];
			if ( weaponsButton.Visible ) {
				weaponsButton.UpdateAmmo();
			}
		}
		FireButton.UpdateAmmo();
		UpdateBelt( false );
		updateThrowablesSelectorPhase();
		updateWeaponSelectorPhase();
		// Fuel buttons are refreshed only for these construction types. The shortcut refresh below
		// runs for any defined type.
		if ( nearbyConstructionType == RecipeData.Types.CAMPFIRE || nearbyConstructionType == RecipeData.Types.FIREPLACE
				|| nearbyConstructionType == RecipeData.Types.STOVE || nearbyConstructionType == RecipeData.Types.CONSTRUCTION
				|| nearbyConstructionType == RecipeData.Types.CONSTRUCTION_BLOCK_UPGRADE ) {
			updateCampfireFuelButtons();
		}
		if ( nearbyConstructionType != RecipeData.Types.UNDEFINED ) {
			updateNearbyConstructionShortcuts( nearbyConstructionType, true );
		}
	}
	private void onPlayerInventorySlotsChanged( int slotID, Item oldSlotItem, Item newSlotItem )
	{
		// Slot IDs are matched as plain numbers: 12 updates the inventory button texture, 3, 6 and
		// 7 rebuild the weapon buttons, and 20 through 26 refresh the belt. Slots 1, 4 and 12 also
		// refresh the artifact slots, so slot 12 triggers two updates.
		if ( slotID == 12 ) {
			updateInventoryButtonTexture();
		} else if ( slotID == 3 || slotID == 6 || slotID == 7 ) {
			onWeaponsChange();
		} else if ( slotID >= 20 && slotID < 27 ) {
			UpdateBelt( false );
		}
		if ( slotID == 1 || slotID == 4 || slotID == 12 ) {
			updateArtifactSlots();
		}
	}
	/// <summary>
	/// Shows or hides the active task's details. When the button is checked, the description is
	/// rebuilt and keyword controls are synced at a depth one above the label, offset by the scaled
	/// main panel depth.
	/// </summary>
	private void onActiveTaskCheckButtonCheck( UICheckButton button )
	{
		if ( button.IsChecked && activeTask != null ) {
			int targetListDepth = MainPanel.depth * HUD_PANEL_STARTING_DEPTH + TaskDetailsDescriptionLabel.depth + 1;
			TaskDetailsDescriptionLabel.text = activeTask.GetEnhancedDescription( TaskDetailsDescriptionLabel, player.LoadedLocationID, ref offsetsList );
			UI.SynchronizeKeywordCollisions( TaskDetailsDescriptionLabel.cachedTransform.parent.gameObject, MobKeywordPrefab, targetListDepth, ref offsetsList, ref keywordControlsList );
		}
		AreTaskDetailsVisible = button.IsChecked;
		// A display duration of zero means the details stay open until the button is unchecked.
		// Otherwise an automatic closure time is set.
		if ( button.IsChecked && settings.HUDTaskDetailsDisplayDuration != 0.0f ) {
			taskDetailsClosureTime = Time.time + settings.HUDTaskDetailsDisplayDuration;
		} else {
			taskDetailsClosureTime = 0.0f;
		}
	}
	/// <summary>
	/// Any open shop window is force-closed before the static filter is set and a new one is
	/// opened. The filter is FAVOURITES when the player has at least one favourite recipe,
	/// otherwise NONE. Nothing opens while bForbidWindowsOpening is set.
	/// </summary>
	private void onStoreButtonCheck( UICheckButton button )
	{
		if ( button.IsChecked && !bForbidWindowsOpening ) {
			if ( ShopWindow.Instance != null ) {
				ShopWindow.Instance.ForceClosure();
			}
			ShopWindow.RequestedFilter = player.PlayerData.FavouriteRecipeIDs.Count > 0 ? ShopWindow.Filters.FAVOURITES : ShopWindow.Filters.NONE;
			UIWindowsManager.OpenWindow<ShopWindow>( UIWindow.AnimationTypes.TOP, null, false );
		}
	}
	/// <summary>
	/// Opens the shop in special mode with the crystals filter. When this button is unchecked, the
	/// matching button on FatigueController is unchecked too, so both copies stay in step.
	/// </summary>
	private void onSpecialStoreButtonCheck( UICheckButton button )
	{
		if ( button.IsChecked && !bForbidWindowsOpening ) {
			if ( ShopWindow.Instance != null ) {
				ShopWindow.Instance.ForceClosure();
			}
			ShopWindow.RequestedFilter = ShopWindow.Filters.SPECIAL_IAP_CRYSTALS;
			ShopWindow.SpecialShopMode = true;
			UIWindowsManager.OpenWindow<ShopWindow>( UIWindow.AnimationTypes.TOP, null, false );
		} else if ( !button.IsChecked && FatigueController.Instance != null ) {
			FatigueController.Instance.SpecialStoreButton.IsChecked = false;
		}
	}
	/// <summary>
	/// Opens the in-game menu when checked. Unchecking mirrors the state onto FatigueController's
	/// pause button. The icon switches between resume and pause either way.
	/// </summary>
	private void onPauseButtonCheck( UICheckButton button )
	{
		if ( button.IsChecked && !bForbidWindowsOpening ) {
			UIWindowsManager.OpenWindow<UIIngameMenuWindow>( UIWindow.AnimationTypes.FADE_AND_SCALE, null, false );
		} else if ( !button.IsChecked && FatigueController.Instance != null ) {
			FatigueController.Instance.PauseButton.IsChecked = false;
		}
		PauseButton.DynamicIcon = button.IsChecked ? "resumeIcon" : "pauseIcon";
	}
	private void onPlayerInventoryWeaponIndexChanged()
	{
		onWeaponsChange();
	}
	/// <summary>
	/// Primary quests, generated quests and any quest in second-map mode are queued for a later
	/// report. Other quests are queued as optional completions. If they have a completion message,
	/// both the description and the conclusion are logged and the message is shown at once.
	/// </summary>
	private void onQuestTaskCompletion( QuestTaskData questTask )
	{
		if ( questTask.IsPrimaryQuest || globalPlayerData.IsSecondMapMode() || questTask.IsGeneratedQuest ) {
			completedQuestTasksWhichNeedReporting.Add( questTask );
		} else {
			optionalQuestsWhichNeedCompletion.Add( questTask );
			string questConclusionMessage = UI.GetQuestCompletionMessage( questTask.ID );
			if ( questConclusionMessage.Length > 0 ) {
				player.PlayerData.RegisterLogEntry( Helper.MessageTypes.QUEST, LogEntry.EntryTypes.QUEST_TASK_DESCRIPTION, questTask.ID );
				player.PlayerData.RegisterLogEntry( Helper.MessageTypes.QUEST, LogEntry.EntryTypes.QUEST_TASK_CONCLUSION, questTask.ID );
				string hilightedTitlePrefix = string.Empty;
				if ( questTask.HilightedTitle.Length > 0 ) {
					hilightedTitlePrefix = questTask.HilightedTitle + "\n\n";
				}
				// The message text holds literal backslash-n sequences, which are turned into real
				// line breaks. The highlighted title, when present, is put in front with a blank
				// line after it.
				showQuestMessage( hilightedTitlePrefix + questConclusionMessage.Replace( "\\n", "\n" ), false, true );
			}
		}
		// In STORY2 mode, completing either configured quest sets a future report time from its
		// own timeout setting.
		if ( globalPlayerData.CurrentGameMode == CommonNetwork.GameModes.STORY2 ) {
			if ( questTask.ID == settings.STORY2OptionalQuestsHouseRequiredQuest ) {
				player.PlayerData.STORY2HouseQuestsReportTime = Time.time + settings.STORY2OptionalQuestsHouseMessageTimeout;
			}
			if ( questTask.ID == settings.STORY2OptionalQuestsSparksRequiredQuest ) {
				player.PlayerData.STORY2SparksQuestsReportTime = Time.time + settings.STORY2OptionalQuestsSparksMessageTimeout;
			}
		}
	}
	/// <summary>
	/// Only primary quests, or any quest in second-map mode, are queued for a delivery-start
	/// report. Other quests are ignored.
	/// </summary>
	private void onQuestTaskDeliveryStart( QuestTaskData questTask )
	{
		if ( questTask.IsPrimaryQuest || globalPlayerData.IsSecondMapMode() ) {
			questTasksWhichNeedDeliveryStartReporting.Add( questTask );
		}
	}
	/// <summary>
	/// The cast requires a UIBeltButton and throws InvalidCastException for any other button type.
	/// Pressing an empty slot changes nothing. Releasing any slot clears the info deadline.
	/// </summary>
	private void onSlotButtonPress( UICustomButton button, bool bPressed )
	{
		if ( bPressed ) {
			UIBeltButton beltButton = (UIBeltButton) button;
			if ( beltButton.CurrentItem != null ) {
				pressedBeltButton = beltButton;
				beltItemInfoShowTime = Time.time + settings.HUDBeltInfoShowDelay;
			}
		} else {
			beltItemInfoShowTime = 0.0f;
		}
	}
	/// <summary>
	/// This and the five characteristic-area handlers below all use the same rule: a press sets the
	/// info deadline HUDBeltInfoShowDelay seconds ahead, and a release resets it to 0 so the info
	/// never appears after a short tap.
	/// </summary>
	private void onTimeIndicatorButtonPress( UICustomButton button, bool bPressed )
	{
		if ( bPressed ) {
			timeIndicatorShowTime = Time.time + settings.HUDBeltInfoShowDelay;
		} else {
			timeIndicatorShowTime = 0.0f;
		}
	}
	/// <summary>
	/// Health area: holding it for the belt info delay schedules the health info display.
	/// </summary>
	private void onHealthInteractiveAreaPress( bool bPressed )
	{
		if ( bPressed ) {
			healthCharacteristicInfoShowTime = Time.time + settings.HUDBeltInfoShowDelay;
		} else {
			healthCharacteristicInfoShowTime = 0.0f;
		}
	}
	/// <summary>
	/// Satiation area, with the same deadline rule.
	/// </summary>
	private void onSatiationInteractiveAreaPress( bool bPressed )
	{
		if ( bPressed ) {
			satiationCharacteristicInfoShowTime = Time.time + settings.HUDBeltInfoShowDelay;
		} else {
			satiationCharacteristicInfoShowTime = 0.0f;
		}
	}
	/// <summary>
	/// Morale area, with the same deadline rule.
	/// </summary>
	private void onMoraleInteractiveAreaPress( bool bPressed )
	{
		if ( bPressed ) {
			moraleCharacteristicInfoShowTime = Time.time + settings.HUDBeltInfoShowDelay;
		} else {
			moraleCharacteristicInfoShowTime = 0.0f;
		}
	}
	/// <summary>
	/// Stamina area, with the same deadline rule.
	/// </summary>
	private void onStaminaInteractiveAreaPress( bool bPressed )
	{
		if ( bPressed ) {
			staminaCharacteristicInfoShowTime = Time.time + settings.HUDBeltInfoShowDelay;
		} else {
			staminaCharacteristicInfoShowTime = 0.0f;
		}
	}
	/// <summary>
	/// Virus area, with the same deadline rule.
	/// </summary>
	private void onVirusInteractiveAreaPress( bool bPressed )
	{
		if ( bPressed ) {
			virusCharacteristicInfoShowTime = Time.time + settings.HUDBeltInfoShowDelay;
		} else {
			virusCharacteristicInfoShowTime = 0.0f;
		}
	}
	/// <summary>
	/// Tells a tap from a hold. A press schedules the throwables list to appear after
	/// HUDThrowablesListShowDelay. A release before the list has appeared throws the current item.
	/// A release while the list is open, or after hideThrowablesList has recorded it as shown,
	/// closes the list instead.
	/// </summary>
	private void onCurrentThrowablePress( UICustomButton button, bool bPressed )
	{
		if ( bPressed ) {
			bWasThrowablesListShown = false;
			throwablesListShowTime = Time.time + settings.HUDThrowablesListShowDelay;
		} else {
			throwablesListShowTime = 0;
			if ( !bThrowablesListIsBeingShown && !bWasThrowablesListShown ) {
				ThrowThrowable();
			} else {
				hideThrowablesList();
			}
		}
	}
	/// <summary>
	/// A release before the weapons list appears requests a reload, but only when the current
	/// weapon exists and is not melee. A release while the list is open closes it.
	/// </summary>
	private void onCurrentWeaponPress( UICustomButton button, bool bPressed )
	{
		if ( bPressed ) {
			weaponsListShowTime = Time.time + settings.HUDWeaponsListShowDelay;
		} else {
			weaponsListShowTime = 0;
			if ( !bWeaponsListIsBeingShown ) {
				WeaponItem weapon = WeaponButtons[0].CurrentWeapon;
				if ( weapon != null && !WeaponItem.IsMeleeWeapon( weapon.WeaponType ) ) {
					FPSPlayer.Instance.Reload = true;
				}
			} else {
				hideWeaponsList();
			}
		}
	}
	/// <summary>
	/// Uses the throwables delay for the hold time. Releasing only closes the quests list, so a tap
	/// does nothing else here.
	/// </summary>
	private void onActiveTaskPress( UICustomButton button, bool bPressed )
	{
		if ( bPressed ) {
			bWasQuestsListShown = false;
			questsListShowTime = Time.time + settings.HUDThrowablesListShowDelay;
		} else {
			questsListShowTime = 0;
			if ( bQuestsListIsBeingShown || bWasQuestsListShown ) {
				hideQuestsList();
			}
		}
	}
	/// <summary>
	/// Toggles the weapons list. The forced pressed look is applied only when showWeaponsList
	/// actually filled at least one button. hideWeaponsList clears that look on WeaponButtons[0].
	/// </summary>
	private void onWeaponSelectorButtonClick( UICustomButton button )
	{
		if ( bWeaponsListIsBeingShown ) {
			hideWeaponsList();
		} else {
			if ( showWeaponsList() ) {
				button.IsForcedPressedState = true;
			}
		}
	}
	/// <summary>
	/// Copies the weapon in the current weapon slot onto both the main weapon button and the fire
	/// button, including its broken state and ammo. If the list is open, it is rebuilt so it no
	/// longer shows the new weapon as an alternative.
	/// </summary>
	private void onWeaponsChange()
	{
		UIWeaponButton currentWeaponButton = WeaponButtons[0];
		currentWeaponButton.CurrentWeapon = player.InventorySlots.GetWeapon( player.InventorySlots.GetWeaponIndex() );
		currentWeaponButton.IsBroken = ( currentWeaponButton.CurrentWeapon != null && currentWeaponButton.CurrentWeapon.IsBroken );
		currentWeaponButton.UpdateAmmo();
		FireButton.CurrentWeapon = currentWeaponButton.CurrentWeapon;
		FireButton.IsBroken = currentWeaponButton.IsBroken;
		FireButton.UpdateAmmo();
		updateWeaponSelectorPhase();
		if ( bWeaponsListIsBeingShown ) {
			showWeaponsList();
		}
	}
	/// <summary>
	/// Restores the saved throwable: the first inventory stack with the saved ID, or else the first
	/// sorted throwable. If neither exists, the saved ID becomes -1 and the main button is left as
	/// it was.
	/// </summary>
	private void restoreSelectedThrowable()
	{
		List<Item> throwablesList = player.Inventory.GetItemsByID( player.PlayerData.SelectedThrowableItemID );
		Item targetThrowableItem = null;
		if ( throwablesList == null || throwablesList.Count == 0 ) {
			getAvailableThrowableItems( ref tempThrowableItemsList, null );
			if ( tempThrowableItemsList.size > 0 ) {
				targetThrowableItem = tempThrowableItemsList[0];
			}
		} else {
			targetThrowableItem = throwablesList[0];
		}
		if ( targetThrowableItem != null ) {
			ThrowableButtons[0].CurrentItem = targetThrowableItem;
			player.PlayerData.SelectedThrowableItemID = targetThrowableItem.ID;
		} else {
			player.PlayerData.SelectedThrowableItemID = -1;
		}
	}
	/// <summary>
	/// Fills the caller's list with every inventory item of type THROWABLE except ignoredItem,
	/// which is compared by reference. The list is sorted with ThrowableItemsComparator so cycling
	/// and the pop-up use a stable order. The list is cleared first, so a null inventory result
	/// leaves it empty. Each item is cast to ThrowableItem, and the cast throws if it is not one.
	/// </summary>
	private void getAvailableThrowableItems( ref BetterList<ThrowableItem> sortedThrowablesList, Item ignoredItem = null )
	{
		sortedThrowablesList.Clear();
		List<Item> throwablesList = player.Inventory.GetItemsByType( Item.Types.THROWABLE );
		if ( throwablesList != null ) {
			for ( int throwableItemIndex = 0; throwableItemIndex < throwablesList.Count; throwableItemIndex++ ) {
				Item throwableItem = throwablesList[throwableItemIndex];
				if ( throwableItem == ignoredItem ) {
					continue;
				}
				sortedThrowablesList.Add( (ThrowableItem) throwableItem );
			}
			sortedThrowablesList.Sort( ThrowableItemsComparator );
		}
	}
	/// <summary>
	/// Opens the pop-up of alternative throwables. Button 0 keeps the current item, and buttons 1
	/// onwards get the other items in sorted order. For example, with four buttons and two other
	/// throwables, buttons 1 and 2 are filled and button 3 is hidden. Gestures are blocked while
	/// the list is open.
	/// </summary>
	private void showThrowablesList()
	{
		FPSGestures.AreGesturesBlocked = true;
		bWasThrowablesListShown = false;
		bThrowablesListIsBeingShown = true;
		Item currentThrowableItem = ThrowableButtons[0].CurrentItem;
		getAvailableThrowableItems( ref tempThrowableItemsList, currentThrowableItem );
		int populatedButtonsCount = 0;
		for ( int throwablesButtonIndex = 1; throwablesButtonIndex < ThrowableButtons.Length; throwablesButtonIndex++ ) {
			UIThrowableButton throwablesButton = ThrowableButtons[throwablesButtonIndex];
			Item currentItem = populatedButtonsCount < tempThrowableItemsList.size ? tempThrowableItemsList[populatedButtonsCount] : null;
			throwablesButton.CurrentItem = currentItem;
			throwablesButton.Refresh();
			throwablesButton.Visible = currentItem != null;
			populatedButtonsCount++;
		}
	}
	/// <summary>
	/// Closes the throwables pop-up. bWasThrowablesListShown records whether it was open so the
	/// next release does not also throw. Gestures are unblocked and any highlighted choice loses
	/// its forced pressed state.
	/// </summary>
	private void hideThrowablesList()
	{
		FPSGestures.AreGesturesBlocked = false;
		bWasThrowablesListShown = bThrowablesListIsBeingShown;
		bThrowablesListIsBeingShown = false;
		if ( hilightedThrowableButton != null ) {
			hilightedThrowableButton.IsForcedPressedState = false;
			hilightedThrowableButton = null;
		}
		for ( int throwablesButtonIndex = 1; throwablesButtonIndex < ThrowableButtons.Length; throwablesButtonIndex++ ) {
			ThrowableButtons[throwablesButtonIndex].Visible = false;
		}
	}
	/// <summary>
	/// Fills weapon buttons 1 onwards with alternatives to the current weapon: first the equipped
	/// slots, then deduplicated unequipped weapons. It returns false when no button was filled, and
	/// otherwise hides the leftover buttons and schedules an automatic closure.
	/// updateWeaponSelectorPhase repeats this walk, so the two must be changed together.
	/// </summary>
	private bool showWeaponsList()
	{
		bWeaponsListIsBeingShown = true;
		int totalSlotsCount = 0, populatedButtonsCount = 1;
		int unequippedWeaponsCount = 0;
		bool bAreFishingRodsAllowed = FishingRod.IsFishingAllowed();
		bool bCurrentWeaponButtonIsEmpty = WeaponButtons[0].CurrentWeapon == null;
		bool bSkipEmptyWeaponsSlots = true;
		gatherUnequippedWeapons( ref tempWeaponsList );
		// weaponButtonIndex works as an iteration budget, and decrementing it grants an extra
		// pass. Example: 3 weapon slots, current index 1, slot 0 holds A, slot 2 is empty. Pass 1
		// puts A on button 1. Pass 2 skips slot 1 and shows empty slot 2 as one blank button. Pass
		// 3 starts the unequipped list.
		for ( int weaponButtonIndex = 1; weaponButtonIndex < WeaponButtons.Length; weaponButtonIndex++ ) {
			// The current weapon's slot is skipped because button 0 already shows it.
			if ( totalSlotsCount == player.InventorySlots.GetWeaponIndex() ) {
				totalSlotsCount++;
			}
			WeaponItem currentWeapon = player.InventorySlots.GetWeapon( totalSlotsCount );
			// Past the last equipped slot, entries come from the unequipped list, and empty
			// entries start using up the budget.
			if ( totalSlotsCount >= player.InventorySlots.WeaponsCount ) {
				bSkipEmptyWeaponsSlots = false;
				if ( unequippedWeaponsCount < tempWeaponsList.size ) {
					currentWeapon = tempWeaponsList.buffer[unequippedWeaponsCount];
					unequippedWeaponsCount++;
				}
			}
			if ( globalPlayerData.IsTutorialStoryMode() && currentWeapon != null && currentWeapon.IsPremium && !player.PlayerData.IsInventoryAvailable ) {
				weaponButtonIndex--;
			}
			if ( !bAreFishingRodsAllowed && currentWeapon != null && currentWeapon.WeaponType == WeaponItem.Types.FISHING_ROD ) {
				currentWeapon = null;
			}
			// A null entry is still shown as a blank button when the main button holds a weapon.
			// After that, bCurrentWeaponButtonIsEmpty is true, so at most one blank is shown.
			bool bIsWeaponValid = ( currentWeapon != null || !bCurrentWeaponButtonIsEmpty );
			if ( bIsWeaponValid ) {
				UIWeaponButton weaponsButton = WeaponButtons[populatedButtonsCount];
				// Equipped-slot entries get phase 1 and a bullet overlay. Unequipped entries get
				// phase 0 and no overlay.
				weaponsButton.Phase = bSkipEmptyWeaponsSlots ? 1 : 0;
				weaponsButton.CurrentWeapon = currentWeapon;
				weaponsButton.IsBroken = ( currentWeapon != null && currentWeapon.IsBroken );
				weaponsButton.UpdateAmmo();
				weaponsButton.Visible = true;
				weaponsButton.OverlayText = bSkipEmptyWeaponsSlots ? '•'.ToString() : string.Empty;
				weaponsButton.SecondaryOverlayText = currentWeapon != null ? currentWeapon.Title : string.Empty;
				UILabel secondaryOverlayLabel = weaponsButton.GetLabel( 2 );
				Color textColor = currentWeapon != null && currentWeapon.IsPremium ? uiColors.PremiumItemColor : Color.white;
				secondaryOverlayLabel.color = textColor;
				if ( currentWeapon == null ) {
					bCurrentWeaponButtonIsEmpty = true;
				}
				populatedButtonsCount++;
			} else  if ( bSkipEmptyWeaponsSlots ) {
				weaponButtonIndex--;
			}
			totalSlotsCount++;
		}
		if ( populatedButtonsCount == 1 ) {
			return false;
		}
		for ( int weaponButtonIndex = populatedButtonsCount; weaponButtonIndex < WeaponButtons.Length; weaponButtonIndex++ ) {
			WeaponButtons[weaponButtonIndex].Visible = false;
		}
		weaponsListHideTime = Time.time + settings.HUDWeaponsListAutoClosureTime;
		return true;
	}
	/// <summary>
	/// Hides every list button and clears the main button's forced pressed look. Button 0 itself
	/// stays visible.
	/// </summary>
	private void hideWeaponsList()
	{
		bWeaponsListIsBeingShown = false;
		for ( int weaponButtonIndex = 1; weaponButtonIndex < WeaponButtons.Length; weaponButtonIndex++ ) {
			WeaponButtons[weaponButtonIndex].Visible = false;
		}
		WeaponButtons[0].IsForcedPressedState = false;
	}
	/// <summary>
	/// Does nothing when getQuests returns no quests. Otherwise it hides the task details and
	/// special offers, blocks gestures, and fills buttons in order.
	/// </summary>
	private void showQuestsList()
	{
		getQuests( ref tempQuestList, activeTask );
		if ( tempQuestList.size == 0 ) {
			return;
		}
		AreTaskDetailsVisible = false;
		taskDetailsClosureTime = 0.0f;
		SpecialOffersGroup.CachedGameObject.SetActive( false );
		FPSGestures.AreGesturesBlocked = true;
		bWasQuestsListShown = false;
		bQuestsListIsBeingShown = true;
		int maxButtonWidth = 0;
		for ( int buttonIndex = 0; buttonIndex < QuestButtons.Length; buttonIndex++ ) {
			UIQuestButton questButton = QuestButtons[buttonIndex];
			QuestTaskData currentQuest = buttonIndex < tempQuestList.size ? tempQuestList[buttonIndex] : null;
			if ( currentQuest != null ) {
				questButton.CurrentQuest = currentQuest;
				int buttonWidth = questButton.BackgroundWidth;
				if ( buttonWidth > maxButtonWidth ) {
					maxButtonWidth = buttonWidth;
				}
			}
			questButton.Visible = currentQuest != null;
		}
		// Buttons are filled only while i < quest count, so the visible buttons form a prefix.
		// That is why this pass can stop at the first hidden button when it widens every visible
		// one to the widest.
		for ( int buttonIndex = 0; buttonIndex < QuestButtons.Length; buttonIndex++ ) {
			UIQuestButton questButton = QuestButtons[buttonIndex];
			if ( !questButton.Visible ) {
				break;
			}
			questButton.BackgroundWidth = maxButtonWidth;
		}
	}
	/// <summary>
	/// Closes the quests list and brings back the special offers group. bWasQuestsListShown records
	/// whether the list was open, for the release check in onActiveTaskPress.
	/// </summary>
	private void hideQuestsList()
	{
		SpecialOffersGroup.CachedGameObject.SetActive( true );
		FPSGestures.AreGesturesBlocked = false;
		bWasQuestsListShown = bQuestsListIsBeingShown;
		bQuestsListIsBeingShown = false;
		if ( hilightedQuestButton != null ) {
			hilightedQuestButton.IsForcedPressedState = false;
			hilightedQuestButton = null;
		}
		for ( int buttonIndex = 0; buttonIndex < QuestButtons.Length; buttonIndex++ ) {
			QuestButtons[buttonIndex].Visible = false;
		}
	}
	/// <summary>
	/// Collects the WEAPON-type inventory items whose ID is not equipped, keeping one per ID: the
	/// one with the highest durability. With durabilities 30 and 80 under the same ID, the 80 copy
	/// is kept. The result is sorted with WeaponItemsComparator because dictionary order is not
	/// defined. Each item is cast to WeaponItem.
	/// </summary>
	private void gatherUnequippedWeapons( ref BetterList<WeaponItem> weaponsList )
	{
		tempWeaponsMap.Clear();
		weaponsList.Clear();
		List<Item> weaponsInSuitcase = player.Inventory.GetItemsByType( Item.Types.WEAPON );
		if ( weaponsInSuitcase != null ) {
			for ( int itemIndex = 0; itemIndex < weaponsInSuitcase.Count; itemIndex++ ) {
				Item weaponItem = weaponsInSuitcase[itemIndex];
				if ( player.InventorySlots.IsItemEquipped( weaponItem.ID ) ) {
					continue;
				}
				WeaponItem currentWeapon = (WeaponItem) weaponItem;
				WeaponItem otherWeapon = null;
				if ( tempWeaponsMap.TryGetValue( weaponItem.ID, out otherWeapon ) ) {
					if ( otherWeapon.Durability < currentWeapon.Durability ) {
						tempWeaponsMap[weaponItem.ID] = currentWeapon;
					}
				} else {
					tempWeaponsMap.Add( weaponItem.ID, currentWeapon );
				}
			}
			foreach ( KeyValuePair<int, WeaponItem> pair in tempWeaponsMap ) {
				weaponsList.Add( pair.Value );
			}
			weaponsList.Sort( WeaponItemsComparator );
		}
	}
	private void updateThrowablesSelectorPhase()
	{
		UIThrowableButton currentThrowableButton = ThrowableButtons[0];
		List<Item> availableThrowablesList = player.Inventory.GetItemsByType( Item.Types.THROWABLE );
		// Phase 1 means there is something to switch to: at least one throwable when none is
		// selected, or at least two inventory throwable items when one is.
		bool bAboveConditionIsTrued = ( currentThrowableButton.CurrentItem == null && availableThrowablesList != null && availableThrowablesList.Count > 0 )
				|| ( currentThrowableButton.CurrentItem != null && availableThrowablesList != null && availableThrowablesList.Count > 1 );
		currentThrowableButton.Phase = bAboveConditionIsTrued ? 1 : 0;
	}
	/// <summary>
	/// Runs the same walk as showWeaponsList but stops at the first entry that would be shown. The
	/// result is phase 0 when such an entry exists and phase 1 when none does, which is the
	/// opposite of the throwable selector's convention.
	/// </summary>
	private void updateWeaponSelectorPhase()
	{
		UIWeaponButton currentWeaponButton = WeaponButtons[0];
		bool bWeaponInUnequippedSlotFound = false;
		int totalSlotsCount = 0;
		int unequippedWeaponsCount = 0;
		bool bAreFishingRodsAllowed = FishingRod.IsFishingAllowed();
		bool bCurrentWeaponButtonIsEmpty = currentWeaponButton.CurrentWeapon == null;
		bool bSkipEmptyWeaponsSlots = true;
		gatherUnequippedWeapons( ref tempWeaponsList );
		for ( int weaponButtonIndex = 1; weaponButtonIndex < WeaponButtons.Length; weaponButtonIndex++ ) {
			if ( totalSlotsCount == player.InventorySlots.GetWeaponIndex() ) {
				totalSlotsCount++;
			}
			WeaponItem weapon = player.InventorySlots.GetWeapon( totalSlotsCount );
			if ( totalSlotsCount >= player.InventorySlots.WeaponsCount ) {
				bSkipEmptyWeaponsSlots = false;
				if ( unequippedWeaponsCount < tempWeaponsList.size ) {
					weapon = tempWeaponsList.buffer[unequippedWeaponsCount];
					unequippedWeaponsCount++;
				}
			}
			if ( globalPlayerData.IsTutorialStoryMode() && weapon != null && weapon.IsPremium && !player.PlayerData.IsInventoryAvailable ) {
				weaponButtonIndex--;
			}
			if ( !bAreFishingRodsAllowed && weapon != null && weapon.WeaponType == WeaponItem.Types.FISHING_ROD ) {
				weapon = null;
			}
			if ( weapon != null || !bCurrentWeaponButtonIsEmpty ) {
				bWeaponInUnequippedSlotFound = true;
				break;
			} else if ( bSkipEmptyWeaponsSlots ) {
				weaponButtonIndex--;
			}
			totalSlotsCount++;
		}
		currentWeaponButton.Phase = bWeaponInUnequippedSlotFound ? 0 : 1;
	}
	private void onHealthIconClick()
	{
		// Uses the best recovery item for the missing amount, for example 30 when HP is 70 of 100.
		// At full health nothing is used.
		float missingHealth = player.PlayerData.MaxHealth - player.PlayerData.HP;
		if ( missingHealth > 0 ) {
			player.UseOptimalItem( Player.OptimalItemTypes.HEALTH_RECOVERY, missingHealth );
		}
	}
	private void onSatiationIconClick()
	{
		// Satiation is measured against a fixed maximum of 100, so a value of 100 or more uses
		// nothing.
		float missingSatiation = 100 - player.PlayerData.Satiation;
		if ( missingSatiation > 0 ) {
			player.UseOptimalItem( Player.OptimalItemTypes.SATIATION_RECOVERY, missingSatiation );
		}
	}
	private void onMoraleIconClick()
	{
		// Morale is also measured against a fixed maximum of 100.
		float missingMorale = 100 - player.PlayerData.Morale;
		if ( missingMorale > 0 ) {
			player.UseOptimalItem( Player.OptimalItemTypes.MORALE_RECOVERY, missingMorale );
		}
	}
	private void onVirusIconClick()
	{
		// Uses a recovery item only while the radiation state is positive, and passes the current
		// radiation level as the amount.
		if ( Debuffs.RadiationDamage.curRadationState > 0 ) {
			player.UseOptimalItem( Player.OptimalItemTypes.VIRUS_RECOVERY, player.PlayerData.RadiationLevel );
		}
	}
	/// <summary>
	/// Groups debuffs by type code: a repeat of a shown type increases that button's count. A new
	/// type takes the first hidden button. When every button is visible, the debuff is queued.
	/// Hidden and unsupported debuffs are ignored.
	/// </summary>
	private void onAppliedPlayerDebuff( Debuffs.BaseDebuff debuff )
	{
		if ( debuff.IsHidden || !UIDebuffButton.IsDebuffSupported( debuff ) ) {
			return;
		}
		UIDebuffButton foundButton = null;
		if ( debuffTypesMap.TryGetValue( debuff.GetTypeCode(), out foundButton ) ) {
			foundButton.Count++;
		} else {
			UIDebuffButton firstFreeDebuffButton = null;
			for ( int buttonIndex = 0; buttonIndex < debuffButtonsList.size; buttonIndex++ ) {
				UIDebuffButton debuffButton = debuffButtonsList.buffer[buttonIndex];
				if ( !debuffButton.Visible ) {
					firstFreeDebuffButton = debuffButton;
					break;
				}
			}
			if ( firstFreeDebuffButton != null ) {
				firstFreeDebuffButton.Debuff = debuff;
				firstFreeDebuffButton.Count = 1;
				firstFreeDebuffButton.Visible = true;
				debuffTypesMap.Add( debuff.GetTypeCode(), firstFreeDebuffButton );
				DebuffsGroup.Reposition( true );
			} else {
				queuedDebuffsList.Add( debuff );
			}
		}
	}
	private void onRemovedPlayerDebuff( Debuffs.BaseDebuff debuff )
	{
		if ( debuff.IsHidden || !UIDebuffButton.IsDebuffSupported( debuff ) ) {
			return;
		}
		int debuffTypeCode = debuff.GetTypeCode();
		// If the type has no button, the debuff can only be in the queue. Its first entry is
		// removed by reference there.
		if ( !removeRegisteredDebuff( debuffTypeCode, true ) ) {
			for ( int itemIndex = 0; itemIndex < queuedDebuffsList.size; itemIndex++ ) {
				if ( queuedDebuffsList[itemIndex] == debuff ) {
					queuedDebuffsList.RemoveAt( itemIndex );
					break;
				}
			}
		}
	}
	/// <summary>
	/// Decrements the type's count and frees the button when it reaches zero, so a count of 2 drops
	/// to 1 and stays visible. It returns false when the type has no button.
	/// </summary>
	private bool removeRegisteredDebuff( int debuffTypeCode, bool bUpdateDebuffsList )
	{
		UIDebuffButton foundButton = null;
		if ( debuffTypesMap.TryGetValue( debuffTypeCode, out foundButton ) ) {
			foundButton.Count--;
			if ( foundButton.Count == 0 ) {
				foundButton.Debuff = null;
				foundButton.Visible = false;
				debuffTypesMap.Remove( debuffTypeCode );
			}
			DebuffsGroup.Reposition( true );
			if ( bUpdateDebuffsList ) {
				// Promotion runs even when the button stayed in use. onAppliedPlayerDebuff then
				// re-queues the head debuff at the end of the queue if no button is free.
				onDebuffControlBecameAvailable();
			}
			return true;
		} else {
			return false;
		}
	}
	/// <summary>
	/// Takes the oldest queued debuff and applies it again through the normal path.
	/// </summary>
	private void onDebuffControlBecameAvailable()
	{
		if ( queuedDebuffsList.size > 0 ) {
			Debuffs.BaseDebuff debuff = queuedDebuffsList[0];
			queuedDebuffsList.RemoveAt(0);
			onAppliedPlayerDebuff( debuff );
		}
	}
	public bool IsPointInJoystickMovementArea( Vector2 pos )
	{
		// The incoming position is converted to UI coordinates before the rectangle test, so
		// callers pass raw screen positions.
		pos = UI.ConvertPositionToUIPosition( pos );
		return UI.IsPointInRect( pos, JoystickMovementArea, Vector2.zero );
	}
	private void OnTimeOfTheDayChanged( TimeOfTheDay timeOfTheDay )
	{
		// Starts the indicator interpolation only if it is not already running. Evening and
		// morning share the transition icon. Any other value leaves the name empty.
		if ( !timeIndicatorInterpolator.IsActive ) {
			timeIndicatorInterpolator.Start();
		}
		string indicatorIconName = string.Empty;
		switch ( timeOfTheDay ) {
			case TimeOfTheDay.Day:
				indicatorIconName = "Clock_day";
				break;
			case TimeOfTheDay.Evening:
				indicatorIconName = "Clock_transition";
				break;
			case TimeOfTheDay.Morning:
				indicatorIconName = "Clock_transition";
				break;
			case TimeOfTheDay.Night:
				indicatorIconName = "Clock_night";
				break;
		}
		UI.LoadDynamicTexture( TimeIndicatorBackground, "/TimeOfDay/" + indicatorIconName );
	}
	/// <summary>
	/// Shows the virus widgets and makes room for them. The width and position changes are
	/// relative, so each call applies them again.
	/// </summary>
	private void onRadiationControllerActivated()
	{
		VirusIcon.Visible = true;
		VirusGradeIcon.Visible = true;
		PlayerVirusLabel.Visible = true;
		CharacteristicsBackground.width -= PrimaryMapCharacteristicsBackgroundWidthDelta;
		Useful.RepositionX( DebuffsGroup.CachedTransform, DebuffsGroup.CachedTransform.localPosition.x - PrimaryMapDebuffsGroupXDelta, true );
	}
	/// <summary>
	/// Resizes the blackout texture to the UI root's active size, recomputes the UI areas, and then
	/// updates box colliders so touch areas match the new layout.
	/// </summary>
	private void onScreenResize()
	{
		BlackoutTexture.width = UIRoot.Root.activeWidth;
		BlackoutTexture.height = UIRoot.Root.activeHeight;
		recalculateUIAreas();
		UI.ForceUpdateBoxColliders( CachedGameObject );
	}
}
