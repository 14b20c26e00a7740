/*
 * Touch in-game pause menu. Awake creates one button per menu type from the prefab, each with an
 * icon and localized text; the skills button also gets an overlay showing the count of available
 * skills. Start lays the buttons out. A click opens the matching window or confirmation through
 * HUD or the windows manager, and the skills window calls back when it closes so the count is
 * refreshed. Closing the menu unchecks the pause buttons of HUD and FatigueController when they
 * exist.
 */
using UnityEngine;

public class UIIngameMenuWindow : UIWindow
{
	#region Public data members
	//
	public UIControlsGroup MenuButtonsGroup;

	public UICustomButton CloseButton;

	public UISprite Header;
	public UISprite Background;
	public UISprite Focus;
	public UISprite Hilight;

	public UILabel HeaderLabel;

	public GameObject MenuButtonPrefab;
	public int ShrinkedModeHeightDelta;
	//
	#endregion

	#region Private data members
	//
	private const int minIndex = (int)WindowTypes.MAP_WINDOW;
	private const int maxOffset = (int)WindowTypes.MENU - (int)WindowTypes.MAP_WINDOW;

	private BetterList<UICustomButton> menuButtonsList = new BetterList<UICustomButton>();

	private BoxCollider2D BoxCollision;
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

		HeaderLabel.text = string.Empty;

		// force windows order and reordering naturally cuts off not needed windows
		for (int i = minIndex; i < (int)WindowTypes.WINDOW_TYPES_COUNT; ++i)
		{
			addMenuItem((WindowTypes)i);

			// Trace: i runs 100..103, adding MAP, TASKS, SKILLS and SETTINGS, since 100..103 % 104
			// is nonzero. At 104 (MENU) quotient is 1 and 104 % 104 is 0, so i becomes 199, the ++
			// makes it 200 and the loop ends. Only types from MAP_WINDOW through MENU get buttons,
			// in enum order, and a value placed after MENU would be skipped.
			int quotient = (i / minIndex);

			if (i % (minIndex * quotient + maxOffset) == 0)
			{
				// -1 because for is doing ++
				i = minIndex * (quotient + 1) - 1;
			}
		}

		Focus.Visible = false;
		CloseButton.onClickAction = onCloseButtonClick;

		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;
		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);
	}
	private void addMenuItem(WindowTypes windowType)
	{
		UICustomButton _customButton = UI.AddUIObject<UICustomButton>(MenuButtonsGroup.CachedGameObject, MenuButtonPrefab);

		string iconSubFolder = string.Empty;
		string iconName = string.Empty;
		string locStr = string.Empty;

		// Only the skills entry sets a count. A count above 0 switches the button to its indicator
		// phase and shows the number.
		int propsHintCount = 0;
		switch (windowType)
		{
			case WindowTypes.MAP_WINDOW:
				{
					iconSubFolder = "HUD";
					iconName = "QuestIcon_map";
					locStr = "UI/IngameMenu/MapWindow";
				}
				break;
			case WindowTypes.MENU:
				{
					iconSubFolder = "HUD";
					iconName = "white_skull";
					locStr = "UI/Settings/ReturnToMenu";
				}
				break;
			case WindowTypes.SETTINGS_WINDOW:
				{
					iconSubFolder = "HUD";
					iconName = "menu_settings";
					locStr = "UI/IngameMenu/SettingsWindow";
				}
				break;
			case WindowTypes.SKILLS_WINDOW:
				{
					iconSubFolder = "Items";
					iconName = "skill_points";
					locStr = "UI/IngameMenu/SkillsWindow";
					propsHintCount = Useful.GetAvailableSkillsCount();
				}
				break;
			case WindowTypes.TASKS_WINDOW:
				{
					iconSubFolder = "HUD";
					iconName = "tasksIcon";
					locStr = "UI/IngameMenu/TasksWindow";
				}
				break;
		}

		_customButton.Phase = propsHintCount > 0 ? (int)MenuButtonPhases.WITH_INDICATOR : (int)MenuButtonPhases.DEFAULT;
		_customButton.Text = Locale.Instance.Get(locStr);

		_customButton.OverlayText = propsHintCount > 0 ? propsHintCount.ToString() : string.Empty;
		_customButton.DynamicIconSubFolder = iconSubFolder;
		_customButton.DynamicIcon = iconName;
		// UserData carries the type back to onMenuButtonClick and refreshSkillsMenuIndicator.
		_customButton.UserData = windowType;
		_customButton.onClickAction = onMenuButtonClick;

		menuButtonsList.Add(_customButton);
	}
	/// <summary>
	/// Recomputes the count on the first skills button only and leaves the other buttons untouched.
	/// </summary>
	private void refreshSkillsMenuIndicator()
	{
		for (int i = 0; i < menuButtonsList.Count; ++i)
		{
			UICustomButton _menuButton = menuButtonsList[i];

			WindowTypes windowType = (WindowTypes)_menuButton.UserData;
			if (windowType == WindowTypes.SKILLS_WINDOW)
			{
				int propsHintCount = Useful.GetAvailableSkillsCount();

				_menuButton.Phase = propsHintCount > 0 ? (int)MenuButtonPhases.WITH_INDICATOR : (int)MenuButtonPhases.DEFAULT;
				_menuButton.OverlayText = propsHintCount > 0 ? propsHintCount.ToString() : string.Empty;

				break;
			}
		}
	}
	//
	#endregion

	#region Private methods
	//
	void Start()
	{
		// Runs after Awake has added all the buttons, so the group lays them out together.
		MenuButtonsGroup.Reposition();
	}
	protected override void onScreenResize()
	{
		UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);

		base.onScreenResize();
	}
	#endregion

	#region Private data types declaration
	//
	private enum WindowTypes
	{
		/// <summary>
		/// Values start at 100 because Awake's loop takes its bounds from MAP_WINDOW and MENU.
		/// </summary>
		MAP_WINDOW = 100,
		TASKS_WINDOW,
		SKILLS_WINDOW,
		SETTINGS_WINDOW,
		MENU,		// return to the menu
		WINDOW_TYPES_COUNT
	}

	private enum MenuButtonPhases
	{
		DEFAULT = 0,
		WITH_INDICATOR
	}
	//
	#endregion

	#region Buttons event handlers
	//
	private void onMenuButtonClick(UICustomButton button)
	{
		WindowTypes newWindowType = (WindowTypes)button.UserData;

		openWindow(newWindowType);
	}

	private void openWindow(WindowTypes windowType)
	{
		switch (windowType)
		{
			case WindowTypes.MAP_WINDOW:
				{
					HUD.Instance.OpenMiniMapWindow();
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
					// Registered before opening, so the indicator refreshes when the skills window
					// closes.
					StoryModeSkillsWindow.OnClosed = refreshSkillsMenuIndicator;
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

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}
	//
	#endregion

	#region Animation callbacks
	//
	public override void Close(AnimationTypes animationType)
	{
		// Both pause buttons are unchecked before the window closes, and each is skipped when its
		// owner does not exist.
		if (HUD.Instance != null)
		{
			HUD.Instance.PauseButton.IsChecked = false;
		}

		if (FatigueController.Instance != null)
		{
			FatigueController.Instance.PauseButton.IsChecked = false;
		}

		base.Close(animationType);
	}
	//
	#endregion
}
