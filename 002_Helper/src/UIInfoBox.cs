/*
 * Modal info box with a message, an icon, one or two action buttons and an optional close button.
 * Show stores its settings in a static field and then opens the window; Awake, Start and every
 * handler read that field, so the settings must be passed through Show before the window is
 * created. Awake lays out the mode and buttons. Start fills in the text and icon, doubles the
 * layout on phone resolutions and arms the optional auto-closure timer that Update checks.
 * Callbacks that close the box are deferred until the closing animation ends.
 */
using UnityEngine;

public class UIInfoBox : UIWindow
{
	#region Public data members
	//
	public UISprite Background;
	public UISprite Hilight;

	public UILabel MessageLabel;
	public UITexture DynamicTexture;

	public UICustomButton CloseButton;

	public UICustomButton ActionButton;
	public UICustomButton RightActionButton;

	public UICollisionControl CollisionControl;
	//
	#endregion

	#region Private data members
	//
	private const float iPhoneResolutionScaleFactor = 2.0f;

	/// <summary>
	/// Realtime moment at which the box closes itself; 0 means no timer is armed.
	/// </summary>
	private float closureTime = 0.0f;
	/// <summary>
	/// Half the unscaled background width on phone resolutions and 0 otherwise; used to spread the
	/// buttons outward after scaling.
	/// </summary>
	private float widthOffset = 0.0f;
	private float buttonsWidthOffset = 0.0f;

	private float xDefaultActionButtonPos = 0.0f;
	private float xDefaultRightActionButtonPos = 0.0f;

	private float nextHotKeyTime = -1.0f;
	private static UIInfoBoxSettings settings;
	private BoxCollider2D BoxCollision;
	//
	#endregion

	#region Public delegates
	//
	#endregion

	#region Private delegated methods
	//
	#endregion

	#region Public methods
	//
	public static void Show(UIInfoBoxSettings settings, AudioClip customOpeningSound = null)
	{
		UIInfoBox.settings = settings;

		UIWindowsManager.OpenWindow<UIInfoBox>(AnimationTypes.FADE_AND_SCALE, customOpeningSound);
	}
	#endregion

	#region Protected methods
	//
	protected override void Awake ()
	{
		base.Awake();

		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;
		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		Background.Phase = (int)settings.BackgroundType;

		// Default button positions are captured before ChangeMode can centre the action button, so
		// a later switch to YES_NO can put both buttons back.
		xDefaultActionButtonPos = ActionButton.CachedTransform.localPosition.x;
		xDefaultRightActionButtonPos = RightActionButton.CachedTransform.localPosition.x;

		ActionButton.onClickAction = onActionButtonClick;
		RightActionButton.onClickAction = onRightActionButtonClick;

		CloseButton.onClickAction = onCloseButtonClick;
		CloseButton.Visible = settings.AllowCloseButton;

		// With bInitial set, YES_NO keeps the authored positions, while OK centres the action
		// button at x 0.
		ChangeMode(settings.Mode, true);

		Instance = this;
	}
	void Start()
	{
		bool bIsPhoneAspectRatio = false;
		if (Useful.IsPhoneResolution(out bIsPhoneAspectRatio))
		{
			float factor = iPhoneResolutionScaleFactor;

			// Offsets come from the unscaled sizes, so with factor 2 each is half a size. For
			// example, a 400-wide background gives widthOffset 200 before it is scaled to 800.
			widthOffset = Mathf.Round(Background.width / factor);
			float iconOffset = Mathf.Round(DynamicTexture.width / factor);
			float messageOffset = Mathf.Round(MessageLabel.width / factor);
			float heightOffset = Mathf.Round(Background.height / factor);
			// Active sprite width / 2 * 2, so with factor 2 this equals the sprite's unscaled
			// width.
			buttonsWidthOffset = Mathf.Round(ActionButton.GetSprite((int)UICustomButton.SpritesOrder.ACTIVE).width / factor * 2);

			UI.ScaleWidget(Background, factor, factor);
			UI.ScaleWidget(DynamicTexture, factor, factor);
			MessageLabel.fontSize = Mathf.RoundToInt(MessageLabel.fontSize * factor);
			MessageLabel.width = Mathf.RoundToInt(MessageLabel.width * factor);

			UI.RepositionX(DynamicTexture, DynamicTexture.cachedTransform.localPosition.x - widthOffset + iconOffset, true);
			UI.RepositionX(MessageLabel, MessageLabel.cachedTransform.localPosition.x - messageOffset + iconOffset, true);

			if (CloseButton.Visible)
			{
				CloseButton.CachedTransform.localScale = new Vector3(factor, factor, factor);
				UI.RepositionXY(CloseButton,
						CloseButton.CachedTransform.localPosition.x + widthOffset,
						CloseButton.CachedTransform.localPosition.y + heightOffset - Background.cachedTransform.localPosition.y,
						true);
			}

			UILabel _buttonText = ActionButton.GetLabel((int)UICustomButton.Labels.TEXT);
			_buttonText.fontSize = Mathf.RoundToInt(_buttonText.fontSize * factor);
			_buttonText.width = Mathf.RoundToInt(_buttonText.width * factor);
			_buttonText.height = Mathf.RoundToInt(_buttonText.height * factor);

			ActionButton.ScaleContents(factor, factor);
			UI.RepositionY(ActionButton, ActionButton.CachedTransform.localPosition.y - heightOffset, true);
			scaleRightActionButton();
		}

		MessageLabel.text = settings.Message;
		ActionButton.Text = settings.ButtonText;
		if (RightActionButton.Visible)
		{
			RightActionButton.Text = settings.RightButtonText;
		}

		// A non-empty icon postfix overrides the icon chosen by message type. Length is read
		// directly, so the postfix must not be null.
		if (settings.CustomIconPostfix.Length > 0)
		{
			UI.LoadDynamicTexture(DynamicTexture, settings.CustomIconPostfix);
		}
		else
		{
			UI.LoadInfoTexture(DynamicTexture, settings.MessageType);
		}

		// A negative period (default -1) leaves the timer off. For example, a period of 3 at
		// realtime 10 closes the box once realtime reaches 13.
		if (settings.AutoClosurePeriod >= 0.0f)
		{
			closureTime = Time.realtimeSinceStartup + settings.AutoClosurePeriod;
		}
	}
	protected override void Update()
	{
		base.Update();

		// The timer waits while the window is still animating, and closureTime is cleared first so
		// the close runs only once.
		if (!this.IsAnimating &&
				closureTime != 0.0f &&
				Time.realtimeSinceStartup >= closureTime)
		{
			closureTime = 0.0f;

			if (settings.OnButtonClick != null)
			{
				// This replaces any pending OnAnimationsEnd, so the callback runs after the close
				// animation rather than immediately.
				UIWindowsManager.OnAnimationsEnd = delegate
				{
					settings.OnButtonClick();
				};
			}

			Close(AnimationTypes.FADE_AND_SCALE);
		}
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();
		UITexturesManager.Unload(DynamicTexture);

		// Another box may have replaced Instance since; clear it only if it still points here.
		if (Instance == this)
		{
			Instance = null;
		}
	}
	/// <summary>
	/// Back works as the close button when that button is shown. Otherwise only OK mode treats it
	/// as the action button, so a YES_NO box without a close button ignores it.
	/// </summary>
	public override void OnAndroidBackButtonClick()
	{
		if (CloseButton.Visible)
		{
			onCloseButtonClick(CloseButton);
		}
		else
		{
			if (settings.Mode == UIMessageBox.Modes.OK)
			{
				onActionButtonClick(null);
			}
		}
	}
	protected override void onScreenResize()
	{
		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		base.onScreenResize();
	}
	/// <summary>
	/// The right button is shown only in YES_NO mode. Switching to YES_NO after creation moves both
	/// buttons back to their captured positions and, on phone resolutions, spreads them again.
	/// </summary>
	public void ChangeMode(UIMessageBox.Modes mode, bool bInitial = false)
	{
		RightActionButton.Visible = (mode == UIMessageBox.Modes.YES_NO);

		if (!RightActionButton.Visible)
		{
			UI.RepositionX(ActionButton, 0.0f, true);
		}
		else if (!bInitial)
		{
			UI.RepositionX(ActionButton, xDefaultActionButtonPos, true);
			UI.RepositionX(RightActionButton, xDefaultRightActionButtonPos, true);

			bool bIsPhoneAspectRatio = false;
			if (Useful.IsPhoneResolution(out bIsPhoneAspectRatio))
			{
				scaleRightActionButton();
			}
		}
	}
	#endregion

	#region Private methods
	//
	private void scaleRightActionButton()
	{
		// Works only in the two-button layout. It moves the action button left and the right
		// button right by widthOffset minus buttonsWidthOffset, doubles the right button and
		// aligns its y with the action button.
		if (this.RightActionButton.Visible)
		{
			float factor = 2.0f;

			UI.RepositionX(ActionButton, ActionButton.CachedTransform.localPosition.x - widthOffset + buttonsWidthOffset, true);

			UILabel _buttonText = RightActionButton.GetLabel((int)UICustomButton.Labels.TEXT);
			_buttonText.fontSize = Mathf.RoundToInt(_buttonText.fontSize * factor);
			_buttonText.width = Mathf.RoundToInt(_buttonText.width * factor);
			_buttonText.height = Mathf.RoundToInt(_buttonText.height * factor);

			RightActionButton.ScaleContents(factor, factor);
			UI.RepositionXY(RightActionButton,
					RightActionButton.CachedTransform.localPosition.x + widthOffset - buttonsWidthOffset,
					ActionButton.CachedTransform.localPosition.y,
					true);
		}
	}
	#endregion

	#region Buttons event handlers
	//
	private void onActionButtonClick(UICustomButton button)
	{
		if (settings.CloseWindowOnActionButtonClick)
		{
			if (settings.OnButtonClick != null)
			{
					UIWindowsManager.OnAnimationsEnd = delegate
					{
						settings.OnButtonClick();
					};
			}

			Close(AnimationTypes.FADE_AND_SCALE);
		}
		else
		{
			// When the box stays open, the callback runs immediately instead of after an
			// animation.
			if (settings.OnButtonClick != null)
			{
				settings.OnButtonClick();
			}
		}
	}

	private void onRightActionButtonClick(UICustomButton button)
	{
		if (settings.CloseWindowOnRightActionButtonClick)
		{
			if (settings.OnRightButtonClick != null)
			{
				UIWindowsManager.OnAnimationsEnd = delegate
				{
					settings.OnRightButtonClick();
				};
			}

			Close(AnimationTypes.FADE_AND_SCALE);
		}
		else
		{
			if (settings.OnRightButtonClick != null)
			{
				settings.OnRightButtonClick();
			}
		}
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		// Disarms auto-closure so the timer cannot also fire while the box is closing.
		closureTime = 0.0f;

		if (settings.OnCloseButtonClick != null)
		{
			UIWindowsManager.OnAnimationsEnd = delegate
			{
				settings.OnCloseButtonClick();
			};
		}

		Close(AnimationTypes.FADE_AND_SCALE);
	}
	//
	#endregion

	#region Private data types declaration
	//
	public enum BackgroundTypes
	{
		DEFAULT = 0,
		RATING,
		QUEST_COMPLETION,
		BOOK,
		WARNING
	}
	#endregion

	#region singleton
	public static UIInfoBox Instance = null;
	#endregion
}
