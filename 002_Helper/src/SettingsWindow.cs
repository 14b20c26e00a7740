/*
 * Runs a settings panel on top of the shared GlobalPlayerData singleton. Awake takes a snapshot of
 * the language, compatibility mode, auto-loot mode and graphics quality. Start fills the labels
 * from Locale and hooks the sliders, checkboxes and buttons to handlers that write straight into
 * globalPlayerData.Settings and push each change to live systems such as the audio listener, grass
 * grids and render texture controller. Update rebuilds the slider titles every frame from the
 * stored settings. Close compares the snapshot with the current settings to decide whether a
 * restart message follows the close animation, and OnDestroy reports a changed loot-pickup mode.
 */
using UnityEngine;
using System;

public class SettingsWindow : UIWindow
{
	/// <summary>
	/// Slider ranges. Each slider holds a factor from 0 to 1. The handlers map it linearly onto
	/// [Min, Max] and Start maps the stored value back. For example, mouse sensitivity 3 gives the
	/// factor (3 - 1) / 4 = 0.5.
	/// </summary>
	private const int MinMouseSensitivity = 1, MaxMouseSensitivity = 5;
	private const int MinVisibilityDistance = 40, MaxVisibilityDistance = 200;
	private const int MinGrassVisibilityDistance = 0, MaxGrassVisibilityDistance = 100;

	/// <summary>
	/// Volumes are stored as whole percents. Dividing by 100 gives the 0 to 1 scale used for
	/// AudioListener and AudioSource volume.
	/// </summary>
	private const int MinVolumePercent = 0, MaxVolumePercent = 100;

	public UISprite   Background;
	public UISprite   Header;
	public UISprite   FirstSeparator;
	public UISprite   SecondSeparator;
	public UISprite   Hilight;
	public UILabel    HeaderLabel;
	public UILabel    PlayerProgressHeaderLabel;
	public UILabel    BuildVersionLabel;
	public UILabel    GameLanguageLabel;
	public UILabel    CurrentLanguageLabel;
	public UILabel    AndroidGraphicsQualityLabel;
	public UILabel    AndroidCurrentGraphicsQualityLabel;
	public UICustomButton CloseButton;
	public UICustomButton HelpButton;
	public UICustomSlider MusicVolumeSlider;
	public UICustomSlider AmbientSoundsVolumeSlider;
	public UICustomSlider MouseSensitivitySlider;
	public UICustomSlider VisibilityDistanceSlider;
	public UICustomSlider GrassVisibilityDistanceSlider;
	public UICustomButton TermsOfUseButton;
	public UICustomButton PrivacyPolicyButton;
	public UICustomButton TechSupportButton;
	public UICustomButton LinkAccountButton;
	public UICustomButton RestoreIAPTransactionsButton;
	public UICustomButton PersonalDataButton;
	public UICustomButton SuicideButton;
	public UICustomButton ReturnToMenuButton;
	public UICustomButton AndroidPreviousGraphicsQualityButton;
	public UICustomButton AndroidNextGraphicsQualityButton;
	public UICustomButton NextLanguageButton;
	public UICustomButton PreviousLanguageButton;
	public UICheckButton  AAModeSelector;
	public UICustomButton[]  AAButtons;
	public UICheckButton  MuteSoundCheckBox;
	public UICheckButton  ShowGrassCheckBox;
	public UICheckButton  RetinaQualityCheckBox;
	public UICheckButton  SSAOCheckBox;
	public UICheckButton  EffectsCheckBox;
	public UICheckButton  ShadowsCheckBox;
	public UICheckButton  VSyncCheckBox;
	public UICheckButton  AutomaticLootPickupCheckBox;
	public UICheckButton  CompatibilityModeCheckBox;
	public UICheckButton  UseTwelveHourFormatCheckBox;
	public UICheckButton  UseLowRenderTextureQualityCheckBox;

	public UICheckButton  EnableAutoAttackCheckBox;
	public UICheckButton  InvertMouseXAxis;
	public UICheckButton  InvertMouseYAxis;

	/// <summary>
	/// A static callback, so it is shared by every settings window. Close hands it to
	/// UIWindowsManager.OnAnimationsEnd (or to the restart message) and resets it to null, so each
	/// assignment fires at most once.
	/// </summary>
	public static Action OnClosed = null;

	/// <summary>
	/// Only assigned when Hilight exists. onScreenResize resizes it again with the sprite.
	/// </summary>
	private BoxCollider2D BoxCollision;
	/// <summary>
	/// Snapshot values taken in Awake. IsRestartNeeded compares them with the current settings when
	/// the window closes.
	/// </summary>
	private Locale.Languages oldGameLanguage;
	private bool bWasInCompatibilityMode;
	private GraphicsQualityTypes oldGraphicsQuality = GraphicsQualityTypes.MEDIUM;
	/// <summary>
	/// Compared with the current AutoLootPickup in OnDestroy to decide whether a pickup-mode change
	/// is reported.
	/// </summary>
	private bool bUsedAutoLootPickupMode;

	/// <summary>
	/// Cached in Awake. Every handler reads and writes Settings through this field, so Awake must
	/// run before Start and before any widget callback.
	/// </summary>
	private GlobalPlayerData globalPlayerData;

	/// <summary>
	/// Stretches the Hilight sprite and this object's BoxCollider2D over the whole active UI root
	/// area. It then takes the snapshots before any widget can change the settings.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		if (Hilight != null)
		{
			Hilight.width = UIRoot.Root.activeWidth;
			Hilight.height = UIRoot.Root.activeHeight;
			BoxCollision = GetComponent<BoxCollider2D>();
			UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);
		}

		globalPlayerData = GlobalPlayerData.S;
		oldGameLanguage = globalPlayerData.GameLanguage;
		bWasInCompatibilityMode = globalPlayerData.Settings.IsInCompatibilityMode;
		bUsedAutoLootPickupMode = globalPlayerData.Settings.AutoLootPickup;
		oldGraphicsQuality = globalPlayerData.Settings.GraphicsQuality;
	}
	
	/// <summary>
	/// Fills texts and wires widgets in a fixed pattern: set the initial state from Settings first,
	/// then attach the handler. The last part compacts the layout when the return-to-menu button is
	/// hidden.
	/// </summary>
	protected virtual void Start()
	{
		AndroidGraphicsQualityLabel.text = Locale.Instance.Get("UI/Settings/GraphicsQuality");
		refreshGraphicsQualityWidgets();
		// The "previous" arrow passes true, which lowers the quality. The "next" arrow raises it.
		AndroidPreviousGraphicsQualityButton.onClickAction = (UICustomButton button) =>
		{
			changeGraphicsQuality(true);
		};
		AndroidNextGraphicsQualityButton.onClickAction = (UICustomButton button) =>
		{
			changeGraphicsQuality(false);
		};

		if (HeaderLabel != null)
		{
			HeaderLabel.text = Locale.Instance.Get("UI/Settings/Header");
		}
		if (PlayerProgressHeaderLabel != null)
		{
			PlayerProgressHeaderLabel.text = Locale.Instance.Get("UI/Settings/PlayerProgress");
		}

		// A ServerUserId of -1 adds no suffix. An ID of 42 appends " (User ID: 42)" after the
		// build version.
		string userIdDescription = GlobalPlayerData.S.ServerUserId == -1 ? string.Empty : " (User ID: " + GlobalPlayerData.S.ServerUserId + ")";
		BuildVersionLabel.text = Locale.Instance.Get("UI/Help/BuildVersion") + " " + NativePlugin.GetBundleBuildVersion() + userIdDescription;
		
		GameLanguageLabel.text = Locale.Instance.Get("UI/Settings/GameLanguage");
		refreshGameLanguageWidgets();
		NextLanguageButton.onClickAction = (UICustomButton button) =>
		{
			changeGameLanguage(true);
		};
		PreviousLanguageButton.onClickAction = (UICustomButton button) =>
		{
			changeGameLanguage(false);
		};

		if (CloseButton != null)
		{
			CloseButton.onClickAction = onCloseButtonClick;
		}

		if (HelpButton != null)
		{
			// Shows a text caption when the button has no texture, and the HUD help icon
			// otherwise. The button is then hidden in both cases.
			if (HelpButton.GetTexture() == null)
			{
				HelpButton.Text = Locale.Instance.Get("UI/Help/Header");
			}
			else
			{
				HelpButton.DynamicIconSubFolder = "HUD";
				HelpButton.DynamicIcon = "helpIcon";
			}
			HelpButton.onClickAction = onHelpButtonClick;
			HelpButton.Visible = false;
		}

		MusicVolumeSlider.MinValueLabel.text = MinVolumePercent + "%";
		MusicVolumeSlider.MaxValueLabel.text = MaxVolumePercent + "%";
		// The percent becomes a factor: 75 gives 0.75. The handler is attached after FactorValue
		// is set, so the initial assignment reaches no handler of this window.
		MusicVolumeSlider.FactorValue = globalPlayerData.Settings.MusicVolumePercent / (float)MaxVolumePercent;
		MusicVolumeSlider.OnValueChanged += onMusicVolumeSliderValueChanged;

		AmbientSoundsVolumeSlider.MinValueLabel.text = MinVolumePercent + "%";
		AmbientSoundsVolumeSlider.MaxValueLabel.text = MaxVolumePercent + "%";
		AmbientSoundsVolumeSlider.FactorValue = globalPlayerData.Settings.AmbientVolumePercent / (float)MaxVolumePercent;
		AmbientSoundsVolumeSlider.OnValueChanged += onAmbientVolumeSliderValueChanged;

		if (MouseSensitivitySlider != null)
		{
			MouseSensitivitySlider.MinValueLabel.text = MinMouseSensitivity.ToString();
			MouseSensitivitySlider.MaxValueLabel.text = MaxMouseSensitivity.ToString();
			// Offsets by the minimum before dividing. Sensitivity 5 gives (5 - 1) / 4 = 1, the
			// right end.
			MouseSensitivitySlider.FactorValue = (globalPlayerData.Settings.MouseSensitivity - MinMouseSensitivity) / (float)(MaxMouseSensitivity - MinMouseSensitivity);
			MouseSensitivitySlider.OnValueChanged += onMouseSensitivitySliderValueChanged;
		}

		if (VisibilityDistanceSlider != null)
		{
			VisibilityDistanceSlider.MinValueLabel.text = MinVisibilityDistance + " " + Locale.Instance.Get("UI/Meters");
			VisibilityDistanceSlider.MaxValueLabel.text = MaxVisibilityDistance + " " + Locale.Instance.Get("UI/Meters");
			// A stored distance of 120 m gives (120 - 40) / 160 = 0.5, the middle of the slider.
			VisibilityDistanceSlider.FactorValue = (globalPlayerData.Settings.GlobalVisibilityDistance - MinVisibilityDistance) / (float)(MaxVisibilityDistance - MinVisibilityDistance);
			VisibilityDistanceSlider.OnValueChanged += onVisibilityDistanceSliderValueChanged;
		}

		if (GrassVisibilityDistanceSlider != null)
		{
			GrassVisibilityDistanceSlider.MinValueLabel.text = MinGrassVisibilityDistance + " " + Locale.Instance.Get("UI/Meters");
			GrassVisibilityDistanceSlider.MaxValueLabel.text = MaxGrassVisibilityDistance + " " + Locale.Instance.Get("UI/Meters");
			// The minimum is 0, so dividing by the maximum is enough: 50 m gives 0.5.
			GrassVisibilityDistanceSlider.FactorValue = globalPlayerData.Settings.GrassVisibilityDistance / (float)MaxGrassVisibilityDistance;
			GrassVisibilityDistanceSlider.OnValueChanged += onGrassVisibilityDistanceSliderValueChanged;
		}

		if (LinkAccountButton != null)
		{
			LinkAccountButton.Text = Locale.Instance.Get("UI/Settings/LinkAccount");
			LinkAccountButton.onClickAction = onLinkAccountButtonClick;
		}

		if (RestoreIAPTransactionsButton != null)
		{
			RestoreIAPTransactionsButton.Text = Locale.Instance.Get("UI/Settings/RestoreIAPTransactions");
			RestoreIAPTransactionsButton.onClickAction = onRestoreIAPTransactionsButtonClick;
		}

		if (PersonalDataButton != null)
		{
			PersonalDataButton.Text = Locale.Instance.Get("UI/Settings/PersonalData");
			PersonalDataButton.onClickAction = onPersonalDataButtonClick;
		}

		if (TermsOfUseButton != null)
		{
			// The "[u]" prefix is the label markup tag for underlined text. It is used on the
			// three external-link buttons.
			TermsOfUseButton.Text = "[u]" + Locale.Instance.Get("UI/Settings/TermsOfUse");
			TermsOfUseButton.onClickAction = onTermsOfUseButtonClick;
		}

		if (PrivacyPolicyButton != null)
		{
			PrivacyPolicyButton.Text = "[u]" + Locale.Instance.Get("UI/Settings/PrivacyPolicy");
			PrivacyPolicyButton.onClickAction = onPrivacyPolicyButtonClick;
		}

		if (TechSupportButton != null)
		{
			TechSupportButton.Text = "[u]" + Locale.Instance.Get("UI/TechSupport");
			TechSupportButton.onClickAction = onTechSupportButtonClick;
		}

		if (SuicideButton != null)
		{
			SuicideButton.Text = Locale.Instance.Get("UI/Settings/Suicide");
			SuicideButton.onClickAction = onSuicideButtonClick;
		}

		if (ReturnToMenuButton != null)
		{
			ReturnToMenuButton.Text = Locale.Instance.Get("UI/Settings/ReturnToMenu");
			ReturnToMenuButton.onClickAction = onReturnToMenuButtonClick;
		}

		// The checkbox is inverted: checked means sound plays (MuteSound false). When muted, the
		// listener volume drops to 0. Otherwise it is set to the music percent / 100, so the music
		// slider drives the global listener volume.
		MuteSoundCheckBox.IsChecked = !globalPlayerData.Settings.MuteSound;
		MuteSoundCheckBox.Text = Locale.Instance.Get("UI/Settings/DisableMusicPlayback");
		MuteSoundCheckBox.onCheckAction = (UICheckButton button) =>
		{
			globalPlayerData.Settings.MuteSound = !button.IsChecked;
			AudioListener.volume = globalPlayerData.Settings.MuteSound ? 0 : globalPlayerData.Settings.MusicVolumePercent / 100f;
		};

		if (ShowGrassCheckBox != null)
		{
			ShowGrassCheckBox.IsChecked = globalPlayerData.Settings.IsGrassVisible;
			ShowGrassCheckBox.Text = Locale.Instance.Get("UI/Settings/ShowGrass");
			ShowGrassCheckBox.onCheckAction = (UICheckButton button) =>
			{
				globalPlayerData.Settings.IsGrassVisible = button.IsChecked;
				// The (object) cast tests for a plain null reference. This skips
				// UnityEngine.Object's overloaded equality, which also reports destroyed objects
				// as null.
				if ((object)FPSPlayer.Instance != null)
				{
					FPSPlayer.Instance.IsGrassVisible = button.IsChecked;
				}

				// In second-map mode, grass visibility goes through GridStreaming. Otherwise only
				// grids in the player's current zone can show grass. With zone 2 and the box
				// checked, grids of zone 2 become visible and all others are hidden. Unchecking
				// hides every grid.
				if (globalPlayerData.IsSecondMapMode())
				{
					if ((object)GridStreaming.S != null)
					{
						GridStreaming.S.IsSecondMapGrassVisible = button.IsChecked;
					}
				}
				else
				{
					if ((object)FPSPlayer.Instance != null)
					{
						int zoneIndex = FPSPlayer.Instance.CurrentZoneIndex;
						foreach (GrassGrid grassGrid in GrassGrid.InstancesMap)
						{
							grassGrid.IsGrassVisible = button.IsChecked && grassGrid.ZoneIndex == zoneIndex;
						}
					}
				}
			};
		}

		bool bIgnoreGraphicsCapsOnAndroid = false;
		// The flag ends up true, so the retina checkbox is hidden. The block below, which loads
		// and wires it, runs only while the checkbox is visible.
		bIgnoreGraphicsCapsOnAndroid = true;

		if (RetinaQualityCheckBox != null)
		{
			RetinaQualityCheckBox.Visible = !bIgnoreGraphicsCapsOnAndroid;
		}

		if ((object)RetinaQualityCheckBox != null && RetinaQualityCheckBox.Visible)
		{
			RetinaQualityCheckBox.IsChecked = globalPlayerData.Settings.IsRetinaGraphicsQuality;
			RetinaQualityCheckBox.Text = Locale.Instance.Get("UI/Settings/RetinaQuality");
			RetinaQualityCheckBox.onCheckAction = (UICheckButton button) =>
			{
				globalPlayerData.Settings.IsRetinaGraphicsQuality = button.IsChecked;
				if ((object)RenderTextureController.Instance != null)
				{
					RenderTextureController.Instance.IsRetinaGraphicsQuality = button.IsChecked;
				}
			};
		}


		if (ShadowsCheckBox != null)
		{
			ShadowsCheckBox.IsChecked = globalPlayerData.Settings.AllowShadows;
			ShadowsCheckBox.Text = Locale.Instance.Get("UI/Settings/Shadows");
			ShadowsCheckBox.onCheckAction = (UICheckButton button) =>
			{
				// The setting is stored before ShadowsEnabler.ReconfigureShadows runs, so the
				// reconfiguration sees the new value.
				globalPlayerData.Settings.AllowShadows = button.IsChecked;
				ShadowsEnabler.ReconfigureShadows();
			};

			ShadowsCheckBox.Visible = true;
		}

		// This checkbox is used without a null check, so it must be assigned in the prefab, as
		// must the sliders and language and quality widgets used above.
		AutomaticLootPickupCheckBox.IsChecked = globalPlayerData.Settings.AutoLootPickup;
		AutomaticLootPickupCheckBox.Text = Locale.Instance.Get("UI/Settings/AutomaticLootPickup");
		AutomaticLootPickupCheckBox.onCheckAction = (UICheckButton button) =>
		{
			globalPlayerData.Settings.AutoLootPickup = button.IsChecked;
		};

		if (CompatibilityModeCheckBox != null)
		{
			CompatibilityModeCheckBox.IsChecked = globalPlayerData.Settings.IsInCompatibilityMode;
			CompatibilityModeCheckBox.Text = Locale.Instance.Get("UI/Settings/CompatibilityMode");
			CompatibilityModeCheckBox.onCheckAction = (UICheckButton button) =>
			{
				globalPlayerData.Settings.IsInCompatibilityMode = button.IsChecked;
			};
		}

		if (UseTwelveHourFormatCheckBox != null)
		{
			UseTwelveHourFormatCheckBox.IsChecked = globalPlayerData.Settings.UseTwelveHourFormat;
			UseTwelveHourFormatCheckBox.Text = Locale.Instance.Get("UI/Settings/UseTwelveHourFormat");
			UseTwelveHourFormatCheckBox.onCheckAction = (UICheckButton button) =>
			{
				globalPlayerData.Settings.UseTwelveHourFormat = button.IsChecked;
			};
		}

		if (UseLowRenderTextureQualityCheckBox != null)
		{
			// Checked whenever the render texture quality is anything other than DEFAULT.
			UseLowRenderTextureQualityCheckBox.IsChecked = globalPlayerData.Settings.RenderTextureQuality != RenderTextureQualities.DEFAULT;
			UseLowRenderTextureQualityCheckBox.Text = Locale.Instance.Get("UI/Settings/CompatibilityMode");
			UseLowRenderTextureQualityCheckBox.onCheckAction = (UICheckButton button) =>
			{
				var oldQuality = globalPlayerData.Settings.RenderTextureQuality;
				if (button.IsChecked)
				{
					// A graphics device ID listed in GameSettings gets VERY_LOW, any other device
					// gets LOW, and unchecking restores DEFAULT. The controller is notified only
					// when the value actually changes, so switching from LOW to LOW triggers
					// nothing.
					bool bFallThrough = GameSettings.S.StandaloneLowestRTQualityGPUIdentifiersSet.Contains(SystemInfo.graphicsDeviceID);
					globalPlayerData.Settings.RenderTextureQuality = bFallThrough ? RenderTextureQualities.VERY_LOW : RenderTextureQualities.LOW;
				}
				else
				{
					globalPlayerData.Settings.RenderTextureQuality = RenderTextureQualities.DEFAULT;
				}
				if (RenderTextureController.Instance != null && globalPlayerData.Settings.RenderTextureQuality != oldQuality)
					RenderTextureController.Instance.OnRenderTextureQualityChanged();
			};
		}

		if (EnableAutoAttackCheckBox != null)
		{
			EnableAutoAttackCheckBox.IsChecked = globalPlayerData.Settings.EnableAutoAttack;
			EnableAutoAttackCheckBox.Text = Locale.Instance.Get("UI/Settings/AutoAttack");
			EnableAutoAttackCheckBox.onCheckAction = (UICheckButton button) =>
			{
				globalPlayerData.Settings.EnableAutoAttack = button.IsChecked;
				// The HUD is told about the new mode right away when one exists. Otherwise only
				// the stored setting changes.
				if (HUD.Instance != null)
				{
					HUD.Instance.OnAutoAttackModeChanged(globalPlayerData.Settings.EnableAutoAttack);
				}
			};
		}

		if (InvertMouseXAxis != null)
		{
			InvertMouseXAxis.IsChecked = globalPlayerData.Settings.InvertMouseXAxis;
			InvertMouseXAxis.Text = Locale.Instance.Get("UI/Settings/InvertMouseXAxis");
			InvertMouseXAxis.onCheckAction = (UICheckButton button) =>
			{
				globalPlayerData.Settings.InvertMouseXAxis = button.IsChecked;
			};
		}

		if (InvertMouseYAxis != null)
		{
			InvertMouseYAxis.IsChecked = globalPlayerData.Settings.InvertMouseYAxis;
			InvertMouseYAxis.Text = Locale.Instance.Get("UI/Settings/InvertMouseYAxis");
			InvertMouseYAxis.onCheckAction = (UICheckButton button) =>
			{
				globalPlayerData.Settings.InvertMouseYAxis = button.IsChecked;
			};
		}

		// buttonHeight starts as the height of the return button's collider. It is reset to 0 when
		// that button is visible, and then grows by the distance between the two separators. It
		// decides how far the layout shrinks below.
		float buttonHeight = ReturnToMenuButton != null ? ReturnToMenuButton.BoxCollision.size.y : 0;
		if (ReturnToMenuButton != null)
		{
			ReturnToMenuButton.Visible = true;
			if (ReturnToMenuButton.Visible)
				buttonHeight = 0;
		}

		float distBetweenSevarators = SecondSeparator != null && FirstSeparator != null ? Mathf.Abs(SecondSeparator.cachedTransform.localPosition.y - FirstSeparator.cachedTransform.localPosition.y) : 0;
		if (SecondSeparator != null && FirstSeparator != null)
		{
			buttonHeight += distBetweenSevarators;
		}
		// Compacts the window when the return-to-menu button is hidden. The background loses
		// buttonHeight, rounded to whole pixels. Most widgets move down by half of it and the
		// build label moves up by half, which keeps the content centred. With buttonHeight 60, the
		// background shrinks by 60, widgets drop 30 and the build label rises 30. Most of these
		// widgets are used without null checks, so they must exist when this runs.
		if (ReturnToMenuButton != null && !ReturnToMenuButton.Visible)
		{
			float baseOffset = buttonHeight * 0.5f;
			Background.height -= Mathf.RoundToInt(buttonHeight);

			UI.RepositionY(Header, Header.cachedTransform.localPosition.y - baseOffset);
			UI.RepositionY(HeaderLabel, HeaderLabel.cachedTransform.localPosition.y - baseOffset);
			UI.RepositionY(CloseButton, CloseButton.CachedTransform.localPosition.y - baseOffset);
			UI.RepositionY(HelpButton, HelpButton.CachedTransform.localPosition.y - baseOffset);
			UI.RepositionY(GameLanguageLabel, GameLanguageLabel.cachedTransform.localPosition.y - baseOffset);
			UI.RepositionY(CurrentLanguageLabel, CurrentLanguageLabel.cachedTransform.localPosition.y - baseOffset);
			UI.RepositionY(NextLanguageButton, NextLanguageButton.CachedTransform.localPosition.y - baseOffset);
			UI.RepositionY(PreviousLanguageButton, PreviousLanguageButton.CachedTransform.localPosition.y - baseOffset);
			UI.RepositionY(MuteSoundCheckBox, MuteSoundCheckBox.CachedTransform.localPosition.y - baseOffset);
			UI.RepositionY(MusicVolumeSlider, MusicVolumeSlider.CachedTransform.localPosition.y - baseOffset);
			UI.RepositionY(AmbientSoundsVolumeSlider, AmbientSoundsVolumeSlider.CachedTransform.localPosition.y - baseOffset);
			if (ShowGrassCheckBox != null)
			{
				UI.RepositionY(ShowGrassCheckBox, ShowGrassCheckBox.CachedTransform.localPosition.y - baseOffset);
			}
            UI.RepositionY(RetinaQualityCheckBox, RetinaQualityCheckBox.CachedTransform.localPosition.y - baseOffset);
			UI.RepositionY(AutomaticLootPickupCheckBox, AutomaticLootPickupCheckBox.CachedTransform.localPosition.y - baseOffset);
			if (CompatibilityModeCheckBox != null)
			{
				UI.RepositionY(CompatibilityModeCheckBox, CompatibilityModeCheckBox.CachedTransform.localPosition.y - baseOffset);
			}
			UI.RepositionY(AndroidGraphicsQualityLabel, AndroidGraphicsQualityLabel.cachedTransform.localPosition.y - baseOffset);
			UI.RepositionY(AndroidCurrentGraphicsQualityLabel, AndroidCurrentGraphicsQualityLabel.cachedTransform.localPosition.y - baseOffset);
			UI.RepositionY(AndroidPreviousGraphicsQualityButton, AndroidPreviousGraphicsQualityButton.CachedTransform.localPosition.y - baseOffset);
			UI.RepositionY(AndroidNextGraphicsQualityButton, AndroidNextGraphicsQualityButton.CachedTransform.localPosition.y - baseOffset);

			// An extra shift for the lower group, added on top of baseOffset. It stays 0 when
			// SecondSeparator exists.
			float halfButtonHeight = 0;
			// When a second separator exists, the first separator and the link buttons between the
			// separators move with the upper group.
			if (SecondSeparator != null)
			{
				UI.RepositionY(FirstSeparator, FirstSeparator.cachedTransform.localPosition.y - baseOffset);
				if (TermsOfUseButton != null)
				{
					UI.RepositionY(TermsOfUseButton, TermsOfUseButton.CachedTransform.localPosition.y - baseOffset);
				}
				if (PrivacyPolicyButton != null)
				{
					UI.RepositionY(PrivacyPolicyButton, PrivacyPolicyButton.CachedTransform.localPosition.y - baseOffset);
				}
				if (TechSupportButton != null)
				{
					UI.RepositionY(TechSupportButton, TechSupportButton.CachedTransform.localPosition.y - baseOffset);
				}
				if (LinkAccountButton != null)
				{
					UI.RepositionY(LinkAccountButton, LinkAccountButton.CachedTransform.localPosition.y - baseOffset);
				}
				if (RestoreIAPTransactionsButton != null)
				{
					UI.RepositionY(RestoreIAPTransactionsButton, RestoreIAPTransactionsButton.CachedTransform.localPosition.y - baseOffset);
				}
				if (PersonalDataButton != null)
				{
					UI.RepositionY(PersonalDataButton, PersonalDataButton.CachedTransform.localPosition.y - baseOffset);
				}
			}
			else
			{
				halfButtonHeight = -Mathf.Abs(SecondSeparator.cachedTransform.localPosition.y - FirstSeparator.cachedTransform.localPosition.y);
				UI.RepositionY(ReturnToMenuButton, ReturnToMenuButton.CachedTransform.localPosition.y - baseOffset - halfButtonHeight);
			}
			// The lower group (second separator, progress header and restart button) moves by
			// baseOffset plus halfButtonHeight. With halfButtonHeight at 0, it moves exactly like
			// the upper group.
			UI.RepositionY(SecondSeparator, SecondSeparator.cachedTransform.localPosition.y - baseOffset - halfButtonHeight);
			UI.RepositionY(PlayerProgressHeaderLabel, PlayerProgressHeaderLabel.cachedTransform.localPosition.y - baseOffset - halfButtonHeight);
			UI.RepositionY(SuicideButton, SuicideButton.CachedTransform.localPosition.y - baseOffset - halfButtonHeight);
			UI.RepositionY(BuildVersionLabel, BuildVersionLabel.cachedTransform.localPosition.y + baseOffset);
		}
	}
	
	/// <summary>
	/// Titles come from the stored settings, not from the raw slider factor, so they show the
	/// rounded value. A mouse factor of 0.33 stores round(1 + 1.32) = 2 and the title reads 2.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		MusicVolumeSlider.TitleLabel.text = Locale.Instance.Get("UI/Settings/MusicVolume") + ": " + globalPlayerData.Settings.MusicVolumePercent + "%";
		AmbientSoundsVolumeSlider.TitleLabel.text = Locale.Instance.Get("UI/Settings/AmbientVolume") + ": " + globalPlayerData.Settings.AmbientVolumePercent + "%";
		
		if (MouseSensitivitySlider != null)
		{
			MouseSensitivitySlider.TitleLabel.text = Locale.Instance.Get("UI/Settings/MouseSensitivity") + ": " + globalPlayerData.Settings.MouseSensitivity;
		}

		if (VisibilityDistanceSlider != null)
		{
			VisibilityDistanceSlider.TitleLabel.text = Locale.Instance.Get("UI/Settings/VisibilityDistance") + ": " + globalPlayerData.Settings.GlobalVisibilityDistance + " " + Locale.Instance.Get("UI/Meters");
		}

		if (GrassVisibilityDistanceSlider != null)
		{
			GrassVisibilityDistanceSlider.TitleLabel.text = Locale.Instance.Get("UI/Settings/ShowGrass") + ": " + globalPlayerData.Settings.GrassVisibilityDistance + " " + Locale.Instance.Get("UI/Meters");
		}
	}

	/// <summary>
	/// Reports the pickup mode at most once, when the window is destroyed, and only if it differs
	/// from the Awake snapshot. Toggling the box on and back off sends nothing.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (bUsedAutoLootPickupMode != globalPlayerData.Settings.AutoLootPickup)
		{
			globalPlayerData.Settings.ReportPickupModeChange();
		}
	}

	/// <summary>
	/// Repeats the Awake stretch of the Hilight sprite and collider for the new screen size before
	/// the base class handles the resize.
	/// </summary>
	protected override void onScreenResize()
	{
		if (Hilight != null)
		{
			Hilight.width = UIRoot.Root.activeWidth;
			Hilight.height = UIRoot.Root.activeHeight;
			UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);
		}

		base.onScreenResize();
	}

	/// <summary>
	/// Steps one level through LOW, MEDIUM and HIGH, and stays put at either end. Lowering from LOW
	/// changes nothing. Afterwards it re-reads GrassVisibilityDistance for every grass grid and the
	/// retina flag for the render texture controller, then redraws the quality widgets.
	/// </summary>
	private void changeGraphicsQuality(bool bLowerQuality)
	{
		if (bLowerQuality)
		{
			if (globalPlayerData.Settings.GraphicsQuality == GraphicsQualityTypes.HIGH)
			{
				globalPlayerData.Settings.GraphicsQuality = GraphicsQualityTypes.MEDIUM;
			}
			else if (globalPlayerData.Settings.GraphicsQuality == GraphicsQualityTypes.MEDIUM)
			{
				globalPlayerData.Settings.GraphicsQuality = GraphicsQualityTypes.LOW;
			}
		}
		else
		{
			if (globalPlayerData.Settings.GraphicsQuality == GraphicsQualityTypes.LOW)
			{
				globalPlayerData.Settings.GraphicsQuality = GraphicsQualityTypes.MEDIUM;
			}
			else if (globalPlayerData.Settings.GraphicsQuality == GraphicsQualityTypes.MEDIUM)
			{
				globalPlayerData.Settings.GraphicsQuality = GraphicsQualityTypes.HIGH;
			}
		}

		foreach (GrassGrid grassComponent in GrassGrid.InstancesMap)
		{
			grassComponent.Radius = globalPlayerData.Settings.GrassVisibilityDistance;
		}

		RenderTextureController rtController = RenderTextureController.Instance;
		if (rtController != null)
			rtController.IsRetinaGraphicsQuality = globalPlayerData.Settings.IsRetinaGraphicsQuality;

		refreshGraphicsQualityWidgets();
	}

	/// <summary>
	/// The label key is built from the enum name, for example "UI/Settings/GraphicsQuality/MEDIUM".
	/// The arrows are hidden at the ends, so at LOW only the "next" arrow shows.
	/// </summary>
	private void refreshGraphicsQualityWidgets()
	{
		GraphicsQualityTypes gfxQuality = globalPlayerData.Settings.GraphicsQuality;
		AndroidCurrentGraphicsQualityLabel.text = Locale.Instance.Get("UI/Settings/GraphicsQuality/" + gfxQuality);
		AndroidPreviousGraphicsQualityButton.Visible = gfxQuality != GraphicsQualityTypes.LOW;
		AndroidNextGraphicsQualityButton.Visible = gfxQuality != GraphicsQualityTypes.HIGH;
	}

	/// <summary>
	/// Moves the language ID by one and wraps past the last ID: from 3, "next" gives 4, which
	/// becomes 0. LanguagesCount here and in refreshGameLanguageWidgets assumes IDs 0 to 3.
	/// </summary>
	private void changeGameLanguage(bool bNext)
	{
		const int LanguagesCount = 4;
		int languageID = (int)globalPlayerData.GameLanguage + (bNext ? 1 : -1);
		if (languageID >= LanguagesCount)
		{
			languageID = 0;
		}
		globalPlayerData.GameLanguage = (Locale.Languages)languageID;

		refreshGameLanguageWidgets();
	}
	
	/// <summary>
	/// Both arrows are hidden when BuildVersionInfo.IsChina is set. Otherwise ID 0 hides "previous"
	/// and ID 3 hides "next", which keeps the ID inside 0 to 3 through the UI.
	/// </summary>
	private void refreshGameLanguageWidgets()
	{
		const int LanguagesCount = 4;
		Locale.Languages language = globalPlayerData.GameLanguage;
		CurrentLanguageLabel.text = Locale.Instance.Get("UI/Language/" + language);
		int languageID = (int)language;
		NextLanguageButton.Visible = !BuildVersionInfo.IsChina && languageID < LanguagesCount - 1;
		PreviousLanguageButton.Visible = !BuildVersionInfo.IsChina && languageID > 0;
	}

	/// <summary>
	/// The factor is scaled to a percent and rounded: 0.456 becomes 46. The percent is always
	/// stored. The listener volume changes only while sound is not muted, so the slider can be set
	/// silently while muted.
	/// </summary>
	private void onMusicVolumeSliderValueChanged(UICustomSlider slider)
	{
		int musicVolumePercent = Mathf.RoundToInt(MinVolumePercent + MusicVolumeSlider.FactorValue * MaxVolumePercent);
		globalPlayerData.Settings.MusicVolumePercent = musicVolumePercent;
		if (globalPlayerData.Settings.MuteSound)
		{
			MuteSoundCheckBox.IsChecked = true;
		}
		else
		{
			AudioListener.volume = musicVolumePercent / 100f;
		}
	}

	/// <summary>
	/// Ambient volume skips AudioListener and goes straight to the MusicChanger and
	/// SoundsRandomizer audio sources. Each is optional and is skipped when absent.
	/// </summary>
	private void onAmbientVolumeSliderValueChanged(UICustomSlider slider)
	{
		int ambientVolumePercent = Mathf.RoundToInt(MinVolumePercent + AmbientSoundsVolumeSlider.FactorValue * MaxVolumePercent);
		globalPlayerData.Settings.AmbientVolumePercent = ambientVolumePercent;

		if (MusicChanger.Instance != null && MusicChanger.Instance.Source != null)
		{
			MusicChanger.Instance.Source.volume = ambientVolumePercent / 100f;
		}
		if (SoundsRandomizer.Instance != null && SoundsRandomizer.Instance.Source != null)
		{
			SoundsRandomizer.Instance.Source.volume = ambientVolumePercent / 100f;
		}
	}

	/// <summary>
	/// Maps the factor onto 1 to 5 and rounds: 0.6 gives 1 + 2.4 = 3.4, so 3 is stored.
	/// </summary>
	private void onMouseSensitivitySliderValueChanged(UICustomSlider slider)
	{
		int mouseSensitivity = Mathf.RoundToInt(MinMouseSensitivity + MouseSensitivitySlider.FactorValue * (MaxMouseSensitivity - MinMouseSensitivity));
		globalPlayerData.Settings.MouseSensitivity = mouseSensitivity;
	}

	private void onVisibilityDistanceSliderValueChanged(UICustomSlider slider)
	{
		// Maps the factor onto 40 to 200 m: 0.25 gives 40 + 40 = 80.
		int visibilityDistance = Mathf.RoundToInt(MinVisibilityDistance + VisibilityDistanceSlider.FactorValue * (MaxVisibilityDistance - MinVisibilityDistance));
		globalPlayerData.Settings.GlobalVisibilityDistance = visibilityDistance;
	}

	/// <summary>
	/// The rounded distance is stored, then applied either through GridStreaming in second-map mode
	/// or as the Radius of every registered grass grid.
	/// </summary>
	private void onGrassVisibilityDistanceSliderValueChanged(UICustomSlider slider)
	{
		int grassMeshDistance = Mathf.RoundToInt(MinGrassVisibilityDistance + GrassVisibilityDistanceSlider.FactorValue * (MaxGrassVisibilityDistance - MinGrassVisibilityDistance));
		globalPlayerData.Settings.GrassVisibilityDistance = grassMeshDistance;
		if (globalPlayerData.IsSecondMapMode())
		{
			if ((object)GridStreaming.S != null)
			{
				GridStreaming.S.OnSecondMapGrassVisibilityDistanceChanged(grassMeshDistance);
			}
		}
		else
		{
			foreach (GrassGrid grassComponent in GrassGrid.InstancesMap)
			{
				grassComponent.Radius = grassMeshDistance;
			}
		}
	}

	/// <summary>
	/// Returns the "UI/Android/" key prefix used by the account-link messages.
	/// </summary>
	private string getPlatformLocalizationPrefix()
	{
		string localizationKeyPrefix = string.Empty;
		localizationKeyPrefix = "UI/Android/";
		return localizationKeyPrefix;
	}

	/// <summary>
	/// When signed in to the native social service, it shows the link-info text with the account
	/// placeholders filled in. Otherwise it shows the not-linked message.
	/// </summary>
	private void onLinkAccountButtonClick(UICustomButton button)
	{
		string localizationKeyPrefix = getPlatformLocalizationPrefix();
		if (NativeSocialServiceManager.IsAuthenticated())
		{				
			string message = embedLocalUserData(Locale.Instance.Get(localizationKeyPrefix + "AccountLinkInfo"));
			UI.ShowSimpleMessageBox(message);
		}
		else
		{
			UI.ShowSimpleMessageBox(Locale.Instance.Get(localizationKeyPrefix + "AccountNotLinkedMessage"));
		}
	}

	/// <summary>
	/// Replaces the {AccountID} and {UserName} placeholders with the values from
	/// NativeSocialServiceManager. Text without placeholders passes through unchanged.
	/// </summary>
	private string embedLocalUserData(string message)
	{
		return message.Replace("{AccountID}", NativeSocialServiceManager.GetAccountID()).Replace("{UserName}", NativeSocialServiceManager.GetUserName());
	}

	private void onRestoreIAPTransactionsButtonClick(UICustomButton button)
	{
		bool bAuthenticated = NativeSocialServiceManager.IsAuthenticated();
		restoreTransactions(bAuthenticated);
	}

	private void onPersonalDataButtonClick(UICustomButton button)
	{
		UIWindowsManager.OpenWindow<PersonalDataWindow>(AnimationTypes.FADE_AND_SCALE, null);
	}

	/// <summary>
	/// Turns literal backslash-n sequences from the localized text into real newlines and fills in
	/// the account placeholders. Restoration starts only after the player confirms. The coroutine
	/// runs on this window, and its callback shows a success or failure message.
	/// </summary>
	private void restoreTransactions(bool bAuthenticated)
	{
		string restorationKey = "UI/IAP/TransactionsRestorationConfirmation";
		string confirmRestorationMessage = embedLocalUserData(Locale.Instance.Get(restorationKey).Replace("\\n", "\n"));

		System.Action<bool> callback = (bool bSuccess) =>
		{
			string resultMessage = Locale.Instance.Get(bSuccess ? "UI/IAP/SuccessfullyRestoredTransactions" : "UI/IAP/FailedToRestoreTransactions");
			UI.ShowSimpleMessageBox(resultMessage);
		};
		UI.ShowConfirmationMessageBox(confirmRestorationMessage, () =>
		{
			StartCoroutine(TransactionsRestorationManager.RestoreTransactions(callback));
		});
	}

	/// <summary>
	/// Russian uses the Russian page and every other language uses the English one. The privacy
	/// policy handler below follows the same rule.
	/// </summary>
	private void onTermsOfUseButtonClick(UICustomButton button)
	{
		string url = globalPlayerData.GameLanguage == Locale.Languages.RUSSIAN ?
			"https://publisher.example/ru/eula" :
			"https://publisher.example/en/eula";
		Application.OpenURL(url);
	}
	
	private void onPrivacyPolicyButtonClick(UICustomButton button)
	{
		string url = globalPlayerData.GameLanguage == Locale.Languages.RUSSIAN ?
			"https://publisher.example/ru/pp" :
			"https://publisher.example/en/pp";
		Application.OpenURL(url);
	}

	private void onTechSupportButtonClick(UICustomButton button)
	{
		NativePlugin.SendTechSupportEMail();
	}

	private void onSuicideButtonClick(UICustomButton button)
	{
		UI.ShowRestartConfirmation();
	}

	private void onReturnToMenuButtonClick(UICustomButton button)
	{
		UI.ShowReturnToMenuConfirmation();
	}

	private void onHelpButtonClick(UICustomButton button)
	{
		UIWindowsManager.OpenWindow<HelpWindow>(AnimationTypes.FADE_AND_SCALE, null);
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	/// <summary>
	/// A graphics change forces a restart only if LOW is on either side: MEDIUM to HIGH does not,
	/// LOW to MEDIUM does. Any change of language or compatibility mode since Awake also forces
	/// one.
	/// </summary>
	public bool IsRestartNeeded()
	{
		GraphicsQualityTypes newGraphicsQuality = globalPlayerData.Settings.GraphicsQuality;
		if (newGraphicsQuality != oldGraphicsQuality)
		{
			if (oldGraphicsQuality == GraphicsQualityTypes.LOW || newGraphicsQuality == GraphicsQualityTypes.LOW)
			{
				return true;
			}
		}
		return globalPlayerData.GameLanguage != oldGameLanguage || bWasInCompatibilityMode != globalPlayerData.Settings.IsInCompatibilityMode;
	}

	/// <summary>
	/// When a restart is needed, the pending OnClosed callback is taken and cleared. After the
	/// animation, the data is saved and the restart message is shown, with that callback run when
	/// the message closes. Because OnClosed is then null, the next block is skipped. Otherwise
	/// OnClosed itself becomes the end-of-animation action. Either way it is null before the base
	/// close runs.
	/// </summary>
	public override void Close(AnimationTypes animationType)
	{
		if (IsRestartNeeded())
		{
			Action closeAction = OnClosed;
			OnClosed = null;
			UIWindowsManager.OnAnimationsEnd = () =>
			{
				globalPlayerData.SaveData();
				UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/Settings/RestartNeededMessage"), UIMessageBox.BackgroundTypes.DEFAULT, closeAction);
			};
		}

		if (OnClosed != null)
		{
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		}

		base.Close(animationType);
	}
}
