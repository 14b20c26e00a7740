/*
 * Runs the HUD's work for each frame. Many fields hold a future Time.time stamp that other code
 * sets; each is checked here, and once it is due its action runs and the field is reset to 0, so
 * it fires once. Queued data is drained a little at a time, mostly one entry per frame: text
 * messages, popup labels, delayed popups, delayed 3D labels, quest reports and quest messages.
 * After the per-frame update helpers, it rebuilds the special-offer and contract buttons from the
 * player's offers and tasks. A final else-if chain, whose order sets priority, opens at most one
 * of its windows or boxes per frame, and only when nothing else is on screen.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using CommonNetwork;

public partial class HUD : CachedMonoBehaviour, ISupportGamePad
{

	/// <summary>
	/// Timer fields are not all tested the same way: some fire when != 0 and others when &gt; 0, so
	/// a timer must be set to a positive time to work under both tests, and 0 means "not
	/// scheduled".
	/// </summary>
	void Update()
	{
		// The looping craft sound starts on the first frame in which CraftController exists.
		// bFirstUpdate is cleared only inside this branch, so it keeps checking on later frames
		// until then. It is cleared even when no clip is returned, so no retry follows.
		if ( bFirstUpdate && CraftController.Instance != null )
		{
			AudioClip craftClip = FPSPlayer.Instance.GetRandomCraftSound();
			if ( craftClip != null )
			{
				SpecialSoundsSource.loop = true;
				SpecialSoundsSource.clip = craftClip;
				SpecialSoundsSource.Play();
			}
			bFirstUpdate = false;
		}

		// Hiding a timed message also schedules the next queued message one second later. For
		// example, a message hidden at t=10.0 lets the next one appear at t>=11.0, leaving a
		// visible gap between messages.
		if ( messageHideTime > 0.0f && Time.time >= messageHideTime )
		{
			MessageLabel.Visible = false;
			messageHideTime      = 0.0f;
			messageShowTime      = Time.time + 1.0f;
		}

		// Only the head of the queue is shown, and only after the label is hidden and the gap has
		// passed. messageShowTime is then zeroed, so in this method the next entry waits until the
		// hide step above sets it again.
		if ( messagesList.size > 0 && MessageLabel.Visible == false && messageShowTime > 0.0f && Time.time >= messageShowTime )
		{
			processMessage( messagesList.buffer[0] );
			messagesList.RemoveAt( 0 );
			messageShowTime = 0.0f;
		}

		if ( infoMessageClosureTime != 0.0f && Time.time >= infoMessageClosureTime )
		{
			infoMessageClosureTime = 0.0f;
			HideInfoMessage();
		}

		// While the fire button is cooling down, the overlay fill is the remaining time over the
		// full cooldown, and it shrinks linearly. For example, with a 4 s cooldown ending at t=12,
		// the fill is 0.5 at t=10. At the end time the button is re-enabled and the timer cleared.
		if ( fireButtonCooldownEndTime > 0.0f )
		{
			if ( Time.time >= fireButtonCooldownEndTime )
			{
				FireButton.IsDisabled           = false;
				fireButtonCooldownEndTime = 0.0f;
			}
			else
			{
				UISprite sprite = FireButton.GetSprite( (int)FiringButton.Layer.COOLDOWN );
				sprite.fillAmount = ( fireButtonCooldownEndTime - Time.time ) / fireButtonCooldownTime;
			}
		}

		// All three parts of the save indicator are hidden together. The spinning texture's
		// Visible flag also controls the rotation step further down.
		if ( saveIndicatorVanishingTime != 0.0f && Time.time >= saveIndicatorVanishingTime )
		{
			SaveIndicatorLabel.Visible        = false;
			SaveIndicatorTexture.Visible      = false;
			SaveIndicatorOverlayTexture.Visible = false;
			saveIndicatorVanishingTime = 0.0f;
		}

		// The crosshair's new phase is applied only after a delay, when crosshairChangeTime is
		// reached.
		if ( crosshairChangeTime > 0.0f && Time.time >= crosshairChangeTime )
		{
			Crosshair.Phase        = (int)crosshairType;
			crosshairChangeTime = 0.0f;
		}
		// The crosshair and both auto-attack indicators are lerped with the same x and y, so they
		// stay stacked. For example, start (0,0), target (100,50) and factor 0.25 give (25,12.5).
		if ( crosshairPositionInterpolator.IsActive )
		{
			float factor       = crosshairPositionInterpolator.GetValue();
			float x            = initialCrosshairPosition.x + ( targetCrosshairPosition.x - initialCrosshairPosition.x ) * factor;
			float y            = initialCrosshairPosition.y + ( targetCrosshairPosition.y - initialCrosshairPosition.y ) * factor;
			UI.RepositionXY( Crosshair,                x, y, true );
			UI.RepositionXY( AutoAttackIndicator,      x, y, true );
			UI.RepositionXY( AutoAttackBlockedIndicator, x, y, true );
		}

		// A scheduled death waits until no message label is showing, then applies 1e9 damage with
		// no source and clears the timer so it is dealt once.
		if ( !MessageLabel.Visible && playerDeathTime > 0.0f && Time.time >= playerDeathTime )
		{
			FPSPlayer.Instance.ApplyDamage( null, 1.0e+9f, Debuffs.DamageType.NOTYPE, DeathReason.UNKNOWN, false, CharacterDamage.DamageDirection.UNKNOWN_SIDE, false, Color.red );
			playerDeathTime = 0.0f;
		}

		bool bHandled = false;

		// The throwable button needs four things: not observer mode, throwing unlocked in tutorial
		// story mode, no active fatigue controller, and an item in the button. An empty button is
		// hidden even when the other conditions allow it.
		ThrowableButtons[0].Visible = !FPSPlayer.IsObserverMode
		                              && ( !globalPlayerData.IsTutorialStoryMode() || player.PlayerData.IsWeaponThrowingAvailable )
		                              && FatigueController.Instance == null;
		if ( ThrowableButtons[0].Visible && ThrowableButtons[0].CurrentItem == null )
		{
			ThrowableButtons[0].Visible = false;
		}

		updateBrokenArmorIndicators();

		// Dialog audio is stopped as soon as no info box remains on screen.
		if ( DialogsSource.isPlaying && UIInfoBox.Instance == null )
		{
			DialogsSource.Stop();
		}

		// In observer mode the label counts down to ObserverModeEndTime, formatted by
		// DayController.RSecondsToString.
		ObserverLabel.Visible = FPSPlayer.IsObserverMode;
		if ( FPSPlayer.IsObserverMode )
		{
			float seconds = player.PlayerData.ObserverModeEndTime - Time.time;
			ObserverLabel.text = DayController.RSecondsToString( seconds );
		}

		updateAnomalyOutburst();

		outburstRefreshTime = Time.time + 0.1f;

		// Before an outburst starts, the warning splits the time left into in-game days, hours and
		// minutes using the day length. For example, with a DayLength of 1200 and 1950 s left, the
		// value is 1.625 days: 1 day, then 0.625*24 = 15 hours, then 0 minutes. {m} is therefore
		// blanked, giving " 1 <Days> 15 <Hours>".
		if ( !OutburstController.isInstantiated() || !OutburstController.S.IsStarted || OutburstController.S.IsInOutburst )
		{
			AnomalyOutburstWarningLabel.Visible = false;
			AnomalyOutburstWarningIcon.Visible  = false;
		}
		else
		{
			string text    = locale.Get( "UI/HUD/TimeTillAnomalyOutburst_Short" );
			float  seconds = OutburstController.S.SecondsTillOutburst / DayController.S.DayLength;
			int    days    = Mathf.FloorToInt( seconds );
			text = text.Replace( "{d}", ( days <= 0 ) ? string.Empty : " " + days + " " + locale.Get( "UI/HUD/Days" ) );
			seconds = ( seconds - days ) * 24;
			int hours = Mathf.FloorToInt( seconds );
			// The hours part is dropped only when it is zero and less than a day remains, so "1
			// day 0 hours" still shows its hours.
			text = text.Replace( "{h}", ( hours <= 0 && days < 1 ) ? string.Empty : " " + hours + " " + locale.Get( "UI/HUD/Hours" ) );
			seconds = ( seconds - hours ) * 60;
			int minutes = Mathf.FloorToInt( seconds );
			text = text.Replace( "{m}", ( minutes <= 0 ) ? string.Empty : " " + minutes + " " + locale.Get( "UI/HUD/Minutes" ) );
			AnomalyOutburstWarningLabel.text    = text;
			AnomalyOutburstWarningLabel.Visible = true;
			AnomalyOutburstWarningIcon.Visible  = true;
		}
		
		if ( !bHandled )
		{
			// During an outburst, the seconds left are turned into in-game minutes as
			// seconds*24*60/DayLength. With a DayLength of 1200, 50 s become 60 minutes. The label
			// hides once the value is negative, but its text is still rewritten.
			if ( !OutburstController.isInstantiated() || !OutburstController.S.IsStarted || !OutburstController.S.IsInOutburst )
			{
				OutburstCountdownLabel.Visible = false;
			}
			else
			{
				OutburstCountdownLabel.Visible = OutburstController.S.OutburstSecondsLeft >= 0.0f;
				float seconds = OutburstController.S.OutburstSecondsLeft * 24.0f * 60.0f / DayController.S.DayLength;
				OutburstCountdownLabel.text    = locale.Get( "UI/HUD/TimeTillAnomalyOutburstEnd" ) + " " + Mathf.FloorToInt( seconds ) + " " + locale.Get( "UI/HUD/Minutes" );
			}
		}

		if ( plasmaAmountLabelVanishingTime > 0.0f && Time.time >= plasmaAmountLabelVanishingTime )
		{
			PlasmaAmountLabel.Visible = false;
			plasmaAmountLabelVanishingTime = 0.0f;
		}

		// These one-shot timers are handled independently. The weapons list is hidden before it is
		// shown, so if both timers fall due in the same frame, the list ends up shown.
		if ( taskDetailsClosureTime != 0.0f && Time.time >= taskDetailsClosureTime )
		{
			ActiveTaskCheckButton.IsChecked = false;
			taskDetailsClosureTime   = 0.0f;
		}

		if ( throwablesListShowTime != 0.0f && Time.time >= throwablesListShowTime )
		{
			showThrowablesList();
			throwablesListShowTime = 0.0f;
		}

		if ( weaponsListHideTime != 0.0f && Time.time >= weaponsListHideTime )
		{
			hideWeaponsList();
			weaponsListHideTime = 0.0f;
		}

		if ( weaponsListShowTime != 0.0f && Time.time >= weaponsListShowTime )
		{
			showWeaponsList();
			weaponsListShowTime = 0.0f;
		}

		if ( questsListShowTime != 0.0f && Time.time >= questsListShowTime )
		{
			showQuestsList();
			questsListShowTime = 0.0f;
		}

		// The throwable button becomes clickable again when the throw cooldown ends.
		if ( nextThrowTime != 0.0f && Time.time >= nextThrowTime )
		{
			ThrowableButtons[0].IsClickable = true;
			nextThrowTime         = 0.0f;
		}

		// The delayed throw uses whatever item is in the button when the timer fires, then kicks
		// the first weapon in weaponOrder. With no item, only the timer is cleared.
		if ( throwingTime != 0.0f && Time.time >= throwingTime )
		{
			Item currentThrowable = ThrowableButtons[0].CurrentItem;
			if ( currentThrowable != null )
			{
				player.UseItem( currentThrowable );
				PlayerWeapons comp = FPSPlayer.Instance.weaponObj.GetComponent<PlayerWeapons>();
				comp.weaponOrder[0].WeaponKick();
			}
			throwingTime = 0.0f;
		}

		SpecialStoreButton.Visible = globalPlayerData.CurrentGameMode != GameModes.TRIAL &&
		                              ( !globalPlayerData.IsStoryMode() || player.PlayerData.IsTutorialOver ||
		                                player.PlayerData.IsQuestTaskCompleted( settings.StoryModeQuestRequiredToUnlockIAP ) );

		// The broken state of the selected weapon is copied to its button and to the fire button.
		// When no weapon is selected, both keep their previous state.
		UIWeaponButton weaponButton = WeaponButtons[0];
		if ( weaponButton.CurrentWeapon != null )
		{
			weaponButton.IsBroken = weaponButton.CurrentWeapon.IsBroken;
			FireButton.IsBroken   = weaponButton.IsBroken;
		}

		// Popups and delayed popups wait until the player is initialized.
		// bRecalculatePopupMessagesTimings is cleared only inside this block, so a pending
		// recalculation survives until then.
		if ( FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized )
		{
			if ( bRecalculatePopupMessagesTimings )
			{
				// Every live popup restarts its animation from now. The modified element is
				// written back into the buffer so that the new ActivationTime is stored even when
				// the local is a copy.
				for ( int i = 0; i < popupMessagesList.size; ++i )
				{
					PopupMessageData popupMessage = popupMessagesList.buffer[i];
					popupMessage.factorInterpolator.Start();
					popupMessage.ActivationTime = Time.time;
					popupMessagesList.buffer[i] = popupMessage;
				}
				lastPopupMessageTime = Time.time;
			}

			// The loop runs backwards because RemoveAt(i) shifts the later elements, and going
			// from the end keeps the indices still to be visited valid.
			for ( int i = popupMessagesList.size - 1; i >= 0; --i )
			{
				PopupMessageData popupMessage = popupMessagesList.buffer[i];
				Vector2   currentPosition = popupMessage.PopupLabel.CachedTransform.localPosition;
				float     factor          = popupMessage.factorInterpolator.GetValue();

				// Each type lerps from defaultPopupLabelPos toward its target: position = default
				// + (target - default) * factor. TO_TOP, TO_INVENTORY and LEARNED_RECIPE move only
				// y, toward 416. For example, with a default y of 0 and a factor of 0.5, y is 208.
				// Types not listed keep the label's current position.
				switch ( popupMessage.AnimationType )
				{
				case PopupMessageAnimationTypes.FROM_CENTER_TO_CHARACTERISTICS:
					currentPosition.x = defaultPopupLabelPos.x + ( CharacteristicsTarget.localPosition.x - defaultPopupLabelPos.x ) * factor;
					currentPosition.y = defaultPopupLabelPos.y + ( CharacteristicsTarget.localPosition.y - defaultPopupLabelPos.y ) * factor;
					break;

				case PopupMessageAnimationTypes.FROM_CENTER_TO_MENU:
					currentPosition.x = defaultPopupLabelPos.x + ( MenuTarget.localPosition.x - defaultPopupLabelPos.x ) * factor;
					currentPosition.y = defaultPopupLabelPos.y + ( MenuTarget.localPosition.y - defaultPopupLabelPos.y ) * factor;
					break;

				case PopupMessageAnimationTypes.FROM_CENTER_TO_PLACEHOLDER_MENU:
					currentPosition.x = defaultPopupLabelPos.x + ( ConstructionMenuTarget.localPosition.x - defaultPopupLabelPos.x ) * factor;
					currentPosition.y = defaultPopupLabelPos.y + ( ConstructionMenuTarget.localPosition.y - defaultPopupLabelPos.y ) * factor;
					break;

				case PopupMessageAnimationTypes.FROM_CENTER_TO_TOP:
				case PopupMessageAnimationTypes.FROM_CENTER_TO_INVENTORY:
				case PopupMessageAnimationTypes.LEARNED_RECIPE:
					currentPosition.y = defaultPopupLabelPos.y + ( 416.0f - defaultPopupLabelPos.y ) * factor;
					break;

				case PopupMessageAnimationTypes.FROM_CENTER_TO_WEAPON_SELECTOR:
					currentPosition.x = defaultPopupLabelPos.x + ( WeaponSelectorTarget.localPosition.x - defaultPopupLabelPos.x ) * factor;
					currentPosition.y = defaultPopupLabelPos.y + ( WeaponSelectorTarget.localPosition.y - defaultPopupLabelPos.y ) * factor;
					break;
				}

				// When a popup's animation ends, it may pulse the inventory button or highlight
				// the recipes button. Its label and icons are then hidden and returned to
				// cachedPopupLabelsList for reuse. A finished label is not repositioned in its
				// last frame.
				if ( !popupMessage.factorInterpolator.IsActive )
				{
					if ( popupMessage.AnimationType == PopupMessageAnimationTypes.FROM_CENTER_TO_INVENTORY && InventoryButton.Visible && !inventoryButtonInterpolator.IsActive )
					{
						inventoryButtonInterpolator.Start();
					}
					else if ( popupMessage.AnimationType == PopupMessageAnimationTypes.LEARNED_RECIPE )
					{
						if ( UIHilight.Instance == null )
						{
							UIHilight.AddToScene( QuestTaskDescriptor.UIHilightedElementTypes.HUD_RECIPES_BUTTON, QuestTaskDescriptor.UIHilightTypes.BOTTOM );
						}
						if ( !recipesButtonInterpolator.IsActive )
						{
							recipesButtonInterpolator.Start();
						}
					}

					popupMessage.PopupLabel.Visible                 = false;
					popupMessage.PopupLabel.BackgroundIcon.Visible = false;
					popupMessage.PopupLabel.OverlayIcon.Visible    = false;
					cachedPopupLabelsList.Add( popupMessage.PopupLabel );

					popupMessagesList.RemoveAt( i );
				}
				else
				{
					Useful.RepositionXY( popupMessage.PopupLabel.CachedTransform, currentPosition.x, currentPosition.y, true );
				}
			}

			// The delayed popups are copied and the list is cleared before they are re-issued, so
			// the loop walks only the old entries. Anything the calls add to delayedPopupMessages
			// is left for later frames.
			if ( bRecalculatePopupMessagesTimings )
			{
				List<DelayedPopupMessageData> tmp = new List<DelayedPopupMessageData>();
				for ( int i = 0; i < delayedPopupMessages.size; ++i )
				{
					tmp.Add( delayedPopupMessages[i] );
				}
				delayedPopupMessages.Clear();

				for ( int i = 0; i < tmp.Count; ++i )
				{
					DelayedPopupMessageData data = tmp[i];
					ShowPopupMessage( data.animationType,
					                  data.message,
					                  data.TTL,
					                  data.color,
					                  data.iconFolder,
					                  data.iconName,
					                  data.backgroundSpriteName,
					                  data.overlaySpriteName,
					                  data.AlignType, true );
				}
			}
			else
			{
				// A delayed popup that is due is shown only if it became due no more than 5 s ago.
				// For example, with activationTime 10 and now 16, the age is 6 s and the entry is
				// dropped unseen. In both cases a due entry is removed.
				for ( int i = delayedPopupMessages.size - 1; i >= 0; --i )
				{
					DelayedPopupMessageData error = delayedPopupMessages.buffer[i];
					if ( Time.time >= error.activationTime )
					{
						float timeSinceActivationTime = Time.time - error.activationTime;
						if ( timeSinceActivationTime <= 5.0f )
						{
							ShowPopupMessage( error.animationType,
							                  error.message,
							                  error.TTL,
							                  error.color,
							                  error.iconFolder,
							                  error.iconName,
							                  error.backgroundSpriteName,
							                  error.overlaySpriteName,
							                  error.AlignType );
						}

						delayedPopupMessages.RemoveAt( i );
					}
				}
			}

			bRecalculatePopupMessagesTimings = false;
		}

		// Delayed 3D labels are shown with a zero delay once due, and removed from the back so the
		// indices stay valid.
		updateVanishingCraftShortcuts( null );
		for ( int i = delayed3DLabelsList.size - 1; i >= 0; --i )
		{
			Delayed3DLabel newLabel = delayed3DLabelsList.buffer[i];
			if ( Time.time >= newLabel.activationTime )
			{
				Show3DLabel( newLabel.hostPosition, newLabel.hostHeight, newLabel.bInvert, newLabel.text, newLabel.color, 0.0f, newLabel.bTopMost );
				delayed3DLabelsList.RemoveAt( i );
			}
		}

		// For LEARN_RECIPE tasks the progress widgets are shown or hidden here before the update.
		// For HOLD_OUT tasks, progress is refreshed only while the label is already visible.
		if ( activeTask != null )
		{
			if ( activeTask.Type == TaskTypes.LEARN_RECIPE )
			{
				bool bAllowTaskProgressVisibilityOnHud = activeTask != null && activeTask.IsProgressRequired();
				ActiveTaskProgressBackground.Visible  = bAllowTaskProgressVisibilityOnHud && !ActiveTaskCompletionIcon.Visible;
				ActiveTaskProgressLabel.Visible       = bAllowTaskProgressVisibilityOnHud;
				updateTaskProgress();
			}
			else if ( ActiveTaskProgressLabel.Visible && activeTask.Type == TaskTypes.HOLD_OUT )
			{
				updateTaskProgress();
			}
		}

		// The save indicator spins at 100 degrees per unscaled second, clockwise in Z. Because it
		// uses Time.unscaledDeltaTime, it keeps turning while timeScale is 0.
		if ( SaveIndicatorTexture.Visible )
		{
			saveIndicatorDegrees -= Time.unscaledDeltaTime * 100.0f;
			Useful.SetRotationZ( SaveIndicatorTexture.cachedTransform, saveIndicatorDegrees );
		}

		updateHUDAnimations();

		FPSPlayer fpsPlayer       = FPSPlayer.Instance;
		bool      mayRunning      = fpsPlayer.FPSWalkerComponent.EnableSpeedUp;
		// The pause label text follows a fixed priority. timeScale 0 comes first, showing sleep
		// when a fatigue controller exists and pause otherwise. Then come stamina recovery and
		// overweight-while-running. The last case is reached only through observer mode and shows
		// the resurrection text.
		bool      bControlsBlocked = Time.timeScale == 0.0f
		                            || FPSPlayer.IsObserverMode
		                            || FPSGestures.IsStaminaRecoveryMode
		                            || ( mayRunning && bOverweight );
		if ( bControlsBlocked )
		{
			string locKey = string.Empty;
			if ( Time.timeScale == 0.0f )
			{
				locKey = ( FatigueController.Instance != null ) ? "UI/Global/Sleep" : "UI/Global/Pause";
			}
			else if ( FPSGestures.IsStaminaRecoveryMode )
			{
				locKey = "UI/Tired";
			}
			else if ( mayRunning && bOverweight )
			{
				locKey = "UI/Overweight";
			}
			else
			{
				locKey = "UI/Resurrection";
			}
			PauseLabel.text = locale.Get( locKey );
		}
		PauseLabel.Visible = bControlsBlocked;

		// Durability is shown on a 0..1 scale, and the bar turns to its EMPTY phase when the
		// weapon is broken.
		SelectedWeaponDurabilityProgressBar.Visible = WeaponButtons[0].Visible && WeaponButtons[0].CurrentWeapon != null;
		if ( SelectedWeaponDurabilityProgressBar.Visible )
		{
			SelectedWeaponDurabilityProgressBar.SetProgress( WeaponButtons[0].CurrentWeapon.Durability, 0.0f, 1.0f, false );
			SelectedWeaponDurabilityProgressBar.Bar.Phase = WeaponButtons[0].CurrentWeapon.IsBroken ? (int)DynamicProgressBar.Phases.EMPTY : (int)DynamicProgressBar.Phases.NORMAL;
		}

		updateActiveTask();
		updateActivityTracker();
		updateArrowIndicators();
		updateAnomalyIndicators();
		updateBeltCooldowns();
		updateClickerNotifications();
		updateCrosshair();
		updateDamageMarks();
		updateFlashback();
		updateRadar();
		updateRadiationShelterNotifications();
		updateConstructionIndicators();
		updateFishingMiniGame();
		updateMobIndicators();
		updateStatus();
		updateTargets();
		updatePickupButton();
		checkRecipes();
		determineNearbyConstruction();
		updateNightMessage();
		updateTreasureDetector();

		// These conditions gate every report below: no animating window, no QTE, craft, placement
		// or in-game menu, no save-problem report, and a live, initialized player.
		bool bCanShowReports = !UIWindowsManager.IsAnimating
		                       && QTEController.Instance == null
		                       && CraftController.Instance == null
		                       && !FPSPlayer.IsHorrificDeath
		                       && PlaceholderPlacementController.Instance == null
		                       && IngameMenuController.Instance == null
		                       && !FPSPlayer.ReportCorruptedGlobalSave
		                       && !FPSPlayer.ReportCorruptedSave
		                       && !FPSPlayer.ReportSaveVersionsMismatch
		                       && fpsPlayer != null
		                       && fpsPlayer.IsInitialized
		                       && !fpsPlayer.IsDead
		                       && !fpsPlayer.IsDying;

		bool bReportsProcessed = false;
		if ( !GameLauncher.IsAdvertisementBeingShown && bCanShowReports )
		{
			// Mystery box reports take priority. One report is opened per frame, and only when no
			// window is open or the shop window is on top.
			if ( mysteryBoxReportsList.size > 0 )
			{
				if ( ( UIWindowsManager.TopWindow == null && UIWindowsManager.IsStackEmpty )
				     || ( ShopWindow.Instance != null && UIWindowsManager.TopWindow == ShopWindow.Instance ) )
				{
					MysteryBoxReportData data = mysteryBoxReportsList[0];
					mysteryBoxReportsList.RemoveAt( 0 );

					MagicBoxReportWindow.CurrentItem   = shopManager.GetAnyShopItem( data.MysteryBoxID );
					MagicBoxReportWindow.GivenItemsMap = data.GivenItemsMap;
					UIWindowsManager.OpenWindow<MagicBoxReportWindow>( UIWindow.AnimationTypes.FADE_AND_SCALE );

					bReportsProcessed = true;
				}
			}
			// Completion reports are handled before delivery-start reports, and one entry is
			// considered per frame. An entry is removed only once it is processed, so a deferred
			// head entry is retried on the next frame.
			if ( !bReportsProcessed && ( completedQuestTasksWhichNeedReporting.size > 0 || questTasksWhichNeedDeliveryStartReporting.size > 0 ) )
			{
				if ( bCanShowReports && UIWindowsManager.TopWindow == null && UIWindowsManager.IsStackEmpty
				     && FatigueController.Instance == null
				     && !FPSPlayer.ReportSuccessfulIAPTransactionsRecovery
				     && !FPSPlayer.ReportFailedIAPTransactionsRecovery )
				{

					bool bIsCompletionReport    = completedQuestTasksWhichNeedReporting.size > 0;
					QuestTaskData    questTask  = bIsCompletionReport ? completedQuestTasksWhichNeedReporting[0] :  questTasksWhichNeedDeliveryStartReporting[0];
					QuestTaskDescriptor questDescriptor = QuestTasksSettings.S.GetQuestDescriptor( questTask.ID );
					bool                bAllowProcessing = true;
					// A completion that is still waiting for its sound is deferred. The wait uses
					// realtimeSinceStartup, so it runs through pauses.
					if ( bIsCompletionReport && questTask != null && questTask.DeactivationTime > 0.0f && Time.realtimeSinceStartup < questTask.DeactivationTime )
					{
						bAllowProcessing = false;
					}

					// On the first attempt (DeactivationTime 0), the completion sound plays and
					// processing is deferred for the clip's length. For example, a 2.5 s clip
					// started at realtime 100 lets the report show on the first frame after 102.5.
					// If the clip fails to load, the error is logged and processing goes on in the
					// same frame.
					if ( bIsCompletionReport && questDescriptor != null && questDescriptor.CompletionSoundPath.Length > 0 && questTask.DeactivationTime == 0.0f )
					{
						AudioClip clip = Resources.Load<AudioClip>( questDescriptor.CompletionSoundPath );
						if ( clip != null )
						{
							NGUITools.PlaySound( clip );
							questTask.DeactivationTime = Time.realtimeSinceStartup + clip.length;
							bAllowProcessing           = false;
						}
						else
						{
							Debug.LogError( "Failed to load audio clip " + questDescriptor.CompletionSoundPath + "!" );
						}
					}

					// Generated quests skip the info box and take the contract-window branch
					// further down.
					if ( bAllowProcessing && bIsCompletionReport && questTask != null && questTask.IsGeneratedQuest )
					{
						bAllowProcessing = false;
					}

					if ( bAllowProcessing )
					{
						// The report text is chosen by the kind of report. An empty text still
						// completes a completion report through the completion window, but a
						// delivery-start report with empty text is only removed.
						string reportMessage =  bIsCompletionReport ? UI.GetQuestCompletionMessage( questTask.ID, "" ) : UI.GetQuestDeliveryMessage( questTask.ID, "" );
						if ( reportMessage.Length > 0 )
						{
							if ( bIsCompletionReport )
							{
								// For a completion, log entries are added in this order:
								// description, delivery message (when one exists), then
								// conclusion.
								player.PlayerData.RegisterLogEntry( Helper.MessageTypes.QUEST, LogEntry.EntryTypes.QUEST_TASK_DESCRIPTION, questTask.ID );
								string deliveryMessage = UI.GetQuestDeliveryMessage( questTask.ID, "" );
								if ( deliveryMessage.Length > 0 )
								{
									player.PlayerData.RegisterLogEntry( Helper.MessageTypes.QUEST, LogEntry.EntryTypes.QUEST_TASK_DELIVERY_MESSAGE, questTask.ID );
								}
								player.PlayerData.RegisterLogEntry( Helper.MessageTypes.QUEST, LogEntry.EntryTypes.QUEST_TASK_CONCLUSION, questTask.ID );
							}
							UIInfoBoxSettings infoBoxSettings = new UIInfoBoxSettings();

							string titleMessage = string.Empty;
							if ( questTask.Title.Length > 0 )
							{
								titleMessage = string.Format( locale.Get( bIsCompletionReport ? "UI/CompletedQuestMessageTitle" : "UI/QuestDeliveryMessageTitle" ), questTask.Title );
								if ( titleMessage.Length > 0 )
								{
									titleMessage += "\n\n";
								}
							}

							infoBoxSettings.MessageType     = Helper.MessageTypes.QUEST;
							infoBoxSettings.BackgroundType  = bIsCompletionReport ? UIInfoBox.BackgroundTypes.QUEST_COMPLETION : UIInfoBox.BackgroundTypes.DEFAULT;
							// A non-empty title is followed by a blank line. Literal "\n"
							// sequences in the localized report become real newlines.
							infoBoxSettings.Message         = titleMessage + reportMessage.Replace( "\\n", "\n" );
							infoBoxSettings.ButtonText      = locale.Get( "UI/Global/Ok" );
							if ( questDescriptor != null && questDescriptor.MessageIconPath.Length > 0 )
							{
								infoBoxSettings.CustomIconPostfix = "/" + questDescriptor.MessageIconPath;
							}
							if ( bIsCompletionReport )
							{
								// For completions, pressing OK opens the quest completion window,
								// and quest dialogs are embedded into the same box before it is
								// shown.
								infoBoxSettings.OnButtonClick = () => showQuestTaskCompletionWindow( questTask );
								embedQuestDialogs( infoBoxSettings, questDescriptor, questTask, false );
							}
							UIInfoBox.Show( infoBoxSettings );
						}
						else if ( bIsCompletionReport )
						{
							player.PlayerData.RegisterLogEntry( Helper.MessageTypes.QUEST, LogEntry.EntryTypes.QUEST_TASK_DESCRIPTION, questTask.ID );
							string deliveryMessage = UI.GetQuestDeliveryMessage( questTask.ID, "" );
							if ( deliveryMessage.Length > 0 )
							{
								player.PlayerData.RegisterLogEntry( Helper.MessageTypes.QUEST, LogEntry.EntryTypes.QUEST_TASK_DELIVERY_MESSAGE, questTask.ID );
							}
							showQuestTaskCompletionWindow( questTask );
						}

						if ( bIsCompletionReport )
						{
							completedQuestTasksWhichNeedReporting.RemoveAt( 0 );
						}
						else
						{
							questTasksWhichNeedDeliveryStartReporting.RemoveAt( 0 );
						}
					}
					else if (questTask.IsGeneratedQuest)
					{
						completedQuestTasksWhichNeedReporting.RemoveAt(0);
						OnPlayerAbandonedSecondaryQuestTask(questTask);
						ContractWindow.Contract = questTask;
						ContractWindow.Mode = ContractWindow.Modes.COMPLETION;
						UIWindowsManager.OpenWindow<ContractWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
					}
					// bReportsProcessed is set even when the entry was deferred, so the fatigue
					// check below waits while any quest report is pending.
					bReportsProcessed = true;
				}
			}

			// When energy reaches zero and nothing else is on screen, the first sleeping bag with
			// Amount > 0 is used automatically. Without one, fatigue is activated directly.
			if ( !bReportsProcessed && dayController.GetEnergyFactor() == 0.0f && bCanShowReports && UIWindowsManager.TopWindow == null && UIWindowsManager.IsStackEmpty
			     && FatigueController.Instance == null && !bBlockFatigue
				 && !FPSPlayer.ReportSuccessfulIAPTransactionsRecovery
				 && !FPSPlayer.ReportFailedIAPTransactionsRecovery )
			{
				List <Item> sleepingBagsList = player.Inventory.GetItemsByType( Item.Types.SLEEPING_BAG );
				SleepingBagItem sleepingBag = null;
				if ( sleepingBagsList != null )
				{
					for ( int i = 0; i < sleepingBagsList.Count; ++i )
					{
						SleepingBagItem candidate = sleepingBagsList[i] as SleepingBagItem;
						if ( candidate.Amount > 0 )
						{
							sleepingBag = candidate;
							break;
						}
					}
				}

				if ( sleepingBag != null )
				{
					// The slot is read before use because the bag's slot can change. bBlockFatigue
					// stays set until the UseItem callback runs, which stops a second bag from
					// being used on later frames while this one is pending.
					int inventorySlotID = sleepingBag.SlotID;
					bBlockFatigue = true;
					player.UseItem( sleepingBag, (bool bUsed) => { 
						bBlockFatigue = false; 
						if ( !bUsed )
						{
							PlayerFatigue.Activate( player );
						}
						else
						{
							// If the used bag stack ran out in an equipped slot (slot ID > 0),
							// another stack with the same ID is equipped into that slot. If the
							// bag was not used, fatigue is activated instead.
							if ( sleepingBag.Amount == 0 && inventorySlotID > 0 )
							{
								sleepingBagsList = player.Inventory.GetItemsByID( sleepingBag.ID );
								if ( sleepingBagsList != null && sleepingBagsList.Count > 0 )
								{
									player.AutoEquipItem( sleepingBagsList[0], inventorySlotID );
								}
							}
						}
					}, 1, true );
				}
				else
				{
					PlayerFatigue.Activate( player );
				}
			}
		}

		// Optional quests queued for completion are all completed in this frame, and the queue is
		// then cleared.
		for ( int i = 0; i < optionalQuestsWhichNeedCompletion.size; ++i )
		{
			player.tasksManager.CompleteQuestTask( optionalQuestsWhichNeedCompletion.buffer[i] );
		}
		optionalQuestsWhichNeedCompletion.Clear();

		// Quest descriptions and quest messages are shown one per frame. Each is removed only when
		// its show call returns true, otherwise it is retried on the next frame.
		if ( nonShownQuestTasksList.size > 0 && showQuestTaskDescription( nonShownQuestTasksList[0] ) )
		{
			nonShownQuestTasksList[0].ShowUnlockedRecipes = false;
			nonShownQuestTasksList.RemoveAt( 0 );
		}

		if ( questMessagesList.size > 0 )
		{
			QuestMessageData data = questMessagesList.buffer[0];
			if ( showQuestMessage( data.Message, data.bUseInfoBox, false ) )
			{
				questMessagesList.RemoveAt( 0 );
			}
		}

		// The badge shows how many info messages are waiting behind the current one, and it is
		// hidden at zero.
		if ( InfoMessageLabel.Visible )
		{
			int queuedInfoMessagesCount    = getQueuedInfoMessagesCount();
			InfoMessageQueueLabel.Visible           = ( queuedInfoMessagesCount > 0 );
			InfoMessageQueueLabelBackground.Visible = ( queuedInfoMessagesCount > 0 );
			InfoMessageQueueLabel.text        = queuedInfoMessagesCount.ToString();
		}
		// Offers and contracts need a server connection, a server time that has been synced, no
		// observer or trial mode, and, in story mode, the tutorial over or the unlocking quest
		// done.
		bool bCanShowSpecialOffers = !FPSPlayer.IsObserverMode && globalPlayerData.CurrentGameMode != GameModes.TRIAL && bConnectedToServer && Useful.WasServerTimeEverSyncked()
		                          && ( !globalPlayerData.IsStoryMode() || player.PlayerData.IsTutorialOver ||
		                               player.PlayerData.IsQuestTaskCompleted( settings.StoryModeQuestRequiredToUnlockIAP ) );
		SpecialOfferData offerToReport = null;
		QuestTaskData    contractToReport = null;

		int activeIAPOffersCount = 0;
		int activeContractsCount     = 0;
		if ( bCanShowSpecialOffers )
		{
			player.PlayerOffers.Tick();
			// Offers that were already reported fill the offer buttons in order. The first offer
			// not yet reported is kept as offerToReport and opened as a window further down. An
			// IAP offer whose container lookup gives null is skipped.
			foreach ( var activeOffer in player.PlayerOffers.GetActiveOffers() )
			{
				bool bIsAd = activeOffer.Key.AdOfferData != null;
				IAPContainer iapContainer = bIsAd  ? null : iapData[ activeOffer.Key.IAPContainerID ];
				if ( bIsAd || iapContainer != null )
				{
					if ( player.PlayerData.WasSpecialOfferReported( activeOffer.Key.ID ) )
					{
						UICustomButton specialOfferButton = specialOfferButtons[ activeIAPOffersCount ];
						specialOfferButton.SetSpritesForLayer( 1, "dummy", null, null, null, null );
						specialOfferButton.DynamicIconSubFolder = bIsAd ? "GameAdOffers" : "Items";
						specialOfferButton.DynamicIcon          = bIsAd ? SpecialOffersIdentifiers.S.GetValue( activeOffer.Key.ID ) + "_SmallIcon" : iapContainer.IconName;
						specialOfferButton.Text                 = player.PlayerOffers.GetOfferTTL( activeOffer.Key, locale, bPhonesResolution );
						specialOfferButton.OverlayText          = string.Empty;
						specialOfferButton.UserData             = activeOffer.Key;
						specialOfferButton.Visible              = true;
						++activeIAPOffersCount;
					}
					else if ( offerToReport == null )
					{
						offerToReport = activeOffer.Key;
					}
				}
			}

			// An active daily contract gets an enabled button, with progress "current/target"
			// while it is unfinished. If it has not been reported, it becomes contractToReport.
			QuestTaskData dailyContract = player.tasksManager.CurrentDailyQuest;
			if ( dailyContract != null )
			{
				string iconCategory;
				string subIconCategory;
				string iconName     = UI.GetTaskIcon( dailyContract.Type, dailyContract.TargetID, out iconCategory, out subIconCategory );
				string overlayText  = string.Empty;
				if ( !dailyContract.IsProgressHidden && dailyContract.IsProgressRequired() && dailyContract.State != BaseTaskData.States.COMPLETED )
				{
					overlayText = dailyContract.CurrentAmount + "/" + dailyContract.TargetObjectsCount;
				}
				UICustomButton contractButton = contractButtons[ activeContractsCount ];
				contractButton.IsDisabled = false;
				contractButton.SetSpritesForLayer( 1, subIconCategory, null, null, null, null );
				contractButton.DynamicIconSubFolder = iconCategory;
				contractButton.DynamicIcon          = iconName;
				contractButton.GetLabel( 0 ).color  = defaultContractButtonLabelColor;
				contractButton.Text                 = player.tasksManager.GetDailyContractTTLString( locale, bPhonesResolution );
				contractButton.OverlayText          = overlayText;
				contractButton.UserData             = dailyContract;
				contractButton.Visible              = true;
				++activeContractsCount;

				if ( !player.PlayerData.WasDailyQuestReported )
				{
					contractToReport = dailyContract;
				}
			}
			else
			{
				// With no daily contract but a nonzero TTL, a disabled countdown button is shown
				// instead. The variable named days holds total hours. For example, 1 day 3 h 5 min
				// passes 27 and 5 to UI.ConvertTime.
				TimeSpan dailyContractTTL = player.tasksManager.GetDailyContractTTL();
				if ( dailyContractTTL != TimeSpan.Zero )
				{
					UICustomButton contractButton = contractButtons[ activeContractsCount ];
					string days    = UI.ConvertTime( dailyContractTTL.Hours + 24 * dailyContractTTL.Days );
					string minutes = UI.ConvertTime( dailyContractTTL.Minutes );
					contractButton.IsDisabled = true;
					contractButton.SetSpritesForLayer( 1, "dummy", null, null, null, null );
					contractButton.DynamicIconSubFolder = "Info";
					contractButton.DynamicIcon          = "QuestIcon";
					contractButton.Text                 = bPhonesResolution ? days + ":" + minutes : string.Format( locale.Get( "UI/OfferTTL" ), days, minutes );
					contractButton.GetLabel( 0 ).color  = Color.white;
					contractButton.OverlayText          = string.Empty;
					contractButton.UserData             = null;
					contractButton.Visible              = true;
					++activeContractsCount;
				}
			}

			// The tasks manager's special contract is preferred. Otherwise the remembered one is
			// kept unless it is completed, and QuestGiver.GetCurrentSpecialContract may replace it
			// through the ref.
			QuestTaskData specialContract = player.tasksManager.CurrentSpecialContract;
			if ( specialContract != null )
			{
				currentSpecialContract = specialContract;
			}
			else
			{
				if ( currentSpecialContract != null )
				{
					if ( currentSpecialContract.State == BaseTaskData.States.COMPLETED )
					{
						currentSpecialContract = null;
					}
				}
				QuestGiver.GetCurrentSpecialContract( player, ref currentSpecialContract );
			}

			if ( currentSpecialContract != null )
			{
				string iconCategory    = string.Empty;
				string subIconCategory = string.Empty;
				string iconName        = UI.GetTaskIcon( currentSpecialContract.Type, currentSpecialContract.TargetID, out iconCategory, out subIconCategory );
				UICustomButton contractButton = contractButtons[ activeContractsCount ];
				contractButton.IsDisabled = false;
				contractButton.SetSpritesForLayer( 1, subIconCategory, null, null, null, null );
				contractButton.DynamicIconSubFolder = iconCategory;
				contractButton.DynamicIcon          = iconName;
				contractButton.GetLabel( 0 ).color  = defaultContractButtonLabelColor;

				// A contract with a CompletionTime shows its time left, or blank once that has
				// passed, together with its progress. An untimed contract shows the accept text,
				// or nothing at phone resolution.
				bool bTimed = false;
				if ( currentSpecialContract.CompletionTime > 0.0f )
				{
					bTimed                  = true;
					float timeTillCompletion = currentSpecialContract.CompletionTime - Time.time;
					contractButton.Text = timeTillCompletion > 0.0f ? DayController.RSecondsToString( timeTillCompletion ) : string.Empty;
				}
				else
				{
					contractButton.Text = bPhonesResolution ? string.Empty : locale.Get( "UI/Tasks/AcceptTask" );
				}

				string overlayText = string.Empty;
				if ( bTimed && !currentSpecialContract.IsProgressHidden && currentSpecialContract.IsProgressRequired() && currentSpecialContract.State != BaseTaskData.States.COMPLETED )
				{
					overlayText = currentSpecialContract.CurrentAmount + "/" + currentSpecialContract.TargetObjectsCount;
				}
				contractButton.OverlayText = overlayText;
				contractButton.UserData    = currentSpecialContract;
				contractButton.Visible     = true;
				++activeContractsCount;
			}
			else if ( player.tasksManager.IsSpecialContractOnCooldown() && Useful.GetCurrentMapType() != MapTypes.SECONDARY )
			{
				UICustomButton contractButton = contractButtons[ activeContractsCount ];
				TimeSpan daysAndMinutes = player.tasksManager.GetSpecialCooldownTTL();
				string days    = UI.ConvertTime( daysAndMinutes.Hours + 24 * daysAndMinutes.Days );
				string minutes = UI.ConvertTime( daysAndMinutes.Minutes );
				contractButton.IsDisabled = true;
				contractButton.SetSpritesForLayer( 1, "dummy", null, null, null, null );
				contractButton.DynamicIconSubFolder = "Items";
				contractButton.DynamicIcon          = "contract_cooldown";
				contractButton.Text                 = bPhonesResolution ? days + ":" + minutes : string.Format( locale.Get( "UI/OfferTTL" ), days, minutes );
				contractButton.GetLabel( 0 ).color  = Color.white;
				contractButton.OverlayText          = string.Empty;
				contractButton.UserData             = null;
				contractButton.Visible              = true;
				++activeContractsCount;
			}
		}

		// Buttons past the counts filled this frame are hidden. A group is repositioned only when
		// its count changed and is nonzero, so a drop to zero does not reposition it.
		for ( int i = activeIAPOffersCount; i < specialOfferButtons.size; ++i )
		{
			specialOfferButtons[i].Visible = false;
		}
		if ( activeIAPOffersCount > 0 && activeIAPOffersCount != oldOffersCount )
		{
			SpecialOffersGroup.Reposition( true );
		}

		for ( int i = activeContractsCount; i < contractButtons.size; ++i )
		{
			contractButtons[i].Visible = false;
		}
		if ( activeContractsCount > 0 && activeContractsCount != oldContractsCount )
		{
			ContractsGroup.Reposition( true );
		}

		oldOffersCount    = activeIAPOffersCount;
		oldContractsCount = activeContractsCount;

		// The chain below opens at most one item per frame. Its order is the priority: daily
		// bonus, offer, contract, rating, IAP recovery results, STORY2 reports, then the delayed
		// info popups.
		bool bCanShowInfoBoxes = !GameLauncher.IsAdvertisementBeingShown
			&& !UIWindowsManager.IsAnimating
		   && UIWindowsManager.TopWindow == null
		   && UIWindowsManager.IsStackEmpty
		   && QTEController.Instance == null
		   && CraftController.Instance == null
		   && PlaceholderPlacementController.Instance == null
		   && FatigueController.Instance == null
		   && IngameMenuController.Instance == null
		   && !FPSPlayer.ReportCorruptedGlobalSave
		   && !FPSPlayer.ReportCorruptedSave
		   && !FPSPlayer.ReportSaveVersionsMismatch
		   && !FPSPlayer.IsHorrificDeath;

		if ( bCanShowInfoBoxes )
		{
			bool bIsInBattleMode = fpsPlayer != null && fpsPlayer.IsInBattleMode;
			// The daily bonus, offers, contracts and the rating prompt are all held back during
			// battle mode or a flashback.
			if ( bConnectedToServer && !bIsInBattleMode && !IsFlashBackPlaying() && DailyBonusesController.IsBonusAvailable( player, globalPlayerData, settings ) )
			{
				UIWindowsManager.OpenWindow<DailyBonusWindow>( UIWindow.AnimationTypes.FADE_AND_SCALE );
			}
			else if ( offerToReport != null && !bIsInBattleMode && !IsFlashBackPlaying() )
			{
				if ( offerToReport.AdOfferData != null )
				{
					SpecialGameAdOfferWindow.OfferData = offerToReport;
					UIWindowsManager.OpenWindow<SpecialGameAdOfferWindow>( UIWindow.AnimationTypes.FADE_AND_SCALE );
				}
				else
				{
					SpecialOfferWindow.OfferData = offerToReport;
					UIWindowsManager.OpenWindow<SpecialOfferWindow>( UIWindow.AnimationTypes.FADE_AND_SCALE );
				}
				// The offer is marked as reported when its window opens, so on later frames it
				// gets a button instead of a window.
				player.PlayerData.RegisterSpecialOfferReport( offerToReport.ID );
			}
			else if ( contractToReport != null && !bIsInBattleMode && !IsFlashBackPlaying() )
			{
				ContractWindow.Contract = contractToReport;
				ContractWindow.Mode = ContractWindow.Modes.STATUS_CHECK;
				UIWindowsManager.OpenWindow<ContractWindow>( UIWindow.AnimationTypes.FADE_AND_SCALE );
				player.PlayerData.WasDailyQuestReported = true;
			}
			else if ( globalPlayerData.CanRateGame( player.PlayerData.Day ) && !bIsInBattleMode && !IsFlashBackPlaying() )
			{
				// The native review is tried first. If it returns false, a custom box is shown:
				// closing it or choosing "report issue" calls ProcessReportFail, and choosing
				// "rate" marks the game as rated.
				if ( NativePlugin.SendToNativeAppReview() )
				{
					globalPlayerData.HasPlayerRatedGame = true;
				}
				else
				{
					UIInfoBoxSettings infoBoxSettings = new UIInfoBoxSettings();
					infoBoxSettings.Mode              = UIMessageBox.Modes.YES_NO;
					infoBoxSettings.BackgroundType    = UIInfoBox.BackgroundTypes.RATING;
					infoBoxSettings.Message           = locale.Get( "UI/GameRating/Description" );
					infoBoxSettings.ButtonText        = locale.Get( "UI/GameRating/ReportIssue" );
					infoBoxSettings.RightButtonText   = locale.Get( "UI/GameRating/RateGame" );
					infoBoxSettings.AllowCloseButton  = true;
					infoBoxSettings.OnCloseButtonClick = () => globalPlayerData.ProcessReportFail();
					infoBoxSettings.OnButtonClick      = () =>
					{
						globalPlayerData.ProcessReportFail();
						NativePlugin.SendTechSupportEMail();
					};
					infoBoxSettings.OnRightButtonClick = () =>
					{
						globalPlayerData.HasPlayerRatedGame = true;
						NativePlugin.SendToAppReview( this.settings.AppID );
					};
					UIInfoBox.Show( infoBoxSettings );
				}
			}
			else if ( FPSPlayer.ReportSuccessfulIAPTransactionsRecovery)
			{
				// Each IAP recovery flag is cleared only in its box's callback. Until then it also
				// holds back the quest reports and fatigue above.
				UI.ShowSimpleMessageBox( locale.Get( "UI/IAP/SuccessfullyRestoredTransactions" ), UIMessageBox.BackgroundTypes.DEFAULT, () => FPSPlayer.ReportSuccessfulIAPTransactionsRecovery = false );
			}
			else if ( FPSPlayer.ReportFailedIAPTransactionsRecovery)
			{
				UI.ShowSimpleMessageBox( locale.Get( "UI/IAP/FailedToRestoreTransactions" ), UIMessageBox.BackgroundTypes.SUICIDE, () => FPSPlayer.ReportFailedIAPTransactionsRecovery = false );
			}
			else if ( globalPlayerData.CurrentGameMode == GameModes.STORY2 && player.PlayerData.STORY2HouseQuestsReportTime > 0.0f && Time.time >= player.PlayerData.STORY2HouseQuestsReportTime )
			{
				const string MESSAGE_KEY = "UI/OptionalQuests/HouseQuestsActivated";
				UI.ShowSimpleInfoBox( locale.Get( MESSAGE_KEY ), Helper.MessageTypes.LIGHTBULB, UIInfoBox.BackgroundTypes.QUEST_COMPLETION );
				player.PlayerData.RegisterLogEntry( Helper.MessageTypes.LIGHTBULB, LogEntry.EntryTypes.HELPER_MESSAGE, MESSAGE_KEY );
				player.PlayerData.STORY2HouseQuestsReportTime = 0.0f;
			}
			else if ( globalPlayerData.CurrentGameMode == GameModes.STORY2 && player.PlayerData.STORY2SparksQuestsReportTime > 0.0f && Time.time >= player.PlayerData.STORY2SparksQuestsReportTime )
			{
				const string MESSAGE_KEY = "UI/OptionalQuests/SparksQuestsActivated";
				UI.ShowSimpleInfoBox( locale.Get( MESSAGE_KEY ), Helper.MessageTypes.LIGHTBULB, UIInfoBox.BackgroundTypes.QUEST_COMPLETION );
				player.PlayerData.RegisterLogEntry( Helper.MessageTypes.LIGHTBULB, LogEntry.EntryTypes.HELPER_MESSAGE, MESSAGE_KEY );
				player.PlayerData.STORY2SparksQuestsReportTime = 0.0f;
			}
			else if ( beltItemInfoShowTime != 0.0f && Time.time >= beltItemInfoShowTime )
			{
				// pressedBeltButton and its timer are cleared even if the button no longer holds
				// an item.
				if ( pressedBeltButton != null && pressedBeltButton.CurrentItem != null )
				{
					UI.ShowItemInformationWindow( pressedBeltButton.CurrentItem );
				}

				beltItemInfoShowTime = 0.0f;
				pressedBeltButton    = null;
			}
			else if ( timeIndicatorShowTime != 0.0f && Time.time >= timeIndicatorShowTime )
			{
				UI.ShowSimpleMessageBox( locale.Get( "UI/TimeIndicatorInfo" ) );
				timeIndicatorShowTime = 0.0f;
			}
			else if ( healthCharacteristicInfoShowTime != 0.0f && Time.time >= healthCharacteristicInfoShowTime )
			{
				UI.ShowSimpleMessageBox( locale.Get( "UI/CharacteristicsInfo/Health" ) );
				healthCharacteristicInfoShowTime = 0.0f;
			}
			else if ( satiationCharacteristicInfoShowTime != 0.0f && Time.time >= satiationCharacteristicInfoShowTime )
			{
				UI.ShowSimpleMessageBox( locale.Get( "UI/CharacteristicsInfo/Satiation" ) );
				satiationCharacteristicInfoShowTime = 0.0f;
			}
			else if ( moraleCharacteristicInfoShowTime != 0.0f && Time.time >= moraleCharacteristicInfoShowTime )
			{
				UI.ShowSimpleMessageBox( locale.Get( "UI/CharacteristicsInfo/Morale" ) );
				moraleCharacteristicInfoShowTime = 0.0f;
			}
			else if ( staminaCharacteristicInfoShowTime != 0.0f && Time.time >= staminaCharacteristicInfoShowTime )
			{
				UI.ShowSimpleMessageBox( locale.Get( "UI/CharacteristicsInfo/Fatigue" ) );
				staminaCharacteristicInfoShowTime = 0.0f;
			}
			else if ( virusCharacteristicInfoShowTime != 0.0f && Time.time >= virusCharacteristicInfoShowTime )
			{
				// The radiation info key ends with the current radiation state, so each state
				// needs its own localized entry.
				UI.ShowSimpleMessageBox( locale.Get( "UI/CharacteristicsInfo/Radiation/" + Debuffs.RadiationDamage.curRadationState ) );
				virusCharacteristicInfoShowTime = 0.0f;
			}
			else
			{
				// When nothing else was shown this frame, these toggle buttons are reset to
				// unchecked.
				SpecialStoreButton.IsChecked = false;
				InventoryButton.IsChecked    = false;
				PauseButton.IsChecked        = false;
				StoreButton.IsChecked        = false;
			}
		}
	}
}
