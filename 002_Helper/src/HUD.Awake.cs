/*
 * Sets up the HUD once, when Unity wakes the component. It caches shared singletons and loads the
 * map's music. It builds fixed pools of hidden buttons (artifact indicators, craft shortcuts,
 * campfire fuel, contracts, special offers, debuffs, belt slots). On phone resolutions it enlarges
 * most widgets by 1.5, 2 or 1.9. Each step measures a widget's growth before scaling and feeds
 * that growth into running offsets, so the widgets that follow shift with it. Default sizes and
 * positions are recorded after that branch, so on phones they hold the scaled layout. Last, it
 * computes touch areas, squared distance limits and interpolators, and hooks the click, debuff and
 * screen-resize callbacks.
 */
using UnityEngine;
using System;
using System.Linq;
using Debuffs;

public partial class HUD : CachedMonoBehaviour, ISupportGamePad
{
	#region Private Methods

	/// <summary>
	/// Runs the whole setup in one pass, and the order of steps matters. Pools must exist before
	/// the phone branch scales their first elements. Defaults must be read after that branch. Event
	/// subscriptions come last, once every widget they touch is ready.
	/// </summary>
	void Awake()
	{
		// Singletons are cached into fields that the other parts of this partial class read. The
		// player is read here as well, so GameClient.player must already be set when this
		// component wakes, because the ConstructionModeButton icon and the debuff hookup at the
		// end both dereference it.
		locale = Locale.Instance;
		player = GameClient.player;
		globalPlayerData = GlobalPlayerData.S;
		settings = GameSettings.S;
		uiColors = UIColors.Instance;
		recipesManager = RecipesManager.S;
		shopManager = ShopsManager.S;
		iapData = IAPData.S;
		artifactsDescriptions = ArtifactsDescriptions.S;

		// The PRIMARY map loads the "Music" prefab, and every other map type loads "Music 2". The
		// instance is created at the scene root and is not kept in a field. If the resource is
		// missing, Resources.Load returns null, Instantiate throws, and the rest of Awake is
		// skipped.
		GameObject musicPrefab = Resources.Load<GameObject>(Useful.GetCurrentMapType() == MapTypes.PRIMARY ? "Music" : "Music 2");
		Instantiate(musicPrefab);

		// The blackout texture is sized to the UI root's active resolution as it is at wake time.
		BlackoutTexture.width = UIRoot.Root.activeWidth;
		BlackoutTexture.height = UIRoot.Root.activeHeight;

		// Only the crosshair widget's width and height are stored here. The phone branch enlarges
		// the crosshair through its transform's localScale, so this stored size keeps the authored
		// widget size on every device.
		defaultCrosshairSize.x = Crosshair.width;
		defaultCrosshairSize.y = Crosshair.height;

		// The indicator's starting shader is kept in a field, so the original is still available
		// after any other code assigns a different one.
		defaultQuestIndicatorTextureShader = QuestIndicator.DynamicTexture.shader;

		// Starting state: the auto-attack fill is empty, and the blocked, quest and placeholder
		// indicators are hidden.
		AutoAttackIndicator.fillAmount = 0f;
		AutoAttackBlockedIndicator.Visible = false;
		QuestIndicator.Visible = false;
		PlaceholderIndicator.Visible = false;
		// Both the quest indicator and the placeholder indicator open the minimap window when
		// clicked.
		QuestIndicator.CollisionControl.onClickAction = OpenMiniMapWindow;
		PlaceholderIndicator.CollisionControl.onClickAction = OpenMiniMapWindow;

		LeftDamageMark.Visible = false;
		RightDamageMark.Visible = false;

		TreasureIndicator.Visible = false;
		IndicatorButton.Visible = false;

		IsFishing = false;

		// Each button or crosshair animation gets its own interpolator, built from a dedicated
		// curve in UIAnimationCurves.
		inventoryButtonInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDInventoryButtonCurve, true);
		recipesButtonInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDRecipesButtonCurve, true);
		tasksButtonInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDTasksButtonCurve, true);
		crosshairInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.UICrosshairAnimationCurve, true);
		timeIndicatorInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDTimeIndicatorCurve, true);

		audioManager = GetComponent<AudioManager>();
		bluePrintsManager = BlueprintsManager.S;

		// The phone aspect flag is used in only two places: the debuff button count below and the
		// task details multiplier in the phone branch.
		bool bIsPhoneAspectRatio;
		// Every phone-specific size and position change in this method depends on this flag.
		bPhonesResolution = Useful.IsPhoneResolution(out bIsPhoneAspectRatio);

		// The six artifact indicators are created once under their group, share one click handler
		// and start hidden. Other code fills them in and shows them.
		for (int i = 0; i < 6; i++)
		{
			UIArtifactIndicatorButton artifactButton = UI.AddUIObject<UIArtifactIndicatorButton>(ArtifactIndicatorsGroup.CachedGameObject, ArtifactIndicatorPrefab);
			artifactIndicators.Add(artifactButton);
			artifactButton.onClickAction = onArtifactIndicatorButtonClick;
			artifactButton.Visible = false;
		}
		// Ten craft shortcut buttons come from the same prefab. They share one click handler and
		// start hidden.
		GameObject CraftShortcutPrefabObject = CraftShortcutPrefab;
		for (Byte i = 0; i < 10; i++)
		{
			UICraftShortcutButton craftButton = UI.AddUIObject<UICraftShortcutButton>(CraftShortcutsGroup.CachedGameObject, CraftShortcutPrefabObject);
			craftShortcutButtons.Add(craftButton);
			craftButton.onClickAction = onCraftShortcutButtonClick;
			craftButton.Visible = false;
		}
		for (int i = 0; i < 10; i++)
		{
			UICustomButton fuelButton = UI.AddUIObject<UICustomButton>(CampfireFuelGroup.CachedGameObject, CampfireFuelButtonPrefab);
			campfireFuelButtons.Add(fuelButton);

			// On phone resolutions, the first two labels of each fuel button are fixed at font
			// size 20.
			if (bPhonesResolution)
			{
				fuelButton.GetLabel(0).fontSize = 20;
				fuelButton.GetLabel(1).fontSize = 20;
			}

			fuelButton.onClickAction = onCampfireFuelButtonClick;
			fuelButton.DynamicIconSubFolder = "Items";
			fuelButton.Visible = false;
		}
		// Two contract buttons are created. They use the same click handler as the special offer
		// buttons.
		for (int i = 0; i < 2; i++)
		{
			UICustomButton contractButton = UI.AddUIObject<UICustomButton>(ContractsGroup.CachedGameObject, ContractPrefab);
			contractButton.DynamicIconSubFolder = "Items";
			contractButton.onClickAction = onSpecialOfferButtonClick;

			// All contract buttons come from one prefab, so the first button's label colour is
			// stored as the default contract label colour.
			if (i == 0)
				defaultContractButtonLabelColor = contractButton.GetLabel(0).color;
			contractButtons.Add(contractButton);

			contractButton.Visible = false;
		}
		// Four special offer buttons are created, with item icons and the shared offer click
		// handler.
		for (int i = 0; i < 4; i++)
		{
			UICustomButton specialOfferButton = UI.AddUIObject<UICustomButton>(SpecialOffersGroup.CachedGameObject, SpecialOfferPrefab);
			specialOfferButton.DynamicIconSubFolder = "Items";
			specialOfferButton.onClickAction = onSpecialOfferButtonClick;
			specialOfferButtons.Add(specialOfferButton);

			specialOfferButton.Visible = false;
		}

		// How many debuff buttons are created. Off phones: 6 on the PRIMARY map, 5 elsewhere. On
		// phones the PRIMARY map gets 4 with a phone aspect ratio and 5 without, and other maps
		// get 2 or 3. Example: a secondary map on a phone-resolution, phone-aspect screen gets 2
		// buttons.
		bool bIsPrimaryMap = Useful.GetCurrentMapType() == MapTypes.PRIMARY;
		int debuffButtonsCount = bIsPrimaryMap ? 6 : 5;
		if (bPhonesResolution)
		{
			if (bIsPrimaryMap)
				debuffButtonsCount = bIsPhoneAspectRatio ? 4 : 5;
			else
				debuffButtonsCount = bIsPhoneAspectRatio ? 2 : 3;
		}
		for (int i = 0; i < debuffButtonsCount; i++)
		{
			UIDebuffButton debuffButton = UI.AddUIObject<UIDebuffButton>(DebuffsGroup.CachedGameObject, DebuffButtonPrefab);
			debuffButtonsList.Add(debuffButton);
			debuffButton.Visible = false;
		}

		// Seven belt slots are created, with their second label hidden. Both a normal press and a
		// press on a disabled slot go to onSlotButtonPress, so disabled slots still reach the
		// handler.
		for (int i = 0; i < 7; i++)
		{
			UIBeltButton slotButton = UI.AddUIObject<UIBeltButton>(SlotsGroup.CachedGameObject, SlotButtonPrefab);
			slotButton.GetLabel(1).Visible = false;
			slotButton.onClickAction = onSlotButtonClick;
			slotButton.onPressAction = onSlotButtonPress;
			slotButton.onDisabledPressAction = onSlotButtonPress;
			slotButtons.Add(slotButton);
		}

		ActiveTaskProgressBackground_Standalone.Visible = false;
		ActiveTaskProgressLabel_Standalone.Visible = false;
		ActiveTaskCheckButton_Standalone.Visible = false;
		ActiveTaskCompletionIcon_Standalone.Visible = false;

		// The first slot's bar width is read before any phone scaling. In the phone belt loop,
		// every slot's bar is reset to this width before ScaleContents, so all bars scale from the
		// same base.
		int initialSlotProgressBarWidth = slotButtons[0].ProgressBar.Bar.width;

		// These build NGUI inline colour prefixes of the form "[RRGGBB]" from the UI palette. For
		// example, pure red becomes "[FF0000]". Only the opening tag is stored here.
		encodedInsufficientAmountColor = "[" + NGUIText.EncodeColor(uiColors.InsufficientCollectiblesColor) + "]";
		encodedAllIngredientsAddedColor = "[" + NGUIText.EncodeColor(uiColors.RadarPlayerColor) + "]";
		encodedNPCColor = "[" + NGUIText.EncodeColor(uiColors.NPCDialogColor) + "]";
		encodedPlayerColor = "[" + NGUIText.EncodeColor(uiColors.PlayerDialogColor) + "]";

		// The slot group is laid out before UpdateBelt(true) fills the slots. UpdateBelt runs
		// again near the end, after the phone branch has rescaled the belt.
		SlotsGroup.Reposition();
		UpdateBelt(true);

		// Clicking the task details area unchecks the active task button and sets the closure time
		// to zero.
		TaskDetailsCollisionControl.onClickAction = () =>
		{
			ActiveTaskCheckButton.IsChecked = false;
			taskDetailsClosureTime = 0f;
		};

		// The push-off button shows the "unarmed_weapon" item icon and starts hidden.
		PushOffButton.onClickAction = onPushOffButtonClick;
		PushOffButton.DynamicIconSubFolder = "Items";
		PushOffButton.DynamicIcon = "unarmed_weapon";
		PushOffButton.Visible = false;

		LootPickupButton.onClickAction = on3DPickupButtonClick;
		LootPickupButton.DynamicIconSubFolder = "HUD";
		LootPickupButton.DynamicIcon = "hand";

		ConstructionModeButton.onClickAction = onConstructionModeButtonClick;
		ConstructionModeButton.DynamicIconSubFolder = "HUD";
		// The icon is picked from the player's current construction flag: true shows
		// "survival_mode", false shows "construction_mode".
		ConstructionModeButton.DynamicIcon = player.PlayerData.IsConstructionMode ? "survival_mode" : "construction_mode";

		// The checkpoint save indicator gets its localized text and two small HUD textures, then
		// all three parts are hidden.
		SaveIndicatorLabel.text = locale.Get("UI/HUD/CheckpointSave");
		UI.LoadDynamicTexture(SaveIndicatorTexture, "/HUD/loading_circle_small");
		UI.LoadDynamicTexture(SaveIndicatorOverlayTexture, "/HUD/skull_red_small");

		SaveIndicatorLabel.Visible = false;
		SaveIndicatorTexture.Visible = false;
		SaveIndicatorOverlayTexture.Visible = false;

		TargetHealthBarLabel.Visible = false;
		TargetHealthBar.Visible = false;

		// Both joystick textures are loaded and hidden.
		UI.LoadDynamicTexture(JoystickBackground, "/HUD/JoystickBackground");
		UI.LoadDynamicTexture(Joystick, "/HUD/Joystick");
		JoystickBackground.Visible = false;
		Joystick.Visible = false;
		// Off phones, the joystick widgets and the stick radius are halved. Widget sizes are ints,
		// so odd sizes round down: a width of 101 becomes 50.
		if (!bPhonesResolution)
		{
			JoystickBackground.width /= 2;
			JoystickBackground.height /= 2;
			Joystick.width /= 2;
			Joystick.height /= 2;
			MoveStickRadius /= 2;
		}

		// The original radius is stored after any halving but before the logical multiplier is
		// applied. For example, a radius of 100 on a non-phone screen is stored as 50, then
		// becomes 100 with a multiplier of 2.
		MoveStickOriginalRadius = MoveStickRadius;
		MoveStickRadius *= UIRoot.LogicalMultiplier;

		VirusIcon.Visible = false;
		VirusGradeIcon.Visible = false;
		PlayerVirusLabel.Visible = false;

		CraftIndicator.Visible = false;
		CraftIndicatorLabel.Visible = false;

		// The characteristics panel is widened once here by the authored primary-map delta. The
		// phone branch later scales this already widened width and also rescales the stored delta
		// on its own.
		CharacteristicsBackground.alpha = 0.3764705882352941f;
		TimeIndicatorOverlay.alpha = 0.3764705882352941f;
		CharacteristicsBackground.width += PrimaryMapCharacteristicsBackgroundWidthDelta;
		// The night message indicator starts with the same radius as the arrow indicators. Phones
		// scale it by 1.5 later.
		NightMessageIndicatorRadius = ArrowIndicatorsRadius;

		FlashbackMessageSkipLabel.Visible = false;

		// The radar is hidden and its object hierarchy is deactivated.
		RadarBackground.Visible = false;
		RadarObjects.SetActive(false);

		// The debuff group is placed at local y of -20. Later phone offsets are computed from this
		// position.
		Useful.RepositionY(DebuffsGroup.CachedTransform, -20f);

		// The flashback texture is a square whose side equals the screen height, and the two black
		// fillers cover the side bands. At 1920x1080: fillerWidth = round(840 × 0.5) + 4 = 424,
		// and the fillers sit at x = ±(960 + 4) = ±964.
		FlashbackTexture.width = UIRoot.Root.activeHeight;
		FlashbackTexture.height = FlashbackTexture.width;
		UI.LoadDynamicTexture(LeftFlashbackFiller, "/HUD/black");
		UI.LoadDynamicTexture(RightFlashbackFiller, "/HUD/black");
		float fillerOffsetDelta = Mathf.Round(UIRoot.Root.activeWidth * 0.5f) + 4;
		int fillerWidth = Mathf.RoundToInt((UIRoot.Root.activeWidth - UIRoot.Root.activeHeight) * 0.5f) + 4;
		LeftFlashbackFiller.width = fillerWidth;
		LeftFlashbackFiller.height = FlashbackTexture.height;
		RightFlashbackFiller.width = fillerWidth;
		RightFlashbackFiller.height = FlashbackTexture.height;
		UI.RepositionX(LeftFlashbackFiller, -fillerOffsetDelta);
		UI.RepositionX(RightFlashbackFiller, fillerOffsetDelta);

		UI.LoadDynamicTexture(MapDynamicTexture, "/HUD/QuestIcon_map");

		// Both armor indicator y positions are stored before anything moves. The phone branch only
		// changes the x of BrokenArmorIndicator.
		yFirstArmorIndicatorPos = BrokenArmorIndicator.cachedTransform.localPosition.y;
		ySecondArmorIndicatorPos = BrokenArmorPlateIndicator.cachedTransform.localPosition.y;
		UI.LoadDynamicTexture(BrokenArmorIndicator, "/Items/coat");
		UI.LoadDynamicTexture(BrokenArmorPlateIndicator, "/Items/steel_plate");
		BrokenArmorIndicator.Visible = false;
		BrokenArmorPlateIndicator.Visible = false;

		// This delta stays zero unless the phone branch sets it from the scaled width delta.
		PrimaryMapDebuffsGroupXDelta = 0f;

		// The phone layout pass follows one pattern throughout. Before resizing a widget, it
		// computes growth = size × multiplier − size, then shifts the widget and its neighbours by
		// all or part of that growth. Example: a 40-pixel icon at 1.5 grows by 20 and is shifted
		// by 10.
		if (bPhonesResolution)
		{
			float scaleMultiplier = 2f;
			Vector3 scale = new Vector3(scaleMultiplier, scaleMultiplier, scaleMultiplier);

			// The crosshair and both auto-attack indicators are doubled through their transforms,
			// so their widget sizes stay unchanged.
			Crosshair.cachedTransform.localScale = scale;
			AutoAttackIndicator.cachedTransform.localScale = scale;
			AutoAttackBlockedIndicator.cachedTransform.localScale = scale;

			CurrentTargetLabel.fontSize = Mathf.RoundToInt(CurrentTargetLabel.fontSize * scaleMultiplier);

			scaleMultiplier = 1.5f;

			// The header's local x is read before reparenting, because assigning Transform.parent
			// keeps the world position and recomputes localPosition. Both headers then move under
			// the top-left anchor with a left pivot, at the negated original x and the phone
			// header y.
			float xDefaultCampfireFuelHeaderXPos = CampfireFuelHeaderLabel.cachedTransform.localPosition.x;
			CampfireFuelHeaderLabel.cachedTransform.parent = TopLeftAnchor;
			CampfireFuelHeaderLabel.pivot = UIWidget.Pivot.Left;
			UI.RepositionXY(CampfireFuelHeaderLabel, -xDefaultCampfireFuelHeaderXPos, iPhoneCampfireHeaderLabelsYPosition);
			ConstructionHeaderLabel.cachedTransform.parent = TopLeftAnchor;
			ConstructionHeaderLabel.pivot = UIWidget.Pivot.Left;
			UI.RepositionXY(ConstructionHeaderLabel, -xDefaultCampfireFuelHeaderXPos, iPhoneCampfireHeaderLabelsYPosition);

			// The fuel group is left-aligned and moved to fixed phone coordinates under the
			// top-left anchor.
			CampfireFuelGroup.alignment = UIControlsGroup.Alignment.LEFT;
			CampfireFuelGroup.CachedTransform.parent = TopLeftAnchor;
			Useful.RepositionXY(CampfireFuelGroup.CachedTransform, iPhoneCampfireFuelGroupXPosition, iPhoneCampfireFuelGroupYPosition);

			CraftHeaderLabel.fontSize = Mathf.RoundToInt(CraftHeaderLabel.fontSize * scaleMultiplier);
			CampfireFuelHeaderLabel.fontSize = Mathf.RoundToInt(CampfireFuelHeaderLabel.fontSize * scaleMultiplier);
			ConstructionActionsLabel.fontSize = Mathf.RoundToInt(ConstructionActionsLabel.fontSize * scaleMultiplier);
			ConstructionHeaderLabel.fontSize = Mathf.RoundToInt(ConstructionHeaderLabel.fontSize * scaleMultiplier);
			PauseLabel.fontSize = Mathf.RoundToInt(PauseLabel.fontSize * scaleMultiplier);

			// The first button's height growth is measured before the loop scales it. After the
			// loop, it moves the whole debuff group down by half that growth.
			float newDebuffButtonHeightDelta = debuffButtonsList[0].GetScaleHeightDelta(scaleMultiplier);
			for (int i = 0; i < debuffButtonsList.Count; i++)
			{
				UIDebuffButton debuffButton = debuffButtonsList[i];

				float widthDelta = debuffButton.GetScaleWidthDelta(scaleMultiplier);
				float heightDelta = debuffButton.GetScaleHeightDelta(scaleMultiplier);

				// Each button is made visible only while ScaleContents runs, and ends hidden as it
				// was created.
				debuffButton.Visible = true;
				debuffButton.ScaleContents(scaleMultiplier, scaleMultiplier);
				debuffButton.Visible = false;

				// The label's own growth from the larger font is added to the button's growth. The
				// label then moves right by half the width total and down by half the height
				// total. Example: the button grows 20×20 and the label goes from 60×20 to 90×30,
				// giving totals of 50 and 30, so the label moves +25 and −15.
				UILabel debuffButtonLabel = debuffButton.GetLabel(0);
				int oldButtonLabelWidth = debuffButtonLabel.width;
				int oldButtonLabelHeight = debuffButtonLabel.height;
				debuffButtonLabel.fontSize = Mathf.RoundToInt(debuffButtonLabel.fontSize * scaleMultiplier);

				widthDelta += debuffButtonLabel.width - oldButtonLabelWidth;
				heightDelta += debuffButtonLabel.height - oldButtonLabelHeight;

				UI.RepositionXY(debuffButtonLabel,
					debuffButtonLabel.cachedTransform.localPosition.x + widthDelta * 0.5f,
					debuffButtonLabel.cachedTransform.localPosition.y - heightDelta * 0.5f);
			}

			Useful.RepositionY(DebuffsGroup.CachedTransform, DebuffsGroup.CachedTransform.localPosition.y - newDebuffButtonHeightDelta * 0.5f);

			// The characteristics panel grows by 1.5. The extra height starts
			// additionalTimeIndicatorYOffset, which pushes the time indicator and the groups below
			// it downward. Example: a height of 60 becomes 90, so the offset starts at 30.
			scaleMultiplier = 1.5f;
			float characteristicsBackgroundHeight = CharacteristicsBackground.height * scaleMultiplier;
			float additionalTimeIndicatorYOffset = characteristicsBackgroundHeight - CharacteristicsBackground.height;

			// The pre-scale width is kept for the debuff group's x shift at the end of the weapon
			// section.
			int characteristicsBackgroundWidth = CharacteristicsBackground.width;
			CharacteristicsBackground.width = Mathf.RoundToInt(CharacteristicsBackground.width * scaleMultiplier);
			CharacteristicsBackground.height = Mathf.RoundToInt(characteristicsBackgroundHeight);

			// The primary-map delta is scaled, and half of it becomes the debuff group x delta.
			// Example: a delta of 40 becomes 60, giving 30.
			PrimaryMapCharacteristicsBackgroundWidthDelta = Mathf.RoundToInt(PrimaryMapCharacteristicsBackgroundWidthDelta * scaleMultiplier);
			PrimaryMapDebuffsGroupXDelta = Mathf.RoundToInt(PrimaryMapCharacteristicsBackgroundWidthDelta * 0.5f);

			// All five characteristic icons take HealthIcon's new size. With a 40-pixel icon, the
			// new size is 60, the growth is 20 and the half offset is 10. The gap between the
			// health label and its icon is also scaled by 1.5, so a gap of 50 becomes 75.
			float characteristicIconSizeDelta = HealthIcon.width * scaleMultiplier;
			float characteristicIconSizes = characteristicIconSizeDelta - HealthIcon.width;
			float characteristicIconOffset = characteristicIconSizes * 0.5f;
			int characteristicIconNewSize = Mathf.RoundToInt(characteristicIconSizeDelta);
			int characteristicLabelNewFontSize = Mathf.RoundToInt(PlayerHealthLabel.fontSize * scaleMultiplier);
			float characteristicLabelHorizontalOffset = PlayerHealthLabel.cachedTransform.localPosition.x - HealthIcon.cachedTransform.localPosition.x;
			float characteristicLabelNewHorizontalOffset = characteristicLabelHorizontalOffset * scaleMultiplier;

			HealthIcon.width = characteristicIconNewSize;
			HealthIcon.height = characteristicIconNewSize;

			SatiationIcon.width = characteristicIconNewSize;
			SatiationIcon.height = characteristicIconNewSize;

			MoraleIcon.width = characteristicIconNewSize;
			MoraleIcon.height = characteristicIconNewSize;

			StaminaIcon.width = characteristicIconNewSize;
			StaminaIcon.height = characteristicIconNewSize;

			VirusIcon.width = characteristicIconNewSize;
			VirusIcon.height = characteristicIconNewSize;

			PlayerHealthLabel.fontSize = characteristicLabelNewFontSize;
			PlayerSatiationLabel.fontSize = characteristicLabelNewFontSize;
			PlayerMoraleLabel.fontSize = characteristicLabelNewFontSize;
			PlayerStaminaLabel.fontSize = characteristicLabelNewFontSize;
			PlayerVirusLabel.fontSize = characteristicLabelNewFontSize;

			float virusGradeIconWidthDelta = VirusGradeIcon.width * scaleMultiplier;
			float virusGradeIconWidthOffset = virusGradeIconWidthDelta - VirusGradeIcon.width;
			float virusGradeWidthOffset = virusGradeIconWidthOffset * 0.5f;

			float virusGradeIconHeightDelta = VirusGradeIcon.height * scaleMultiplier;
			float virusGradeIconHeightOffset = virusGradeIconHeightDelta - VirusGradeIcon.height;
			float virusGradeHeightOffset = virusGradeIconHeightOffset * 0.5f;

			VirusGradeIcon.width = Mathf.RoundToInt(virusGradeIconWidthDelta);
			VirusGradeIcon.height = Mathf.RoundToInt(virusGradeIconHeightDelta);

			// firstCharacteristicOffset moves each icon further right than the one before. After
			// each icon, it grows by the new label gap minus the half offset. With an offset of 10
			// and a gap of 75, the icons shift by 10, 75, 140, 205 and 270. Each label is placed
			// from its icon's new x.
			float firstCharacteristicOffset = characteristicIconOffset;

			UI.RepositionXY(HealthIcon,
				HealthIcon.cachedTransform.localPosition.x + firstCharacteristicOffset,
				HealthIcon.cachedTransform.localPosition.y - characteristicIconOffset);
			firstCharacteristicOffset += characteristicLabelNewHorizontalOffset - characteristicIconOffset;
			UI.RepositionXY(PlayerHealthLabel,
				HealthIcon.cachedTransform.localPosition.x + characteristicIconOffset + characteristicLabelNewHorizontalOffset,
				PlayerHealthLabel.cachedTransform.localPosition.y - characteristicIconOffset);

			UI.RepositionXY(SatiationIcon,
				SatiationIcon.cachedTransform.localPosition.x + firstCharacteristicOffset,
				SatiationIcon.cachedTransform.localPosition.y - characteristicIconOffset);
			firstCharacteristicOffset += characteristicLabelNewHorizontalOffset - characteristicIconOffset;
			UI.RepositionXY(PlayerSatiationLabel,
				SatiationIcon.cachedTransform.localPosition.x + characteristicIconOffset + characteristicLabelNewHorizontalOffset,
				PlayerSatiationLabel.cachedTransform.localPosition.y - characteristicIconOffset);

			UI.RepositionXY(MoraleIcon,
				MoraleIcon.cachedTransform.localPosition.x + firstCharacteristicOffset,
				MoraleIcon.cachedTransform.localPosition.y - characteristicIconOffset);
			firstCharacteristicOffset += characteristicLabelNewHorizontalOffset - characteristicIconOffset;
			UI.RepositionXY(PlayerMoraleLabel,
				MoraleIcon.cachedTransform.localPosition.x + characteristicIconOffset + characteristicLabelNewHorizontalOffset,
				PlayerMoraleLabel.cachedTransform.localPosition.y - characteristicIconOffset);

			UI.RepositionXY(StaminaIcon,
				StaminaIcon.cachedTransform.localPosition.x + firstCharacteristicOffset,
				StaminaIcon.cachedTransform.localPosition.y - characteristicIconOffset);
			firstCharacteristicOffset += characteristicLabelNewHorizontalOffset - characteristicIconOffset;
			UI.RepositionXY(PlayerStaminaLabel,
				StaminaIcon.cachedTransform.localPosition.x + characteristicIconOffset + characteristicLabelNewHorizontalOffset,
				PlayerStaminaLabel.cachedTransform.localPosition.y - characteristicIconOffset);

			UI.RepositionXY(VirusIcon,
				VirusIcon.cachedTransform.localPosition.x + firstCharacteristicOffset,
				VirusIcon.cachedTransform.localPosition.y - characteristicIconOffset);
			// For the last label, the grade icon's width growth is also subtracted, so the virus
			// grade icon lands next to the virus label instead of one full step further right.
			firstCharacteristicOffset += characteristicLabelNewHorizontalOffset - characteristicIconOffset - virusGradeIconWidthOffset;
			UI.RepositionXY(PlayerVirusLabel,
				VirusIcon.cachedTransform.localPosition.x + characteristicIconOffset + characteristicLabelNewHorizontalOffset,
				PlayerVirusLabel.cachedTransform.localPosition.y - characteristicIconOffset);
			UI.RepositionXY(VirusGradeIcon,
				VirusGradeIcon.cachedTransform.localPosition.x + firstCharacteristicOffset,
				VirusGradeIcon.cachedTransform.localPosition.y - characteristicIconOffset);

			// The minimap icon on the time indicator grows by 1.5. The overlay moves down by the
			// panel's extra height plus half the icon's growth. The full icon growth is then added
			// to the running y offset for the items that follow.
			scaleMultiplier = 1.5f;
			float timeIndicatorMapTextureDelta = MapDynamicTexture.width * scaleMultiplier;
			float timeIndicatorMapTextureOffset = timeIndicatorMapTextureDelta - MapDynamicTexture.width;

			UI.RepositionY(TimeIndicatorOverlay,
				TimeIndicatorOverlay.cachedTransform.localPosition.y - additionalTimeIndicatorYOffset - timeIndicatorMapTextureOffset * 0.5f);
			additionalTimeIndicatorYOffset += timeIndicatorMapTextureOffset;

			int newTimeIndicatorMapTextureSizes = Mathf.RoundToInt(timeIndicatorMapTextureDelta);
			MapDynamicTexture.width = newTimeIndicatorMapTextureSizes;
			MapDynamicTexture.height = newTimeIndicatorMapTextureSizes;

			UI.RepositionXY(MapDynamicTexture,
				MapDynamicTexture.cachedTransform.localPosition.x + timeIndicatorMapTextureOffset * 0.5f,
				MapDynamicTexture.cachedTransform.localPosition.y - additionalTimeIndicatorYOffset + timeIndicatorMapTextureOffset * 0.5f);

			float additionalTimeIndicatorXOffset = timeIndicatorMapTextureOffset;

			// The overlay widens by 1.5 and also gets room for two labels whose fonts grow 2.25
			// times. The extra comes to 0.5625 × the day label width plus 0.525 × the outburst
			// label width. Example: 200 + labels of 100 and 80 gives round(300 + 56.25 + 42) =
			// 398.
			float overlayWidth = TimeIndicatorOverlay.width;
			float overlayHeight = TimeIndicatorOverlay.height * scaleMultiplier;
			float timeIndicatorLabelOffset = 0f;

			float currentDayLabelWidthOffset = CurrentDayLabel.width * scaleMultiplier;
			timeIndicatorLabelOffset += (currentDayLabelWidthOffset * 1.5f - currentDayLabelWidthOffset) * 0.75f;

			currentDayLabelWidthOffset = AnomalyOutburstLabel.width * scaleMultiplier;
			timeIndicatorLabelOffset += (currentDayLabelWidthOffset * 1.5f - currentDayLabelWidthOffset) * 0.7f;

			TimeIndicatorOverlay.width = Mathf.RoundToInt(TimeIndicatorOverlay.width * scaleMultiplier + timeIndicatorLabelOffset);
			TimeIndicatorOverlay.height = Mathf.RoundToInt(overlayHeight);
			// The overlay's collider is matched to its new size: centre x at half the width
			// (integer division, so 398 gives 199), full width, and 1.5 times the overlay height.
			BoxCollider2D timeIndicatorCollider = TimeIndicatorOverlay.GetComponent<BoxCollider2D>();
			Vector2 newColliderCenter = timeIndicatorCollider.center;
			Vector2 newColliderSize = timeIndicatorCollider.size;
			newColliderCenter.x = TimeIndicatorOverlay.width / 2;
			newColliderSize.x = TimeIndicatorOverlay.width;
			newColliderSize.y = TimeIndicatorOverlay.height * 1.5f;
			timeIndicatorCollider.center = newColliderCenter;
			timeIndicatorCollider.size = newColliderSize;

			// The day label's font grows 2.25 times. The label moves right by the map icon's
			// growth, and its measured width growth is added to the x offset before the arrow
			// button is placed.
			int oldCurrentDayLabelWidth = CurrentDayLabel.width;
			int oldCurrentDayLabelHeight = CurrentDayLabel.height;
			CurrentDayLabel.fontSize = Mathf.RoundToInt(CurrentDayLabel.fontSize * scaleMultiplier * 1.5f);
			float currentDayLabelHorizontalOffset = CurrentDayLabel.width - oldCurrentDayLabelWidth;
			float currentDayLabelVerticalOffset = (CurrentDayLabel.height - oldCurrentDayLabelHeight) * 0.5f;

			UI.RepositionXY(CurrentDayLabel,
				CurrentDayLabel.cachedTransform.localPosition.x + additionalTimeIndicatorXOffset,
				CurrentDayLabel.cachedTransform.localPosition.y - additionalTimeIndicatorYOffset + timeIndicatorMapTextureOffset * 0.5f);
			additionalTimeIndicatorXOffset += currentDayLabelHorizontalOffset;

			// The arrow background and arrow grow by 1.5. The time button moves right by the
			// running x offset plus 1.5 times the background's growth. That offset then grows by
			// twice the background growth before the outburst label is placed.
			float timeIndicatorArrowWidthDelta = TimeIndicatorBackground.width * scaleMultiplier;
			float timeIndicatorArrowHeightDelta = TimeIndicatorBackground.height * scaleMultiplier;
			float previousTimeIndicatorArrowWidthOffset = timeIndicatorArrowWidthDelta - TimeIndicatorBackground.width;
			TimeIndicatorBackground.width = Mathf.RoundToInt(timeIndicatorArrowWidthDelta);
			TimeIndicatorBackground.height = Mathf.RoundToInt(timeIndicatorArrowHeightDelta);
			TimeIndicatorArrow.width = Mathf.RoundToInt(TimeIndicatorArrow.width * scaleMultiplier);
			TimeIndicatorArrow.height = Mathf.RoundToInt(TimeIndicatorArrow.height * scaleMultiplier);

			UI.RepositionXY(TimeIndicatorButton,
				TimeIndicatorButton.CachedTransform.localPosition.x + additionalTimeIndicatorXOffset + previousTimeIndicatorArrowWidthOffset * 1.5f,
				TimeIndicatorButton.CachedTransform.localPosition.y - additionalTimeIndicatorYOffset + timeIndicatorMapTextureOffset * 0.5f);
			additionalTimeIndicatorXOffset += previousTimeIndicatorArrowWidthOffset * 2f;

			// The old-width variable is reused here to hold the outburst label's width before its
			// font grows 2.25 times.
			oldCurrentDayLabelWidth = AnomalyOutburstLabel.width;
			AnomalyOutburstLabel.fontSize = Mathf.RoundToInt(AnomalyOutburstLabel.fontSize * scaleMultiplier * 1.5f);
			float anomalyOutburstLabelHorizontalOffset = AnomalyOutburstLabel.width - oldCurrentDayLabelWidth;
			UI.RepositionXY(AnomalyOutburstLabel,
				AnomalyOutburstLabel.cachedTransform.localPosition.x + additionalTimeIndicatorXOffset,
				AnomalyOutburstLabel.cachedTransform.localPosition.y - additionalTimeIndicatorYOffset + timeIndicatorMapTextureOffset * 0.5f);

			// The warning icon and warning label move right by the overlay's total width growth.
			// The label also moves by the icon's growth. The icon's height is set from its new
			// width, so it stays square.
			float timeIndicatorWidthOffset = TimeIndicatorOverlay.width - overlayWidth;

			int oldAnomalyOutburstWarningIconTextureWidth = AnomalyOutburstWarningIcon.width;
			int newAnomalyOutburstWarningIconTextureWidth = Mathf.RoundToInt(AnomalyOutburstWarningIcon.width * scaleMultiplier);
			AnomalyOutburstWarningIcon.width = Mathf.RoundToInt(newAnomalyOutburstWarningIconTextureWidth);
			AnomalyOutburstWarningIcon.height = Mathf.RoundToInt(newAnomalyOutburstWarningIconTextureWidth);
			AnomalyOutburstWarningLabel.fontSize = Mathf.RoundToInt(AnomalyOutburstWarningLabel.fontSize * scaleMultiplier);
			ActiveTaskProgressLabel.fontSize = 32;

			UI.RepositionXY(AnomalyOutburstWarningIcon,
				AnomalyOutburstWarningIcon.cachedTransform.localPosition.x + timeIndicatorWidthOffset,
				AnomalyOutburstWarningIcon.cachedTransform.localPosition.y - additionalTimeIndicatorYOffset + timeIndicatorMapTextureOffset);

			UI.RepositionXY(AnomalyOutburstWarningLabel,
				AnomalyOutburstWarningLabel.cachedTransform.localPosition.x + timeIndicatorWidthOffset + newAnomalyOutburstWarningIconTextureWidth - oldAnomalyOutburstWarningIconTextureWidth,
				AnomalyOutburstWarningLabel.cachedTransform.localPosition.y - additionalTimeIndicatorYOffset + timeIndicatorMapTextureOffset);

			// Everything stacked below the top strip moves down by the accumulated vertical growth
			// of the panel plus the map icon.
			Useful.RepositionY(SpecialOffersGroup.CachedTransform, SpecialOffersGroup.CachedTransform.localPosition.y - additionalTimeIndicatorYOffset);
			Useful.RepositionY(ContractsGroup.CachedTransform, ContractsGroup.CachedTransform.localPosition.y - additionalTimeIndicatorYOffset);
			Useful.RepositionY(ActiveTaskCheckButton.CachedTransform.parent, ActiveTaskCheckButton.CachedTransform.parent.localPosition.y - additionalTimeIndicatorYOffset);
			Transform questButtonGroup = QuestButtons[0].CachedTransform.parent;
			Useful.RepositionY(questButtonGroup, questButtonGroup.localPosition.y - additionalTimeIndicatorYOffset);

			for (int i = 0; i < contractButtons.Count; i++)
			{
				var currentButton = contractButtons[i];
				currentButton.GetLabel(0).fontSize = 32;
				currentButton.GetLabel(1).fontSize = 32;
			}
			// The offer group moves right by half the first button's width growth. Each offer
			// button's label moves down by half the height growth and gets font size 36.
			float offerButtonWidthOffset = specialOfferButtons[0].GetScaleWidthDelta(scaleMultiplier) * 0.5f;
			float offerButtonHeightOffset = specialOfferButtons[0].GetScaleHeightDelta(scaleMultiplier) * 0.5f;
			Useful.RepositionXY(SpecialOffersGroup.CachedTransform,
				SpecialOffersGroup.CachedTransform.localPosition.x + offerButtonWidthOffset,
				SpecialOffersGroup.CachedTransform.localPosition.y);
			for (int i = 0; i < specialOfferButtons.Count; i++)
			{
				UICustomButton offerButton = specialOfferButtons[i];
				offerButton.Visible = true;
				offerButton.ScaleContents(scaleMultiplier, scaleMultiplier);
				offerButton.Visible = false;

				UILabel offerButtonLabel = offerButton.GetLabel(0);
				UI.RepositionY(offerButtonLabel,
					offerButtonLabel.cachedTransform.localPosition.y - offerButtonHeightOffset);
				offerButtonLabel.fontSize = 36;
			}

			// Menu buttons grow by 1.5, and horizontalMenuButtonOffset accumulates leftward shifts
			// from the right. With growths of pause 40, special store 30 and store 50, the shifts
			// are 20, 50 and 50 + 40 = 90.
			scaleMultiplier = 1.5f;
			scaleMultiplier = 1.5f;
			float menuButtonsWidthDelta = PauseButton.GetScaleWidthDelta(scaleMultiplier);
			float SpecialStoreButtonWidthDelta = SpecialStoreButton.GetScaleWidthDelta(scaleMultiplier);
			float storeButtonWidthDelta = StoreButton.GetScaleWidthDelta(scaleMultiplier);
			float menuButtonsHeightDelta = PauseButton.GetScaleHeightDelta(scaleMultiplier);
			float menuButtonOffsetY = menuButtonsHeightDelta * 0.5f;

			PauseButton.ScaleContents(scaleMultiplier, scaleMultiplier);
			float horizontalMenuButtonOffset = Mathf.Round(menuButtonsWidthDelta * 0.5f);
			UI.RepositionXY(PauseButton,
				PauseButton.CachedTransform.localPosition.x - horizontalMenuButtonOffset,
				PauseButton.CachedTransform.localPosition.y - menuButtonOffsetY);

			SpecialStoreButton.ScaleContents(scaleMultiplier, scaleMultiplier);
			horizontalMenuButtonOffset += Mathf.Round(SpecialStoreButtonWidthDelta);
			UI.RepositionXY(SpecialStoreButton,
				SpecialStoreButton.CachedTransform.localPosition.x - horizontalMenuButtonOffset,
				SpecialStoreButton.CachedTransform.localPosition.y - menuButtonOffsetY);

			StoreButton.ScaleContents(scaleMultiplier, scaleMultiplier);
			horizontalMenuButtonOffset += Mathf.Round(storeButtonWidthDelta * 0.5f + SpecialStoreButtonWidthDelta * 0.5f);
			UI.RepositionXY(StoreButton,
				StoreButton.CachedTransform.localPosition.x - horizontalMenuButtonOffset,
				StoreButton.CachedTransform.localPosition.y - menuButtonOffsetY);

			// The craft indicator grows by 1.5 and uses a quarter of its growth vertically.
			// Example: 40 becomes 60, giving 5. It follows the special store button, minus half
			// that button's growth.
			float textureNewSize = CraftIndicator.width * scaleMultiplier;
			float textureDelta = (textureNewSize - CraftIndicator.width) * 0.25f;
			CraftIndicator.width = Mathf.RoundToInt(textureNewSize);
			CraftIndicator.height = Mathf.RoundToInt(textureNewSize);
			CraftIndicatorLabel.fontSize = Mathf.RoundToInt(CraftIndicatorLabel.fontSize * scaleMultiplier);

			UI.RepositionXY(CraftIndicator,
				CraftIndicator.cachedTransform.localPosition.x - horizontalMenuButtonOffset + SpecialStoreButtonWidthDelta * 0.5f,
				CraftIndicator.cachedTransform.localPosition.y - menuButtonOffsetY - textureDelta);
			UI.RepositionXY(CraftIndicatorLabel,
				CraftIndicatorLabel.cachedTransform.localPosition.x - horizontalMenuButtonOffset + SpecialStoreButtonWidthDelta * 0.5f,
				CraftIndicatorLabel.cachedTransform.localPosition.y - menuButtonOffsetY - textureDelta);

			// The menu background widens by the total leftward offset plus half the store button's
			// growth, for example 90 + 25 = 115. Its height grows by the pause button's height
			// growth.
			MenuButtonsBackground.width += Mathf.RoundToInt(horizontalMenuButtonOffset + storeButtonWidthDelta * 0.5f);
			MenuButtonsBackground.height += Mathf.RoundToInt(menuButtonsHeightDelta);

			// The weight label's distance from the inventory button is measured and scaled by 1.5
			// before the button moves. The label is then placed from the button's new position, so
			// the gap grows with the button.
			float inventoryWeightLabelHorizontalOffset = Mathf.Round((InventoryButton.CachedTransform.localPosition.x - InventoryWeightLabel.cachedTransform.localPosition.x) * 1.5f);
			float inventoryWeightLabelVerticalOffset = Mathf.Round((InventoryButton.CachedTransform.localPosition.y - InventoryWeightLabel.cachedTransform.localPosition.y) * 1.5f);
			float inventoryButtonWidthHalfDelta = Mathf.Round(InventoryButton.GetScaleWidthDelta(1.5f) * 0.5f);
			float inventoryButtonHeightDelta = Mathf.Round(InventoryButton.GetScaleHeightDelta(1.5f) * 0.5f);
			InventoryButton.ScaleContents(1.5f, 1.5f);
			InventoryWeightLabel.fontSize = 36;
			horizontalMenuButtonOffset += Mathf.Round(storeButtonWidthDelta * 0.5f + inventoryButtonWidthHalfDelta + 0.5f);
			UI.RepositionXY(InventoryButton,
				InventoryButton.CachedTransform.localPosition.x - horizontalMenuButtonOffset,
				InventoryButton.CachedTransform.localPosition.y - inventoryButtonHeightDelta);
			UI.RepositionXY(InventoryWeightLabel,
				InventoryButton.CachedTransform.localPosition.x - inventoryWeightLabelHorizontalOffset,
				InventoryButton.CachedTransform.localPosition.y - inventoryWeightLabelVerticalOffset);

			// The axis is the first weapon button's x minus half its border sprite width, using
			// integer division. It is measured before the buttons move. After they move, it is
			// measured again, and the difference is used for the armor indicator and the debuff
			// group.
			UISprite weaponBorderIcon = WeaponButtons[0].GetSprite(0);
			float weaponButtonAxisX = WeaponButtons[0].CachedTransform.localPosition.x - weaponBorderIcon.width / 2; // axis that divides the screen on left and right parts
			float weaponButtonWidth = WeaponButtons[0].GetScaleWidthDelta(scaleMultiplier); // weapon button has the same size as belt button
			float weaponButtonVerticalOffset = 0f;
			// Weapon buttons move down by a running total: the first by half its height growth,
			// each later one by its full growth more. With a growth of 40 each, the shifts are 20,
			// 60 and 100.
			for (int i = 0; i < WeaponButtons.Length; i++)
			{
				UIWeaponButton weaponButton = WeaponButtons[i];
				float weaponButtonWidthDelta = weaponButton.GetScaleWidthDelta(scaleMultiplier);
				float weaponButtonHeightDelta = weaponButton.GetScaleHeightDelta(scaleMultiplier);

				weaponButtonVerticalOffset += (i == 0 ? Mathf.Round(weaponButtonHeightDelta * 0.5f) : weaponButtonHeightDelta);

				UITexture weaponIcon = weaponButton.GetTexture(0);
				UILabel weaponRadarHeaderLabel = weaponButton.GetLabel(0);
				UILabel weaponRadarValueLabel = weaponButton.GetLabel(1);
				UILabel weaponHeaderLabel = weaponButton.GetLabel(2);

				// The icon moves left by half its width growth. The radar header moves right by
				// its font growth. The radar value label and the header label exist only on some
				// buttons, hence the null checks. They move left by their font growth, and right
				// by half the button's width growth, respectively.
				float widthOffset = weaponIcon.width;
				float iconWidthOffset = Mathf.Round((widthOffset * scaleMultiplier - widthOffset) * 0.5f);
				UI.RepositionX(weaponIcon, weaponIcon.cachedTransform.localPosition.x - iconWidthOffset);

				float weaponHeaderFontSize = weaponRadarHeaderLabel.fontSize * scaleMultiplier;
				float weaponHeaderHorizontalOffset = Mathf.Round(weaponHeaderFontSize - weaponRadarHeaderLabel.fontSize);
				weaponRadarHeaderLabel.fontSize = Mathf.RoundToInt(weaponHeaderFontSize);
				UI.RepositionX(weaponRadarHeaderLabel, weaponRadarHeaderLabel.cachedTransform.localPosition.x + weaponHeaderHorizontalOffset);

				if (weaponRadarValueLabel != null)
				{
					float radarFontSize = weaponRadarValueLabel.fontSize * scaleMultiplier;
					float weaponRadarHorizontalOffset = Mathf.Round(radarFontSize - weaponRadarValueLabel.fontSize);
					weaponRadarValueLabel.fontSize = Mathf.RoundToInt(radarFontSize);
					UI.RepositionX(weaponRadarValueLabel, weaponRadarValueLabel.cachedTransform.localPosition.x - weaponRadarHorizontalOffset);
				}
				if (weaponHeaderLabel != null)
				{
					weaponHeaderLabel.fontSize = Mathf.RoundToInt(weaponHeaderLabel.fontSize * scaleMultiplier);
					UI.RepositionX(weaponHeaderLabel, weaponHeaderLabel.cachedTransform.localPosition.x + weaponButtonWidthDelta * 0.5f);
				}

				// Only the first button has a selection sprite. Its height growth is added to that
				// button's height delta, and after scaling the sprite moves down by half of it.
				// For the other buttons the sprite reference is null and is never read.
				UISprite currentWeaponSprite = (i == 0 ? weaponButton.GetSprite(1) : null);
				if (i == 0)
				{
					float spriteHeight = currentWeaponSprite.height;
					weaponButtonHeightDelta += Mathf.Round(spriteHeight * scaleMultiplier - spriteHeight);
				}
				weaponButton.ScaleContents(scaleMultiplier, scaleMultiplier);
				// Each weapon button moves left by the menu offset plus its own width growth, and
				// down by the running vertical total.
				UI.RepositionXY(weaponButton,
					weaponButton.CachedTransform.localPosition.x - horizontalMenuButtonOffset - weaponButtonWidthDelta,
					weaponButton.CachedTransform.localPosition.y - weaponButtonVerticalOffset);

				if (i == 0)
					UI.RepositionY(currentWeaponSprite, currentWeaponSprite.cachedTransform.localPosition.y - weaponButtonHeightDelta * 0.5f);
			}

			// The durability bar moves left past the menu offset, the first weapon button's growth
			// and half its own growth, and down by its height growth.
			float weaponDurabilityWidthDelta = SelectedWeaponDurabilityProgressBar.GetScaleWidthDelta(scaleMultiplier);
			float weaponDurabilityHeightDelta = SelectedWeaponDurabilityProgressBar.GetScaleHeightDelta(scaleMultiplier);
			SelectedWeaponDurabilityProgressBar.ScaleContents(scaleMultiplier);
			UI.RepositionXY(SelectedWeaponDurabilityProgressBar,
				SelectedWeaponDurabilityProgressBar.CachedTransform.localPosition.x - horizontalMenuButtonOffset - weaponButtonWidth - weaponDurabilityWidthDelta * 0.5f,
				SelectedWeaponDurabilityProgressBar.CachedTransform.localPosition.y - weaponDurabilityHeightDelta);

			// The armor indicator keeps its distance to the weapon axis, which now sits further
			// left.
			float armorIndicatorXOffset = BrokenArmorIndicator.cachedTransform.localPosition.x - weaponButtonAxisX;
			float newWeaponButtonAxisX = WeaponButtons[0].CachedTransform.localPosition.x - weaponBorderIcon.width / 2;
			UI.RepositionX(BrokenArmorIndicator, newWeaponButtonAxisX + armorIndicatorXOffset);

			// The debuff group moves left by half the axis shift plus a quarter of the panel width
			// change. The width change is negative when the panel grows. Example: an axis shift of
			// 60 and a panel going from 200 to 300 give 30 − 25 = 5.
			float inventoryWeightTextDelta = Mathf.Abs(Mathf.Round((newWeaponButtonAxisX - weaponButtonAxisX) * 0.5f));
			inventoryWeightTextDelta += (characteristicsBackgroundWidth - CharacteristicsBackground.width) * 0.25f;
			Useful.RepositionX(DebuffsGroup.CachedTransform, DebuffsGroup.CachedTransform.localPosition.x - inventoryWeightTextDelta);

			UI.ResizeBoxColliderX(PauseButton.BoxCollision, 90f);
			UI.ChangeBoxColliderCenterX(PauseButton.BoxCollision, 10f);
			UI.ResizeBoxColliderX(SpecialStoreButton.BoxCollision, 72f);
			UI.ResizeBoxColliderX(StoreButton.BoxCollision, 112f);


			// The fire button's transform is scaled by 1.5. Its texture's widget size and its
			// label's font are also scaled by 1.5, but their own transforms are set to 1/1.5 to
			// cancel the parent scale. A 64-pixel texture becomes 96 and draws at 96. Children
			// without this correction grow through the parent scale alone.
			scaleMultiplier = 1.5f;
			Vector3 weaponButtonTextureScale = new Vector3(scaleMultiplier,scaleMultiplier,scaleMultiplier);
			float oldTextureScaleScale = 1/scaleMultiplier;
			Vector3 weaponButtonTextureRescaleScale = new Vector3(oldTextureScaleScale,oldTextureScaleScale,oldTextureScaleScale);
			UITexture fireButtonTexture = FireButton.GetTexture(0);
			UILabel fireButtonLabel = FireButton.GetLabel(0);

			float fireButtonHeightDelta = Mathf.Round(FireButton.GetScaleHeightDelta(scaleMultiplier) * 0.5f);
			fireButtonLabel.fontSize = Mathf.RoundToInt(fireButtonLabel.fontSize * scaleMultiplier);
			UI.ScaleWidget(fireButtonTexture, scaleMultiplier, scaleMultiplier);
			fireButtonTexture.cachedTransform.localScale = weaponButtonTextureRescaleScale;
			fireButtonLabel.cachedTransform.localScale = weaponButtonTextureRescaleScale;
			FireButton.CachedTransform.localScale = weaponButtonTextureScale;
			UI.RepositionY(FireButton, FireButton.CachedTransform.localPosition.y - fireButtonHeightDelta);

			weaponButtonVerticalOffset = 0f;
			// Throwable buttons get the same scale correction. The vertical offset here is
			// negative, so subtracting it moves the buttons up. With a growth of 30 and a
			// selection sprite of 20: the first button rises 45, the offset reaches −55 after the
			// sprite, then −85, and the second button rises 85. Each button also moves 10 left.
			for (int i = 0; i < ThrowableButtons.Length; i++)
			{
				UIThrowableButton weaponButton = ThrowableButtons[i];
				UISprite selectionIcon = (i == 0 ? weaponButton.GetSprite(1) : null);

				float weaponButtonHeightDelta = weaponButton.GetScaleHeightDelta(scaleMultiplier);
				float radarFiguresDelta = 0f;
				if (i == 0)
				{
					weaponButtonVerticalOffset -= Mathf.Round(weaponButtonHeightDelta * 1.5f);
					radarFiguresDelta = selectionIcon.height;
				}

				UITexture weaponButtonTexture = weaponButton.GetTexture(0); // only texture needs scaling, label is inherited from parent widget
				UILabel weaponButtonLabel = weaponButton.GetLabel(0);
				UI.ScaleWidget(weaponButtonTexture, scaleMultiplier, scaleMultiplier);
				weaponButtonLabel.fontSize = Mathf.RoundToInt(weaponButtonLabel.fontSize * scaleMultiplier);
				weaponButtonTexture.cachedTransform.localScale = weaponButtonTextureRescaleScale;
				weaponButtonLabel.cachedTransform.localScale = weaponButtonTextureRescaleScale;
				weaponButton.CachedTransform.localScale = weaponButtonTextureScale;
				UI.RepositionXY(weaponButton, weaponButton.CachedTransform.localPosition.x - 10f, weaponButton.CachedTransform.localPosition.y - weaponButtonVerticalOffset);
				if (i == 0)
				{
					selectionIcon.cachedTransform.localScale = weaponButtonTextureRescaleScale;
					weaponButtonVerticalOffset -= Mathf.Round(radarFiguresDelta * scaleMultiplier - radarFiguresDelta);
				}
				weaponButtonVerticalOffset -= weaponButtonHeightDelta;
			}

			// The crouch button grows through its transform and moves right and up by half its
			// width growth. Its width growth is used for the y shift too.
			float crouchButtonWidthDelta = Mathf.Round(CrouchButton.GetScaleWidthDelta(scaleMultiplier) * 0.5f);
			float runButtonWidthDelta = Mathf.Round(RunButton.GetScaleWidthDelta(scaleMultiplier) * 0.5f);
			float buttonHeightOffset = Mathf.Round((RunButton.CachedTransform.localPosition.y - CrouchButton.CachedTransform.localPosition.y) * scaleMultiplier);
			CrouchButton.CachedTransform.localScale = weaponButtonTextureScale;
			UI.RepositionXY(CrouchButton, CrouchButton.CachedTransform.localPosition.x + crouchButtonWidthDelta, CrouchButton.CachedTransform.localPosition.y + crouchButtonWidthDelta);

			// The pickup button moves left by its full width growth and up by half of it.
			float pickupButtonWidthHalfDelta = Mathf.Round(LootPickupButton.GetScaleWidthDelta(scaleMultiplier) * 0.5f);
			LootPickupButton.ScaleContents(scaleMultiplier, scaleMultiplier);
			UI.RepositionXY(LootPickupButton, LootPickupButton.CachedTransform.localPosition.x - pickupButtonWidthHalfDelta * 2, LootPickupButton.CachedTransform.localPosition.y + pickupButtonWidthHalfDelta);

			// Belt growth is taken from the first slot's collider, and half of it is used as the
			// shift. Each slot's label font grows 2.25 times and moves right and down by that
			// half. Each bar is reset to the stored width, scaled, moved left by a quarter of the
			// growth and down by half of it, then raised by the bar's own height growth.
			scaleMultiplier = 1.5f;
			float scaleDelta = slotButtons.buffer[0].BoxCollision.size.x;
			float slotHeightDelta = slotButtons.buffer[0].BoxCollision.size.y;
			float offsetDelta = scaleDelta * scaleMultiplier - scaleDelta;
			float verticalOffsetDelta = slotHeightDelta * scaleMultiplier - slotHeightDelta;
			float oldDelta;
			float widthBeltOffsetDelta = Mathf.Round(offsetDelta * 0.5f);
			float heightBeltOffsetDelta = Mathf.Round(verticalOffsetDelta * 0.5f);
			for (int i = 0; i < slotButtons.size; i++)
			{
				UIBeltButton currentButton = slotButtons.buffer[i];
				currentButton.ScaleContents(scaleMultiplier, scaleMultiplier);
				UILabel currentLabel = currentButton.GetLabel(0);
				currentLabel.fontSize = Mathf.RoundToInt(currentLabel.fontSize * scaleMultiplier * 1.5f);
				UI.RepositionXY(currentLabel, currentLabel.cachedTransform.localPosition.x + widthBeltOffsetDelta, currentLabel.cachedTransform.localPosition.y - heightBeltOffsetDelta);

				ProgressBar currentProgressBar = currentButton.ProgressBar;
				oldDelta = currentProgressBar.GetScaleWidthDelta(scaleMultiplier);
				float oldHeightDelta = currentProgressBar.GetScaleHeightDelta(scaleMultiplier);
				currentProgressBar.Bar.width = initialSlotProgressBarWidth;
				currentProgressBar.ScaleContents(scaleMultiplier);

				UI.RepositionXY(currentProgressBar, currentProgressBar.CachedTransform.localPosition.x - widthBeltOffsetDelta * 0.5f, currentProgressBar.CachedTransform.localPosition.y - heightBeltOffsetDelta + oldHeightDelta);
			}
			// The group moves right and up by half the slot growth. Reposition then lays the slots
			// out again at their new sizes.
			Useful.RepositionXY(SlotsGroup.CachedTransform, SlotsGroup.CachedTransform.localPosition.x + widthBeltOffsetDelta, SlotsGroup.CachedTransform.localPosition.y + heightBeltOffsetDelta);
			SlotsGroup.Reposition();

			// The target health bar and the night message group rise by the full slot height
			// growth.
			UI.RepositionY(TargetHealthBar, TargetHealthBar.CachedTransform.localPosition.y + heightBeltOffsetDelta * 2f);

			Transform nightMessageGroup = NightMessageBackground.cachedTransform.parent;
			Useful.RepositionY(nightMessageGroup, nightMessageGroup.localPosition.y + heightBeltOffsetDelta * 2f);

			// The construction button moves left by its own growth plus half the slot growth for
			// every slot, and up by half its growth. With 7 slots and a half growth of 10, the
			// slots add 70.
			float constructionButtonWidthHalfDelta = Mathf.Round(ConstructionModeButton.GetScaleWidthDelta(scaleMultiplier) * 0.5f);
			ConstructionModeButton.ScaleContents(scaleMultiplier, scaleMultiplier);
			UI.RepositionXY(ConstructionModeButton,
				ConstructionModeButton.CachedTransform.localPosition.x - constructionButtonWidthHalfDelta * 2 - widthBeltOffsetDelta * slotButtons.size,
				ConstructionModeButton.CachedTransform.localPosition.y + constructionButtonWidthHalfDelta);

			// The night message parts grow by 1.5. The button and indicator x positions are scaled
			// from the group origin, and the whole group rises again by the background's height
			// growth.
			scaleMultiplier = 1.5f;
			int baseNightMessageBackgroundHeight = NightMessageBackground.height;
			NightMessageBackground.width = Mathf.RoundToInt(NightMessageBackground.width * scaleMultiplier);
			NightMessageBackground.height = Mathf.RoundToInt(NightMessageBackground.height * scaleMultiplier);
			NightMessageLabel.width = Mathf.RoundToInt(NightMessageLabel.width * scaleMultiplier);
			NightMessageLabel.fontSize = Mathf.RoundToInt(NightMessageLabel.fontSize * scaleMultiplier);
			NightMessageInteractionTipLabel.fontSize = Mathf.RoundToInt(NightMessageInteractionTipLabel.fontSize * scaleMultiplier);
			NightMessageIndicatorRadius = Mathf.RoundToInt(NightMessageIndicatorRadius * scaleMultiplier);

			NightMessageIndicator.ScaleContents(scaleMultiplier, scaleMultiplier);
			NightMessageButton.ScaleContents(scaleMultiplier, scaleMultiplier);

			float xLocal = NightMessageButton.CachedTransform.localPosition.x;
			UI.RepositionX(NightMessageButton, Mathf.Round(xLocal * scaleMultiplier));
			xLocal = NightMessageIndicator.CachedTransform.localPosition.x;
			Useful.RepositionX(NightMessageIndicator.CachedTransform, Mathf.Round(xLocal * scaleMultiplier));

			Useful.RepositionY(nightMessageGroup, nightMessageGroup.localPosition.y + (NightMessageBackground.height - baseNightMessageBackgroundHeight));

			// Task details scale by 1.9 on a phone aspect ratio and by 2 otherwise. Deltas are
			// taken before scaling. Example at 2, with a 300×100 description and an 80×40 quest
			// log sprite: the quest log button moves +40 in x and 100 + 20 = 120 down.
			float taskButtonsSpriteSizeMultiplier = bIsPhoneAspectRatio ? 1.9f : 2f;
			UISprite TaskDetailsQuestLogButtonSprite = TaskDetailsQuestLogButton.GetSprite(0);
			UISprite TaskDetailsFocusButtonSprite = TaskDetailsFocusButton.GetSprite(0);
			float descrlableWidthDelta = (TaskDetailsDescriptionLabel.width * taskButtonsSpriteSizeMultiplier) - TaskDetailsDescriptionLabel.width;
			float descrlableHeightDelta = (TaskDetailsDescriptionLabel.height * taskButtonsSpriteSizeMultiplier) - TaskDetailsDescriptionLabel.height;
			float questLogButtonWidthDelta = Mathf.RoundToInt((TaskDetailsQuestLogButtonSprite.width * taskButtonsSpriteSizeMultiplier - TaskDetailsQuestLogButtonSprite.width) * 0.5f);
			float questLogButtonHeightDelta = Mathf.RoundToInt(descrlableHeightDelta + TaskDetailsQuestLogButtonSprite.height / taskButtonsSpriteSizeMultiplier);
			float focusButtonWidthDelta = Mathf.RoundToInt(descrlableWidthDelta - TaskDetailsFocusButtonSprite.width / taskButtonsSpriteSizeMultiplier);
			float focusButtonHeightDelta = Mathf.RoundToInt(descrlableHeightDelta + TaskDetailsFocusButtonSprite.height / taskButtonsSpriteSizeMultiplier);


			UI.ScaleWidget(TaskDetailsBackground, taskButtonsSpriteSizeMultiplier, taskButtonsSpriteSizeMultiplier);
			UI.ScaleWidget(TaskDetailsGradient, taskButtonsSpriteSizeMultiplier, taskButtonsSpriteSizeMultiplier);
			TaskDetailsDescriptionLabel.fontSize = Mathf.RoundToInt(TaskDetailsDescriptionLabel.fontSize * taskButtonsSpriteSizeMultiplier);
			TaskDetailsDescriptionLabel.width = Mathf.RoundToInt(TaskDetailsDescriptionLabel.width * taskButtonsSpriteSizeMultiplier);
			TaskDetailsDescriptionLabel.height = Mathf.RoundToInt(TaskDetailsDescriptionLabel.height * taskButtonsSpriteSizeMultiplier);

			TaskDetailsQuestLogButton.ScaleContents(taskButtonsSpriteSizeMultiplier, taskButtonsSpriteSizeMultiplier);
			TaskDetailsFocusButton.ScaleContents(taskButtonsSpriteSizeMultiplier, taskButtonsSpriteSizeMultiplier);
			UILabel questLogButtonTitle = TaskDetailsQuestLogButton.GetLabel(0);
			questLogButtonTitle.fontSize = Mathf.RoundToInt(questLogButtonTitle.fontSize * taskButtonsSpriteSizeMultiplier);
			UI.RepositionXY(TaskDetailsQuestLogButton, TaskDetailsQuestLogButton.CachedTransform.localPosition.x + questLogButtonWidthDelta, TaskDetailsQuestLogButton.CachedTransform.localPosition.y - questLogButtonHeightDelta);
			UILabel focusButtonTitle = TaskDetailsFocusButton.GetLabel(0);
			focusButtonTitle.fontSize = Mathf.RoundToInt(focusButtonTitle.fontSize * taskButtonsSpriteSizeMultiplier);
			UI.RepositionXY(TaskDetailsFocusButton, TaskDetailsFocusButton.CachedTransform.localPosition.x + focusButtonWidthDelta, TaskDetailsFocusButton.CachedTransform.localPosition.y - focusButtonHeightDelta);

			// The refuse button is placed from the focus button's new position. Its offset uses
			// the focus sprite size read after the focus button's ScaleContents call and the
			// refuse sprite size read before the refuse button's own call.
			UISprite taskRefuseButtonSprite = TaskRefuseButton.GetSprite(0);
			float refuseButtonWidthOffset = Mathf.RoundToInt((TaskDetailsFocusButtonSprite.width - taskRefuseButtonSprite.width) / (taskButtonsSpriteSizeMultiplier * 2));
			float refuseButtonHeightOffset = Mathf.RoundToInt((TaskDetailsFocusButtonSprite.height - taskRefuseButtonSprite.height) / (taskButtonsSpriteSizeMultiplier * 2));
			TaskRefuseButton.ScaleContents(taskButtonsSpriteSizeMultiplier, taskButtonsSpriteSizeMultiplier);
			UILabel taskRefuseButtonLabel = TaskRefuseButton.GetLabel(0);
			taskRefuseButtonLabel.fontSize = Mathf.RoundToInt(taskRefuseButtonLabel.fontSize * taskButtonsSpriteSizeMultiplier);
			UI.RepositionXY(TaskRefuseButton, TaskDetailsFocusButton.CachedTransform.localPosition.x + refuseButtonWidthOffset, TaskDetailsFocusButton.CachedTransform.localPosition.y - refuseButtonHeightOffset);

			// The info message background widens by 1.5 and grows in height by the label height.
			// The queue label and its background move left by (old background − old queue
			// background) ÷ 1.5. Example: 600 and 60 give 400 − 40 = 360.
			float oldInfoMessageBackgroundWidthOffset = Mathf.Round(InfoMessageBackground.width / scaleMultiplier);
			float oldInfoMessageQueueLabelBackgroundWidthOffset = Mathf.Round(InfoMessageQueueLabelBackground.width / scaleMultiplier);
			InfoMessageBackground.width = Mathf.RoundToInt(InfoMessageBackground.width * scaleMultiplier);
			InfoMessageBackground.height += InfoMessageLabel.height;
			InfoMessageLabel.fontSize = Mathf.RoundToInt(InfoMessageLabel.fontSize * scaleMultiplier);
			InfoMessageLabel.width = Mathf.RoundToInt(InfoMessageLabel.width * scaleMultiplier);
			InfoMessageQueueLabel.fontSize = Mathf.RoundToInt(InfoMessageQueueLabel.fontSize * scaleMultiplier);
			InfoMessageQueueLabel.width = Mathf.RoundToInt(InfoMessageQueueLabel.width * scaleMultiplier);
			UI.ScaleWidget(InfoMessageQueueLabelBackground, scaleMultiplier, scaleMultiplier);

			Vector2 newColliderSize2 = InfoMessageCollisionControl.BoxCollision.size;
			newColliderSize2.x *= scaleMultiplier; // there is already an offset from the fact that he background scales from its center
			newColliderSize2.y *= scaleMultiplier;
			InfoMessageCollisionControl.BoxCollision.size = newColliderSize2;

			// The message label's x is set to minus its new width divided by 1.5.
			UI.RepositionX(InfoMessageLabel, -Mathf.Round(InfoMessageLabel.width / scaleMultiplier));
			UI.RepositionX(InfoMessageQueueLabel, InfoMessageQueueLabel.cachedTransform.localPosition.x - oldInfoMessageBackgroundWidthOffset + oldInfoMessageQueueLabelBackgroundWidthOffset);
			UI.RepositionX(InfoMessageQueueLabelBackground, InfoMessageQueueLabelBackground.cachedTransform.localPosition.x - oldInfoMessageBackgroundWidthOffset + oldInfoMessageQueueLabelBackgroundWidthOffset);
		}

		// The belt is refreshed with the default argument, after the phone branch has rescaled and
		// repositioned the slots.
		UpdateBelt();

		// Defaults are read here, after the phone branch, so on phones they hold the scaled
		// layout. Restoring to them does not undo the phone scaling.
		defaultFlashbackMessageSkipLabelYPos = FlashbackMessageSkipLabel.cachedTransform.localPosition.y;
		defaultCurrentDayLabelXPos = CurrentDayLabel.cachedTransform.localPosition.x;

		defaultInfoMessageBackgroundHeight = InfoMessageBackground.height;
		// printedSize.y is the height of the text as rendered, read after any font change.
		defaultInfoMessageLabelHeight = InfoMessageLabel.printedSize.y;

		// Clicking the info message hides it. HideInfoMessage is also called once here, so the
		// message starts hidden.
		InfoMessageCollisionControl.onClickAction = () =>
		{
			HideInfoMessage();
		};
		HideInfoMessage();

		// The night message icon's size and position are stored after phone scaling.
		UITexture nightMessageButtonTexture = NightMessageButton.GetTexture(0);
		defaultNightMessageButtonIconSize = new Vector2(nightMessageButtonTexture.width, nightMessageButtonTexture.height);
		defaultNightMessageButtonIconPos = new Vector2(nightMessageButtonTexture.cachedTransform.localPosition.x, nightMessageButtonTexture.cachedTransform.localPosition.y);

		NightMessageLabel.Visible = false;
		NightMessageInteractionTipLabel.Visible = false;
		NightMessageBackground.Visible = false;
		NightMessageIndicator.Visible = false;
		NightMessageButton.Visible = false;
		// The indicator's collider is disabled while the night message parts are hidden.
		NightMessageIndicatorCollision.BoxCollision.enabled = false;
		NightMessageButton.onClickAction = onNightMessageButtonClick;
		NightMessageIndicatorCollision.onClickAction = onNightMessageIndicatorCollisionClick;

		xDefaultNightMessageLabelPosition = NightMessageLabel.cachedTransform.localPosition.x;
		defaultNightMessageLabelWidth = NightMessageLabel.width;

		defaultFishCatchingAreaHeight = FishCatchingArea.height;
		defaultTimeIndicatorOverlayWidth = TimeIndicatorOverlay.width;

		// The arrow is the check button's third sprite. Its y, and the quest button group's y
		// after any phone shift, are stored as defaults.
		UISprite taskCheckButtonArrowSprite = ActiveTaskCheckButton.GetSprite(2);
		yDefaultActiveTaskCheckButtonArrowSpritePos = taskCheckButtonArrowSprite.cachedTransform.localPosition.y;
		yDefaultQuestButtonVariantsPos = QuestButtons[0].CachedTransform.parent.localPosition.y;

		ActiveTaskTTLLabel.Visible = false;

		LootPickupButton.Visible = false;
		CurrentTargetLabel.Visible = false;

		ConstructionModeButton.Visible = false;

		//вычисление зон HUD (нужно для корректной обработки нажатий и для отображения блокировки)
		defaultHealthBarArea = HealthBarArea;
		defaultJoystickMovementArea = JoystickMovementArea;
		defaultThrowablesActiveArea = ThrowablesActiveArea;
		// The UI areas are computed after the phone branch has resized and moved the widgets.
		recalculateUIAreas();

		// Construction indicators use an elliptical radius, with one value per axis, taken as the
		// absolute difference between the focal and centre points. Mob indicators use only the y
		// difference. Example: a focal point of (0,300) and a centre of (0,100) give a radius of
		// 200.
		constructionIndicatorsCircleRadius.x = Mathf.Abs(ConstructionIndicatorsFocalPoint.x - ConstructionIndicatorsCenterPoint.x);
		constructionIndicatorsCircleRadius.y = Mathf.Abs(ConstructionIndicatorsFocalPoint.y - ConstructionIndicatorsCenterPoint.y);
		mobIndicatorsCircleRadius = Mathf.Abs(MobIndicatorsFocalPoint.y - MobIndicatorsCenterPoint.y);

		// Squared limits let later checks compare against squared distances without taking a
		// square root. A maximum of 50 becomes 2500.
		sqrConstructionIndicatorMaxDistance = settings.HUDConstructorIndicatorMaxDistance * settings.HUDConstructorIndicatorMaxDistance;
		sqrConstructionIndicatorMinDistance = settings.HUDConstructorIndicatorMinDistance * settings.HUDConstructorIndicatorMinDistance;

		sqrMobIndicatorMaxDistance = settings.HUDMobIndicatorMaxDistance * settings.HUDMobIndicatorMaxDistance;
		sqrMobIndicatorMinDistance = settings.HUDMobIndicatorMinDistance * settings.HUDMobIndicatorMinDistance;

		sqrSphereRadius = settings.QuestSphereRadius * settings.QuestSphereRadius;
		// The longest possible crosshair distance is the screen diagonal. At 1920×1080 it is
		// sqrt(4852800) ≈ 2202.9.
		maxCrosshairDistance = new Vector2(UIRoot.Root.activeWidth, UIRoot.Root.activeHeight).magnitude;

		// Outburst, day and observer texts start empty, and their auxiliary labels are hidden.
		AnomalyOutburstWarningIcon.Visible = false;
		MessageLabel.Visible = false;
		AnomalyOutburstLabel.text = string.Empty;
		AnomalyOutburstWarningLabel.text = string.Empty;
		CurrentDayLabel.text = string.Empty;
		ObserverLabel.text = string.Empty;
		OutburstCountdownLabel.Visible = false;
		PlasmaAmountLabel.Visible = false;

		// Header texts are localized once here and then hidden until their modes show them.
		PauseLabel.text = locale.Get("UI/Global/Pause");
		PauseLabel.Visible = false;

		CraftHeaderLabel.text = locale.Get("UI/HUD/CraftHeader");
		CraftHeaderLabel.Visible = false;

		CampfireFuelHeaderLabel.text = locale.Get("UI/HUD/CampfireFuelHeader");
		CampfireFuelHeaderLabel.Visible = false;

		ConstructionActionsLabel.text = string.Empty;
		ConstructionActionsLabel.Visible = false;

		ConstructionHeaderLabel.text = locale.Get("UI/Construction/IngredientsHeader");
		ConstructionHeaderLabel.Visible = false;

		// The stamina size interpolator reuses the satiation curve, and the virus size
		// interpolator reuses the morale curve.
		blackoutFadeInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.BlackoutEffectFadeCurve, true);
		crosshairPositionInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.CrosshairPositionCurve, true);
		damageMarksInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDDamageMarksFadeCurve, true);
	
		healthIconInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.StatusBarIconAlphaAnimation, true);
		satiationIconInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.StatusBarIconAlphaAnimation, true);
		moraleIconInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.StatusBarIconAlphaAnimation, true);
		staminaIconInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.StatusBarIconAlphaAnimation, true);
		virusIconInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.StatusBarIconAlphaAnimation, true);
	
		healthIconSizeInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDHealthCriticalChangeCurve, true);
		satiationIconSizeInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDSatiationCriticalChangeCurve, true);
		moraleIconSizeInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDMoraleCriticalChangeCurve, true);
		staminaIconSizeInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDSatiationCriticalChangeCurve, true);
		virusIconSizeInterpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDMoraleCriticalChangeCurve, true);
		// Toggling the pause button calls onPauseButtonCheck.
		PauseButton.onCheckAction = onPauseButtonCheck;

		// Health, satiation and morale get both click and press handlers, while stamina gets only
		// a press handler. Virus handlers are bound only on the SECONDARY map.
		HealthInteractiveArea.OnClickAction = onHealthIconClick;
		SatiationInteractiveArea.OnClickAction = onSatiationIconClick;
		MoraleInteractiveArea.OnClickAction = onMoraleIconClick;
		HealthInteractiveArea.OnPressAction = onHealthInteractiveAreaPress;
		SatiationInteractiveArea.OnPressAction = onSatiationInteractiveAreaPress;
		MoraleInteractiveArea.OnPressAction = onMoraleInteractiveAreaPress;
		StaminaInteractiveArea.OnPressAction = onStaminaInteractiveAreaPress;
		if (Useful.GetCurrentMapType() == MapTypes.SECONDARY)
		{
			VirusInteractiveArea.OnClickAction = onVirusIconClick;
			VirusInteractiveArea.OnPressAction = onVirusInteractiveAreaPress;
		}
		// Debuffs already on the player are replayed through onAppliedPlayerDebuff so the debuff
		// buttons match the current state. Only the call is inside the loop. The OnAppliedDebuff
		// subscription runs once, after the loop, so later debuffs reach the same handler.
		for (int i = 0; i < player.PlayerData.myDebuffsController.DebuffsList.size; i++)
			onAppliedPlayerDebuff(player.PlayerData.myDebuffsController.DebuffsList[i]);
			player.PlayerData.myDebuffsController.OnAppliedDebuff += onAppliedPlayerDebuff;
		player.PlayerData.myDebuffsController.OnClearedDebuff += onRemovedPlayerDebuff;
		// The static resize event holds a reference to this component until the handler is
		// removed.
		UICamera.onScreenResize += onScreenResize;
	}

	#endregion
}
