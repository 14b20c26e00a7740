/// <summary>
/// PC pause menu. Awake sets the title, adds one check button per WindowTypes value in enum order
/// and loads a background texture that matches the screen aspect ratio. The buttons act as push
/// buttons: a check is undone at once and then opens the chosen window, checks a HUD button, shows
/// the return-to-menu confirmation or, for RETURN, closes this menu. Closing unchecks the HUD pause
/// button, and destroying the window unloads the background texture.
/// </summary>
public class UIIngameMenuWindow_PC : UIWindow
{
	#region Public data members
	//
	public UIControlsGroup MenuButtonsGroup;

	public UITexture BackgroundTexture;
	public UISprite Hilight;

	public UILabel HeaderLabel;

	public UnityEngine.GameObject MenuButtonPrefab;
	//
	#endregion

	#region Private data members
	//
	private BetterList<UICheckButton> menuButtonsList = new BetterList<UICheckButton>();

	private UnityEngine.BoxCollider2D BoxCollision;
	//
	#endregion

	#region Public delegates
	//
	#endregion

	#region Public methods
	//
	#endregion

	#region Protected methods
	//
	protected override void Awake()
	{
		base.Awake();

		HeaderLabel.text = Locale.Instance.Get("UI/Global/Pause");

		// force windows order
		for (int i = 0; i < (int)WindowTypes.WINDOW_TYPES_COUNT; ++i)
		{
			addMenuItem((WindowTypes)i);
		}

		// adjust background
		UI.AspectRatios aspectRatio = UI.GetAspectRatio();
		UI.ConfigureBackgroundTexture(BackgroundTexture, aspectRatio);

		// 4:3 is the fallback for any ratio other than 16:10 and 16:9.
		string backgroundTexturename = "Background_4_3";
		switch (aspectRatio)
		{
			case UI.AspectRatios.ASPECT_RATIO_16_10:
				backgroundTexturename = "Background_16_10";
				break;
			case UI.AspectRatios.ASPECT_RATIO_16_9:
				backgroundTexturename = "Background_16_9";
				break;
		}

		UI.LoadDynamicTexture(BackgroundTexture, "/PC/" + backgroundTexturename);

		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;
		BoxCollision = GetComponent<UnityEngine.BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();

		UITexturesManager.Unload(BackgroundTexture);
	}
	private void addMenuItem(WindowTypes windowType)
	{
		// Each button's UserData holds its type for onMenuButtonCheck.
		UICheckButton _checkButton = UI.AddUIObject<UICheckButton>(MenuButtonsGroup.CachedGameObject, MenuButtonPrefab);

		string locStr = string.Empty;
		switch (windowType)
		{
			case WindowTypes.INVENTORY_WINDOW:
				{
					locStr = "UI/IngameMenu/InventoryWindow";
				}
				break;
			case WindowTypes.MAP_WINDOW:
				{
					locStr = "UI/IngameMenu/MapWindow";
				}
				break;
			case WindowTypes.MENU:
				{
					locStr = "UI/Settings/ReturnToMenu";
				}
				break;
			case WindowTypes.RETURN:
				{
					locStr = "UI/GameMenu/Back";
				}
				break;
			case WindowTypes.SETTINGS_WINDOW:
				{
					locStr = "UI/IngameMenu/SettingsWindow";
				}
				break;
			case WindowTypes.SHOP_WINDOW:
				{
					locStr = "UI/IngameMenu/ShopWindow";
				}
				break;
			case WindowTypes.SKILLS_WINDOW:
				{
					locStr = "UI/IngameMenu/SkillsWindow";
				}
				break;
			case WindowTypes.TASKS_WINDOW:
				{
					locStr = "UI/IngameMenu/TasksWindow";
				}
				break;
		}

		_checkButton.Text = Locale.Instance.Get(locStr);
		_checkButton.UserData = windowType;
		_checkButton.onCheckAction = onMenuButtonCheck;

		menuButtonsList.Add(_checkButton);
	}
	//
	#endregion

	#region Private methods
	//
	void Start()
	{
		// Lays out the buttons after Awake has created them.
		MenuButtonsGroup.Reposition();
	}
	protected override void onScreenResize()
	{
		UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);
		base.onScreenResize();
	}
	//
	#endregion

	#region UI callbacks
	//
	private void onMenuButtonCheck(UICheckButton button)
	{
		// The button is unchecked first so it can be pressed again. If that change re-enters this
		// handler, the IsChecked test makes the nested call do nothing.
		if (button.IsChecked)
		{
			button.IsChecked = false;

			WindowTypes newWindowType = (WindowTypes)button.UserData;

			openWindow(newWindowType);
		}
	}

	private void openWindow(WindowTypes windowType)
	{
		switch (windowType)
		{
			case WindowTypes.INVENTORY_WINDOW:
				{
					// Inventory and shop open by checking the matching HUD buttons rather than
					// through the windows manager.
					HUD.Instance.InventoryButton.IsChecked = true;
				}
				break;
			case WindowTypes.MAP_WINDOW:
				{
					HUD.Instance.OpenMiniMapWindow();
				}
				break;
			case WindowTypes.RETURN:
				{
					// Closing through the override below also unchecks the HUD pause button.
					Close(AnimationTypes.FADE_AND_SCALE);
				}
				break;
			case WindowTypes.SHOP_WINDOW:
				{
					HUD.Instance.StoreButton.IsChecked = true;
				}
				break;
			case WindowTypes.MENU:
				{
					UI.ShowReturnToMenuConfirmation();
				}
				break;
			case WindowTypes.SETTINGS_WINDOW:
				{
					UIWindowsManager.OpenWindow<SettingsWindow>(AnimationTypes.FADE_AND_SCALE);
				}
				break;
			case WindowTypes.SKILLS_WINDOW:
				{
					UIWindowsManager.OpenWindow<StoryModeSkillsWindow>(AnimationTypes.FADE_AND_SCALE);
				}
				break;
			case WindowTypes.TASKS_WINDOW:
				{
					HUD.Instance.OpenTasksWindow();
				}
				break;
			default:
				break;
		}
	}
	//
	#endregion

	#region Animation callbacks
	//
	public override void Close(AnimationTypes animationType)
	{
		// The pause button is left alone when there is no HUD instance.
		if (HUD.Instance != null)
		{
			HUD.Instance.PauseButton.IsChecked = false;
		}

		base.Close(animationType);
	}
	//
	#endregion

	#region Private data types declaration
	//
	private enum WindowTypes
	{
		/// <summary>
		/// This order is the on-screen button order, with RETURN first. WINDOW_TYPES_COUNT bounds
		/// the Awake loop and must stay last.
		/// </summary>
		RETURN = 0,
		TASKS_WINDOW,
		INVENTORY_WINDOW,
		SHOP_WINDOW,
		MAP_WINDOW,
		SKILLS_WINDOW,
		SETTINGS_WINDOW,
		MENU,		// return to the menu
		WINDOW_TYPES_COUNT
	}
	//
	#endregion
}
