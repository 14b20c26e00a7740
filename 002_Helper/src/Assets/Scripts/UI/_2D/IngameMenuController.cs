/*
 * Builds and runs the in-game pause menu. AddToScene instantiates it under the first UI camera and
 * publishes it as Instance. Awake hides the HUD button and 3D label panels and creates one check
 * button for each WindowTypes value, in enum order, gating some buttons on visibility or tutorial
 * progress and adding a badge with new-item counts. Clicking a button opens the matching window
 * through HUD or UIWindowsManager. OnDestroy, reached through the Return button or any other
 * destroy, restores the HUD panels, unchecks the pause buttons and clears Instance.
 */
using UnityEngine;

    public class IngameMenuController : CachedMonoBehaviour
    {
        /// <summary>
        /// Non-null only while the menu exists; it is set by AddToScene and cleared in OnDestroy.
        /// </summary>
        public static IngameMenuController Instance
        { get; private set; }

        public UIControlsGroup MenuButtonsGroup;
        public UITexture BackgroundTexture;
        public UISprite Hilight;
        public UILabel HeaderLabel;

        public GameObject MenuButtonPrefab;

        private BoxCollider2D BoxCollision;

        /// <summary>
        /// Keeps the created buttons so RefreshHotKeys and RefreshIndicators can update them in
        /// place.
        /// </summary>
        private BetterList<UICheckButton> menuButtonsList = new BetterList<UICheckButton>();

        public static void AddToScene()
        {
            Instance = UI.AddUIObject<IngameMenuController>(UICamera.list[0].CachedGameObject, "UI/Global/IngameMenuController_PC");
        }

        /// <summary>
        /// Builds the menu synchronously. The buttons are only laid out later, in Start.
        /// </summary>
        private void Awake()
        {
            setHUDPanelsState(false);

            HeaderLabel.text = Locale.Instance.Get("UI/Global/Pause");

            if (UIHilight.Instance != null)
            {
                UIHilight.Instance.DynamicTexture.Visible = false;
            }

            // Loops up to WINDOW_TYPES_COUNT, so every value before it gets a button. Types not
            // named in the switch are always allowed and have no badge.
            for (int i = 0; i < (int)WindowTypes.WINDOW_TYPES_COUNT; ++i)
            {
                WindowTypes windowType = (WindowTypes)i;
                bool bAllow = true;
                int indicatorCount = 0;
                switch (windowType)
                {
                    case WindowTypes.INVENTORY_WINDOW:
                        // Inventory is enabled only if the HUD exists and its inventory button is
                        // both visible and clickable.
                        bAllow = HUD.Instance != null && HUD.Instance.InventoryButton.Visible && HUD.Instance.InventoryButton.IsClickable;
                        break;
                    case WindowTypes.SHOP_WINDOW:
                        // In tutorial story mode, the craft entry stays disabled until the
                        // tutorial is over or the configured quest task is completed. Outside that
                        // mode it is always enabled, and the new-recipe count is read only when
                        // enabled.
                        bAllow = !GlobalPlayerData.S.IsTutorialStoryMode() || GameClient.player.PlayerData.IsTutorialOver || GameClient.player.PlayerData.IsQuestTaskCompleted(GameSettings.S.StoryModeQuestRequiredToUnlockCraft);
                        if (bAllow)
                        {
                            indicatorCount = RecipesManager.S.GetNewRecipesCount();
                        }
                        break;
                    case WindowTypes.SKILLS_WINDOW:
                        bAllow = !GlobalPlayerData.S.IsTutorialStoryMode() || GameClient.player.PlayerData.IsTutorialOver || GameClient.player.PlayerData.IsQuestTaskCompleted(GameSettings.S.StoryModeQuestRequiredToUnlockRecipes);
                        if (bAllow)
                        {
                            indicatorCount = Useful.GetAvailableSkillsCount();
                        }
                        break;
                }

                addMenuItem(windowType, bAllow, indicatorCount);
            }

            UI.AspectRatios aspectRatio = UI.GetAspectRatio();

            UI.ConfigureBackgroundTexture(BackgroundTexture, aspectRatio);

            string textureName = "Background_4_3";
            // Falls back to the 4:3 background for any aspect ratio other than 16:10 and 16:9.
            switch (aspectRatio)
            {
                case UI.AspectRatios.ASPECT_RATIO_16_10:
                    textureName = "Background_16_10";
                    break;
                case UI.AspectRatios.ASPECT_RATIO_16_9:
                    textureName = "Background_16_9";
                    break;
            }
            UI.LoadDynamicTexture(BackgroundTexture, "/PC/" + textureName);

            // Sizes the highlight sprite and the box collider to the full active UI area.
            Hilight.width = UIRoot.Root.activeWidth;
            Hilight.height = UIRoot.Root.activeHeight;

            BoxCollision = GetComponent<BoxCollider2D>();
            UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);
        }

        /// <summary>
        /// Reverses Awake: the HUD panels return, the background texture is unloaded, the highlight
        /// texture becomes visible again, and the pause toggles in HUD and FatigueController are
        /// unchecked so they match the closed menu.
        /// </summary>
        private void OnDestroy()
        {
            setHUDPanelsState(true);

            UITexturesManager.Unload(BackgroundTexture);

            if (HUD.Instance != null)
            {
                HUD.Instance.PauseButton.IsChecked = false;
            }
            if (FatigueController.Instance != null)
            {
                FatigueController.Instance.PauseButton.IsChecked = false;
            }

            if (UIHilight.Instance != null)
            {
                UIHilight.Instance.DynamicTexture.Visible = true;
            }

            Instance = null;
        }

        /// <summary>
        /// The window type is stored in UserData, and handlers read it back to know which window
        /// each button opens.
        /// </summary>
        private void addMenuItem(WindowTypes windowType, bool bAllow, int indicatorCount)
        {
            UICheckButton menuButton = UI.AddUIObject<UICheckButton>(MenuButtonsGroup.CachedGameObject, MenuButtonPrefab);
            configureMenuButton(menuButton, windowType, bAllow, indicatorCount);

            menuButton.UserData = windowType;
            menuButton.onCheckAction = onMenuButtonCheck;

            menuButtonsList.Add(menuButton);
        }

        /// <summary>
        /// Uses phase 2, the badge layout, only for an enabled button with a positive count.
        /// Otherwise it uses phase 0 and clears the overlay text, so disabled buttons never show a
        /// count.
        /// </summary>
        private void configureMenuButton(UICheckButton menuButton, WindowTypes windowType, bool bAllow, int indicatorCount)
        {
            if (bAllow && indicatorCount > 0)
            {
                menuButton.Phase = 2;

                UISprite overlaySprite = menuButton.GetSprite(2);
                UILabel overlayLabel = menuButton.GetLabel(1);
                UILabel textLabel = menuButton.GetLabel(0);

                // The gap between the end of the text and the badge is measured before the text
                // changes, then reapplied after the new text. For example, text at x 0 that is 100
                // wide with the badge at 120 gives a gap of 20; if the new text is 150 wide, the
                // badge moves to 170.
                float horIndent = overlayLabel.cachedTransform.localPosition.x - textLabel.cachedTransform.localPosition.x - textLabel.printedSize.x;

                menuButton.Text = getWindowTypeText(windowType);
                float overlayPosX = textLabel.cachedTransform.localPosition.x + textLabel.printedSize.x + horIndent;

                UI.RepositionX(overlaySprite, overlayPosX);
                UI.RepositionX(overlayLabel, overlayPosX);
                overlayLabel.text = indicatorCount.ToString();
            }
            else
            {
                menuButton.Phase = 0;
                menuButton.Text = getWindowTypeText(windowType);
                menuButton.OverlayText = string.Empty;
            }

            menuButton.IsDisabled = !bAllow;
        }

        /// <summary>
        /// Localizes the label for the window type. The four types that have a hotkey (inventory,
        /// map, craft and tasks) get the localized key name appended in parentheses. Types not in
        /// the switch keep an empty key.
        /// </summary>
        private string getWindowTypeText(WindowTypes windowType)
        {
            string label = string.Empty;
            HotKeySettingsData hotKeySettings = GlobalPlayerData.S.HotKeySettings;
            KeyCode hotKeyCode = KeyCode.None;
            switch (windowType)
            {
                case WindowTypes.CONTROLS_WINDOW:
                    label = "UI/Controls";
                    break;
                case WindowTypes.INVENTORY_WINDOW:
                    label = "UI/IngameMenu/InventoryWindow";
                    hotKeyCode = hotKeySettings.OpenInventoryWindow.Code;
                    break;
                case WindowTypes.MAP_WINDOW:
                    label = "UI/IngameMenu/MapWindow";
                    hotKeyCode = hotKeySettings.OpenMapWindow.Code;
                    break;
                case WindowTypes.MENU:
                    label = "UI/Settings/ReturnToMenu";
                    break;
                case WindowTypes.RETURN:
                    label = "UI/GameMenu/Back";
                    break;
                case WindowTypes.SETTINGS_WINDOW:
                    label = "UI/IngameMenu/SettingsWindow";
                    break;
                case WindowTypes.SHOP_WINDOW:
                    label = "UI/Recipe";
                    hotKeyCode = hotKeySettings.OpenCraftWindow.Code;
                    break;
                case WindowTypes.SKILLS_WINDOW:
                    label = "UI/IngameMenu/SkillsWindow";
                    break;
                case WindowTypes.TASKS_WINDOW:
                    label = "UI/IngameMenu/TasksWindow";
                    hotKeyCode = hotKeySettings.OpenTasksWindow.Code;
                    break;
            }
            string localizedLabel = Locale.Instance.Get(label);
            if (hotKeyCode != KeyCode.None)
            {
                localizedLabel = localizedLabel + " (" + UI.LocalizeHotKey(hotKeyCode) + ")";
            }
            return localizedLabel;
        }

        /// <summary>
        /// Repositions the button group after Awake has created every button.
        /// </summary>
        private void Start()
        {
            MenuButtonsGroup.Reposition(true);
        }

        /// <summary>
        /// Rebuilds every button's text so the menu shows the current hotkey bindings.
        /// </summary>
        public void RefreshHotKeys()
        {
            for (int i = 0; i < menuButtonsList.size; ++i)
            {
                UICheckButton checkButton = menuButtonsList[i];
                WindowTypes windowType = (WindowTypes)(int)checkButton.UserData;

                checkButton.Text = getWindowTypeText(windowType);
            }
        }

        /// <summary>
        /// Updates only the craft and skills badges. The button's current disabled state is passed
        /// back as bAllow, so the tutorial gating chosen in Awake is kept and not checked again.
        /// </summary>
        public void RefreshIndicators()
        {
            for (int i = 0; i < menuButtonsList.size; ++i)
            {
                UICheckButton checkButton = menuButtonsList[i];
                WindowTypes windowType = (WindowTypes)(int)checkButton.UserData;

                if (windowType == WindowTypes.SHOP_WINDOW)
                {
                    configureMenuButton(checkButton, windowType, !checkButton.IsDisabled, RecipesManager.S.GetNewRecipesCount());
                }
                else if (windowType == WindowTypes.SKILLS_WINDOW)
                {
                    configureMenuButton(checkButton, windowType, !checkButton.IsDisabled, Useful.GetAvailableSkillsCount());
                }
            }
        }

        /// <summary>
        /// Shows or hides the HUD button panel and both 3D label panels together. It does nothing
        /// when there is no HUD and skips any panel that is null.
        /// </summary>
        private void setHUDPanelsState(bool bAllow)
        {
            HUD hud = HUD.Instance;
            if (hud != null)
            {
                if (hud.ButtonsPanel != null)
                {
                    hud.ButtonsPanel.cachedGameObject.SetActive(bAllow);
                }
                if (hud.ThreeDimensionalLabelsPanel != null)
                {
                    hud.ThreeDimensionalLabelsPanel.cachedGameObject.SetActive(bAllow);
                }
                if (hud.TopMostThreeDimensionalLabelsPanel != null)
                {
                    hud.TopMostThreeDimensionalLabelsPanel.cachedGameObject.SetActive(bAllow);
                }
            }
        }

        private void onMenuButtonCheck(UICheckButton button)
        {
            // Unchecks the button at once so it acts as a push button, and reacts only to the
            // checked transition, not to this uncheck.
            if (button.IsChecked)
            {
                button.IsChecked = false;

                WindowTypes windowType = (WindowTypes)(int)button.UserData;
                openWindow(windowType);
            }
        }

        /// <summary>
        /// Inventory and craft open by checking the HUD's toggle buttons, so they follow the HUD's
        /// own open logic. Return destroys this menu, which triggers OnDestroy.
        /// </summary>
        private void openWindow(WindowTypes windowType)
        {
            switch (windowType)
            {
                case WindowTypes.CONTROLS_WINDOW:
                    UIWindowsManager.OpenWindow<HotKeysWindowWrapper_PC>(UIWindow.AnimationTypes.FADE_AND_SCALE);
                    break;
                case WindowTypes.INVENTORY_WINDOW:
                    HUD.Instance.InventoryButton.IsChecked = true;
                    break;
                case WindowTypes.MAP_WINDOW:
                    HUD.Instance.OpenMiniMapWindow();
                    break;
                case WindowTypes.RETURN:
                    Destroy(CachedGameObject);
                    break;
                case WindowTypes.SHOP_WINDOW:
                    HUD.Instance.StoreButton.IsChecked = true;
                    break;
                case WindowTypes.MENU:
                    UI.ShowReturnToMenuConfirmation();
                    break;
                case WindowTypes.SETTINGS_WINDOW:
                    UIWindowsManager.OpenWindow<SettingsWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
                    break;
                case WindowTypes.SKILLS_WINDOW:
                    UIWindowsManager.OpenWindow<StoryModeSkillsWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
                    break;
                case WindowTypes.TASKS_WINDOW:
                    HUD.Instance.OpenTasksWindow();
                    break;
            }
        }

        /// <summary>
        /// The declaration order sets the button order from top to bottom. WINDOW_TYPES_COUNT is
        /// the loop bound in Awake and must stay last.
        /// </summary>
        private enum WindowTypes
        {
            RETURN,
            TASKS_WINDOW,
            INVENTORY_WINDOW,
            SHOP_WINDOW,
            MAP_WINDOW,
            SKILLS_WINDOW,
            SETTINGS_WINDOW,
            CONTROLS_WINDOW,
            MENU,

            WINDOW_TYPES_COUNT
        }
    }
