using UnityEngine;

/// <summary>
/// Modal message box with one (OK) or two (YES_NO) buttons. Its content comes from the static
/// settings given to Show; a button closes the box and its callback runs when the closure animation
/// has ended (or at once when the box stays open).
/// </summary>
public class UIMessageBox : UIWindow
{
	public enum Modes
	{
		OK = 0,
		YES_NO = 1,
		SINGLE_BUTTON = OK,
		DOUBLE_BUTTON = YES_NO
	}

	public enum BackgroundTypes
	{
		DEFAULT = 0,
		SUICIDE
	}

	public enum ShadowTypes
	{
		DEFAULT = 0,
		SUICIDE
	}

	public UISprite Background;
	public UISprite Shadow;
	public UILabel HeaderLabel;
	public UILabel MessageLabel;
	public UICustomButton LeftButton;
	public UICustomButton RightButton;
	public UICheckButton CheckBox;
	public UICollisionControl CollisionControl;

	/// <summary>
	/// The settings of the box shown last.
	/// </summary>
	public static UIMessageBoxSettings settings = new UIMessageBoxSettings();

	/// <summary>
	/// The state of the check box when a button of the last box was clicked.
	/// </summary>
	public static bool WasCheckBoxChecked;

	public static UIMessageBox Instance;

	/// <summary>
	/// Zero means no auto-closure is pending.
	/// </summary>
	private float closureTime;
	private bool bClosing;

	public static void Show(UIMessageBoxSettings settings, AudioClip customOpeningSound = null)
	{
		// Stored before the window opens: Awake and Start read them.
		UIMessageBox.settings = settings ?? new UIMessageBoxSettings();
		WasCheckBoxChecked = false;
		Debug.Log("UIMessageBox: " + UIMessageBox.settings.Message);
		UIWindowsManager.OpenWindow<UIMessageBox>(AnimationTypes.FADE_AND_SCALE, customOpeningSound, true);
	}

	protected override void Awake()
	{
		base.Awake();
		Background.Phase = (int)settings.BackgroundType;
		Shadow.Phase = (int)settings.ShadowType;

		LeftButton.onClickAction = onLeftButtonClick;
		RightButton.onClickAction = onRightButtonClick;

		bool bTwoButtons = settings.Mode == Modes.YES_NO;
		RightButton.Visible = bTwoButtons;
		if (!bTwoButtons)
		{
			UI.RepositionX(LeftButton, 0.0f, true);
		}

		if (settings.MakeButtonWithNoCallbackUnclickable)
		{
			LeftButton.IsClickable = settings.OnLeftButtonClick != null;
			RightButton.IsClickable = settings.OnRightButtonClick != null;
		}

		CheckBox.Visible = settings.ShowCheckBox;
		CheckBox.IsChecked = false;

		CollisionControl.onClickAction = onScreenTap;

		Instance = this;
	}

	private void Start()
	{
		HeaderLabel.text = settings.HeaderText;
		HeaderLabel.Visible = !string.IsNullOrEmpty(settings.HeaderText);
		MessageLabel.text = settings.Message;
		LeftButton.Text = settings.LeftButtonText;
		if (RightButton.Visible)
		{
			RightButton.Text = settings.RightButtonText;
		}
		if (settings.ShowCheckBox)
		{
			CheckBox.Text = settings.CheckBoxText;
		}
		if (settings.UseLeftTextureButton)
		{
			LeftButton.DynamicIconSubFolder = settings.LeftTextureButtonIconPath;
			LeftButton.DynamicIcon = settings.LeftTextureButtonIconName;
			if (settings.CenterLeftTexture)
			{
				UI.RepositionX(LeftButton.GetTexture(0), 0.0f, true);
			}
		}
		if (settings.AutoClosurePeriod >= 0.0f)
		{
			closureTime = Time.realtimeSinceStartup + settings.AutoClosurePeriod;
		}
	}

	protected override void Update()
	{
		base.Update();
		// Auto-closure acts as the left button once the box has stopped animating.
		if (!IsAnimating && closureTime != 0.0f && Time.realtimeSinceStartup >= closureTime)
		{
			closureTime = 0.0f;
			onLeftButtonClick(null);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public override void OnAndroidBackButtonClick()
	{
		if (settings.CloseWindowOnLeftButtonClick)
		{
			onLeftButtonClick(null);
		}
	}

	private void onScreenTap()
	{
		if (settings.AllowClosureViaScreenTap)
		{
			onLeftButtonClick(null);
		}
	}

	private void onLeftButtonClick(UICustomButton button)
	{
		if (bClosing)
			return;
		WasCheckBoxChecked = CheckBox.IsChecked;
		closureTime = 0.0f;
		if (settings.CloseWindowOnLeftButtonClick)
		{
			closeWith(settings.OnLeftButtonClick);
		}
		else if (settings.OnLeftButtonClick != null)
		{
			settings.OnLeftButtonClick();
		}
	}

	private void onRightButtonClick(UICustomButton button)
	{
		if (bClosing)
			return;
		WasCheckBoxChecked = CheckBox.IsChecked;
		closureTime = 0.0f;
		closeWith(settings.OnRightButtonClick);
	}

	/// <summary>
	/// The callback runs after the closure animation; each assignment replaces a pending one.
	/// </summary>
	private void closeWith(System.Action callback)
	{
		if (callback != null)
		{
			UIWindowsManager.OnAnimationsEnd = callback;
		}
		bClosing = UIWindowsManager.CloseWindow(this, AnimationTypes.FADE_AND_SCALE, false);
		if (!bClosing && callback != null && UIWindowsManager.OnAnimationsEnd == callback)
		{
			UIWindowsManager.OnAnimationsEnd = null;
		}
	}
}
