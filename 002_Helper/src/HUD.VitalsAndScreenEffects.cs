/*
 * Shows the player's vital stats, the belt of usable items and several full-screen effects. The
 * stats are plasma, health, virus, morale, satiation, stamina and weight. Pain overlays are
 * pooled: when a fade ends, the OnFaded callback moves the overlay from painSet into painCache,
 * and StartPainEffect reuses it from there. Flashbacks and blackouts are driven by shared fields
 * (flashbackStartTime, currentFlashbackType, bStopFlashback, bBlackout, blackoutRoutine) that
 * updateFlashback and the DoBlackout coroutine read, so StopFlashback and StopBlackout work by
 * changing that state. UpdateBelt assigns each button's CurrentItem first and then calls
 * updateBeltCooldowns, which depends on those assignments.
 */
using System.Collections.Generic;
using UnityEngine;
using Debuffs;

public partial class HUD : CachedMonoBehaviour, ISupportGamePad
{
public void OnPlasmaAmountChange( int plasmaAmount )
{
	PlasmaAmountLabel.text = locale.Get( "UI/Plasma" ) + " " + plasmaAmount;
	PlasmaAmountLabel.Visible = true;
	// Each call restarts the display window, so the label stays up for PlasmaDisplayDuration after
	// the most recent change.
	plasmaAmountLabelVanishingTime = Time.time + settings.PlasmaDisplayDuration;
}

public void ClearPainEffects()
{
	// The flag stops the OnFaded callback from removing entries from painSet during this loop, so
	// the set is not modified while it is being enumerated; it is cleared in one step afterwards
	// instead.
	bAllowPainSetRemoval = false;
	foreach ( UIPain pain in painSet )
		pain.Remove();
	painSet.Clear();
	bAllowPainSetRemoval = true;
}

public void StartPainEffect( Color color, float fadeTime, string maskTextureName = "DefaultMask" )
{
	UIPain pain = null;
	// Only newly created overlays get the OnFaded callback; it stays attached to the object, so
	// pooled instances keep it when they are reused.
	if ( painCache.size > 0 )
		pain = painCache.Pop();
	else
	{
		pain = UI.AddUIObject<UIPain>( PainPanel.cachedGameObject, PainPrefab );
		pain.OnFaded = ( UIPain painInstance ) =>
		{
			// While ClearPainEffects runs, removal from painSet is skipped, but the overlay still
			// returns to the pool.
			if ( bAllowPainSetRemoval )
				painSet.Remove( painInstance );
			painCache.Add( painInstance );
		};
	}
	pain.FadeIn( color, fadeTime, maskTextureName );
	painSet.Add( pain );
}

public bool IsFlashBackPlaying()
{
	// A flashbackStartTime of -1 means no flashback is running; updateFlashback sets it back to -1
	// when one finishes.
	return flashbackStartTime != -1;
}

public bool IsNonDefaultFlashBackPlaying()
{
	return flashbackStartTime != -1 && currentFlashbackType != FlashbackTypes.DEFAULT;
}

public void ShowFlashBack( string name, FlashbackTypes flashbackType, System.Action onFlashbackFinished = null)
{
	UITexturesManager.Load( FlashbackTexture, "Flashbacks/" + name );
	// If the texture is not visible after loading, the flashback is abandoned before any state
	// changes, and onFlashbackFinished is never called.
	if ( FlashbackTexture.Visible == false )
	{
		return;
	}

	// Non-default flashbacks measure time with realtimeSinceStartup, so they keep advancing when
	// Time.timeScale is changed. updateFlashback picks the same clock from currentFlashbackType,
	// so the two must stay in step.
	flashbackStartTime = (flashbackType == FlashbackTypes.DEFAULT) ? Time.time : Time.realtimeSinceStartup;
	currentFlashbackType = flashbackType;
	this.onFlashbackFinished = onFlashbackFinished;
	currentFlashbackCurve = ( currentFlashbackType == FlashbackTypes.DEFAULT )
											? AnimationCurves.Instance.FlashbacksCurve
											: AnimationCurves.Instance.ResurrectionCurve;

	if ( currentFlashbackType != FlashbackTypes.DEFAULT )
	{
		// A tutorial shows no message and moves the skip hint to Y 28; other non-default types
		// show the observer message and use the default hint position.
		FlashbackMessageLabel.text = currentFlashbackType == FlashbackTypes.TUTORIAL
			? string.Empty
			: locale.Get( "Message/ObserverMode_Mobile" );

		FlashbackMessageSkipLabel.text = locale.Get( "UI/PressAnyKey" );
		UI.RepositionY( FlashbackMessageSkipLabel, currentFlashbackType == FlashbackTypes.TUTORIAL ? 28f : defaultFlashbackMessageSkipLabelYPos );

		FlashbacksMessagePanel.alpha = 1;
	}

	// Evaluating once right away sets the panel alpha for time zero in the same frame.
	updateFlashback();
}

public void StopFlashback()
{
	// The flag forces the finishing branch on this call, whatever the elapsed time; that branch
	// resets the flag.
	bStopFlashback = true;
	updateFlashback();
}

private void updateFlashback()
{
	if ( flashbackStartTime != -1f )
	{
		float currentFlashbackTime = (currentFlashbackType == FlashbackTypes.DEFAULT ? Time.time : Time.realtimeSinceStartup) - flashbackStartTime;
		// The flashback lasts until the time of the curve's last key. An empty curve gives 0, so
		// any positive elapsed time finishes it. Example: last key at 3 s and elapsed 3.1 s, so it
		// finishes.
		float curveLastTime = currentFlashbackCurve.length > 0 ? currentFlashbackCurve[ currentFlashbackCurve.length - 1 ].time : 0f;
		if ( currentFlashbackTime > curveLastTime || bStopFlashback )
		{
			// These values are captured before the state is reset below, because the sound choice,
			// the FPSPlayer notification and the stop flag all need them.
			bool bSecondaryFlashback = currentFlashbackType != FlashbackTypes.DEFAULT;
			bool bPrematurelyStopped = bStopFlashback;
			FlashbackTypes finishedFlashbackType = currentFlashbackType;

			flashbackStartTime = -1f;
			FlashbacksPanel.alpha = 0;
			FlashbacksMessagePanel.alpha = 0;
			currentFlashbackType = FlashbackTypes.DEFAULT;
			bStopFlashback = false;
			UITexturesManager.Unload( FlashbackTexture );

			AudioClip sound = null;
			// Only DEFAULT and RESURRECTION have a sound; other types, such as TUTORIAL, play
			// nothing.
			switch ( finishedFlashbackType )
			{
				case FlashbackTypes.DEFAULT:
					sound = UISounds.Instance.PlayerPanicSound;
					break;
				case FlashbackTypes.RESURRECTION:
					sound = UISounds.Instance.PlayerResurrectionSound;
					break;
			}

			if ( sound != null )
				NGUITools.PlaySound( sound );

			// Every finished flashback, whether it ran out or was stopped, applies a
			// DotMoraleChange debuff lasting 4.99 seconds.
			player.PlayerData.myDebuffsController.ApplyDebuff(new DotMoraleChange(-2f, 0.0f, null, false)
								{
									Duration = 4.99f
								});

			if ( bSecondaryFlashback )
				FPSPlayer.Instance.OnFinishedNonDefaultFlashback( bPrematurelyStopped );

			if ( onFlashbackFinished != null )
			{
				// The field is cleared before the call, so a listener that starts a new flashback
				// with its own callback does not have it wiped afterwards.
				System.Action listener = onFlashbackFinished;
				onFlashbackFinished = null;
				listener();
			}
		}
		else
		{
			// While running, the panel alpha follows the chosen curve at the elapsed time.
			FlashbacksPanel.alpha = currentFlashbackCurve.Evaluate( currentFlashbackTime );
		}
	}

}

public void StartBlackout( float maxAlpha, float fadeLength, float delayBetweenBlinks, BlackoutTypes blackoutType )
{
	// VIRUS blinks green through DefaultMask; every other type blinks plain black with no mask,
	// and the overload below then unloads the mask texture.
	var color = blackoutType == BlackoutTypes.VIRUS ? Color.green : Color.black;
	var maskTextureName = blackoutType == BlackoutTypes.VIRUS ? "DefaultMask" : null;
	StartBlackout(maxAlpha, fadeLength, delayBetweenBlinks, color, maskTextureName);
}

public void StartBlackout( float maxAlpha, float fadeLength, float delayBetweenBlinks, Color color, string maskTextureName = null )
{
	bBlackout = true;
	BlackoutTexture.color = color;
	// A null or empty mask name unloads whatever texture the blackout had before.
	if ( maskTextureName != null && maskTextureName.Length > 0 )
		UI.LoadDynamicTexture( BlackoutTexture, "/HUD/" + maskTextureName );
	else
		UITexturesManager.Unload( BlackoutTexture );

	// Only one blackout routine exists at a time; starting again replaces it with the new
	// parameters.
	if ( blackoutRoutine != null )
		StopCoroutine( blackoutRoutine );
	blackoutRoutine = DoBlackout( maxAlpha, fadeLength, delayBetweenBlinks );
	// Unity cannot start a coroutine on an inactive object, so the routine is queued in
	// nonStartedCoroutines instead.
	if ( CachedGameObject.activeInHierarchy )
		StartCoroutine( blackoutRoutine );
	else
		nonStartedCoroutines.Enqueue( blackoutRoutine );
}

public void StopBlackout( bool bForce = false )
{
	// Without bForce the routine keeps running until it sees bBlackout is false, then leaves its
	// loops. With bForce it is stopped at once, and the interpolator is stopped with it.
	bBlackout = false;
	BlackoutPanel.alpha = 0f;

	if ( bForce && blackoutRoutine != null )
	{
		StopCoroutine( blackoutRoutine );
		blackoutRoutine = null;
		blackoutFadeInterpolator.Stop();
	}
}

/// <summary>
/// Each cycle fades in to maxAlpha, holds for delayBetweenBlinks, fades out, and repeats while
/// bBlackout is true. Durations are multiplied by BlackoutSpeedFactor and reapplied every frame, so
/// a change takes effect mid-fade. Example: fadeLength 0.5 with a factor of 2 gives 1-second fades.
/// While a FatigueController instance exists, the alpha is held at 0.
/// </summary>
private System.Collections.IEnumerator DoBlackout( float maxAlpha, float fadeLength, float delayBetweenBlinks )
{
	BlackoutPanel.alpha = 0f;

	var pd = player.PlayerData;
	while( bBlackout )
	{
		blackoutFadeInterpolator.Duration = fadeLength * pd.BlackoutSpeedFactor;
		blackoutFadeInterpolator.Start();
		while( bBlackout && blackoutFadeInterpolator.IsActive )
		{
			BlackoutPanel.alpha = FatigueController.Instance != null ? 0f : maxAlpha * blackoutFadeInterpolator.GetValue( 0f );
			blackoutFadeInterpolator.Duration = fadeLength * pd.BlackoutSpeedFactor;
			yield return 0;
		}

		// The hold is not cut short when bBlackout becomes false; the routine only notices after
		// the wait ends.
		yield return new WaitForSeconds( delayBetweenBlinks * pd.BlackoutSpeedFactor );

		blackoutFadeInterpolator.Start();
		while( bBlackout && blackoutFadeInterpolator.IsActive )
		{
			float factor = 1f - blackoutFadeInterpolator.GetValue( 0f );
			BlackoutPanel.alpha = FatigueController.Instance != null ? 0f : maxAlpha * factor;
			blackoutFadeInterpolator.Duration = fadeLength * pd.BlackoutSpeedFactor;
			yield return 0;
		}
		BlackoutPanel.alpha = 0f;

	}
}

public void KillPlayer( float delay )
{
	// This stores an absolute time, delay seconds from now, rather than killing the player
	// immediately.
	playerDeathTime = Time.time + delay;
}

public void OnBeforeItemExpiration( Item item )
{
	// Belt button index i maps to inventory slot BeltItem1 + i. Only the first slot holding the
	// expiring item is handled, because of the break at the end of the loop.
	for ( int index = 0; index < slotButtons.size; index++ )
	{
		int playerSlot = (int)InventorySlots.MainSlotGroupIDs.BeltItem1 + index;
		Item slotItem = player.InventorySlots.GetItemForSlot( playerSlot );
		if ( slotItem != item )
			continue;

		var items = player.Inventory.GetItemsByID( slotItem.ID );
		Item replacementItem = null;
		// The replacement is the first inventory item with the same ID that is not the expiring
		// instance; if there is none, the slot is left unchanged.
		if ( items != null && items.Count > 0 )
		{
			for ( int i = 0; i < items.Count; i++ )
			{
				Item candItem = items[ i ];
				if ( candItem == item )
					continue;

				replacementItem = candItem;
				break;
			}
		}

		if ( replacementItem != null )
		{
			player.InventorySlots.RemoveItem( slotItem );
			player.InventorySlots.InsertItem( replacementItem, playerSlot, true );
		}

		break;
	}
}

public void RefreshHotKeys()
{
}

public void UpdateBelt( bool bForceVisibility = false )
{
	for ( int index = 0; index < slotButtons.size; index++ )
	{
		UIBeltButton button = slotButtons.buffer[ index ];
		Item itemInSlot = player.InventorySlots.GetItemForSlot( (int)InventorySlots.MainSlotGroupIDs.BeltItem1 + index );
		// For expiring items the button shows the instance of that ID that expires soonest; an
		// ExpirationTime of -1 is skipped. Example: the slot item expires at 500 and another at
		// 300, so the one at 300 is shown.
		if ( itemInSlot != null && itemInSlot.Expires )
		{
			var items = player.Inventory.GetItemsByID( itemInSlot.ID );
			if ( items != null )
				for ( int i = 0; i < items.Count; i++ )
				{
					Item item = items[ i ];
					if ( item.ExpirationTime != -1 && item.ExpirationTime < itemInSlot.ExpirationTime )
						itemInSlot = item;
				}
		}

		// bForceVisibility overrides everything. Otherwise buttons are hidden in construction
		// mode, and in tutorial story mode they appear only once the inventory is available.
		button.Visible = bForceVisibility || ( !player.PlayerData.IsConstructionMode &&
					( !globalPlayerData.IsTutorialStoryMode() || player.PlayerData.IsInventoryAvailable ) );
		button.IsClickable = itemInSlot != null;
		if ( button.Visible )
		{
			bool bBrokenItem = ( itemInSlot != null && itemInSlot.IsBroken );
			button.Phase = ( itemInSlot != null ) ? 0 : 1;
			button.DynamicIcon = ( itemInSlot != null ) ? itemInSlot.IconName : null;
			button.CurrentItem = itemInSlot;
			UITexture iconTexture = button.GetTexture( 0 );
			iconTexture.color = ( bBrokenItem ? uiColors.BrokenItemColor : Color.white );
			// The tint is set first and then its alpha is replaced with 0.7, so broken items keep
			// their colour at the same transparency.
			iconTexture.color = new Color( iconTexture.color.r, iconTexture.color.g, iconTexture.color.b, 0.7f );
			// The count is the total amount for the item's ID across the inventory, not the size
			// of this slot's stack.
			button.Text = ( itemInSlot != null ) ? "x" + player.Inventory.GetTotalAmount( itemInSlot.ID, true, true ) : string.Empty;

			// update progress bar
			button.ProgressBar.Visible = itemInSlot != null && itemInSlot.Expires;
			button.OverlayText = string.Empty;
			if ( button.ProgressBar.Visible )
			{
				button.ProgressBar.Bar.Phase = ( bBrokenItem ? 1 : 0 );
				button.ProgressBar.SetProgress( itemInSlot.CurrentDurabilityFactor, 0, 1, false );
			}
		}
	}

	updateBeltCooldowns();
}

private void updateBeltCooldowns()
{
	player.PlayerData.UpdateCooldowns();

	for ( int index = 0; index < slotButtons.size; index++ )
	{
		UIBeltButton button = slotButtons.buffer[ index ];
		if ( button.Visible == false )
			continue;

		if ( button.CurrentItem != null )
		{
			// Only remedy items have cooldowns; any other item or an empty slot always leaves the
			// button enabled.
			RemedyItem item = button.CurrentItem.Type == Item.Types.REMEDY ? button.CurrentItem as RemedyItem : null;
			UITexture iconTexture = button.GetTexture( 0 );
			bool bBrokenItem = ( item != null && item.IsBroken );
			iconTexture.color = ( bBrokenItem ? uiColors.BrokenItemColor : Color.white );
			iconTexture.color = new Color( iconTexture.color.r, iconTexture.color.g, iconTexture.color.b, 0.7f );
			if ( item != null )
			{
				float cooldownEndTime = player.PlayerData.GetItemCooldownEndTime( item.ID );
				// A negative end time means no cooldown. The fill is the remaining fraction: with
				// CooldownTime 10 and the end 6 s away, fillAmount is 0.6.
				button.IsDisabled = cooldownEndTime >= 0;
				if ( button.IsDisabled )
				{
					UISprite spriteComponent = button.GetSprite( 1 );
					spriteComponent.fillAmount = ( cooldownEndTime - Time.time ) / item.CooldownTime;
				}
			}
			else
				button.IsDisabled = false;
		}
		else
			button.IsDisabled = false;
	}
}

public void UpdateHealth()
{
	hitPoints = Mathf.RoundToInt( FPSPlayer.Instance.hitPoints );
	PlayerHealthLabel.text = FPSPlayer.Instance.IsInvulnerable ? '∞'.ToString() :
		hitPoints.ToString();

	Color newColor = PlayerHealthLabel.color;

	// The critical check comes first, so a value at or below both thresholds gets the critical
	// colour. GodMode always shows the normal colour.
	if ( !FPSPlayer.GodMode && hitPoints <= settings.HUDCriticalPlayerHealthValue )
		newColor = uiColors.CrititcalPlayerHealthColor;
	else if ( !FPSPlayer.GodMode && hitPoints <= settings.HUDLowPlayerHealthValue )
		newColor = uiColors.LowPlayerHealthColor;
	else
		newColor = uiColors.NormalPlayerHealthColor;

	PlayerHealthLabel.color = newColor;
}

public void UpdateVirusPercent()
{
	// Radiation is capped at MaxRadiation and placed in a band: 0 to the first change place,
	// between two consecutive places, or the last place to MaxRadiation. The label shows the
	// percentage of that band still remaining.
	var vc = RadiationController.Contoroller;
	float radiation = vc.CurrentRadiation;
	if(radiation > vc.MaxRadiation) {
		radiation = vc.MaxRadiation;
	}
	
	float startRadiationBound = 0f;
	float endRadiationBound = 0f;
	for ( int i = 0; i < vc.RadiationChangePlaces.Count; i++ )
	{
		float boundaryValue = vc.RadiationChangePlaces[ i ];
		// Example: places [20, 50] and radiation 35. At i=0, 35 > 20 gives the band 20–50; at i=1,
		// 35 > 50 fails. The fraction is 0.5, so the label shows 50.
		if ( radiation > boundaryValue)
		{
			startRadiationBound = boundaryValue;
			endRadiationBound = ( i + 1 < vc.RadiationChangePlaces.Count ) ? vc.RadiationChangePlaces[ i + 1 ] : vc.MaxRadiation;
		} else if ( i == 0 && radiation < boundaryValue )
		{
			startRadiationBound = 0f;
			endRadiationBound = boundaryValue;
			break;
		}
	}           
	
	// If both bounds are still zero (an empty list, or radiation equal to the first place), the
	// fraction is 0 and the label shows 100.
	float radiationInterval = ( startRadiationBound == 0 && endRadiationBound == 0 ) ?
		0 : ( radiation - startRadiationBound ) / ( endRadiationBound - startRadiationBound );
	PlayerVirusLabel.text = Mathf.RoundToInt( 100 - radiationInterval * 100 ).ToString();
}

public void UpdateVirusGrade( int grade )
{
	VirusGradeIcon.Phase = grade;
}

public void UpdateMorale( int percent )
{
	PlayerMoraleLabel.text = percent.ToString();
	PlayerMoraleLabel.Alias = null;

	Color newColor = Color.white;

	// Values above both thresholds stay white; the critical check wins when a value is under both.
	if ( percent <= settings.HUDCriticalPlayerMoraleValue )
		newColor = uiColors.CriticalPlayerMoraleColor;
	else if ( percent <= settings.HUDLowPlayerMoraleValue )
		newColor = uiColors.LowPlayerMoraleColor;

	PlayerMoraleLabel.color = newColor;
}

public void UpdateSatiation( int percent )
{
	PlayerSatiationLabel.text = percent.ToString();
	PlayerSatiationLabel.Alias = null;

	Color newColor = Color.white;

	if ( percent <= settings.HUDCriticalPlayerSatiationValue )
		newColor = uiColors.CriticalPlayerSatiationColor;
	else if ( percent <= settings.HUDLowPlayerSatiationValue )
		newColor = uiColors.LowPlayerSatiationColor;

	PlayerSatiationLabel.color = newColor;
}

public void UpdateEnergy( int percent )
{
	// This writes to the stamina label but does not touch staminaPercent, so CanPlayerRun is
	// unaffected.
	PlayerStaminaLabel.text = percent.ToString();
}

public void UpdateStamina( int percent )
{
	staminaPercent = percent;
	PlayerStaminaLabel.text = percent.ToString();
	// Every stamina update hides RunButton.
	RunButton.Visible = false;
}

public bool CanPlayerRun( bool bStaminaRecoveryState, out bool bOutOfStamina )
{
	// The 10 gives hysteresis: while recovering, stamina must exceed 10 before running is allowed
	// again. Otherwise any value above 0 is enough. Example: stamina 8 means no running during
	// recovery, but running is allowed outside it.
	int sprintThreshold = bStaminaRecoveryState ? 10 : 0;
	// A staminaPercent of -1 never counts as out of stamina, yet it still blocks running, because
	// -1 is not above the threshold.
	bOutOfStamina = staminaPercent != -1 && staminaPercent <= sprintThreshold;
	return !player.PlayerData.IsConstructionMode && staminaPercent > sprintThreshold &&
		!FPSPlayer.Instance.DisfunctionData.DisableSprint &&
		player.PlayerData.MovementBlocksCount <= 0 && FatigueController.Instance == null;
}

public void PlayCriticalHealthChangeAnimation()
{
	// An animation that is already running is not restarted, so repeated triggers do not stutter
	// it.
	if ( healthIconSizeInterpolator.IsActive == false )
		healthIconSizeInterpolator.Start();
}

public void PlayCriticalMoraleChangeAnimation()
{
	if ( moraleIconSizeInterpolator.IsActive == false )
		moraleIconSizeInterpolator.Start();
}

public void PlayCriticalSatiationChangeAnimation()
{
	if ( satiationIconSizeInterpolator.IsActive == false )
		satiationIconSizeInterpolator.Start();
}

public void PlayCriticalStaminaChangeAnimation()
{
	if ( staminaIconSizeInterpolator.IsActive == false )
		staminaIconSizeInterpolator.Start();
}

public void PlayCriticalVirusChangeAnimation()
{
	if ( virusIconSizeInterpolator.IsActive == false )
		virusIconSizeInterpolator.Start();
}


public void UpdateWeight( bool isRed )
{
	// Phone resolutions drop the space before the unit. The weight is CurrentWeight divided by
	// 1000 with one decimal, so 12500 shows as 12.5.
	string kg = bPhonesResolution ? locale.Get( "UI/Characteristics/Kg" ) : " " + locale.Get( "UI/Characteristics/Kg" );
	InventoryWeightLabel.text = ( player.Inventory.CurrentWeight / 1000f ).ToString( "0.0" ) + " / " + player.PlayerData.StrengthValue.ToString( "0" ) + kg;
	UITexture texture = InventoryButton.GetTexture( 0 );
	Color backColor = ( isRed ? Color.red : Color.white );
	backColor.a = 0.5f;
	texture.color = backColor;
	bOverweight = isRed;
}

public void UseCurrentShortcut()
{
	// Only the first visible shortcut without a running progress bar is used, once per call.
	for ( int i = 0; i < craftShortcutButtons.size; i++ )
	{
		var button = craftShortcutButtons[ i ];
		if ( button.Visible == false || button.ProgressBar.Visible )
			continue;

		onCraftShortcutButtonClick( button );
		if ( UISounds.Instance.UsedCraftShorcutSound != null )
			NGUITools.PlaySound( UISounds.Instance.UsedCraftShorcutSound );
		break;
	}
}

public bool UseBeltSlot( int index )
{
	// Returns false for an index out of range, or a hidden, cooling-down or empty button. The
	// sound plays only when an item is actually used.
	if ( index < 0 || index >= slotButtons.size )
		return false;

	UIBeltButton button = slotButtons.buffer[ index ];
	if ( button.Visible == false || button.IsDisabled || button.CurrentItem == null )
		return false;

	onSlotButtonClick( button );
	if ( UISounds.Instance.UsedConsumableSound != null )
		NGUITools.PlaySound( UISounds.Instance.UsedConsumableSound );
	return true;
}

public void OnFunctionalityUnlock( QuestTaskDescriptor.UnlockedActionTypes unlockedActionType )
{
	switch ( unlockedActionType )
	{
	case QuestTaskDescriptor.UnlockedActionTypes.ALLOW_INVENTORY_ACCESS:
		InventoryButton.Visible = true;
		InventoryWeightLabel.Visible = true;
		UpdateBelt();
		break;
	case QuestTaskDescriptor.UnlockedActionTypes.ALLOW_THROWABLE_WEAPONS:
		// The first available throwable becomes the selection, or -1 when there is none; the
		// button is shown either way.
		getAvailableThrowableItems(ref tempThrowableItemsList, null);
		if ( tempThrowableItemsList.size > 0 )
		{
			Item item = tempThrowableItemsList[ 0 ];
			ThrowableButtons[ 0 ].CurrentItem = item;
			player.PlayerData.SelectedThrowableItemID = item.ID;
		}
		else
			player.PlayerData.SelectedThrowableItemID = -1;
		ThrowableButtons[ 0 ].Visible = true;
		updateThrowablesSelectorPhase();
		break;
	}
}

public bool IsActive()
{
	// The HUD counts as active only when no window is open and none is animating.
	return !UIWindowsManager.IsAnimating && UIWindowsManager.TopWindow == null;
}

}
