/*
 * Runs the main menu. A list of state entries (modes, maps, characters, store, settings, help,
 * exit) sets CurrentState when one is chosen. A panel shows the chosen map's or character's tasks
 * and unlock requirements, and New Game, Continue and Unlock buttons start, resume or buy content.
 * The CurrentState setter is the hub: it resets shared widgets, opens or closes the settings
 * windows and may precheck an entry, after which onStateButtonCheck and the campaign handlers save
 * the chosen map, reload game data through GameClient.S.CompleteReset and refill the tasks panel
 * in its callback. A store view lists real-money IAP containers after a server check, and bought
 * virtual currency is reconciled against the store library's local balances. Awake must run before
 * Start, because Start and repositionTasksList rely on the layout defaults and shader captured
 * there.
 */
using System;
using System.Collections.Generic;
using CommonNetwork;
using Soomla.Store;
using UnityEngine;

public partial class UIGameMenu : CachedMonoBehaviour, ISupportGamePad, IShopOwner
{
	public const bool AllowSecondMap = true;

	/// <summary>
	/// Values match currentStateID: -1 is the generic settings entry, 0 the general page and 1 the
	/// hot keys page. The setter and addStateListItem cast the ID straight to this enum, so the
	/// numbering must stay in step with the IDs given to settings entries.
	/// </summary>
	private enum SettingsModes
	{
		DEFAULT = -1,
		GENERAL,
		HOT_KEYS,
	}

	/// <summary>
	/// NONE is the enum's zero value and so the starting value of currentState. That makes the
	/// first assignment of DEFAULT in Start pass the setter's change test. onStateButtonCheck also
	/// parks the state at NONE to make the setter run again.
	/// </summary>
	public enum States
	{
        NONE,
		DEFAULT,
		BACK,
        CONTINUE,
		STORY,
		SURVIVAL,
		ADVENTURE,
		PERSONA,
		STORE,
		SETTINGS,
		HELP,
		EXIT,
	}

    private enum UnlockButtonPhases
    {
        DEFAULT,
        NOT_ENOUGH_SKILL_POINTS,
    }

    public bool IsStandalone;                                         // unique flag to keep both menu clients in the same reference
    
    public UIListView StatesListView;
    public UIListView TasksListView;
    public UIListView ShopItemsListView;
    public UISprite AdditionalBackground;
    public UISprite SecondCampaignLockIcon;
    public UILabel ModeDescriptionLabel;
    public UILabel ModeLabel;
    public UILabel CrystalsLabel;
    public UILabel TokensLabel;
    public UILabel SkillPointsLabel;
    public UILabel AdventurePointsLabel;
    public UILabel EntitiesHeaderLabel;
    public UILabel AdditionalEntitiesHeaderLabel;
    public UILabel NoTasksLabel;
    public UILabel NoShopItemsLabel;
    public UILabel TutorialCompletionLabel;
    public UILabel CopyrightLabel;
    public UILabel BuildVersionLabel;
    public UILabel ForumLinkLabel;
    public UISprite Hilight;
    public UISprite CrystalsIcon;
    public UISprite CurrencyOverlay;
    public UITexture LogoTexture;
    public UITexture BackgroundTexture;
    public UITexture DynamicTexture;
    public UITexture HeaderTexture;
    public UITexture[] RustTextures;
    public UICheckButton FirstCampaignCheckButton;
    public UICheckButton SecondCampaignCheckButton;
    public UICustomButton LeftButton;
    public UICustomButton RightButton;
    public UICustomButton UnlockButton;
    public UICustomButton ShopButton;
    public UICustomButton SettingsButton;
    public GameObject CustomCurrentTaskPrefab;
    public GameObject PhonesResolutionMenuStateButtonPrefab;
    public Shader DesaturatedMapShader;

    /// <summary>
    /// Amount by which repositionTasksList moves the tasks list and its scroll bar down and shrinks
    /// the scroll bar and clip region while the current quest item is shown above the list.
    /// </summary>
    public float VisbileCurrentQuestTaskHeightDelta;
    /// <summary>
    /// Local position given to CurrentQuestTaskItem in Start, under the states list's parent.
    /// </summary>
    public Vector2 CurrentQuestTaskItemPosition = Vector2.zero;
    /// <summary>
    /// Y position of NoTasksLabel in the CONTINUE view. Other views restore
    /// yDefaultNoTasksLabelPosition instead.
    /// </summary>
    public float ContinueStateNoTasksLabelYPosition;

    /// <summary>
    /// Created in Start. The setter writes its Visible flag, so CurrentState must not be assigned
    /// before Start has run.
    /// </summary>
    private UIMenuTaskItem CurrentQuestTaskItem;

    private States currentState;
    /// <summary>
    /// LinkedID of the last chosen entry: a map ID, character ID or settings page, and -1 when
    /// none. onCampaignButtonCheck also sets it to the campaign's first map ID.
    /// </summary>
    private int currentStateID = -1;
    private MapDescription currentMapDescriptor;
    private CharacterDescription currentCharacterDescriptor;
    /// <summary>
    /// The setter keeps these two settings windows mutually exclusive, so at most one is open, and
    /// clears both whenever the state leaves SETTINGS.
    /// </summary>
    private MenuSettingsWindow menuSettingsWindowInstance;
    private MenuHotKeysWindow menuHotKeysWindowInstance;
    /// <summary>
    /// Shader of the first campaign button's texture as captured in Awake. configureCampaignButton
    /// puts it back on whichever campaign button is checked.
    /// </summary>
    private Shader defaultMapShader;

	/// <summary>
	/// Mode and map the menu opens with, set in Start: the saved ones when that mode is available,
	/// otherwise STORY and its first map.
	/// </summary>
	private GameModes defaultGameMode;
	private int defaultMapID = -1;
	/// <summary>
	/// Layout baseline captured once in Awake by extractDefaultSettings. repositionTasksList always
	/// computes from these values, so calling it repeatedly never adds up shifts.
	/// </summary>
	private float yDefaultStatesListViewPosition;
    private float yDefaultStatesScrollBarPosition;
    private float yDefaultTasksListViewPosition;
    private float yDefaultTasksScrollBarPosition;
    private float yDefaultNoTasksLabelPosition;
    private int defaultStatesScrollBarBackgroundHeight;
    private int defaultStatesScrollBarThumbHeight;
    private int defaultTasksScrollBarBackgroundHeight;
    private int defaultTasksScrollBarThumbHeight;
    private float defaultStatesListViewClippingRegionHeight;
    private float defaultTasksListViewClippingRegionHeight;
    /// <summary>
    /// Scratch buffers shared by the fill methods. Each fill clears its buffer before adding to it.
    /// </summary>
    private BetterList<GlobalTaskData> tempTasksList = new BetterList<GlobalTaskData>();
    private BetterList<QuestTaskData> tempQuestTasksList = new BetterList<QuestTaskData>();
    /// <summary>
    /// Earliest real time at which another hot key is handled. Every handled key moves it 0.3
    /// seconds ahead, so a held key acts at most once per interval.
    /// </summary>
    private float nextHotKeyTime;
    /// <summary>
    /// Rebuilt on each full shop fill. It maps each IAP container to the store good whose item ID
    /// resolves to it, and only containers found here can be listed.
    /// </summary>
    private Dictionary<IAPContainer, Soomla.Store.VirtualGood> goodsMap = new Dictionary<IAPContainer, Soomla.Store.VirtualGood>();
    /// <summary>
    /// When set, the first full shop fill that meets store data problems shows a failure message.
    /// Every full fill clears it afterwards, so the message appears at most once per setting.
    /// </summary>
    private bool bFirstIAPItemsEnumeration;
    private bool bSelectStoryMode;
    /// <summary>
    /// Makes the next CurrentState assignment run its setup even if the value is unchanged. The
    /// setter clears it at once.
    /// </summary>
    private bool bForceStateChange;

    private UIList<UIMenuStateButton, UIGameMenuStatesListConfigurator> statesList;
    private UIList<UIMenuTaskItem, UIGameMenuTaskItemsListConfigurator> tasksList;
    private UIList<UIShopItem, ShopItemsListConfigurator> shopItemsList;

    /// <summary>
    /// Non-null while the server check started by fillShopItemsList is running. It blocks further
    /// fills and is stopped on any state change or on destroy.
    /// </summary>
    private Coroutine serverConnectionCheckCoroutine;
    /// <summary>
    /// Reset action returned by IapPremShopSyncManager.CheckActual. It is invoked and dropped when
    /// the state changes or the menu is destroyed, and cleared by the sync callback when the sync
    /// ends.
    /// </summary>
    private Action currentIAPPremShopSyncManagerActionResetCallback;

    /// <summary>
    /// Real time of the next automatic shop retry, with 0 meaning none is scheduled. A failed check
    /// sets it 3 seconds ahead.
    /// </summary>
    private float serverConnectionRecheckTime;
    /// <summary>
    /// Set after a failed shop check so that IAP reloads start no new checks. Update's retry or the
    /// next state change clears it.
    /// </summary>
    private bool bBlockShopItemsListUpdate;

    [NonSerialized, HideInInspector]
    public UIMenuStateButton CheckedStateButton;

    /// <summary>
    /// Set in Awake and by AddToScene, cleared in OnDestroy. The shop callbacks test it so they do
    /// nothing once the menu is gone.
    /// </summary>
    public static UIGameMenu Instance { get; private set; }
    public States CurrentState 
    {
        get
        {
            return currentState;
        }
        set
        {
            // Runs on a real change or when bForceStateChange is set. The flag is consumed here,
            // so one forced assignment reruns the setup once.
            if (currentState != value || bForceStateChange)
            {
                currentState = value;
                bForceStateChange = false;
                bool bModeChanged = false;
                // Only these states call fillStatesList. For the others the existing entries stay
                // and only the panel below is reset.
                switch (currentState)
                {
                    case States.DEFAULT:
                    case States.SURVIVAL:
                    case States.ADVENTURE:
                    case States.PERSONA:
                        bModeChanged = true;
                        break;
                }
                if (bModeChanged)
                {
                    fillStatesList();
                }
                // Leaving any state cancels a shop server check that is still running, so its
                // result never fills a list that is no longer shown.
                if (serverConnectionCheckCoroutine != null)
                {
                    Handheld.StopActivityIndicator();
                    StopCoroutine(serverConnectionCheckCoroutine);
                    serverConnectionCheckCoroutine = null;
                }
                serverConnectionRecheckTime = 0.0f;
                // The IAP sync is reset the same way, and shop updates are unblocked for the next
                // STORE visit.
                if (currentIAPPremShopSyncManagerActionResetCallback != null)
                {
                    currentIAPPremShopSyncManagerActionResetCallback();
                    currentIAPPremShopSyncManagerActionResetCallback = null;
                }
                bBlockShopItemsListUpdate = false;
                // Shared widgets start empty or hidden. The fill methods that run after the setter
                // show what the new state needs.
                ModeDescriptionLabel.text = string.Empty;
				EntitiesHeaderLabel.text = string.Empty;
				AdventurePointsLabel.text = string.Empty;
				CrystalsLabel.Visible = false;
                CrystalsIcon.Visible = false;
                CurrencyOverlay.Visible = false;
                CurrentQuestTaskItem.Visible = false;
                TutorialCompletionLabel.Visible = false;
                if (NoShopItemsLabel != null)
                {
                    NoShopItemsLabel.Visible = false;
                }

                // The standalone layout touches only the mode label, forum link and shop list. The
                // other layout also hides the tasks list, its label and both textures.
                if (IsStandalone)
                {
                    ModeLabel.text = string.Empty;
                    ForumLinkLabel.Visible = false;
                    if (shopItemsList != null)
                    {
                        // Entering STORE shows the shop list and starts a fill that first checks
                        // the server connection.
                        shopItemsList.Visible = currentState == States.STORE;
                        if (shopItemsList.Visible)
                        {
                            fillShopItemsList(false, true);
                        }
                    }
                }
                else
                {
                    AdditionalEntitiesHeaderLabel.text = string.Empty;
                    NoTasksLabel.Visible = false;
                    tasksList.Visible = false;
                    shopItemsList.Visible = currentState == States.STORE;
                    if (shopItemsList.Visible)
                    {
                        fillShopItemsList(false, true);
                    }
                    DynamicTexture.Visible = false;
                    HeaderTexture.Visible = false;
                }
				
                if (UnlockButton != null)
				{
					UnlockButton.Visible = false;
				}
				LeftButton.Visible = false;
				// Here Continue is shown only in the CONTINUE state. The story, adventure and
				// survival fills set both buttons again afterwards.
				RightButton.Visible = currentState == States.CONTINUE;

				LeftButton.IsDisabled = false;
				if (currentState == States.CONTINUE)
				{
					RightButton.IsDisabled = false;
				}

				// stateID is the entry to precheck: 0, the first entry, after the list was
				// rebuilt, and -1 for none.
				int stateID = bModeChanged ? 0 : -1;
                // In standalone settings with a page chosen, nothing is prechecked, so the chosen
                // page's button stays as it is.
                if (IsStandalone && currentState == States.SETTINGS && currentStateID != -1)
                {
                    stateID = -1;
                }
				// Outside tutorial mode, after a finished or skipped tutorial, the second entry is
				// prechecked instead of the first. Example: bSelectStoryMode true, state DEFAULT,
				// tutorial completed gives stateID 1.
				if (stateID == 0 && currentState == States.STORY || bSelectStoryMode && currentState == States.DEFAULT)
				{
					if (GlobalPlayerData.S.CurrentGameMode != GameModes.TUTORIAL)
					{
						if (GlobalPlayerData.S.WasTutorialModeCompleted || GlobalPlayerData.S.PlayerSkippedTutorial)
						{
							stateID = 1;
						}
					}
				}
				if (stateID != -1)
                {
                    // Guards the index against the entry count, then skips entries that have no
                    // control.
                    UIGameMenuStatesListConfigurator state_configurator = (stateID < statesList.ItemsCount) ? statesList[stateID] : null;
                    if (state_configurator != null && state_configurator.CachedControl != null)
                    {
						// In DEFAULT only a CONTINUE or STORY entry is prechecked. Checking it
						// runs onStateButtonCheck, which moves on to that entry's state.
						if (currentState != States.DEFAULT || (state_configurator.State == States.CONTINUE || 
							state_configurator.State == States.STORY))
						{
						    state_configurator.CachedControl.IsChecked = true;
						}
                    }
                }
                if (currentState == States.DEFAULT)
                {
                    showStateDescription();
                }

                bool bRestartNeeded = false;
                // currentStateID picks the page: -1 or 0 opens the general window and 1 the hot
                // keys window. Each closes the other first.
                if (currentState == States.SETTINGS)
				{
					SettingsModes mode = (SettingsModes)currentStateID;
					switch (mode)
					{
						case SettingsModes.DEFAULT:
						case SettingsModes.GENERAL:
                            if (menuHotKeysWindowInstance != null)
                            {
                                UIWindowsManager.CloseWindow(menuHotKeysWindowInstance, UIWindow.AnimationTypes.NONE, false);
                                menuHotKeysWindowInstance = null;
                            }
							if (menuSettingsWindowInstance == null)
                            {
                                menuSettingsWindowInstance = UIWindowsManager.OpenWindow<MenuSettingsWindow>(UIWindow.AnimationTypes.NONE, null, false);
							}
							break;

						case SettingsModes.HOT_KEYS:
                            if (menuSettingsWindowInstance != null)
                            {
                                // The restart flag is read before the window closes, because the
                                // instance is dropped right after.
                                bRestartNeeded = menuSettingsWindowInstance.IsRestartNeeded();
                                UIWindowsManager.CloseWindow(menuSettingsWindowInstance, UIWindow.AnimationTypes.NONE, false);
                                menuSettingsWindowInstance = null;
                            }
							menuHotKeysWindowInstance = UIWindowsManager.OpenWindow<MenuHotKeysWindow>(UIWindow.AnimationTypes.NONE, null, false);
							break;
					}
                }
                else
                {
                    // Leaving settings closes both windows and again keeps the general window's
                    // restart flag.
                    if (menuSettingsWindowInstance != null)
                    {
                        bRestartNeeded = menuSettingsWindowInstance.IsRestartNeeded();
                        UIWindowsManager.CloseWindow(menuSettingsWindowInstance, UIWindow.AnimationTypes.NONE, false);
                        menuSettingsWindowInstance = null;
                    }
                    if (menuHotKeysWindowInstance != null)
                    {
                        UIWindowsManager.CloseWindow(menuHotKeysWindowInstance, UIWindow.AnimationTypes.NONE, false);
                        menuHotKeysWindowInstance = null;
                    }
                }

                // When a restart is needed, settings are saved before the message appears.
                if (bRestartNeeded)
                {
                    GlobalPlayerData.S.SaveData();
                }
                
                // Help opens its window, after the restart message when one is needed. Closing
                // help returns to DEFAULT through HelpWindow.OnClosed.
                if (currentState == States.HELP)
				{
					if (bRestartNeeded)
                    {
                        UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/Settings/RestartNeededMessage"), UIMessageBox.BackgroundTypes.DEFAULT, () =>
                        {
                            UIWindowsManager.OpenWindow<HelpWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE, null, false);
                        });
					}
					else
					{
						UIWindowsManager.OpenWindow<HelpWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE, null, false);
					}
					HelpWindow.OnClosed = () =>
					{
						returnToPreviousState();
					};
				}
                else if (bRestartNeeded)
                {
                    UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/Settings/RestartNeededMessage"), UIMessageBox.BackgroundTypes.DEFAULT, null);
                }
            }
        }
    }
    public int CurrentStateID
    {
        get
        {
            return currentStateID;
        }
    }

	/// <summary>
	/// Builds the menu from its prefab path under the first UI camera and stores it as Instance.
	/// </summary>
	public static void AddToScene()
	{
        Instance = UI.AddUIObject<UIGameMenu>(UICamera.list[0].CachedGameObject, "UI/Global/UIGameMenu_PC");
	}
	
	/// <summary>
	/// True while no window is on top of the menu.
	/// </summary>
	public bool IsActive()
	{
		return UIWindowsManager.TopWindow == null;
	}

	/// <summary>
	/// Captures the unchecked campaign shader and the list layout defaults and applies the saved
	/// volume. It sizes phone backgrounds. In standalone it loads textures and wires the campaign,
	/// shop and settings buttons. It then publishes Instance and subscribes to resize and store
	/// balance events, which OnDestroy undoes.
	/// </summary>
	private void Awake()
	{
		defaultMapShader = FirstCampaignCheckButton.GetTexture(0).shader;
		// Mute wins. Otherwise the percent becomes a fraction, e.g. 75 becomes 0.75.
		AudioListener.volume = GlobalPlayerData.S.Settings.MuteSound ? 0.0f : GlobalPlayerData.S.Settings.MusicVolumePercent / 100.0f;

        bool bPhoneAspectRatio = false;
        // On phone resolutions the extra background covers the whole root and the states list uses
        // another button prefab. The prefab must be set here, before Start builds the list.
        bool bPhoneResolution = Useful.IsPhoneResolution(out bPhoneAspectRatio);
        if (AdditionalBackground != null)
        {
            AdditionalBackground.Visible = bPhoneResolution;
            if (bPhoneResolution)
            {
                AdditionalBackground.width = UIRoot.Root.activeWidth;
                AdditionalBackground.height = UIRoot.Root.activeHeight;
            }
        }
        if (bPhoneResolution)
        {
            StatesListView.ItemPrefab = PhonesResolutionMenuStateButtonPrefab;
        }

        // The tasks list exists only in the non-standalone layout, so its baseline is read only
        // when it is present.
        extractDefaultSettings(StatesListView, out yDefaultStatesListViewPosition, out yDefaultStatesScrollBarPosition, 
            out defaultStatesScrollBarBackgroundHeight, out defaultStatesScrollBarThumbHeight, out defaultStatesListViewClippingRegionHeight);
        if (TasksListView != null)
        {
            extractDefaultSettings(TasksListView, out yDefaultTasksListViewPosition, out yDefaultTasksScrollBarPosition,
                out defaultTasksScrollBarBackgroundHeight, out defaultTasksScrollBarThumbHeight, out defaultTasksListViewClippingRegionHeight);
        }
        if (NoTasksLabel != null)
        {
            yDefaultNoTasksLabelPosition = NoTasksLabel.cachedTransform.localPosition.y;
        }
        if (NoShopItemsLabel != null)
        {
            NoShopItemsLabel.text = Locale.Instance.Get("UI/NoAccess/NoConnection");
            NoShopItemsLabel.Visible = false;
        }
        if (TutorialCompletionLabel != null)
        {
            TutorialCompletionLabel.text = Locale.Instance.Get("UI/GameMenu/TutorialCompletion");
            TutorialCompletionLabel.Visible = false;
        }

        if (IsStandalone)
        {
            Hilight.width = UIRoot.Root.activeWidth;
            Hilight.height = UIRoot.Root.activeHeight;
            Hilight.Visible = false;
            // The user ID is added to the build label only once the server has assigned one, i.e.
            // it is not -1.
            string userIDInfo = GlobalPlayerData.S.ServerUserId == -1 ? string.Empty : " (User ID: " + GlobalPlayerData.S.ServerUserId.ToString() + ")";
            BuildVersionLabel.text = Locale.Instance.Get("UI/Help/BuildVersion") + " " + NativePlugin.GetBundleBuildVersion() + userIDInfo;
            EntitiesHeaderLabel.Visible = false;
            UI.LoadDynamicTexture(LogoTexture, "/PC/menu_logo");

            UI.AspectRatios aspectRatio = UI.GetAspectRatio();
            UI.ConfigureBackgroundTexture(BackgroundTexture, aspectRatio);
            // 4:3 art is the fallback for any aspect ratio other than 16:10 and 16:9.
            string bgTexturePath = "Background_4_3";
            switch (aspectRatio)
            {
                case UI.AspectRatios.ASPECT_RATIO_16_10:
                    bgTexturePath = "Background_16_10";
                    break;
                case UI.AspectRatios.ASPECT_RATIO_16_9:
                    bgTexturePath = "Background_16_9";
                    break;
            }
            UI.LoadDynamicTexture(BackgroundTexture, "/PC/" + bgTexturePath);

		    // UserData carries each campaign's mode. onCampaignButtonCheck reads it back to pick
		    // that mode's first map.
		    FirstCampaignCheckButton.DynamicIcon = "PC/" + GameModes.STORY;
            SecondCampaignCheckButton.DynamicIcon = "PC/" + GameModes.STORY2;
			FirstCampaignCheckButton.UserData = GameModes.STORY;
			SecondCampaignCheckButton.UserData = GameModes.STORY2;

            ShopButton.DynamicIcon = "CraftFilters/crystal_shop";
            SettingsButton.DynamicIcon = "HUD/menu_settings";

            // Checking a campaign selects it. Clicking the one already checked goes through
            // onCampaignButtonCheckedClick.
            FirstCampaignCheckButton.onCheckAction = onCampaignButtonCheck;
            SecondCampaignCheckButton.onCheckAction = onCampaignButtonCheck;

			FirstCampaignCheckButton.onCheckedClickAction = onCampaignButtonCheckedClick;
			SecondCampaignCheckButton.onCheckedClickAction = onCampaignButtonCheckedClick;

            ShopButton.onClickAction = onShopButtonClick;
            SettingsButton.onClickAction = onSettingsButtonClick;
        }
        if (ModeLabel != null)
        {
            ModeLabel.Visible = false;
        }

        // Published only after the layout setup above, so code that reaches the menu through
        // Instance finds it configured.
        Instance = this;

        UICamera.onScreenResize += onScreenResize;
        StoreEvents.OnGoodBalanceChanged += onGoodBalanceChanged;
    }

    /// <summary>
    /// Paired with OnDisable, so IAP reloads refresh the shop only while the menu is enabled.
    /// </summary>
    private void OnEnable()
    {
        IAPData.S.Reloaded += RefillShopItemsList;
    }

    /// <summary>
    /// Creates the current quest item and the three lists and sets button texts and handlers. It
    /// then picks the opening mode and map, enters DEFAULT and checks a campaign button.
    /// </summary>
    private void Start()
    {
        // The current quest item sits beside the states list. Standalone uses its own prefab, the
        // other layout the tasks list's item prefab.
        CurrentQuestTaskItem = UI.AddUIObject<UIMenuTaskItem>(StatesListView.CachedTransform.parent.gameObject, IsStandalone ? CustomCurrentTaskPrefab : TasksListView.ItemPrefab);
        CurrentQuestTaskItem.Visible = false;
        UI.Reposition(CurrentQuestTaskItem, CurrentQuestTaskItemPosition.x, CurrentQuestTaskItemPosition.y, 0.0f);

        LeftButton.onClickAction = onLeftButtonClick;
		RightButton.onClickAction = onRightButtonClick;

		LeftButton.Text = Locale.Instance.Get("UI/GameMenu/NewGame");
        RightButton.Text = Locale.Instance.Get("UI/GameMenu/Continue");

        FirstCampaignCheckButton.Text = Locale.Instance.Get("Maps/StoryMode");
        SecondCampaignCheckButton.Text = Locale.Instance.Get("Maps/SecondStoryMode");

		if (UnlockButton != null)
		{
			UnlockButton.onClickAction = onUnlockButtonClick;
			UnlockButton.Text = Locale.Instance.Get("UI/GameMenu/Unlock");
		}
		
		if (!IsStandalone)
        {
			// Soft clip edge of 10 units plus a matching clip offset. repositionTasksList keeps
			// the same 10-unit offset when it recomputes the clip region.
			Vector2 panelClipSoftness = TasksListView.Panel.clipSoftness;
			panelClipSoftness.y = 10.0f;
			TasksListView.Panel.clipSoftness = panelClipSoftness;
			UI.ModifyClippingRegionYOffset(TasksListView, 10.0f);
			// tasks list
			tasksList = new UIList<UIMenuTaskItem, UIGameMenuTaskItemsListConfigurator>(TasksListView);

            shopItemsList = new UIList<UIShopItem, ShopItemsListConfigurator>(ShopItemsListView);
        }
        else
        {
            shopItemsList = new UIList<UIShopItem, ShopItemsListConfigurator>(ShopItemsListView);
        }
        
        statesList = new UIList<UIMenuStateButton, UIGameMenuStatesListConfigurator>(StatesListView);
        // Each control the states list holds reports to onStateButtonCheck. They are wired once
        // here.
        for (int i = 0; i < statesList.ControlsList.size; ++i)
        {
            UICheckButton checkButton = statesList.ControlsList.buffer[i];
            checkButton.onCheckAction = onStateButtonCheck;
        }

        for (int i = 0; i < RustTextures.Length; ++i)
        {
            UI.LoadDynamicTexture(RustTextures[i], "/HUD/rust");
        }
		
		// Both defaults fall back together, to STORY and its first map, when the saved mode is not
		// available yet.
		defaultGameMode = GlobalPlayerData.S.AvailableGameModes.Contains(GlobalPlayerData.S.CurrentGameMode) ? GlobalPlayerData.S.CurrentGameMode : GameModes.STORY;
		defaultMapID = GlobalPlayerData.S.AvailableGameModes.Contains(GlobalPlayerData.S.CurrentGameMode) ? GlobalPlayerData.S.CurrentMapID : MapsDescriptions.S.GetFirstMapByMode(GameModes.STORY).ID;

		// A finished tutorial moves the saved mode to STORY_1's first map. defaultGameMode itself stays
		// TUTORIAL for the check below.
		if (defaultGameMode == GameModes.TUTORIAL)
		{
			if (GlobalPlayerData.S.IsCurrentTutorialModeCompleted)
			{
				GlobalPlayerData.S.CurrentGameMode = GameModes.STORY;
				GlobalPlayerData.S.CurrentMapID = MapsDescriptions.S.GetFirstMapByMode(GameModes.STORY).ID;
				GlobalPlayerData.S.SaveData();
			}
		}
		// With no game to continue, the list starts with the tutorial's entry: a finished or skipped tutorial selects the story's.
		bSelectStoryMode = !Useful.CanGameBeContinued(defaultGameMode, defaultMapID);
		// Entering DEFAULT rebuilds the entries and may precheck one. The campaign check below
		// then picks the second campaign only when a STORY2 game can be continued, and the first
		// in every other case.
		CurrentState = States.DEFAULT;
		if (Useful.CanGameBeContinued(defaultGameMode, defaultMapID))
		{
			if (defaultGameMode == GameModes.STORY2)
			{
				SecondCampaignCheckButton.IsChecked = true;
			}
			else
			{
				FirstCampaignCheckButton.IsChecked = true;
			}
		}
		else
		{
			FirstCampaignCheckButton.IsChecked = true;
		}
	}

    /// <summary>
    /// Blocks hot keys for 0.3 seconds, so the key that closed the splash screen is not also read
    /// by the menu.
    /// </summary>
    public void OnSplashScreenClosedViaHotKey()
    {
        nextHotKeyTime = Time.realtimeSinceStartup + 0.3f;
    }

    /// <summary>
    /// Each frame it refreshes the currency labels and shows at most one pending save warning. In
    /// standalone it also handles the Confirm and Escape hot keys. Last, it fires the scheduled
    /// shop retry.
    /// </summary>
    private void Update()
    {
        if (IsStandalone)
        {
            // While the standalone splash screen exists nothing else runs, not even the label
            // updates.
            if (UISplashScreen.Instance != null)
            {
                return;
            }
            Screen.lockCursor = false;
        }

        GlobalPlayerData data = GlobalPlayerData.S;
        CrystalsLabel.text = data.Crystals.ToString();
        if (!IsStandalone)
        {
            TokensLabel.text = data.GoldTokens.ToString();
            SkillPointsLabel.text = data.SkillPoints.ToString();
        }

        // Save problems are reported only when no window is open or animating. At most one per
        // frame, in this order: version mismatch, corrupted global save, corrupted save. Each flag
        // is cleared once shown.
        if (!UIWindowsManager.IsAnimating && UIWindowsManager.TopWindow == null)
        {
            if (FPSPlayer.ReportSaveVersionsMismatch)
            {
                UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/SaveVersionsMismatchMessage").Replace("\\n", "\n"), UIMessageBox.BackgroundTypes.SUICIDE);
                FPSPlayer.ReportSaveVersionsMismatch = false;
            }
            else if (FPSPlayer.ReportCorruptedGlobalSave)
            {
                UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/CorruptedGlobalSaveMessage").Replace("\\n", "\n"), UIMessageBox.BackgroundTypes.SUICIDE);
                FPSPlayer.ReportCorruptedGlobalSave = false;
            }
            else if (FPSPlayer.ReportCorruptedSave)
            {
                // The corrupted-save text depends on whether a checkpoint was recovered. Both
                // flags are cleared together.
                UI.ShowSimpleMessageBox(Locale.Instance.Get(FPSPlayer.ReportCorruptedSaveCheckpointRecovery ? 
                    "UI/CorruptedSaveRecoveredFromCheckpointMessage" : "UI/CorruptedSaveMessage").Replace("\\n", "\n"), UIMessageBox.BackgroundTypes.SUICIDE);
                
                FPSPlayer.ReportCorruptedSave = false;
                FPSPlayer.ReportCorruptedSaveCheckpointRecovery = false;
            }
        }

        // A hot key needs the debounce time to have passed, no window animation and input that is
        // not blocked.
        if (IsStandalone && Time.realtimeSinceStartup >= nextHotKeyTime && !UIWindowsManager.IsAnimating && !UI.IsInputBlocked)
        {
            HotKeySettingsData bindings = GlobalPlayerData.S.HotKeySettings;

            if (Input.GetKey(bindings.Confirm.Code))
            {
                // Confirm acts as Continue when the menu or an embedded window is on top and
                // Continue is visible and enabled. Otherwise it closes a message box in OK mode.
                if ((UIWindowsManager.TopWindow == null || UIWindowsManager.TopWindow.IsEmbedded()) && RightButton.Visible && !RightButton.IsDisabled)
                {
                    onRightButtonClick(RightButton);
                    nextHotKeyTime = Time.realtimeSinceStartup + 0.3f;
                }
                else if (UIWindowsManager.TopWindow != null && UIWindowsManager.TopWindow.GetWindowType() == typeof(UIMessageBox) && UIMessageBox.settings.Mode == UIMessageBox.Modes.OK)
                {
                    UIWindowsManager.CloseWindow(UIWindowsManager.TopWindow, UIWindow.AnimationTypes.FADE_AND_SCALE, false);
                    nextHotKeyTime = Time.realtimeSinceStartup + 0.3f;
                }
            }
            else if (Input.GetKey(bindings.Escape.Code))
            {
                if (UIWindowsManager.TopWindow == null || UIWindowsManager.TopWindow.IsEmbedded())
                {
                    bool bProcessed = false;
                    // With a BACK entry in the list, Escape returns to DEFAULT, saving first when
                    // it leaves settings. With none it asks whether to quit.
                    for (int i = 0; i < statesList.ItemsCount; ++i)
                    {
                        UIGameMenuStatesListConfigurator item = statesList[i];
                        if (item.State == States.BACK)
                        {
                            if (currentState == States.SETTINGS)
                            {
                                GlobalPlayerData.S.SaveData();
                            }
                            returnToPreviousState();
                            bProcessed = true;
                        }
                    }
                    if (!bProcessed)
                    {
                        UIMessageBoxSettings settings = new UIMessageBoxSettings();
                        settings.Mode = UIMessageBox.Modes.YES_NO;
                        settings.Message = Locale.Instance.Get("UI/BackButtonQuitProposal");
                        settings.LeftButtonText = Locale.Instance.Get("UI/Global/No");
                        settings.RightButtonText = Locale.Instance.Get("UI/Global/Yes");
                        settings.OnRightButtonClick = () =>
                        {
                            Application.Quit();
                        };
                        UIMessageBox.Show(settings);
                    }
                    nextHotKeyTime = Time.realtimeSinceStartup + 0.3f;
                }
                else if (UIWindowsManager.TopWindow != null && UIWindowsManager.TopWindow.GetWindowType() == typeof(UIMessageBox) && UIMessageBox.settings.CloseWindowOnLeftButtonClick)
                {
                    UIWindowsManager.CloseWindow(UIWindowsManager.TopWindow, UIWindow.AnimationTypes.FADE_AND_SCALE, false);
                    nextHotKeyTime = Time.realtimeSinceStartup + 0.3f;
                }
            }
        }

        // Retry scheduled by a failed shop check. It unblocks updates and restarts the check, but
        // only while the store is still shown. Example: a check fails at t=100, so the retry runs
        // at t=103.
        if (serverConnectionRecheckTime != 0.0f && Time.realtimeSinceStartup >= serverConnectionRecheckTime)
        {
            serverConnectionRecheckTime = 0.0f;
            if (currentState == States.STORE)
            {
                bBlockShopItemsListUpdate = false;
                fillShopItemsList(false, true);
            }
        }
    }

    private void LateUpdate()
    {
    }

    /// <summary>
    /// On resume, a pending retry is moved to the current time, so the next Update retries at once
    /// instead of waiting out the rest.
    /// </summary>
    private void OnApplicationPause(bool bPaused)
    {
        if (!bPaused)
        {
            if (serverConnectionRecheckTime > 0.0f)
            {
                serverConnectionRecheckTime = Time.realtimeSinceStartup;
            }
        }
    }

    private void OnDisable()
    {
        IAPData.S.Reloaded -= RefillShopItemsList;
    }

    /// <summary>
    /// Unsubscribes the Awake handlers, unloads the textures the layout loaded, stops any shop
    /// check and its sync, and clears Instance so late shop callbacks do nothing.
    /// </summary>
    private void OnDestroy()
    {
        UICamera.onScreenResize -= onScreenResize;
        StoreEvents.OnGoodBalanceChanged -= onGoodBalanceChanged;

        if (IsStandalone)
        {
			UITexturesManager.Unload(LogoTexture);
			UITexturesManager.Unload(BackgroundTexture);
		}
		else
        {
            UITexturesManager.Unload(DynamicTexture);
            UITexturesManager.Unload(HeaderTexture);
        }
        for (int i = 0; i < RustTextures.Length; ++i)
        {
            UITexturesManager.Unload(RustTextures[i]);
        }
        if (serverConnectionCheckCoroutine != null)
        {
            Handheld.StopActivityIndicator();
            StopCoroutine(serverConnectionCheckCoroutine);
            serverConnectionCheckCoroutine = null;
        }
        if (currentIAPPremShopSyncManagerActionResetCallback != null)
        {
            currentIAPPremShopSyncManagerActionResetCallback();
            currentIAPPremShopSyncManagerActionResetCallback = null;
        }
        Instance = null;
    }

    /// <summary>
    /// Rebuilds the DEFAULT entries without running the setter. It then checks the entry of the
    /// state shown before, with a forced state change, and resets the game client with the caller's
    /// callback.
    /// </summary>
    public void OnRestoredTransactions(Action callback)
    {
        States prevState = currentState;
        // Assigned to the field directly, so none of the setter's resets run here.
        currentState = States.DEFAULT;
        fillStatesList();
        for (int i = 0; i < statesList.ItemsCount; ++i)
        {
            UIGameMenuStatesListConfigurator item = statesList[i];
            if (item.State == prevState)
            {
                // Forced so that checking the entry reruns the setter even when prevState is
                // DEFAULT, the value currentState holds now.
                bForceStateChange = true;
                // Brought into view first: only the entries in view have a control.
                statesList.ScrollToItem(item);
                item.CachedControl.IsChecked = true;
                break;
            }
        }
        GameClient.S.CompleteReset(callback);
    }

    /// <summary>
    /// Only IAP containers bought with real money are supported. Any other input logs an error and
    /// returns false.
    /// </summary>
    public bool PurchaseItem(ShopData shop, Item item, RecipeData recipe, BlueprintData blueprint = null, IAPContainer container = null, VirtualGood IAPProductData = null)
    {
        if (container != null)
        {
            if (container.CurrencyType == CurrencyType.REAL_MONEY)
            {
                // Buys through the store good. For a container holding a special item, the local
                // currency is then reconciled with the good's balance at once.
                Action ok = () =>
                {
                    IAPProductData.Buy(string.Empty);
                    if (container.Type == IAPContainer.EntityTypes.ITEM)
                    {
                        Item containerItem = ShopsManager.S.GetAnyShopItem(container.EntityID);
                        if (containerItem.Type == Item.Types.SPECIAL)
                        {
                            synchronizePurchasedVirtualCurrency(container, containerItem as SpecialItem);
                        }
                    }
                };
                // The tip is skipped for REAL_MONEY.
                bool bConfirmPurchase = container.CurrencyType != CurrencyType.REAL_MONEY && GlobalPlayerData.S.ShouldTipBeShown(GlobalPlayerData.Tips.PREMIUM_ITEM_PURCHASE_CONFIRMATION);
                if (bConfirmPurchase)
                {
                    UI.ShowTip(GlobalPlayerData.Tips.PREMIUM_ITEM_PURCHASE_CONFIRMATION, Useful.GetVirtualGoodPriceAndCurrency(container, IAPProductData), ok);
                }
                else
                {
                    ok();
                }
                // True means the purchase was started, not that it went through.
                return true;
            }
        }
		Debug.LogError("ERROR - unsupported operation!");
        return false;
	}

    /// <summary>
    /// Only crystals, gold tokens and skill points can be reconciled. A null or other special item
    /// is refused.
    /// </summary>
    private bool isSpecialItemValid(SpecialItem specialItem)
    {
        if (specialItem == null)
        {
            return false;
        }
        return specialItem.SpecialType == SpecialItem.Types.CRYSTALS || specialItem.SpecialType == SpecialItem.Types.GOLD_TOKENS ||
               specialItem.SpecialType == SpecialItem.Types.SKILL_POINTS;
    }

    /// <summary>
    /// Brings the player's currency in line with the store's local balance for one container. The
    /// counter in SynchedIAPContainersMap counts purchases already credited; each missing one
    /// grants container.Amount and each extra one takes it back, capped at what the player holds.
    /// Example: counter 2, balance 5, Amount 100 crystals grants 300 and sets the counter to 5.
    /// Counter 5, balance 3, 150 held spends 100 then 50 and sets the counter to 3.
    /// </summary>
    private void synchronizePurchasedVirtualCurrency(IAPContainer container, SpecialItem specialItem)
    {
        if (!isSpecialItemValid(specialItem))
        {
            return;
        }

        VirtualGood[] virtualGoodsList = GameLauncher.SoomlaGoods;
        string entityIDAsString = IAPIdentifiers.S.GetValue(container.ID);
        for (int i = 0; i < virtualGoodsList.Length; ++i)
        {
            VirtualGood virtualGood = virtualGoodsList[i];
            int localBalance = virtualGood.GetBalance();
            // Only goods with a positive balance whose item ID equals the container's identifier
            // are reconciled.
            if (localBalance <= 0 || virtualGood.ItemId != entityIDAsString)
            {
                continue;
            }
            int foundIAPCounter = 0;
            // A container never reconciled counts as 0 purchases credited.
            if (!GlobalPlayerData.S.SynchedIAPContainersMap.TryGetValue(container.ID, out foundIAPCounter))
            {
                foundIAPCounter = 0;
            }
            if (foundIAPCounter < localBalance)
            {
                for (int j = foundIAPCounter; j < localBalance; ++j)
                {
                    switch (specialItem.SpecialType)
                    {
                        case SpecialItem.Types.CRYSTALS:
                            GlobalPlayerData.S.GainCurrency(CurrencyType.CRYSTALS, container.Amount, CurrencyChangeReason.IAPPurchase);
                            break;

                        case SpecialItem.Types.GOLD_TOKENS:
                            GlobalPlayerData.S.GainCurrency(CurrencyType.GOLD_TOKENS, container.Amount, CurrencyChangeReason.IAPPurchase);
                            break;

                        case SpecialItem.Types.SKILL_POINTS:
                            GlobalPlayerData.S.GainCurrency(CurrencyType.SKILL_POINTS, container.Amount, CurrencyChangeReason.IAPPurchase);
                            break;
                    }
                }
            }
            else if (foundIAPCounter > localBalance)
            {
                
                for (int j = localBalance; j < foundIAPCounter; ++j)
                {
                    switch (specialItem.SpecialType)
                    {
                        case SpecialItem.Types.CRYSTALS:
                            int expectedToSpendCrystals = Mathf.Min(GlobalPlayerData.S.Crystals, container.Amount);
                            GlobalPlayerData.S.SpendCurrency(CurrencyType.CRYSTALS, expectedToSpendCrystals, CurrencyChangeReason.IAPPurchase);
                            break;

                        case SpecialItem.Types.GOLD_TOKENS:
                            int expectedToSpendGoldTokens = Mathf.Min(GlobalPlayerData.S.GoldTokens, container.Amount);
                            GlobalPlayerData.S.SpendCurrency(CurrencyType.GOLD_TOKENS, expectedToSpendGoldTokens, CurrencyChangeReason.IAPPurchase);
                            break;

                        case SpecialItem.Types.SKILL_POINTS:
                            int expectedToSpendSkillPoints = Mathf.Min(GlobalPlayerData.S.SkillPoints, container.Amount);
                            GlobalPlayerData.S.SpendCurrency(CurrencyType.SKILL_POINTS, expectedToSpendSkillPoints, CurrencyChangeReason.IAPPurchase);
                            break;
                    }
                }
            }

            // The new balance is stored and saved only when it changed, so a repeated balance
            // event credits nothing twice.
            if (foundIAPCounter != localBalance)
            {
                GlobalPlayerData.S.RegisterGlobalIAPContainerPurchase(container.ID, localBalance);
                GlobalPlayerData.S.SaveData();
            }
        }
    }

    /// <summary>
    /// Reads the list's Y position, the scroll bar's Y position and heights, and the clip height.
    /// repositionTasksList restores from this baseline.
    /// </summary>
    private void extractDefaultSettings(UIListView listView, out float yPos, out float sbYPos,
        out int sbBackgroundHeight, out int sbForegroundHeight, out float clippingHeight)
    {
        yPos = listView.CachedTransform.localPosition.y;
        sbYPos = listView.ScrollBar.cachedTransform.localPosition.y;
        sbBackgroundHeight = listView.ScrollBar.Background.height;
        sbForegroundHeight = listView.ScrollBar.Foreground.height;
        clippingHeight = listView.Panel.baseClipRegion.w;
    }

    /// <summary>
    /// Handler for IAP data reloads. It refreshes only while the store is shown.
    /// </summary>
    private void RefillShopItemsList(IAPData source)
    {
        if (currentState == States.STORE)
        {
            fillShopItemsList(true, true);
        }
    }

    /// <summary>
    /// Works in two passes. With bCheckServerConnection it empties the list, shows a status text
    /// and starts a connection check; the check's callback calls this method again without the
    /// check once the server and the IAP sync both succeed. Without the check it rebuilds the list
    /// from the store goods. Nothing happens while a check runs or after a failure has blocked
    /// updates.
    /// </summary>
    private void fillShopItemsList(bool bSaveScrollingPosition = false, bool bCheckServerConnection = true)
    {
        if (serverConnectionCheckCoroutine != null || bBlockShopItemsListUpdate)
        {
            return;
        }

        if (bCheckServerConnection)
        {
            // Unlocked after clearing, so the empty list shows during the check.
            shopItemsList.IsLocked = true;
            shopItemsList.Clear();
            shopItemsList.ResetScrolling();
            shopItemsList.IsLocked = false;
            if (NoShopItemsLabel != null)
            {
                NoShopItemsLabel.text = Locale.Instance.Get("UI/ServerUpdate");
                NoShopItemsLabel.Visible = true;
            }
			Action<bool, ConnectivityTypes> shopSynked = (bool result, ConnectivityTypes connectivityType) =>
			{
                if (Instance != null)
                {
					Handheld.StopActivityIndicator();
					currentIAPPremShopSyncManagerActionResetCallback = null;
					serverConnectionCheckCoroutine = null;

					// Success needs a true result and server connectivity. Anything else shows the
					// matching error text, blocks updates and schedules a retry 3 seconds later.
					if (result && connectivityType == ConnectivityTypes.SERVER)
					{
						fillShopItemsList(false, false);
                        serverConnectionRecheckTime = 0.0f;
					}
					else
					{
                        if (NoShopItemsLabel != null)
                        {
                            NoShopItemsLabel.text = Useful.GetServerErrorMessage(connectivityType, result);
                        }
                        bBlockShopItemsListUpdate = true;
						serverConnectionRecheckTime = Time.realtimeSinceStartup + 3.0f;
					}
                }
			};
			Action<ConnectivityTypes> synchAfterInternetCheck = (ConnectivityTypes connectivityType) =>
			{
				// Without a server connection the sync is skipped and reported as failed. With
				// one, the IAP sync runs with a 10 second limit, and its reset action is kept so a
				// state change can cancel it.
				if (connectivityType != ConnectivityTypes.SERVER)
				{
					shopSynked(false, connectivityType);
				}
				else
				{
					currentIAPPremShopSyncManagerActionResetCallback = IapPremShopSyncManager.CheckActual(TimeSpan.FromSeconds(10), (bool bResult) =>
					{
						shopSynked(bResult, connectivityType);
					});
                    serverConnectionRecheckTime = 0.0f;
				}
			};
			// Stored so that the guard at the top blocks new fills until the callback clears it.
			serverConnectionCheckCoroutine = Useful.CheckServerConnection(this, false, true, synchAfterInternetCheck);

            return;
        }

		// A saved scroll position is kept across the rebuild. Otherwise scrolling starts again
		// from the top.
		if (bSaveScrollingPosition)
        {
            shopItemsList.SaveScrollingPosition();
        }
        shopItemsList.IsLocked = true;
        shopItemsList.Clear();
        
        if (!bSaveScrollingPosition)
        {
            shopItemsList.ResetScrolling();
        }

        VirtualGood[] virtualGoodsList = GameLauncher.SoomlaGoods;

        bool expectedSoomlaFailure = false;

        goodsMap.Clear();
        // First pass maps goods to containers. Goods whose ID resolves to no container are
        // ignored. Goods with no market data, or whose product lookup throws, count as store
        // failures and are left out. A second good for the same container is logged and dropped.
        for (int i = 0; i < virtualGoodsList.Length; ++i)
        {
            VirtualGood vg = virtualGoodsList[i];

            int IAPContainerID = IAPIdentifiers.S.FindIDByValue(vg.ItemId);
            IAPContainer container = IAPData.S[IAPContainerID];
			if (container != null)
			{
				PurchaseWithMarket marketPurchaseType = (PurchaseWithMarket)vg.PurchaseType;
				if (marketPurchaseType == null || marketPurchaseType.MarketItem == null)
				{
                    Debug.LogError("Can't add IAP container " + container.Title + " - invalid SOOMLA data!!!");
                    expectedSoomlaFailure = true;
					continue;
				}

                try
                {
                    StoreInfo.GetPurchasableItemWithProductId(marketPurchaseType.MarketItem.ProductId);
                }
                catch (Exception ex)
                {
                    Debug.LogError("SOOMLA logic failure!");
                    Debug.LogException(ex);
                    expectedSoomlaFailure = true;
                    continue;
                }

                if (goodsMap.ContainsKey(container))
                {
					Debug.LogError("container " + container.ID + " alreadey in goods map");
					continue;
                }
				goodsMap.Add(container, vg);
            }
        }

        foreach (KeyValuePair<int, IAPContainer> firstStepIAPContainer in IAPData.S.ContainersMap)
        {
            // Only containers bought with real money that are not special offers are listed.
            if (firstStepIAPContainer.Value.CurrencyType != CurrencyType.REAL_MONEY || firstStepIAPContainer.Value.IsSpecialOffer)
            {
                continue;
            }
            VirtualGood goodData = null;
            if (!goodsMap.TryGetValue(firstStepIAPContainer.Value, out goodData))
            {
                Debug.LogError("Can't show IAP container " + IAPIdentifiers.S.GetValue(firstStepIAPContainer.Key) + " - virtual good is not registered!");
                expectedSoomlaFailure = true;
                continue;
            }

            addIAPContainer(firstStepIAPContainer.Value, goodData);
        }
		// Failures come from either pass: bad goods in the first, or listable containers without a
		// good in the second.
		if (bFirstIAPItemsEnumeration && expectedSoomlaFailure)
		{
            UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/IAP/FailureMessage"), UIMessageBox.BackgroundTypes.SUICIDE, null);
		}
        bFirstIAPItemsEnumeration = false;

        if (bSaveScrollingPosition)
        {
            shopItemsList.RestoreScrollingPosition();
        }
        shopItemsList.IsLocked = false;

        // With no entries the status label shows instead of the list, and the crystal counter is
        // hidden.
        if (NoShopItemsLabel != null)
        {
            NoShopItemsLabel.Visible = shopItemsList.ItemsCount == 0;
        }
        CrystalsLabel.Visible = shopItemsList.ItemsCount > 0;
        CrystalsIcon.Visible = shopItemsList.ItemsCount > 0;
        CurrencyOverlay.Visible = shopItemsList.ItemsCount > 0;
    }

    /// <summary>
    /// Each row is keyed by its container, which gives one row per container.
    /// </summary>
    private void addIAPContainer(IAPContainer container, VirtualGood productData)
    {
        ShopItemsListConfigurator shopItemsListConfigurator = new ShopItemsListConfigurator();
        shopItemsListConfigurator.Owner = this;
        shopItemsListConfigurator.UniqueID = container;
        shopItemsListConfigurator.CurrentIAPContainer = container;
        shopItemsListConfigurator.IAPProductData = productData;
        shopItemsList.Add(shopItemsListConfigurator);
    }

    /// <summary>
    /// In the non-standalone layout it empties the tasks list and fills it for the current state.
    /// When nothing was added it shows a placeholder row and a "no entities" label, except in
    /// PERSONA, where an empty list is expected.
    /// </summary>
    private void fillTasksList()
    {
        if (!IsStandalone)
        {
            tasksList.Visible = true;
            tasksList.ResetScrolling();
            tasksList.IsLocked = true;
            tasksList.Clear();
            // Pooled controls are reset too, so nothing from the previous fill stays on screen.
            for (int i = 0; i < tasksList.ControlsList.size; ++i)
            {
                tasksList.ControlsList.buffer[i].Reset();
            }
        }
        switch (currentState)
        {
            case States.ADVENTURE:
                fillAdventureTasksList();
                break;

            case States.PERSONA:
                fillPersonaTasksList();
                break;

            case States.STORY:
                fillStoryTasksList();
                break;

            case States.SURVIVAL:
                fillSurvivalTasksList();
                break;
        }

        // Standalone never shows the placeholder.
        bool bNoTasks = IsStandalone ? false : tasksList.ItemsCount == 0 && !(currentState == States.PERSONA);
        if (bNoTasks)
        {
            addEmptyTaskItem();
        }
        if (!IsStandalone)
        {
            NoTasksLabel.Visible = bNoTasks;
            if (NoTasksLabel.Visible)
            {
                // The text key follows the saved mode, with ADVENTURE using the STORY key.
                NoTasksLabel.text = Locale.Instance.Get("UI/GameMenu/NoEntities/" + (GlobalPlayerData.S.CurrentGameMode == 
					GameModes.ADVENTURE ? GameModes.STORY : GlobalPlayerData.S.CurrentGameMode));
                UI.RepositionY(NoTasksLabel, yDefaultNoTasksLabelPosition);
            }
            tasksList.IsLocked = false;
        }
    }
	
	/// <summary>
	/// Fills the panel for CONTINUE with the current day and the current quest. When there is no
	/// quest, the non-standalone layout shows a placeholder row and a label: the map name in
	/// survival, a no-task text otherwise.
	/// </summary>
	private void showContinueItem()
	{
		repositionTasksList(false);
		QuestTaskData activeQuest = getCurrentQuest();

		if (IsStandalone)
        {
            EntitiesHeaderLabel.text = activeQuest != null ? Locale.Instance.Get("UI/Menu/CurrentQuest") : string.Empty;
        }
        else
        {
            // The header pairs the mode name with the map name in green. Adventures take their
            // title from Adventures keys, other modes from Maps keys.
            string localizedMapName = Locale.Instance.Get(GlobalPlayerData.S.CurrentGameMode == GameModes.ADVENTURE ?
                "Adventures/" + MapIdentifiers.S.GetValue(defaultMapID) + "/Title" :
                "Maps/" + MapIdentifiers.S.GetValue(defaultMapID));

            EntitiesHeaderLabel.text = Locale.Instance.Get("UI/Menu/GameMode/" + GlobalPlayerData.S.CurrentGameMode) + ": [" + NGUIText.EncodeColor(Color.green) + "]" + localizedMapName + "[-]";
        }

		AdventurePointsLabel.text = string.Format(Locale.Instance.Get("UI/GameMenu/CurrentDay"), GameClient.player.PlayerData.Day.ToString());
		CurrentQuestTaskItem.Visible = activeQuest != null;
		if (activeQuest != null)
        {
            CurrentQuestTaskItem.CurrentQuestTask = activeQuest;
        }
        else if (!IsStandalone) 
		{
            CurrentQuestTaskItem.ShowFakeEmptyElement();
            if (GlobalPlayerData.S.IsSurvivalMode())
            {
                NoTasksLabel.text = Locale.Instance.Get("UI/Map/Header") + " " + Locale.Instance.Get("Maps/" + MapIdentifiers.S.GetValue(currentMapDescriptor.ID));
            }
            else
            {
                NoTasksLabel.text = Locale.Instance.Get("UI/GameMenu/NoCurrentTask");
            }
            UI.RepositionY(NoTasksLabel, ContinueStateNoTasksLabelYPosition);
            NoTasksLabel.Visible = true;
        }
    }
	
	/// <summary>
	/// For a locked story map it shows the unlock requirements and hides New Game and Continue. For
	/// an open map it shows the current quest and, outside standalone, the completed primary
	/// quests. Continue is disabled without a save and after a tutorial run is over. A completed
	/// tutorial hides both buttons and shows the completion label.
	/// </summary>
	private void fillStoryTasksList()
    {
        bool bRequirementsNotMet = currentMapDescriptor.IsLocked();
        bool bAllowQuestTask = true;

        tempQuestTasksList.Clear();
        QuestTaskData activeQuest = bRequirementsNotMet || !bAllowQuestTask ? null : getCurrentQuest();
        if (bRequirementsNotMet || !bAllowQuestTask)
        {
            if (IsStandalone)
            {
                // In standalone a locked STORY2 map shows no header, a locked STORY map gets the
                // second campaign's requirement text, and other modes the generic one.
                if (currentMapDescriptor.Mode == GameModes.STORY2)
                {
                    EntitiesHeaderLabel.text = string.Empty;
                }
                else
                {
                    EntitiesHeaderLabel.text = Locale.Instance.Get(currentMapDescriptor.Mode == GameModes.STORY ? "UI/GameMenu/Story2UnlockRequirements" : "UI/GameMenu/AdventureUnlockRequirements");
                }
            }
            else
            {
                EntitiesHeaderLabel.text = Locale.Instance.Get("UI/GameMenu/AdventureUnlockRequirements");
                AdditionalEntitiesHeaderLabel.text = string.Empty;
            }
            AdventurePointsLabel.text = string.Empty;
        }
        else
        {
			if (IsStandalone)
            {
                EntitiesHeaderLabel.text = activeQuest != null ? Locale.Instance.Get("UI/Menu/CurrentQuest") : string.Empty;
            }
            else
            {
                EntitiesHeaderLabel.text = Locale.Instance.Get(activeQuest != null ? "UI/Menu/CurrentQuest" : "UI/GameMenu/EntitiesHeader/" + GlobalPlayerData.S.CurrentGameMode);
                AdditionalEntitiesHeaderLabel.text = activeQuest != null ? Locale.Instance.Get("UI/GameMenu/EntitiesHeader/" + GameModes.STORY) : string.Empty;
            }
            
            AdventurePointsLabel.text = string.Format(Locale.Instance.Get("UI/GameMenu/CurrentDay"), GameClient.player.PlayerData.Day.ToString());
        }
        
        repositionTasksList(activeQuest != null);
        CurrentQuestTaskItem.Visible = activeQuest != null;
        if (activeQuest != null)
        {
            CurrentQuestTaskItem.CurrentQuestTask = activeQuest;
        }
        if (bRequirementsNotMet || !bAllowQuestTask)
		{
			fillMapRequirementsList();
		}
		else if (!IsStandalone)
        {
            GameModes actualMode = GlobalPlayerData.S.CurrentGameMode;
            foreach (int questTaskID in GameClient.player.PlayerData.CompletedQuestTaskIDs)
            {
                QuestTaskDescriptor desc = QuestTasksSettings.S.GetQuestDescriptor(questTaskID);

                // Secondary quests are left out, and so are skipped quests except in tutorial
                // mode.
                if (!desc.IsPrimaryQuest || (desc.IsSkipped && actualMode != GameModes.TUTORIAL))
                {
                    continue;
                }

                QuestTaskData autoCompletedTask = desc.GenerateTask(GameClient.player, true);
                autoCompletedTask.State = BaseTaskData.States.COMPLETED;
                // Counted tasks are shown as full. Zone and recipe tasks keep their amount.
                if (autoCompletedTask.Type != TaskTypes.REACH_ZONE && autoCompletedTask.Type != TaskTypes.LEARN_RECIPE)
                {
                    autoCompletedTask.CurrentAmount = autoCompletedTask.TargetObjectsCount;
                }
				tempQuestTasksList.Add(autoCompletedTask);
            }
            // Added backwards, so the quest last in CompletedQuestTaskIDs order comes first.
            for (int i = tempQuestTasksList.size - 1; i >= 0; --i)
            {
                addTaskItem(tempQuestTasksList.buffer[i]);
            }
        }

		bool bTutorialModeComplete = GlobalPlayerData.S.CurrentGameMode == GameModes.TUTORIAL &&
		                             GlobalPlayerData.S.IsCurrentTutorialModeCompleted;
        LeftButton.Visible = !bTutorialModeComplete && !bRequirementsNotMet;
        RightButton.Visible = !bTutorialModeComplete && !bRequirementsNotMet;
		TutorialCompletionLabel.Visible = bTutorialModeComplete;
		
		if (LeftButton.Visible)
		{
			LeftButton.IsDisabled = bRequirementsNotMet || !bAllowQuestTask;
			LeftButton.Text = Locale.Instance.Get(RightButton.IsDisabled || !bAllowQuestTask ? "UI/GameMenu/NewChallenge" : "UI/GameMenu/NewGame");
		}
		
		if (UnlockButton != null)
		{
			// Unlock shows only for a locked map that has a price.
			UnlockButton.Visible = bRequirementsNotMet && currentMapDescriptor.Cost > 0;
		}
		
		if (RightButton.Visible)
		{
			bool bCanContinue = Useful.CanGameBeContinued(currentMapDescriptor.Mode, currentMapDescriptor.ID);
			// A tutorial whose run is over cannot be continued, even when a save exists.
			if (GlobalPlayerData.S.CurrentGameMode == GameModes.TUTORIAL && GameClient.player.PlayerData.IsTutorialOver)
			{
				bCanContinue = false;
			}
			RightButton.IsDisabled = !bCanContinue || !bAllowQuestTask;
		}
		
		configureUnlockedButton(currentMapDescriptor.CostCurrency, currentMapDescriptor.Cost);
	}

    /// <summary>
    /// Like the story fill, for adventure maps. A locked map shows its requirements. An open one
    /// shows its current quest and, outside standalone, its completed primary quests, along with
    /// the adventure points total.
    /// </summary>
    private void fillAdventureTasksList()
    {
        bool bRequirementsNotMet = currentMapDescriptor.IsLocked();
        bool bAllowQuestTask = !bRequirementsNotMet;

        tempQuestTasksList.Clear();
        QuestTaskData activeQuest = bAllowQuestTask ? getCurrentQuest() : null;
        
        if (bRequirementsNotMet)
        {
            EntitiesHeaderLabel.text = Locale.Instance.Get("UI/GameMenu/AdventureUnlockRequirements");
        }
        else
        {
			if (IsStandalone)
            {
                EntitiesHeaderLabel.text = activeQuest != null ? Locale.Instance.Get("UI/Menu/CurrentQuest") : string.Empty;
            }
            else
            {
                EntitiesHeaderLabel.text = Locale.Instance.Get(activeQuest != null ? "UI/Menu/CurrentQuest" : "UI/GameMenu/EntitiesHeader/" + GlobalPlayerData.S.CurrentGameMode);
            }
        }
        if (!IsStandalone)
        {
            AdditionalEntitiesHeaderLabel.text = activeQuest != null ? Locale.Instance.Get("UI/GameMenu/EntitiesHeader/" + GameModes.STORY) : string.Empty;
        }
        repositionTasksList(activeQuest != null);
        CurrentQuestTaskItem.Visible = activeQuest != null;
        if (activeQuest != null)
        {
            CurrentQuestTaskItem.CurrentQuestTask = activeQuest;
        }
        if (bAllowQuestTask && !IsStandalone)
        {
            foreach (int questTaskID in GameClient.player.PlayerData.CompletedQuestTaskIDs)
            {
                QuestTaskDescriptor desc = QuestTasksSettings.S.GetQuestDescriptor(questTaskID);
                if (!desc.IsPrimaryQuest)
                {
                    continue;
                }

                QuestTaskData autoCompletedTask = desc.GenerateTask(GameClient.player, true);
                autoCompletedTask.State = BaseTaskData.States.COMPLETED;
                if (autoCompletedTask.Type != TaskTypes.REACH_ZONE && autoCompletedTask.Type != TaskTypes.LEARN_RECIPE)
                {
                    autoCompletedTask.CurrentAmount = autoCompletedTask.TargetObjectsCount;
                }
				tempQuestTasksList.Add(autoCompletedTask);
            }
            for (int i = tempQuestTasksList.size - 1; i >= 0; --i)
            {
                addTaskItem(tempQuestTasksList.buffer[i]);
            }
        }
        else if (bRequirementsNotMet)
        {
            fillMapRequirementsList();
        }
        LeftButton.Visible = !bRequirementsNotMet;
        RightButton.Visible = !bRequirementsNotMet;
        if (UnlockButton != null)
        {
            // Unlock also needs the map to be unbought: a bought map can stay locked by its other
            // requirements.
            UnlockButton.Visible = bRequirementsNotMet && (currentMapDescriptor.Cost > 0 && !GlobalPlayerData.S.IsMapPurchased(currentMapDescriptor.ID));
        }

        AdventurePointsLabel.text = string.Format(Locale.Instance.Get("UI/GameMenu/AdventurePoints"), GlobalPlayerData.S.AdventurePoints.ToString());
        if (RightButton.Visible)
        {
            bool bCanContinue = Useful.CanGameBeContinued(currentMapDescriptor.Mode, currentMapDescriptor.ID);
            RightButton.IsDisabled = !bCanContinue;
        }
        LeftButton.Text = Locale.Instance.Get(RightButton.IsDisabled ? "UI/GameMenu/NewChallenge" : "UI/GameMenu/NewGame");
        configureUnlockedButton(currentMapDescriptor.CostCurrency, currentMapDescriptor.Cost);
    }

    /// <summary>
    /// Adds one row per unlock condition of the current map, with IsMet marking the met ones.
    /// Standalone adds none. Example: an adventure with cost 50, a story day threshold of 10 and
    /// two required adventures gets a mode row, a cost row, a story days row and two adventure
    /// rows.
    /// </summary>
    private void fillMapRequirementsList()
    {
        if (IsStandalone)
        {
            return;
        }

        if (currentMapDescriptor.Mode == GameModes.ADVENTURE || GlobalPlayerData.S.IsSurvivalMode(currentMapDescriptor.Mode))
        {
            AdventureRequirement reqSurvivedDays = new AdventureRequirement();
            int needDaysToUnlock = currentMapDescriptor.Mode == GameModes.ADVENTURE ? GameSettings.S.AdventureModeUnlockDay : GameSettings.S.SurvivalModeUnlockDay;
            reqSurvivedDays.Title = string.Format(Locale.Instance.Get("UI/GameMenu/StoryModeDaysRequirement"), needDaysToUnlock.ToString());
            // Met once the mode is in AvailableGameModes: ADVENTURE for adventures, SURVIVAL for
            // any survival map.
            reqSurvivedDays.IsMet = GlobalPlayerData.S.AvailableGameModes.Contains(currentMapDescriptor.Mode == GameModes.ADVENTURE ? currentMapDescriptor.Mode : GameModes.SURVIVAL);
            addTaskItem(reqSurvivedDays);
        }
        if (currentMapDescriptor.Cost > 0)
        {
            AdventureRequirement cost = new AdventureRequirement();
            cost.Title = string.Format(Locale.Instance.Get("UI/GameMenu/SkillPointsUnlockRequirement"), currentMapDescriptor.Cost.ToString());
            cost.IsMet = GlobalPlayerData.S.IsMapPurchased(currentMapDescriptor.ID);
            addTaskItem(cost);
        }
        if (currentMapDescriptor.Mode == GameModes.ADVENTURE)
        {
            if (currentMapDescriptor.MinStory1ModeSurvivedDays > 0)
            {
                AdventureRequirement reqStoryModeDays = new AdventureRequirement();
                reqStoryModeDays.Title = string.Format(Locale.Instance.Get("UI/GameMenu/StoryModeDaysRequirement"), currentMapDescriptor.MinStory1ModeSurvivedDays.ToString());
                reqStoryModeDays.IsMet = GlobalPlayerData.S.MaxSurvivedDaysInStory1Mode >= currentMapDescriptor.MinStory1ModeSurvivedDays;
                addTaskItem(reqStoryModeDays);
            }
            if (currentMapDescriptor.MinSurvival1ModeSurvivedDays > 0)
            {
                AdventureRequirement reqSurvivalModeDays = new AdventureRequirement();
                reqSurvivalModeDays.Title = string.Format(Locale.Instance.Get("UI/GameMenu/SurvivalModeDaysRequirement"), currentMapDescriptor.MinSurvival1ModeSurvivedDays.ToString());
                reqSurvivalModeDays.IsMet = GlobalPlayerData.S.MaxSurvivedDaysInSurvival1Mode >= currentMapDescriptor.MinSurvival1ModeSurvivedDays;
                addTaskItem(reqSurvivalModeDays);
            }
            if (currentMapDescriptor.MinStory2ModeSurvivedDays > 0)
            {
                AdventureRequirement reqStory2ModeDays = new AdventureRequirement();
                reqStory2ModeDays.Title = string.Format(Locale.Instance.Get("UI/GameMenu/StoryModeDaysRequirement"), currentMapDescriptor.MinStory2ModeSurvivedDays.ToString());
                reqStory2ModeDays.IsMet = GlobalPlayerData.S.MaxSurvivedDaysInStory2Mode >= currentMapDescriptor.MinStory2ModeSurvivedDays;
                addTaskItem(reqStory2ModeDays);
            }
            if (currentMapDescriptor.MinSurvival2ModeSurvivedDays > 0)
            {
                AdventureRequirement reqSurvival2ModeDays = new AdventureRequirement();
                reqSurvival2ModeDays.Title = string.Format(Locale.Instance.Get("UI/GameMenu/SurvivalModeDaysRequirement"), currentMapDescriptor.MinSurvival2ModeSurvivedDays.ToString());
                reqSurvival2ModeDays.IsMet = GlobalPlayerData.S.MaxSurvivedDaysInSurvival2Mode >= currentMapDescriptor.MinSurvival2ModeSurvivedDays;
                addTaskItem(reqSurvival2ModeDays);
            }
            if (currentMapDescriptor.RequiredAdventurePoints > 0)
            {
                AdventureRequirement reqAdventurePoints = new AdventureRequirement();
                reqAdventurePoints.Title = string.Format(Locale.Instance.Get("UI/GameMenu/AdventurePointsRequirement"), currentMapDescriptor.RequiredAdventurePoints.ToString());
                reqAdventurePoints.IsMet = GlobalPlayerData.S.AdventurePoints >= currentMapDescriptor.RequiredAdventurePoints;
                addTaskItem(reqAdventurePoints);
            }

            for (int i = 0; i < currentMapDescriptor.RequiredAdventuresList.Count; ++i)
            {
                int adventureID = currentMapDescriptor.RequiredAdventuresList[i];
                string localizedAdventureName = Locale.Instance.Get("Adventures/" + MapIdentifiers.S.GetValue(adventureID) + "/Title");

                AdventureRequirement reqCompleteAdventure = new AdventureRequirement();
                reqCompleteAdventure.Title = string.Format(Locale.Instance.Get("UI/GameMenu/CompleteAdventureRequirement"), localizedAdventureName);
                reqCompleteAdventure.IsMet = GlobalPlayerData.S.CompletedAdventureIDs.Contains(adventureID);
                addTaskItem(reqCompleteAdventure);
            }

            for (int i = 0; i < currentMapDescriptor.RequiredStoryModeQuestsList.Count; ++i)
            {
                int questID = currentMapDescriptor.RequiredStoryModeQuestsList[i];

                string questDescription = UI.GetQuestTaskText(questID);
                string questName = "?";
                // The quest name is the text before the {TitleEnd} marker, e.g.
                // "Title{TitleEnd}Body" gives "Title". Without the marker it stays "?".
                int cutOffIndex = questDescription.IndexOf("{TitleEnd}");
                if (cutOffIndex != -1)
                {
                    questName = questDescription.Substring(0, cutOffIndex);
                }

                AdventureRequirement reqCompleteStoryQuest = new AdventureRequirement();
                reqCompleteStoryQuest.Title = string.Format(Locale.Instance.Get("UI/GameMenu/CompleteStoryQuestRequirement"), questName);
                reqCompleteStoryQuest.IsMet = GlobalPlayerData.S.WasStoryQuestEverCompleted(questID);
                addTaskItem(reqCompleteStoryQuest);
            }
        }
    }

    /// <summary>
    /// One cost row for a priced character, outside standalone. IsMet shows whether it was bought.
    /// </summary>
    private void fillPersonaRequirementsList()
    {
        if (currentCharacterDescriptor.CostInSkillPoints > 0 && !IsStandalone)
        {
            AdventureRequirement cost = new AdventureRequirement();
            cost.Title = string.Format(Locale.Instance.Get("UI/GameMenu/SkillPointsUnlockRequirement"), currentCharacterDescriptor.CostInSkillPoints.ToString());
            cost.IsMet = GlobalPlayerData.S.IsCharacterPurchased(currentCharacterDescriptor.ID);
            addTaskItem(cost);
        }
    }

    /// <summary>
    /// For a locked survival map it shows the requirements. Otherwise, outside standalone, it lists
    /// the completed global tasks that support the saved mode, in GlobalTasksWindow's order.
    /// </summary>
    private void fillSurvivalTasksList()
    {
        bool bRequirementsNotMet = currentMapDescriptor.IsLocked();

        repositionTasksList(false);
                
        tempTasksList.Clear();
		if (bRequirementsNotMet)
		{
			EntitiesHeaderLabel.text = Locale.Instance.Get("UI/GameMenu/AdventureUnlockRequirements");
		}
		else
		{
            EntitiesHeaderLabel.text = IsStandalone ? string.Empty : Locale.Instance.Get("UI/GameMenu/EntitiesHeader/" + GlobalPlayerData.S.CurrentGameMode);
            AdventurePointsLabel.text = string.Format(Locale.Instance.Get("UI/GameMenu/CurrentDay"), GameClient.player.PlayerData.Day.ToString());
        }

        if (bRequirementsNotMet)
        {
            fillMapRequirementsList();
        }
        else if (!IsStandalone)
        {
			foreach (int globalTaskID in GlobalPlayerData.S.CompletedGlobalTaskIDs)
			{
				GlobalTaskDescriptor desc = GlobalTasksSettings.S.GetDescriptor(globalTaskID);
				// Unknown task IDs and tasks for other modes are skipped.
				if (desc == null || !desc.SupportedGameModesList.Contains(GlobalPlayerData.S.CurrentGameMode))
				{
					continue;
				}
				GlobalTaskData task = desc.GenerateTask(GameClient.player);
				task.State = BaseTaskData.States.COMPLETED;
                tempTasksList.Add(task);
			}
			tempTasksList.Sort(GlobalTasksWindow.GlobalTasksComparator);
			for (int i = 0; i < tempTasksList.size; ++i)
			{
				addTaskItem(tempTasksList.buffer[i]);
			}
		}

        LeftButton.Visible = !bRequirementsNotMet;
        RightButton.Visible = !bRequirementsNotMet;
        if (UnlockButton != null)
        {
            UnlockButton.Visible = bRequirementsNotMet && (currentMapDescriptor.Cost > 0 && !GlobalPlayerData.S.IsMapPurchased(currentMapDescriptor.ID));
        }
        if (RightButton.Visible)
        {
            bool bCanContinue = Useful.CanGameBeContinued(currentMapDescriptor.Mode, currentMapDescriptor.ID);
            RightButton.IsDisabled = !bCanContinue;
        }
        LeftButton.Text = Locale.Instance.Get(RightButton.IsDisabled ? "UI/GameMenu/NewChallenge" : "UI/GameMenu/NewGame");
        configureUnlockedButton(currentMapDescriptor.CostCurrency, currentMapDescriptor.Cost);
    }

    /// <summary>
    /// A character is locked only when it has a skill point price and was not bought. Then the
    /// requirement row and Unlock show. An unlocked character adds nothing.
    /// </summary>
    private void fillPersonaTasksList()
    {
        bool bRequirementsNotMet = currentCharacterDescriptor.CostInSkillPoints > 0 && !GlobalPlayerData.S.IsCharacterPurchased(currentCharacterDescriptor.ID);

        if (bRequirementsNotMet)
        {
            repositionTasksList(false);
            EntitiesHeaderLabel.text = Locale.Instance.Get("UI/GameMenu/AdventureUnlockRequirements");
            fillPersonaRequirementsList();
        }
        if (UnlockButton != null)
        {
            UnlockButton.Visible = bRequirementsNotMet;
        }
        configureUnlockedButton(CurrencyType.SKILL_POINTS, currentCharacterDescriptor.CostInSkillPoints);
    }

    /// <summary>
    /// Returns the first primary quest that is active, or completed in a zone (CompletionZoneID
    /// &gt;= 0) but not yet delivered. Null when none; callers then hide the current quest item.
    /// </summary>
    private QuestTaskData getCurrentQuest()
    {
        QuestTaskData activeQuest = null;
        foreach (QuestTaskData task in GameClient.player.tasksManager.QuestTasks)
        {
            if (task.IsPrimaryQuest && (task.State == BaseTaskData.States.ACTIVE || (task.State == BaseTaskData.States.COMPLETED && task.CompletionZoneID >= 0 && !task.IsDelivered)))
            {
                activeQuest = task;
                break;
            }
        }
        return activeQuest;
    }

    /// <summary>
    /// With the header, the list and scroll bar move down by VisbileCurrentQuestTaskHeightDelta and
    /// the scroll bar and clip heights shrink by the same amount. Without it, everything returns to
    /// the baseline. Example: delta 80, clip height 400 gives a 320-high region shifted 80 down.
    /// Standalone does nothing.
    /// </summary>
    private void repositionTasksList(bool bAllowHeader)
    {
        if (IsStandalone)
        {
            return;
        }
        
		float li_YPosition = bAllowHeader ? yDefaultTasksListViewPosition - VisbileCurrentQuestTaskHeightDelta : yDefaultTasksListViewPosition;
        float li_sbYPosition = bAllowHeader ? yDefaultTasksScrollBarPosition - VisbileCurrentQuestTaskHeightDelta : yDefaultTasksScrollBarPosition;
        int heightDelta = bAllowHeader ? Mathf.RoundToInt(VisbileCurrentQuestTaskHeightDelta) : 0;

        TasksListView.ScrollBar.Background.height = defaultTasksScrollBarBackgroundHeight - heightDelta;
        TasksListView.ScrollBar.Foreground.height = defaultTasksScrollBarThumbHeight - heightDelta;

        Vector4 clipRegion = TasksListView.Panel.baseClipRegion;
        clipRegion.w = bAllowHeader ? defaultTasksListViewClippingRegionHeight - VisbileCurrentQuestTaskHeightDelta : defaultTasksListViewClippingRegionHeight;
        // Keeps the clip region's top edge 10 units above the origin whatever its height: w 400
        // gives y -190, w 320 gives y -150.
        clipRegion.y = -(clipRegion.w * 0.5f) + 10.0f;
        TasksListView.Panel.baseClipRegion = clipRegion;

        // Reinitialized after the clip change, so the list lays out for the new height before it
        // is moved.
        tasksList.Reinitialize(false);

        Useful.RepositionY(TasksListView.CachedTransform, li_YPosition);
        Useful.RepositionY(TasksListView.ScrollBar.cachedTransform, li_sbYPosition);
    }

    /// <summary>
    /// Shows the currency icon and price on the Unlock button while it is visible. An unknown
    /// currency leaves the previous icon in place.
    /// </summary>
    private void configureUnlockedButton(CurrencyType currencyType, int cost)
    {
        if (UnlockButton != null && UnlockButton.Visible)
        {
            string iconPath = string.Empty;
            switch (currencyType)
            {
                case CurrencyType.CRYSTALS:
                    iconPath = "crystal_small";
                    break;

                case CurrencyType.GOLD_TOKENS:
                    iconPath = "gold_token_small";
                    break;

                case CurrencyType.SKILL_POINTS:
                    iconPath = "skill_points_small";
                    break;
            }
            if (iconPath.Length > 0)
            {
                UnlockButton.SetSpritesForLayer(1, iconPath);
            }
            UnlockButton.OverlayText = cost.ToString();
        }
    }

    /// <summary>
    /// Links an entry to the first map of a mode and allows it when that map is unlocked.
    /// </summary>
    private void addStateListItem(States state, GameModes gameMode)
    {
        MapDescription map = MapsDescriptions.S.GetFirstMapByMode(gameMode);
        bool bMapAllowed = !map.IsLocked();
        addStateListItem(state, bMapAllowed, map.ID);
    }

    /// <summary>
    /// Titles come from the linked map, adventure or character when linkedID is set, and from a
    /// generic key otherwise. For SETTINGS, linkedID picks the page. The localized title also
    /// serves as the entry's UniqueID.
    /// </summary>
    private void addStateListItem(States state, bool bAllowed = true, int linkedID = -1)
    {
        UIGameMenuStatesListConfigurator configurator = new UIGameMenuStatesListConfigurator();
        switch (state)
        {
            case States.ADVENTURE:
                configurator.Title = Locale.Instance.Get(linkedID == -1 ? "UI/MenuStates/Adventure" : "Adventures/" + MapIdentifiers.S.GetValue(linkedID) + "/Title");
                break;

            case States.BACK:
                configurator.Title = Locale.Instance.Get("UI/GameMenu/Back");
                break;

            case States.CONTINUE:
                configurator.Title = Locale.Instance.Get("UI/MenuStates/Continue");
                break;

            case States.EXIT:
                configurator.Title = Locale.Instance.Get("UI/IngameMenu/Exit");
                break;

            case States.HELP:
                configurator.Title = Locale.Instance.Get("UI/MenuStates/Help");
                break;

            case States.PERSONA:
                configurator.Title = Locale.Instance.Get(linkedID == -1 ? "UI/MenuStates/Persona" : "Characters/" + CharactersIdentifiers.S.GetValue(linkedID));
                break;

            case States.SETTINGS:
                SettingsModes mode = (SettingsModes)linkedID;
                switch (mode)
                {
                    case SettingsModes.DEFAULT:
                        configurator.Title = Locale.Instance.Get("UI/MenuStates/Settings");
                        break;

                    case SettingsModes.GENERAL:
                        configurator.Title = Locale.Instance.Get("UI/MenuStates/GeneralSettings");
                        break;

                    case SettingsModes.HOT_KEYS:
                        configurator.Title = Locale.Instance.Get("UI/Controls");
                        break;
                }
                break;

            case States.STORE:
                configurator.Title = Locale.Instance.Get("UI/MenuStates/Store");
                break;

            case States.STORY:
                configurator.Title = Locale.Instance.Get(linkedID == -1 ? "UI/MenuStates/Story" : "Maps/" + MapIdentifiers.S.GetValue(linkedID));
                break;

            case States.SURVIVAL:
                configurator.Title = Locale.Instance.Get(linkedID == -1 ? "UI/MenuStates/Survival" : "Maps/" + MapIdentifiers.S.GetValue(linkedID));
                break;
        }
        configurator.IsAllowed = bAllowed;
        configurator.State = state;
        configurator.LinkedID = linkedID;
        configurator.UniqueID = configurator.Title;
        statesList.Add(configurator);
    }

    /// <summary>
    /// Keyed by itself, so each placeholder is a distinct row.
    /// </summary>
    private void addEmptyTaskItem()
    {
        UIGameMenuTaskItemsListConfigurator configurator = new UIGameMenuTaskItemsListConfigurator();
        configurator.UniqueID = configurator;
        tasksList.Add(configurator);
    }

    /// <summary>
    /// Each task overload keys its row by the data object it shows.
    /// </summary>
    private void addTaskItem(QuestTaskData questTask)
    {
        UIGameMenuTaskItemsListConfigurator configurator = new UIGameMenuTaskItemsListConfigurator();
        configurator.UniqueID = questTask;
        configurator.CurrentQuestTask = questTask;
        tasksList.Add(configurator);
    }

    private void addTaskItem(GlobalTaskData globalTask)
    {
        UIGameMenuTaskItemsListConfigurator configurator = new UIGameMenuTaskItemsListConfigurator();
        configurator.UniqueID = globalTask;
        configurator.CurrentGlobalTask = globalTask;
        tasksList.Add(configurator);
    }

    private void addTaskItem(MapDescription adventure)
    {
        UIGameMenuTaskItemsListConfigurator configurator = new UIGameMenuTaskItemsListConfigurator();
        configurator.UniqueID = adventure;
        configurator.CurrentAdventure = adventure;
        tasksList.Add(configurator);
    }

    private void addTaskItem(AdventureRequirement adventureRequirement)
    {
        UIGameMenuTaskItemsListConfigurator configurator = new UIGameMenuTaskItemsListConfigurator();
        configurator.UniqueID = adventureRequirement;
        configurator.CurrentAdventureRequirement = adventureRequirement;
        tasksList.Add(configurator);
    }

    /// <summary>
    /// Keeps the state buttons exclusive and acts on the checked one: EXIT quits, BACK returns to
    /// DEFAULT, and any other entry sets the state and loads its map, save or character. Unchecking
    /// the checked button returns to DEFAULT.
    /// </summary>
    private void onStateButtonCheck(UICheckButton button)
    {
        if (button.IsChecked)
        {
            if (CheckedStateButton != null && CheckedStateButton != button)
            {
                // The handler is detached while the previous button is unchecked, so that uncheck
                // does not come back here and return to DEFAULT.
                CheckedStateButton.onCheckAction = null;
                CheckedStateButton.IsChecked = false;
                CheckedStateButton.onCheckAction = onStateButtonCheck;
            }
            CheckedStateButton = button as UIMenuStateButton;
            if (CheckedStateButton.State == States.EXIT)
            {
                Application.Quit();
            }
            else if (CheckedStateButton.State == States.BACK)
            {
                if (currentState == States.SETTINGS)
                {
                    GlobalPlayerData.S.SaveData();
                }
                returnToPreviousState();
            }
            else
            {
                // Set before the state, so the setter sees the new page or map ID.
                currentStateID = CheckedStateButton.LinkedID;
                if (currentState == States.SETTINGS)
                {
                    // Between settings pages the state stays SETTINGS. Parking it at NONE makes
                    // the setter run again and swap the window.
                    currentState = States.NONE;
                }
                CurrentState = CheckedStateButton.State;

                switch (currentState)
                {
                    case States.DEFAULT:
                    case States.PERSONA:
                    case States.STORE:
                    case States.SETTINGS:
                    case States.HELP:
                        {
                           showStateDescription();
                        }
                        break;
                }

                // Entries without a linked ID stop here.
                if (currentStateID >= 0)
                {
                    switch (currentState)
                    {
                        case States.STORY:
                        case States.SURVIVAL:
                        case States.ADVENTURE:
                            {
                                // Choosing a map saves it as the current mode and map and reloads
                                // game data. The tasks list is filled only once the reset has
                                // finished.
                                currentMapDescriptor = MapsDescriptions.S.GetMapByID(currentStateID);
                                GlobalPlayerData.S.CurrentGameMode = currentMapDescriptor.Mode;
                                GlobalPlayerData.S.CurrentMapID = currentMapDescriptor.ID;
                                GlobalPlayerData.S.SaveData();
								GameClient.S.CompleteReset(fillTasksList);
                                showModeDescription();
                            }
                            break;

                        case States.CONTINUE:
							{
								currentMapDescriptor = MapsDescriptions.S.GetMapByID(currentStateID);
								// CONTINUE reloads only when the entry's mode differs from the
								// saved one. Otherwise the loaded data already matches.
								if (GlobalPlayerData.S.CurrentGameMode != currentMapDescriptor.Mode)
								{
									GlobalPlayerData.S.CurrentGameMode = currentMapDescriptor.Mode;
	                                GlobalPlayerData.S.CurrentMapID = currentMapDescriptor.ID;
	                                GlobalPlayerData.S.SaveData();
	                                GameClient.S.CompleteReset(showContinueItem);
	                            }
								else
								{
									showContinueItem();
								}
                                showModeDescription();
                            }
                            break;
                            
                        case States.PERSONA:
                            currentCharacterDescriptor = CharactersDescriptions.S.GetCharByID(currentStateID);
                            fillTasksList();
                            break;
                    }
                }
            }
			
        }
        else if (!button.IsChecked && CheckedStateButton == button)
        {
            returnToPreviousState();
        }
    }

    private void returnToPreviousState()
    {
        // The checked button is forgotten before the state changes back.
        CheckedStateButton = null;
        CurrentState = States.DEFAULT;
    }

    private void showStateDescription()
    {
        // Standalone shows no description for DEFAULT and CONTINUE.
        if (!IsStandalone || (currentState != States.DEFAULT && currentState != States.CONTINUE))
        {
            ModeDescriptionLabel.text = Locale.Instance.Get("UI/GameMenu/StatesDescriptions/" + currentState).Replace("\\n", "\n");
        }
        if (IsStandalone)
        {
            if(currentState == States.SETTINGS)
            {
                ModeLabel.text = Locale.Instance.Get("UI/MenuStates/Settings");
            }
            else if (currentState == States.STORE)
            {
                ModeLabel.text = Locale.Instance.Get("UI/MenuStates/Store");
            }
        }
        else
        {
            string texturePath = string.Empty;
            switch (currentState)
            {
                case States.DEFAULT:
                    texturePath = "menu_default";
                    break;

                case States.HELP:
                    texturePath = "menu_help";
                    break;

                case States.SETTINGS:
                    texturePath = "menu_settings";
                    break;

                case States.STORE:
                    texturePath = "menu_shop";
                    break;
            }
            UI.LoadDynamicTexture(DynamicTexture, "/HUD/" + texturePath);
            // Hidden when no texture was chosen for the state.
            DynamicTexture.Visible = texturePath.Length > 0;
        }
    }

	private void onLeftButtonClick(UICustomButton button)
	{
		// Outside the tutorial, a player who neither finished nor skipped it is asked first.
		if (currentMapDescriptor.Mode != GameModes.TUTORIAL && !GlobalPlayerData.S.WasTutorialModeCompleted && !GlobalPlayerData.S.PlayerSkippedTutorial)
		{
			UIMessageBoxSettings settings = new UIMessageBoxSettings();
			settings.Mode = UIMessageBox.Modes.YES_NO;
			settings.Message = Locale.Instance.Get("UI/TutorialSkippingProposal");
			settings.LeftButtonText = Locale.Instance.Get("UI/Global/No");
			settings.RightButtonText = Locale.Instance.Get("UI/Global/Yes");
			// No starts the tutorial from its first map. Both answers mark the tutorial as
			// skipped, so the question is asked once.
			settings.OnLeftButtonClick = () =>
			{
				currentMapDescriptor = MapsDescriptions.S.GetFirstMapByMode(GameModes.TUTORIAL);
				
				GlobalPlayerData.S.CurrentGameMode = currentMapDescriptor.Mode;
				GlobalPlayerData.S.CurrentMapID = currentMapDescriptor.ID;
				
				GlobalPlayerData.S.PlayerSkippedTutorial = true;
				GlobalPlayerData.S.SaveData();
				selectPersona();
			};
			// Yes reenters this method, which now passes the tutorial question and moves on to the
			// save check.
			settings.OnRightButtonClick = () =>
			{
				GlobalPlayerData.S.PlayerSkippedTutorial = true;
				GlobalPlayerData.S.SaveData();
				onLeftButtonClick(button);
			};
			UIMessageBox.Show(settings);
			return;
		}
		string message = string.Empty;
        // An existing save needs a confirmation before it is overwritten. Without one the game
        // starts at once.
        if (Useful.CanGameBeContinued(currentMapDescriptor.Mode, currentMapDescriptor.ID))
        {
            message = Locale.Instance.Get("UI/Messages/NewGameStartConfirmation");
        }

        if (message.Length == 0)
        {
            selectPersona();
        }
        else
        {
            UIMessageBoxSettings settings = new UIMessageBoxSettings();
            settings.Mode = UIMessageBox.Modes.YES_NO;
            settings.Message = message;
            settings.LeftButtonText = Locale.Instance.Get("UI/Global/No");
            settings.RightButtonText = Locale.Instance.Get("UI/Global/Yes");
            settings.OnRightButtonClick = () =>
            {
                selectPersona();
            };
            UIMessageBox.Show(settings);
        }
    }

    /// <summary>
    /// New games always start with character 0.
    /// </summary>
    private void selectPersona()
    {
        processNewGameStart(0);
    }

    private void processNewGameStart(int characterID)
    {
        StartNewGame(this.currentMapDescriptor, characterID, false);
    }

    /// <summary>
    /// Reports an analytics event, shows the fade and loading screen, deletes the old save, resets
    /// per-mode progress, clears static caches and loads the scene asynchronously.
    /// </summary>
    public static void StartNewGame(MapDescription mapDescriptor, int characterID, bool bAutomatic = false, Action onBeforeSceneLoading = null)
    {
		string eventName = string.Empty;
		if (bAutomatic)
		{
			eventName = "Auto new game start";
		}
		else
		{
			eventName = mapDescriptor.Mode == GameModes.ADVENTURE ? "Adventure start" : "New game start";
		}
		// Adventures report their map identifier, other modes their mode name.
		string eventProperty = mapDescriptor.Mode == GameModes.ADVENTURE ? MapIdentifiers.S.GetValue(mapDescriptor.ID) : mapDescriptor.Mode.ToString();
        AppsFlyer.TrackEvent(eventName, eventProperty);
        AppMetrica.TempMap.Clear();
        AppMetrica.TempMap.Add("ID", eventProperty);
        AppMetrica.Instance.ReportEvent(eventName, AppMetrica.TempMap);

        UIFade.AddToScene();
		LoadingScreenController.ResetSavedIndicatorDegrees = true;
        LoadingScreenController.AddToScene();
		LoadingScreenController.Instance.PanelDepth = 205;
		Useful.RemoveGameSave(mapDescriptor.Mode, mapDescriptor.ID);
        GlobalPlayerData.S.GetModeData(mapDescriptor.Mode).CurrentCharacterID = characterID;
		GlobalPlayerData.S.CurrentMapID = mapDescriptor.ID;
		string sceneNameToLoad = string.Empty;
		// The scene and the checkpoint reset go by the saved CurrentGameMode rather than
		// mapDescriptor.Mode, so callers set the mode first, as the menu handlers do.
		if (GlobalPlayerData.S.CurrentGameMode == GameModes.ADVENTURE)
		{
            sceneNameToLoad = mapDescriptor.SceneName;
		}
		else
		{
			sceneNameToLoad = Useful.GetSceneNameToLoad();
			switch (GlobalPlayerData.S.CurrentGameMode)
			{
			    case GameModes.STORY:
			        GlobalPlayerData.S.Story1ModeCheckpointActiveTaskID = -1;
			        GlobalPlayerData.S.Story1ModeCurrentDeathsCount = 0;
			        break;
			    
			    case GameModes.STORY2:
			        GlobalPlayerData.S.Story2ModeCheckpointActiveTaskID = -1;
			        GlobalPlayerData.S.Story2ModeCurrentDeathsCount = 0;
			        break;
			    
			    case GameModes.TUTORIAL:
			        GlobalPlayerData.S.TutorialModeCheckpointActiveTaskID = -1;
			        GlobalPlayerData.S.TutorialModeCurrentDeathsCount = 0;
			        GlobalPlayerData.S.IsCurrentTutorialModeCompleted = false;
			        break;
			}
		}
        GlobalPlayerData.S.SaveData();
        MiniMapWindow.ResetFOWTextures();
        PickupObject.ResetAggregationData();
        ConstructionPlaceholderTrigger.LastPlacedPlaceholder = null;
		// Virtual-currency IAP purchases made in this mode are reset along with the new game.
		GlobalPlayerData.S.ResetPurchasedForVirtualCurrencyIAPContainers(GlobalPlayerData.S.CurrentGameMode);

        // Hook for callers, run after all the resets and just before the scene starts loading.
        if (onBeforeSceneLoading != null)
        {
            onBeforeSceneLoading();
        }
        Application.LoadLevelAsync(sceneNameToLoad);
    }

	/// <summary>
	/// Continues the saved game. It uses the same loading screen and scene choice as StartNewGame,
	/// but keeps the save and reports no event.
	/// </summary>
	private void onRightButtonClick(UICustomButton button)
	{
		UIFade.AddToScene();
		LoadingScreenController.ResetSavedIndicatorDegrees = true;
        LoadingScreenController.AddToScene();
		LoadingScreenController.Instance.PanelDepth = 205;
		GlobalPlayerData.S.CurrentMapID = currentMapDescriptor.ID;
		string sceneNameToLoad = GlobalPlayerData.S.CurrentGameMode == GameModes.ADVENTURE ? currentMapDescriptor.SceneName : Useful.GetSceneNameToLoad();
        MiniMapWindow.ResetFOWTextures();
        PickupObject.ResetAggregationData();
        ConstructionPlaceholderTrigger.LastPlacedPlaceholder = null;
		Application.LoadLevelAsync(sceneNameToLoad);
	}

    /// <summary>
    /// Pays for the current character or map, or offers the shop when the player is short. Example:
    /// price 50 skill points with 30 held shows the message with 20 and a Buy button that opens the
    /// shop.
    /// </summary>
    private void onUnlockButtonClick(UICustomButton button)
    {
        int currency = 0;
        string messageID = string.Empty;
        // In PERSONA the character is priced (in skill points), otherwise the map.
        CurrencyType costCurrency = currentState == States.PERSONA ? CurrencyType.SKILL_POINTS : currentMapDescriptor.CostCurrency;
        int cost = currentState == States.PERSONA ? currentCharacterDescriptor.CostInSkillPoints : currentMapDescriptor.Cost;
        switch (costCurrency)
        {
            case CurrencyType.CRYSTALS:
                currency = GlobalPlayerData.S.Crystals;
                messageID = "UI/Global/NotEnoughCrystals";
                break;

            case CurrencyType.GOLD_TOKENS:
                currency = GlobalPlayerData.S.GoldTokens;
                messageID = "UI/Global/NotEnoughGoldTokens";
                break;

            case CurrencyType.SKILL_POINTS:
                currency = GlobalPlayerData.S.SkillPoints;
                messageID = "UI/Purgatory/NotEnoughSkillPoints";
                break;
        }

        if (currency < cost)
        {
            UIMessageBoxSettings settings = new UIMessageBoxSettings();
            settings.Mode = UIMessageBox.Modes.YES_NO;
            settings.Message = Locale.Instance.Get(messageID) + ": " + (cost - currency);
            settings.LeftButtonText = Locale.Instance.Get("UI/Global/Ok");
            settings.RightButtonText = Locale.Instance.Get("UI/Services/Buy");
            settings.OnRightButtonClick = () =>
            {
                onShopButtonClick(ShopButton);
            };
            UIMessageBox.Show(settings);
        }
        else
        {
            GlobalPlayerData.S.SpendCurrency(costCurrency, cost, CurrencyChangeReason.Purchase);
            bool bMapAvailableAfterPurchase = true;
            if (currentState == States.PERSONA)
            {
                GlobalPlayerData.S.RegisterPurchasedCharacter(currentCharacterDescriptor.ID);
            }
            else
            {
                GlobalPlayerData.S.RegisterPurchasedMap(currentMapDescriptor.ID);
                // Buying a non-adventure map also makes its mode available.
                if (currentMapDescriptor.Mode != GameModes.ADVENTURE && !GlobalPlayerData.S.AvailableGameModes.Contains(currentMapDescriptor.Mode))
                {
                    GlobalPlayerData.S.AvailableGameModes.Add(currentMapDescriptor.Mode);
                }
                // If other requirements still lock the map, its entry stays disabled.
                if (currentMapDescriptor.IsLocked())
                {
                    bMapAvailableAfterPurchase = false;
                }
            }
            GlobalPlayerData.S.SaveData();

            if (bMapAvailableAfterPurchase)
            {
                int desiredID = currentState == States.PERSONA ? currentCharacterDescriptor.ID : currentMapDescriptor.ID;
                // The matching entry is enabled in place, without rebuilding the list.
                for (int i = 0; i < statesList.ItemsCount; ++i)
                {
                    UIGameMenuStatesListConfigurator item = statesList[i];
                    if (item.State == currentState && item.LinkedID == desiredID)
                    {
                        item.IsAllowed = true;
                        statesList.UpdateItem(item);
                        break;
                    }
                }
            }
            // Refilled so the requirements and Unlock button match the new purchase.
            fillTasksList();
        }
    }

    /// <summary>
    /// Dims the menu and opens the shop on its crystal IAP filter. Closing the shop removes the
    /// dimming.
    /// </summary>
    private void onShopButtonClick(UICustomButton button)
    {
        Hilight.Visible = true;
        ShopWindow.RequestedFilter = ShopWindow.Filters.SPECIAL_IAP_CRYSTALS;
        ShopWindow.SpecialShopMode = true;
        ShopWindow.OnClosed = () =>
        {
            Hilight.Visible = false;
        };
        UIWindowsManager.OpenWindow<ShopWindow>(UIWindow.AnimationTypes.TOP, null, false);
    }

    /// <summary>
    /// Dims the menu while the settings window is open, and clears it through
    /// SettingsWindow.OnClosed.
    /// </summary>
    private void onSettingsButtonClick(UICustomButton button)
    {
        Hilight.Visible = true;
        SettingsWindow.OnClosed = () =>
        {
            Hilight.Visible = false;
        };
        UIWindowsManager.OpenWindow<MenuSettingsWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE, null, false);
    }

	private void onCampaignButtonCheck(UICheckButton button)
	{
		if (button.IsChecked)
		{
			GameModes mode = (GameModes)button.UserData;
			currentMapDescriptor = MapsDescriptions.S.GetFirstMapByMode(mode);
			// Map and ID are set before the forced STORY state so the setter and the fill see this
			// campaign. Forcing is needed because switching campaigns stays in STORY.
			currentStateID = currentMapDescriptor.ID;
			bForceStateChange = true;
			CurrentState = States.STORY;
			GlobalPlayerData.S.CurrentGameMode = currentMapDescriptor.Mode;
			GlobalPlayerData.S.CurrentMapID = currentMapDescriptor.ID;
			GlobalPlayerData.S.SaveData();
			GameClient.S.CompleteReset(fillTasksList);
			showModeDescription();
			// The checked campaign keeps its normal shader and the other is shown desaturated.
			configureCampaignButton(FirstCampaignCheckButton);
			configureCampaignButton(SecondCampaignCheckButton);
			MapDescription st2Descriptor = MapsDescriptions.S.GetFirstMapByMode(GameModes.STORY2);
			// The lock icon shows while STORY2 has a price and is still locked.
			SecondCampaignLockIcon.Visible = st2Descriptor.Cost > 0 && st2Descriptor.IsLocked();
		}
	}
	
	private void onCampaignButtonCheckedClick(UICheckButton button)
	{
		// Clicking the checked campaign again acts as Continue when Continue is usable.
		if (RightButton.Visible && !RightButton.IsDisabled)
		{
			onRightButtonClick(RightButton);
		}
	}
	
	private void configureCampaignButton(UICheckButton button)
	{
		UITexture texture = button.GetTexture(0);
		texture.shader = button.IsChecked ? defaultMapShader : DesaturatedMapShader;
	}

    private void onScreenResize()
    {
        UI.ForceUpdateBoxColliders(CachedGameObject);
    }

    /// <summary>
    /// Maps a store balance change back to its IAP container and reconciles the currency for
    /// special items, as PurchaseItem does.
    /// </summary>
    private void onGoodBalanceChanged(VirtualGood vg, int balance, int amountAdded)
    {
        int IAPContainerID = IAPIdentifiers.S.FindIDByValue(vg.ItemId);
        IAPContainer container = IAPData.S[IAPContainerID];
        if (container != null)
        {
            if (container.Type == IAPContainer.EntityTypes.ITEM)
            {
                Item containerItem = ShopsManager.S.GetAnyShopItem(container.EntityID);
                if (containerItem.Type == Item.Types.SPECIAL)
                {
                    synchronizePurchasedVirtualCurrency(container, containerItem as SpecialItem);
                }
            }
        }
    }
}
