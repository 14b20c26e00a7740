/*
 * Per-frame refresh of the HUD from game state, with one method per element: icon size pulses, the
 * day and countdown labels, compass, crosshair, construction and mob radar markers, the fishing
 * slider, damage marks, the active quest, the activity tracker, status-icon blinking, the target
 * health bar, broken-armor icons and the 3D pickup button. Most methods read an interpolator's
 * GetValue while IsActive and turn it into a size or alpha. The radar methods reuse pooled
 * indicators through a running index and hide whatever that pass did not claim. updatePickupButton
 * stores the nearest objects that the click handler later acts on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class HUD : CachedMonoBehaviour, ISupportGamePad
{
	private void updateHUDAnimations()
	{
		// Each block below has the same shape: while its interpolator runs, the default size is
		// multiplied by the current factor and rounded to whole pixels, e.g. a 64x64 default at
		// factor 1.25 becomes 80x80.
		if (healthIconSizeInterpolator.IsActive)
		{
			var scaleFactor = healthIconSizeInterpolator.GetValue(0f);

			// IsActive is checked again after GetValue, so if the interpolator has just ended the
			// factor is forced to 1 and the element lands exactly on its default size rather than
			// on the last partial value.
			if (!healthIconSizeInterpolator.IsActive)
			{
				scaleFactor = 1f;
			}

			HealthIcon.width = Mathf.RoundToInt(defaultHealthIconSize.x * scaleFactor);
			HealthIcon.height = Mathf.RoundToInt(defaultHealthIconSize.y * scaleFactor);

		}
		if (moraleIconSizeInterpolator.IsActive)
		{
			var scaleFactor = moraleIconSizeInterpolator.GetValue(0f);

			if (!moraleIconSizeInterpolator.IsActive)
			{
				scaleFactor = 1f;
			}

			MoraleIcon.width = Mathf.RoundToInt(defaultMoraleIconSize.x * scaleFactor);
			MoraleIcon.height = Mathf.RoundToInt(defaultMoraleIconSize.y * scaleFactor);
		}
		if (satiationIconSizeInterpolator.IsActive)
		{
			var scaleFactor = satiationIconSizeInterpolator.GetValue(0f);

			if (!satiationIconSizeInterpolator.IsActive)
			{
				scaleFactor = 1f;
			}

			SatiationIcon.width = Mathf.RoundToInt(defaultSatiationIconSize.x * scaleFactor);
			SatiationIcon.height = Mathf.RoundToInt(defaultSatiationIconSize.y * scaleFactor);
		}
		if (staminaIconSizeInterpolator.IsActive)
		{
			var scaleFactor = staminaIconSizeInterpolator.GetValue(0f);

			if (!staminaIconSizeInterpolator.IsActive)
			{
				scaleFactor = 1f;
			}

			StaminaIcon.width = Mathf.RoundToInt(defaultStaminaIconSize.x * scaleFactor);
			StaminaIcon.height = Mathf.RoundToInt(defaultStaminaIconSize.y * scaleFactor);
		}
		if (virusIconSizeInterpolator.IsActive)
		{
			var scaleFactor = virusIconSizeInterpolator.GetValue(0f);

			if (!virusIconSizeInterpolator.IsActive)
			{
				scaleFactor = 1f;
			}

			VirusIcon.width = Mathf.RoundToInt(defaultVirusIconSize.x * scaleFactor);
			VirusIcon.height = Mathf.RoundToInt(defaultVirusIconSize.y * scaleFactor);
		}
		if (inventoryButtonInterpolator.IsActive)
		{
			var scaleFactor = inventoryButtonInterpolator.GetValue(0f);
			// For the inventory button it is the first texture of the button that gets resized,
			// not the button itself.
			var texture = InventoryButton.GetTexture(0);

			if (!inventoryButtonInterpolator.IsActive)
			{
				scaleFactor = 1f;
			}

			texture.width = Mathf.RoundToInt(defaultInventoryButtonDynamicTextureSize.x * scaleFactor);
			texture.height = Mathf.RoundToInt(defaultInventoryButtonDynamicTextureSize.y * scaleFactor);
		}
		if (recipesButtonInterpolator.IsActive)
		{
			var scaleFactor = recipesButtonInterpolator.GetValue(0f);
			// recipesButtonInterpolator drives the first texture of StoreButton, sized from
			// defaultRecipesButtonDynamicTextureSize.
			var texture = StoreButton.GetTexture(0);

			if (!recipesButtonInterpolator.IsActive)
			{
				scaleFactor = 1f;
			}

			texture.width = Mathf.RoundToInt(defaultRecipesButtonDynamicTextureSize.x * scaleFactor);
			texture.height = Mathf.RoundToInt(defaultRecipesButtonDynamicTextureSize.y * scaleFactor);
		}
		if (timeIndicatorInterpolator.IsActive)
		{
			// One factor is shared by the dial background and its arrow so the two keep their
			// relative proportions while pulsing.
			var scaleFactor = timeIndicatorInterpolator.GetValue(0f);

			if (!timeIndicatorInterpolator.IsActive)
			{
				scaleFactor = 1f;
			}

			TimeIndicatorBackground.width = Mathf.RoundToInt(defaultTimeIndicatorBackgroundTextureSize.x * scaleFactor);
			TimeIndicatorBackground.height = Mathf.RoundToInt(defaultTimeIndicatorBackgroundTextureSize.y * scaleFactor);

			TimeIndicatorArrow.width = Mathf.RoundToInt(defaultTimeIndicatorArrowTextureSize.x * scaleFactor);
			TimeIndicatorArrow.height = Mathf.RoundToInt(defaultTimeIndicatorArrowTextureSize.y * scaleFactor);
		}

		// Запуск корутин, котоые запустить никак нельзя было из-за того, что объект был неактивен:
		while (nonStartedCoroutines.Count > 0)
		{
			// Dequeue removes each routine before it is started, so a queued coroutine is started
			// once and the queue is empty afterwards.
			StartCoroutine(nonStartedCoroutines.Dequeue());
		}
	}

	private void updateAnomalyOutburst()
	{
		if (DayController.S != null)
		{
			// The value of curMinutes is fed to TimeSpan.FromSeconds, so it is handled as seconds:
			// 3725 becomes 1 h 2 min 5 s and is passed on as 62 and 5. Any negative value clears
			// the countdown label instead.
			float remainedSeconds = DayController.S.curMinutes;

			if (remainedSeconds >= 0f)
			{
				var remainedTimeSpan = TimeSpan.FromSeconds(remainedSeconds);
				this.AnomalyOutburstLabel.text = UI.ConvertDayTime(remainedTimeSpan.Minutes + (remainedTimeSpan.Hours * 60), remainedTimeSpan.Seconds);
			}
			else
			{
				this.AnomalyOutburstLabel.text = string.Empty;
			}
			// The localized day caption has its "{x}" placeholder replaced by the player's current
			// day number.
			this.CurrentDayLabel.text = locale.Get("UI/HUD/TheDay", null).Replace("{x}", player.PlayerData.Day.ToString());
		}
		else
		{
			// With DayController.S null the dial arrow is parked at 90 degrees and both labels are
			// blanked.
			Useful.SetRotationZ(TimeIndicatorArrow.cachedTransform, 90f);
			this.AnomalyOutburstLabel.text = string.Empty;
			this.CurrentDayLabel.text = string.Empty;
		}
	}

	private void updateCompass()
	{
		// With the radar disabled the needle gets a new random angle on every call, so it spins
		// erratically; otherwise it is the negated player yaw, e.g. facing 30 degrees turns the
		// compass to -30 so it counter-rotates.
		var compassAngleZ = player.PlayerData.DisableRadar ? UnityEngine.Random.Range(0f, 360f) : -FPSPlayer.Instance.CachedTransform.eulerAngles.y;

		Useful.SetRotationZ(Compass.cachedTransform, compassAngleZ);
	}

	private void updateCrosshair()
	{
		// A delayedCrosshairAnimationTime of 0 means nothing is pending; a pending animation fires
		// once when its time arrives and the field is reset to 0 so it does not repeat.
		if (delayedCrosshairAnimationTime > 0f && Time.time >= delayedCrosshairAnimationTime)
		{
			AnimateCrosshair(delayedCrosshairAnimationStretchMode, 0f);
			delayedCrosshairAnimationTime = 0f;
		}

		if (crosshairInterpolator.IsActive)
		{
			// CrosshairScaleFactor is only written while the interpolator runs, so after it stops
			// the last value stays in place.
			CrosshairScaleFactor = crosshairInterpolator.GetValue(0f);	
		}
	}

	private void updateConstructionIndicators()
	{
		// indicatorIndex counts pooled indicators claimed this pass; showConstructionIndicator
		// advances it through the ref argument.
		int indicatorIndex = 0;

		if (!player.PlayerData.DisableRadar)
		{
			// The shared list is cleared and each construction type appends its instances whose
			// squared distance lies between the min and max bounds, so the list holds only this
			// pass's results.
			constructionsList.Clear();
			Anvil.GetAnvils(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
			Campfire.GetCampfires(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
			Fireplace.GetFireplaces(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
			Fumatory.GetFumatories(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
			PotStill.GetPotStills(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
			Sanctuary.GetSanctuaries(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
			SpawnerConstruct.GetSpawnerConstructs(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
			Stove.GetStoves(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
			TrapTrigger.GetTraps(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
			Turret.GetTurrets(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
			WarehouseTrigger.GetWarehouses(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
			Workbench.GetWorkbenches(sqrConstructionIndicatorMinDistance, sqrConstructionIndicatorMaxDistance, ref constructionsList);
			
			for (int i = 0; i < constructionsList.size; i++)
			{
				showConstructionIndicator(constructionsList.buffer[i], ref indicatorIndex);
			}
		}

		// Hide rest construction icons:
		for (; indicatorIndex < constructionIndicatorsList.size; indicatorIndex++)
		{
			constructionIndicatorsList.buffer[indicatorIndex].Visible = false;
		}
	}

	private void updateFishingMiniGame()
	{
		if (!this.bFishing)
		{
			return;
		}

		// Генерируем новые параметры для ползунка, если надо (старые исчерпаны):
		if (Time.time - fishingSliderStartTime > fishingSliderTime)
		{
			fishingSliderStartTime = Time.time;
			bReverseFishingSlider = !bReverseFishingSlider;
		}

		// Корректируем позицию ползунка:
		float sliderProgress = (Time.time - fishingSliderStartTime) / fishingSliderTime;
		// The bounds keep the slider inside the background: with the background centred at 0, 200
		// high, and a 20 high slider, yMaxPosition is 0 + 100 - 10 = 90 and yMinPosition is 90 -
		// 200 + 20 = -90.
		float yMaxPosition = FishCatchingBackground.cachedTransform.localPosition.y + FishCatchingBackground.height / 2 - FishCatchingSlider.height / 2;
		float yMinPosition = yMaxPosition - FishCatchingBackground.height + FishCatchingSlider.height;

		// Если прямой ход, двигаемся от минимальной позиции к максимальной, если нет - наоборот:
		float newPosition = bReverseFishingSlider ? yMinPosition + (yMaxPosition - yMinPosition) * sliderProgress : yMaxPosition - (yMaxPosition - yMinPosition) * sliderProgress;
		UI.RepositionY(FishCatchingSlider, newPosition, true);
	}

	private void updateMobIndicators()
	{
		// Work here is throttled to once every 0.1 s of game time, set at the end of the block.
		if (Time.time >= nextMobIndicatorsUpdateTime)
		{
			int indicatorIndex = 0;

			// Обновление близлежащих мобов:
			if (!player.PlayerData.DisableRadar)
			{
				// Both sources append into the same cleared list, so nearby mobs from either are
				// shown through one shared pool of indicators.
				nearbyMobsList.Clear();
				AI.GetNPCSNearPlayer(sqrMobIndicatorMaxDistance, true, ref nearbyMobsList);
				BetterAI.GetNPCSNearPlayer(sqrMobIndicatorMaxDistance, true, ref nearbyMobsList);
				for (int i = 0; i < nearbyMobsList.size; i++)
				{
					var mobData = nearbyMobsList.buffer[i];
					showMobIndicator(null, mobData.Trans, mobData.State, mobData.SquareDistance, false, ref indicatorIndex);
				}

				// Обновление стреляющих мобов:
				for (int i = 0; i < rangedMobIndicatorsList.size; i++)
				{
					var rmData = rangedMobIndicatorsList.buffer[i];

					if (rmData.Interpolator.IsActive && rmData.Mob != null)
					{
						// A ranged mob passes its own dedicated indicator, while nearby mobs above
						// pass null, and both advance the same shared index.
						showMobIndicator(rmData.Indicator, rmData.Mob, MobState.Attacking, 0f, true, ref indicatorIndex);

						// Применяем эффект интерполяции (непрозрачность постепенно уменьшается, от 0,5 до нуля):
						rmData.Indicator.alpha = 0.5f - rmData.Interpolator.GetValue(0f);
					}
					else
					{
						// Once the fade has ended or the mob is gone, the indicator is hidden,
						// returned to the cached pool for reuse and dropped from rangedMobsMap; i
						// is decremented so the element shifted into this slot is not skipped.
						rmData.Indicator.Visible = false;
						rangedMobIndicatorsList.RemoveAt(i--);
						cachedRangedMobIndicatorsList.Add(rmData.Indicator);
						rangedMobsMap.Remove(rmData.Mob);
					}
				}
			}
				
			// Отключаем иконки мобов, если они не требуются:
			for (; indicatorIndex < mobIndicatorsList.size; indicatorIndex++)
			{
				mobIndicatorsList.buffer[indicatorIndex].Visible = false;
			}

			nextMobIndicatorsUpdateTime = Time.time + 0.1f;
		}
	}

	private void updateDamageMarks()
	{
		if (damageMarksInterpolator.IsActive)
		{
			// Marks fade from alpha 0.5 toward 0 as the interpolator value rises; only marks
			// already visible are touched, and once the interpolator stops their alpha is left as
			// it was.
			var alpha = 0.5f - damageMarksInterpolator.GetValue(0f);

			if (LeftDamageMark.Visible)
			{
				LeftDamageMark.alpha = alpha;
			}
			if (RightDamageMark.Visible)
			{
				RightDamageMark.alpha = alpha;
			}
		}
	}

	private void updateActiveTask()
	{
		if (ActiveTaskTTLLabel.Visible)
		{
			// A countdown is shown only for a generated quest; other tasks, no task, or an expired
			// time all give 0 and an empty label.
			var remainingTime = activeTask != null && activeTask.IsGeneratedQuest ? activeTask.CompletionTime - Time.time : 0f;

			ActiveTaskTTLLabel.text = remainingTime > 0f ? DayController.RSecondsToString(remainingTime) : string.Empty;
		}

		// The offset equals the progress background's height while ActiveTaskProgressBackground is
		// hidden and 0 while it is shown, and it is added to the arrow and to the quest buttons'
		// default positions.
		var progressBackgroundHeight = !ActiveTaskProgressBackground.Visible ? ActiveTaskProgressBackground.height : 0f;

		var arrow = ActiveTaskCheckButton.GetSprite(2);
		var newArrowSpritePosition = yDefaultActiveTaskCheckButtonArrowSpritePos + progressBackgroundHeight;
		// Repositioning only runs when the arrow's y differs from the target, and the quest
		// buttons' parent is moved by the same offset so both stay aligned.
		if (arrow.cachedTransform.localPosition.y != newArrowSpritePosition)
		{
			UI.RepositionY(arrow, newArrowSpritePosition, true);
			Useful.RepositionY(QuestButtons[0].CachedTransform.parent, yDefaultQuestButtonVariantsPos + progressBackgroundHeight, true);
		}
	}

	private void updateActivityTracker()
	{
		// A nextActivityTrackerUpdateTime of 0 disables ticking; otherwise the tracker ticks at
		// most once per real second, independent of time scale or pause.
		if (nextActivityTrackerUpdateTime != 0f && Time.realtimeSinceStartup >= nextActivityTrackerUpdateTime)
		{
			globalPlayerData.ActivityTracker.Tick(settings);
			nextActivityTrackerUpdateTime = Time.realtimeSinceStartup + 1f;
		}
	}

	private void updateStatus()
	{
		// Every status icon rests at this alpha; a blink runs it between MinIconsAlpha and this
		// value.
		const float maxAlpha = 0.5f;

		// Основные иконки статуса.

		HealthIcon.Phase = Debuffs.RadiationDamage.curRadationState == 0 ? 0 : 1;

		// In god mode a running health blink is stopped and the icon is restored to full alpha at
		// once.
		if (FPSPlayer.GodMode)
		{
			if (healthIconInterpolator.IsActive)
			{
				HealthIcon.alpha = maxAlpha;
				healthIconInterpolator.Stop();
			}
		}
		else
		{
			// At or below the threshold a blink starts; its direction depends on the current
			// alpha, so a dimmed icon fades up first instead of jumping.
			if (hitPoints <= settings.HUDLowPlayerHealthValue && !healthIconInterpolator.IsActive)
			{
				healthIconInterpolator.Start();
				bReverseHealthInterpolatorMode = HealthIcon.alpha < maxAlpha;
			}
			else if (hitPoints > settings.HUDLowPlayerHealthValue)
			{
				// Above the threshold a still-running or dimmed icon is forced into reverse mode,
				// restarting the interpolator if needed, so it fades back up to maxAlpha instead
				// of snapping.
				if (healthIconInterpolator.IsActive || HealthIcon.alpha < maxAlpha)
				{
					bReverseHealthInterpolatorMode = true;
					if (!healthIconInterpolator.IsActive)
					{
						healthIconInterpolator.Start();
					}
				}
			}
		}

		if (healthIconInterpolator.IsActive)
		{
			// Non-reverse mode inverts the value so the icon dims; the result maps alpha from
			// MinIconsAlpha to 0.5 and scale from 0.8 to almost 1.0, e.g. 0.5 gives scale 0.9 and
			// alpha halfway between the two.
			var interpolatedValue = healthIconInterpolator.GetValue(0f);

			if (!bReverseHealthInterpolatorMode)
			{
				interpolatedValue = 1f - interpolatedValue;
			}

			HealthIcon.alpha = MinIconsAlpha + ((maxAlpha - MinIconsAlpha) * interpolatedValue);

			var scaleFactor = 0.8f + (interpolatedValue * 0.19999999f);
			HealthIcon.width = Mathf.RoundToInt(defaultHealthIconSize.x * scaleFactor);
			HealthIcon.height = Mathf.RoundToInt(defaultHealthIconSize.y * scaleFactor);
		}
		else if (!healthIconSizeInterpolator.IsActive)
		{
			// Возврат иконки к исходным размерам и непрозрачности:
			HealthIcon.width = Mathf.RoundToInt(defaultHealthIconSize.x);
			HealthIcon.height = Mathf.RoundToInt(defaultHealthIconSize.y);

			HealthIcon.alpha = maxAlpha;
		}

		// Satiation uses the same blink logic as health, with settings.HUDLowPlayerSatiationValue
		// as its threshold and no god-mode exception.
		if (player.PlayerData.Satiation <= settings.HUDLowPlayerSatiationValue && !satiationIconInterpolator.IsActive)
		{
			satiationIconInterpolator.Start();
			bReverseSatiationInterpolatorMode = SatiationIcon.alpha < maxAlpha;
		}
		else if (player.PlayerData.Satiation > settings.HUDLowPlayerSatiationValue)
		{
			if (satiationIconInterpolator.IsActive || SatiationIcon.alpha < maxAlpha)
			{
				bReverseSatiationInterpolatorMode = true;
				if (!satiationIconInterpolator.IsActive)
				{
					satiationIconInterpolator.Start();
				}
			}
		}
		
		if (satiationIconInterpolator.IsActive)
		{
			var interpolatedValue = satiationIconInterpolator.GetValue(0f);

			if (!bReverseSatiationInterpolatorMode)
			{
				interpolatedValue = 1f - interpolatedValue;
			}

			SatiationIcon.alpha = MinIconsAlpha + ((maxAlpha - MinIconsAlpha) * interpolatedValue);

			var scaleFactor = 0.8f + (interpolatedValue * 0.19999999f);
			SatiationIcon.width = Mathf.RoundToInt(defaultSatiationIconSize.x * scaleFactor);
			SatiationIcon.height = Mathf.RoundToInt(defaultSatiationIconSize.y * scaleFactor);
		}
		else if (!satiationIconSizeInterpolator.IsActive)
		{
			SatiationIcon.width = Mathf.RoundToInt(defaultSatiationIconSize.x);
			SatiationIcon.height = Mathf.RoundToInt(defaultSatiationIconSize.y);

			SatiationIcon.alpha = maxAlpha;
		}

		// At night the morale threshold switches to HUDNightDangerousMoraleValue; a null
		// dayController falls back to the normal low-morale value.
		var sMinMorale = (dayController != null && dayController.CurrentDayTime == TimeOfTheDay.Night)
			         ? settings.HUDNightDangerousMoraleValue
			         : settings.HUDLowPlayerMoraleValue;

		if (player.PlayerData.Morale <= sMinMorale && !moraleIconInterpolator.IsActive)
		{
			moraleIconInterpolator.Start();
			bReverseMoraleInterpolatorMode = MoraleIcon.alpha < maxAlpha;
		}
		else if (player.PlayerData.Morale > sMinMorale)
		{
			if (moraleIconInterpolator.IsActive || MoraleIcon.alpha < maxAlpha)
			{
				bReverseMoraleInterpolatorMode = true;
				if (!moraleIconInterpolator.IsActive)
				{
					moraleIconInterpolator.Start();
				}
			}
		}
		
		if (moraleIconInterpolator.IsActive)
		{
			var interpolatedValue = moraleIconInterpolator.GetValue(0f);

			if (!bReverseMoraleInterpolatorMode)
			{
				interpolatedValue = 1f - interpolatedValue;
			}

			MoraleIcon.alpha = MinIconsAlpha + ((maxAlpha - MinIconsAlpha) * interpolatedValue);

			var scaleFactor = 0.8f + (interpolatedValue * 0.19999999f);
			MoraleIcon.width = Mathf.RoundToInt(defaultMoraleIconSize.x * scaleFactor);
			MoraleIcon.height = Mathf.RoundToInt(defaultMoraleIconSize.y * scaleFactor);
		}
		else if (!moraleIconSizeInterpolator.IsActive)
		{
			MoraleIcon.width = Mathf.RoundToInt(defaultMoraleIconSize.x);
			MoraleIcon.height = Mathf.RoundToInt(defaultMoraleIconSize.y);

			MoraleIcon.alpha = maxAlpha;
		}

		// In the tutorial stamina is pinned to 100 so the icon never blinks there; otherwise the
		// energy factor is scaled to a percentage and rounded, e.g. 0.149 becomes 15, which is low
		// enough to blink.
		var currentStamina = globalPlayerData.CurrentGameMode == CommonNetwork.GameModes.TUTORIAL
		                     ? 100
		                     : Mathf.RoundToInt(dayController.GetEnergyFactor() * 100f);

		if (currentStamina <= 15 && !staminaIconInterpolator.IsActive)
		{
			staminaIconInterpolator.Start();
			bReverseStaminaInterpolatorMode = StaminaIcon.alpha < maxAlpha;
		}
		else if (currentStamina > 15)
		{
			if (staminaIconInterpolator.IsActive || StaminaIcon.alpha < maxAlpha)
			{
				bReverseStaminaInterpolatorMode = true;
				if (!staminaIconInterpolator.IsActive)
				{
					staminaIconInterpolator.Start();
				}
			}
		}
		
		if (staminaIconInterpolator.IsActive)
		{
			var interpolatedValue = staminaIconInterpolator.GetValue(0f);

			if (!bReverseStaminaInterpolatorMode)
			{
				interpolatedValue = 1f - interpolatedValue;
			}

			StaminaIcon.alpha = MinIconsAlpha + ((maxAlpha - MinIconsAlpha) * interpolatedValue);

			var scaleFactor = 0.8f + (interpolatedValue * 0.19999999f);
			StaminaIcon.width = Mathf.RoundToInt(defaultStaminaIconSize.x * scaleFactor);
			StaminaIcon.height = Mathf.RoundToInt(defaultStaminaIconSize.y * scaleFactor);
		}
		else if (!staminaIconSizeInterpolator.IsActive)
		{
			StaminaIcon.width = Mathf.RoundToInt(defaultStaminaIconSize.x);
			StaminaIcon.height = Mathf.RoundToInt(defaultStaminaIconSize.y);

			StaminaIcon.alpha = maxAlpha;
		}

		// The virus icon blinks only while curRadationState equals 4 and fades back otherwise.
		var currentVirusState = Debuffs.RadiationDamage.curRadationState == 4;

		if (currentVirusState && !virusIconInterpolator.IsActive)
		{
			virusIconInterpolator.Start();
			bReverseVirusInterpolatorMode = VirusIcon.alpha < maxAlpha;
		}
		else if (!currentVirusState)
		{
			if (virusIconInterpolator.IsActive || VirusIcon.alpha < maxAlpha)
			{
				bReverseVirusInterpolatorMode = true;
				if (!virusIconInterpolator.IsActive)
				{
					virusIconInterpolator.Start();
				}
			}
		}
		
		if (virusIconInterpolator.IsActive)
		{
			var interpolatedValue = virusIconInterpolator.GetValue(0f);

			if (!bReverseVirusInterpolatorMode)
			{
				interpolatedValue = 1f - interpolatedValue;
			}

			VirusIcon.alpha = MinIconsAlpha + ((maxAlpha - MinIconsAlpha) * interpolatedValue);

			var scaleFactor = 0.8f + (interpolatedValue * 0.19999999f);
			VirusIcon.width = Mathf.RoundToInt(defaultVirusIconSize.x * scaleFactor);
			VirusIcon.height = Mathf.RoundToInt(defaultVirusIconSize.y * scaleFactor);
		}
		else if (!virusIconSizeInterpolator.IsActive)
		{
			VirusIcon.width = Mathf.RoundToInt(defaultVirusIconSize.x);
			VirusIcon.height = Mathf.RoundToInt(defaultVirusIconSize.y);

			VirusIcon.alpha = maxAlpha;
		}
	}

	private void updateTargets()
	{
		// Обновляем текущий таргет:
		CurrentTarget = null;

		UITargetData closestTarget = null;
		float closestSqDistance = 0f;

		var playerTransform = FPSPlayer.Instance.CachedTransform;
		var playerPosition = playerTransform.position;

		// Удаляем устаревшие элементы, пересчитываем ближайший таргет:
		for (var i = targetsList.size - 1; i >= 0; i--)
		{
			var td = targetsList[i];

			// Each target picks its own clock, realtimeSinceStartup or Time.time, to match how its
			// VanishingTime was measured; a destroyed target counts as expired.
			var currentTime = td.Target != null && td.Target.IsRealTime() ? Time.realtimeSinceStartup : Time.time;
			if (currentTime >= td.VanishingTime || td.Target == null)
			{
				// Отображение более не требуется:
				targetsList.RemoveAt(i);
			}
			else
			{
				var currentTargetPosition = td.Target.GetPosition();
				// По вертикали принимаем плюс-минус одинаковое расстояние (чтобы у стен всяких и т.п., которые без коллайдеров, нормально все прошло):
				playerPosition.y = currentTargetPosition.y;

				var sqDistance = (currentTargetPosition - playerPosition).sqrMagnitude;
				if (sqDistance <= settings.SqrHUDHealthBarMaxTargetDistance)
				{
					// Можно стать таргетом:
					if (closestTarget == null || sqDistance < closestSqDistance)
					{
						closestTarget = td;
						closestSqDistance = sqDistance;
					}
				}
			}
		}

		// Отображение таргета (если есть):
		if (closestTarget != null)
		{
			// The bar and label are filled from the target's progress callback before the
			// visibility test, but are hidden below if that test fails.
			var status = closestTarget.Target.ProgressDataCallback();
			this.TargetHealthBarLabel.text = status.ProgressString;
			this.TargetHealthBar.SetProgress(status.ProgressFactor, 0f, 1f, false);

			// Отображение строки прогресса здоровья - только, когда враг в зоне видимости:
			var targetPosition = closestTarget.Target.GetPosition();
			targetPosition.y += closestTarget.Target.GetHeightOffset();
			var targetPosOnScreen = UI.ProjectWorldPoint(FPSPlayer.Instance.mainCamera, targetPosition);

			// Вычисляем угол между векторами перед игрока, а также вектором направленным на врага:
			var targetPositionOnPlayerHeight = new Vector3(targetPosition.x, playerTransform.position.y, targetPosition.z);
			var direction = (targetPositionOnPlayerHeight - playerTransform.position).normalized;
			// The flattened direction ignores height; a target standing exactly at the player's
			// position gives a zero direction and a dot of 0, so it is not shown.
			var dot = Vector3.Dot(direction, playerTransform.forward);
			// 0.64 ~ cos(50)
			if (dot >= 0.64f && dot <= 1f && targetPosOnScreen.y < 1536f)
			{
				// The projected point is clamped into HealthBarArea on both axes, so a target near
				// the screen edge pins the bar to the area's border.
				if (targetPosOnScreen.x < HealthBarArea.x)
				{
					targetPosOnScreen.x = HealthBarArea.x;
				}
				else if (targetPosOnScreen.x > HealthBarArea.x + HealthBarArea.width)
				{
					targetPosOnScreen.x = HealthBarArea.x + HealthBarArea.width;
				}

				if (targetPosOnScreen.y < HealthBarArea.y)
				{
					targetPosOnScreen.y = HealthBarArea.y;
				}
				else if (targetPosOnScreen.y > HealthBarArea.y + HealthBarArea.height)
				{
					targetPosOnScreen.y = HealthBarArea.y + HealthBarArea.height;
				}
				
				UI.RepositionXY(TargetHealthBar, targetPosOnScreen.x, targetPosOnScreen.y, true);
			}
			else
			{
				// A target outside the view cone or above the screen cut-off is dropped, which
				// both hides the bar and leaves CurrentTarget null.
				closestTarget = null;
			}
			
			CurrentTarget = closestTarget;
		}

		TargetHealthBarLabel.Visible = (closestTarget != null);
		TargetHealthBar.Visible = (closestTarget != null);
	}

	private void updateBrokenArmorIndicators()
	{
		var bodyArmor = player.InventorySlots.GetItemForSlot((int) BasicBodyItem.SlotIDs.BodyArmor);
		var head = player.InventorySlots.GetItemForSlot((int) BasicBodyItem.SlotIDs.Head);
		var nvgArmor = player.InventorySlots.GetItemForSlot((int) BasicBodyItem.SlotIDs.NVGArmor);
		// Basic armor counts as broken when any one of the body, head or NVG armor slots holds a
		// broken item; empty slots are ignored.
		var isBasicArmorBroken = (bodyArmor != null && bodyArmor.IsBroken) || (head != null && head.IsBroken) || (nvgArmor != null && nvgArmor.IsBroken);

		var isBallisticArmorBroken = false;

		// Plates are checked only on SECONDARY maps: the 7 slots starting at FirstArtifactSlot are
		// scanned, and the scan stops at the first broken ARMOR item.
		if (Useful.GetCurrentMapType() == MapTypes.SECONDARY)
		{
			for (var i = 0; i < 7; i++)
			{
				var ballisticArmorItem = player.InventorySlots.GetItemForSlot((int)InventorySlots.MainSlotGroupIDs.FirstArtifactSlot + i);

				if (ballisticArmorItem != null && ballisticArmorItem.Type == Item.Types.ARMOR && ballisticArmorItem.IsBroken)
				{
					isBallisticArmorBroken = true;
					break;
				}
			}
		}

		// Первичность базовой брони в отображении иконки:

		if (isBallisticArmorBroken)
		{
			// The plate icon takes the first position unless the basic armor icon is also shown,
			// in which case it moves to the second, so the basic icon keeps the first slot.
			UI.RepositionY(BrokenArmorPlateIndicator, !isBasicArmorBroken ? yFirstArmorIndicatorPos : ySecondArmorIndicatorPos, true);
		}

		this.BrokenArmorIndicator.Visible = isBasicArmorBroken;
		this.BrokenArmorPlateIndicator.Visible = isBallisticArmorBroken;
	}

	private void updatePickupButton()
	{
		// With auto loot on everything is hidden and the remembered nearest objects are cleared,
		// so after auto loot is turned off the change check below fires and the icon is reloaded.
		if (globalPlayerData.Settings.AutoLootPickup)
		{
			if (pickupButton != null)
			{
				pickupButton.Visible = false;
			}
			this.lastNearestPickupObject = null;
			this.lastNearestThrowableObject = null;

			LootPickupButton.Visible = false;

			return;
		}

		// The 3D pickup button is registered lazily on first use and then reused; its
		// DynamicIconSubFolder ends up as "Items" and it starts hidden.
		if (pickupButton == null)
		{
			pickupButton = Register3DButton(ThreeDimensionalButtonTypes.PICKUP, Vector3.zero, 0f);
			pickupButton.Button.DynamicIconSubFolder = "HUD";
			pickupButton.Button.SecondaryDynamicIcon = "hand_indicator";
			pickupButton.Button.DynamicIconSubFolder = "Items";
			pickupButton.Button.onClickAction = on3DPickupButtonClick;
			pickupButton.Visible = false;
		}

		// Определяем, есть ли вообще, что подобрать:
		PickupObject closestPickupObject = PickupObject.NearestPickupObject;
		// Если видимых для подбора объектов нету, ищем ближайший невидимый объект для подбора:
		if (closestPickupObject == null)
		{
			closestPickupObject = PickupObject.NearestNonVisbilePickupObject;
		}
		
		Throwable closestThrowableObject = null;
		// Throwables are searched only when no pickup object, visible or not, is near, so pickup
		// objects always take priority.
		if (closestPickupObject == null)
		{
			closestThrowableObject = Throwable.NearestThrowableObject;
			// Если видимых для подбора объектов нету, ищем ближайший невидимый объект для подбора:
			if (closestThrowableObject == null)
			{
				closestThrowableObject = Throwable.NearestNonVisbileThrowableObject;
			}
		}
		
		var anythingNearby = closestPickupObject != null || closestThrowableObject != null;
		// Обновляем иконку, если она изменилась (другой pickup-item):
		var isClosestPickupObjectChanged = this.lastNearestPickupObject != closestPickupObject || this.lastNearestThrowableObject != closestThrowableObject;

		pickupButton.Visible = anythingNearby;
		LootPickupButton.Visible = anythingNearby;

		// The icon is reloaded only when the nearest object changes; for a throwable it comes from
		// its shop item and stays empty if no shop item is found.
		if (anythingNearby && isClosestPickupObjectChanged)
		{
			string closestPickupObjectDynamicIconName = string.Empty;
			if (closestPickupObject != null)
			{
				closestPickupObjectDynamicIconName = closestPickupObject.GetItemData().IconName;
			}
			else
			{
				var shopItem = ShopsManager.S.GetAnyShopItem(closestThrowableObject.ItemID);
				if (shopItem != null)
				{
					closestPickupObjectDynamicIconName = shopItem.IconName;
				}
			}

			pickupButton.Button.DynamicIcon = closestPickupObjectDynamicIconName;
		}

		// Позиционирование кнопки:
		if (anythingNearby)
		{
			// The button is re-initialized at the object's position on every call so it follows
			// the object as it moves.
			var closestPickupObjectPosition = closestPickupObject != null ? closestPickupObject.CachedTransform.position : closestThrowableObject.CachedTransform.position;
			pickupButton.Initialize(closestPickupObjectPosition, settings.ManualPickupButtonHeightOffset);
		}

		// Выставляем сразу же указатели на ближайший pickup-object:
		this.lastNearestPickupObject = closestPickupObject;
		this.lastNearestThrowableObject = closestThrowableObject;
	}

	private void on3DPickupButtonClick(UICustomButton button)
	{
		// A pickup object takes priority over a throwable, matching updatePickupButton; if both
		// are null the click does nothing.
		if (lastNearestPickupObject != null)
		{
			lastNearestPickupObject.TryToPickItem();
		}
		else if (lastNearestThrowableObject != null)
		{
			lastNearestThrowableObject.TryToPick();
		}
	}

	private void onConstructionModeButtonClick(UICustomButton button)
	{
		// The toggle is stored in the player's data first and then copied into HUD's own
		// IsConstructionMode; the icon is "survival_mode" while construction mode is on and
		// "construction_mode" while it is off.
		player.PlayerData.IsConstructionMode = !player.PlayerData.IsConstructionMode;
		ConstructionModeButton.DynamicIcon = player.PlayerData.IsConstructionMode ? "survival_mode" : "construction_mode";

		IsConstructionMode = player.PlayerData.IsConstructionMode;
	}
}
