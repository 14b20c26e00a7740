/*
 * Shows a modal resurrection prompt driven by a ResurrectionWindowSettings object. The static Show
 * method stores that object in a shared static field before opening the window, so Awake, Start,
 * Update and the click handlers all read the same instance, and OnDestroy clears it. Awake counts
 * usable revival items in the player's inventory to fill the status and amount labels and to pick
 * an icon. It then chooses the plain or the texture variant of each action button. Start assigns
 * button icons and texts and, on phone resolutions, doubles the layout. Update lifts an optional
 * timed input block, and button clicks forward to the settings callbacks, closing the window first
 * when configured to.
 */
using UnityEngine;
using System;

public class ResurrectionWindow : UIWindow
{
	/// <summary>
	/// Shared between the static Show call and the instance lifecycle, so only one configuration is
	/// held at a time and a second Show replaces the one an open window reads.
	/// </summary>
	private	static ResurrectionWindowSettings settings = null;

	public UISprite Header;
	public UISprite Background;
	public UISprite Hilight;
	public UISprite Overlay;
	public UITexture DynamicIcon;
	public UILabel HeaderLabel;
	public UILabel MessageLabel;
	public UILabel BottomMessageLabel;
	public UILabel StatusLabel;
	public UILabel AmountLabel;
	public UICustomButton CloseButton;
	public UICustomButton LeftButton;
	public UICustomButton RightButton;
	public UICustomButton LeftTextureButton;
	public UICustomButton RightTextureButton;

	/// <summary>
	/// The button actually in use on each side, either the plain or the texture variant chosen in
	/// Awake; later code goes through these rather than the public fields.
	/// </summary>
	private	UICustomButton leftButton;
	private	UICustomButton rightButton;
	private	BoxCollider2D BoxCollision;

	/// <summary>
	/// Realtime timestamp at which blocked buttons become clickable again; zero means no block is
	/// pending.
	/// </summary>
	private	float inputUnblockTime;
	
	public	static	void	Show(ResurrectionWindowSettings settings)
	{
		// Must be stored before the window is created, because Awake reads settings straight away.
		ResurrectionWindow.settings = settings;

		UIWindowsManager.OpenWindow<ResurrectionWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
	}

	protected override void Awake()
	{
		base.Awake();

		// Hilight is stretched over the whole active UI root and the collider is resized to match
		// it, so the backdrop covers the full screen; onScreenResize repeats the same steps.
		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;

		BoxCollision = GetComponent<BoxCollider2D>();

		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		HeaderLabel.text = Locale.Instance.Get("UI/Resurrection/Header");
		MessageLabel.text = settings.Message;
		BottomMessageLabel.text = settings.BottomMessage;

		int revivalItemsCount = 0;
		int specialItemsCount = 0;
		Item	specialItem =	null;
		var revivalItems = GameClient.player.Inventory.GetItemsByType(Item.Types.RESURRECTION);
		if (revivalItems != null)
		{
			for (int i = 0; i < revivalItems.Count; i++)
			{
				var item = revivalItems[i];
				// Items that require activation are skipped
				if (item.RequiresActivation)
				{
					continue;
				}
				// Items with activations count as special; specialItem ends up as the last such
				// item in list order and supplies the button icon below.
				if (item.ActivationsCount > 0)
				{
					specialItemsCount += item.Amount;
					specialItem = item;
				}
				else
				{
					revivalItemsCount += item.Amount;
				}
			}
		}

		// Special items take priority: two plain items of Amount 2 plus one special item of Amount
		// 1 give count 1 and the special-items status text; with no usable items count is 0 and
		// the amount label is left empty.
		int count = specialItemsCount > 0 ? specialItemsCount : revivalItemsCount;
		AmountLabel.text = count > 0 ? count.ToString() : string.Empty;
		if (specialItemsCount > 0)
		{
			StatusLabel.text = string.Format(Locale.Instance.Get("UI/Resurrection/SpecialRevivalItems"), AmountLabel.text);
		}
		else if (count > 0)
		{
			StatusLabel.text = string.Format(Locale.Instance.Get("UI/Resurrection/RevivalItems"), AmountLabel.text);
		}
		else
		{
			// With nothing usable, the status text key depends on whether the current map is of
			// the PRIMARY type.
			StatusLabel.text = Locale.Instance.Get(Useful.GetCurrentMapType() == MapTypes.PRIMARY ? "UI/Resurrection/NoRevivalItems_STORY1" : "UI/Resurrection/NoRevivalItems");
		}

		string buttonIcon = string.Empty;
		if (specialItem != null)
		{
			buttonIcon = "/Items/" + specialItem.IconName;
		}
		else
		{
			bool isAdButton = false;
			TimeSpan offerAvailability = TimeSpan.Zero;
			if (GameClient.AreAdsAllowed)
			{
				// The ad icon is shown only when every check passes; && evaluates left to right,
				// so the later checks are skipped once one fails.
				isAdButton = Useful.WasServerTimeEverSyncked() &&
				             GameLauncher.IsUnityAdsInitialized &&
				             GameClient.S.CanShowAdvertisement(true) &&
				             GameClient.player.PlayerData.CanShowAd(AdActionTypes.RESURRECTION, out offerAvailability);
			}
			buttonIcon = isAdButton ? "/Info/TV" : "/Items/golden_token";
		}
		UI.LoadDynamicTexture(DynamicIcon, buttonIcon);

		CloseButton.onClickAction = onCloseButtonClick;

		// The phase follows count rather than specialItemsCount, so any usable item, special or
		// not, selects HAS_SPECIAL_ITEM.
		Background.Phase = (int)(count > 0 ? BackgroundTypes.HAS_SPECIAL_ITEM : BackgroundTypes.NO_SPECIAL_ITEM);

		if (!settings.AllowCloseButton)
		{
			CloseButton.Visible = false;
		}

		// Each side uses either its plain or its texture variant, and the variant not chosen is
		// hidden just below.
		leftButton = settings.UseLeftTextureButton ? LeftTextureButton : LeftButton;
		rightButton = settings.UseRightTextureButton ? RightTextureButton : RightButton;

		// Switch and hide the unused buttons
		(settings.UseLeftTextureButton ? LeftButton : LeftTextureButton).Visible = false;
		(settings.UseRightTextureButton ? RightButton : RightTextureButton).Visible = false;

		leftButton.onClickAction = onLeftButtonClick;
		rightButton.onClickAction = onRightButtonClick;

		// Center the texture within the button if required
		if (settings.UseLeftTextureButton && settings.CenterLeftTexture)
		{
			UI.RepositionX(LeftTextureButton.GetTexture(), 0.0f);
		}
		if (settings.UseRightTextureButton && settings.CenterRightTexture)
		{
			UI.RepositionX(RightTextureButton.GetTexture(), 0.0f);
		}

		// A side without a callback stays unclickable; Update applies the same rule again when an
		// input block ends.
		if (settings.OnLeftButtonClick == null)
		{
			leftButton.IsClickable	= false;
		}
		
		if (settings.OnRightButtonClick == null)
		{
			rightButton.IsClickable	= false;
		}

		// Both buttons are blocked regardless of callbacks: with InputBlockingTime 1.5 at realtime
		// 10.0 they unblock at 11.5. Realtime is not affected by Time.timeScale.
		if (settings.InputBlockingTime > 0.0f)
		{
			leftButton.IsClickable = rightButton.IsClickable = false;

			inputUnblockTime = Time.realtimeSinceStartup + settings.InputBlockingTime;
		}
	}

	/// <summary>
	/// Runs after Awake, so leftButton and rightButton are already chosen here.
	/// </summary>
	private	void	Start()
	{
		if (settings.UseLeftTextureButton)
		{
			leftButton.DynamicIconSubFolder = settings.LeftTextureButtonIconPath;
			leftButton.DynamicIcon = settings.LeftTextureButtonIconName;
		}

		if (settings.UseRightTextureButton)
		{
			rightButton.DynamicIconSubFolder = settings.RightTextureButtonIconPath;
			rightButton.DynamicIcon = settings.RightTextureButtonIconName;
		}

		bool bIsPhoneAspectRatio;
		if (Useful.IsPhoneResolution(out bIsPhoneAspectRatio))
		{
			// Every size is read before any scaling, so the growth of each widget can be computed
			// afterwards.
			const float	SCALE_FACTOR = 2;

			float	overlayHeight = Overlay.height;
			float	dynamicIconHeight = DynamicIcon.height;
			float	amountLabelHeight = AmountLabel.height;
			float	statusLabelHeight = StatusLabel.height;
			float	messageLabelHeight = MessageLabel.height;
			float	headerHeight = Header.height * 0.5f;
			// Half of each unscaled size is used as the outward shift for elements near the edges:
			// a Background width of 400 gives 200.
			float	bkgPaddingWidth = Mathf.Round(Background.width / SCALE_FACTOR);
			float	messagePaddingWidth = Mathf.Round(MessageLabel.width / SCALE_FACTOR);
			float	statusPaddingWidth = Mathf.Round(StatusLabel.width/ SCALE_FACTOR);
			float	bkgPaddingHeight = Mathf.Round(Background.height / SCALE_FACTOR);
			float	leftButtonPaddingWidth = Mathf.Round(leftButton.GetSprite().width / SCALE_FACTOR);
			float	rightButtonPaddingWidth = Mathf.Round(rightButton.GetSprite().width / SCALE_FACTOR);
			// AmountLabel's vertical offset from Overlay, used to place it at the same offset
			// after scaling, minus the growth in its own height.
			float	amountLabelOffsetY = AmountLabel.cachedTransform.localPosition.y - Overlay.cachedTransform.localPosition.y;

			UI.ScaleWidget(Background, SCALE_FACTOR, SCALE_FACTOR);
			UI.ScaleWidget(Header, SCALE_FACTOR, SCALE_FACTOR);
			UI.ScaleWidget(Overlay, SCALE_FACTOR, SCALE_FACTOR);
			UI.ScaleWidget(DynamicIcon, SCALE_FACTOR, SCALE_FACTOR);
			CloseButton.CachedTransform.localScale = new Vector3(SCALE_FACTOR, SCALE_FACTOR, SCALE_FACTOR);

			// Header, Title and close button
			HeaderLabel.Alias = null;
			HeaderLabel.fontSize = Mathf.RoundToInt(HeaderLabel.fontSize * SCALE_FACTOR);
			// Header, its label and the close button move up by half the background height, less
			// the background's own local y.
			UI.RepositionY(Header, Header.cachedTransform.localPosition.y + bkgPaddingHeight - Background.cachedTransform.localPosition.y);
			UI.RepositionY(HeaderLabel, HeaderLabel.cachedTransform.localPosition.y + bkgPaddingHeight - Background.cachedTransform.localPosition.y);
			UI.RepositionXY(CloseButton, CloseButton.CachedTransform.localPosition.x + bkgPaddingWidth, CloseButton.CachedTransform.localPosition.y + bkgPaddingHeight  - Background.cachedTransform.localPosition.y);

			// Middle part
			AmountLabel.fontSize = Mathf.RoundToInt(AmountLabel.fontSize * SCALE_FACTOR);
			StatusLabel.fontSize = Mathf.RoundToInt(StatusLabel.fontSize * SCALE_FACTOR);
			StatusLabel.width = Mathf.RoundToInt(StatusLabel.width * SCALE_FACTOR);
			// The x shift works out to the new font size: 24 doubled to 48 gives (48 − 24) × 2 =
			// 48.
			UI.RepositionXY(AmountLabel, AmountLabel.cachedTransform.localPosition.x + ((AmountLabel.fontSize - (AmountLabel.fontSize/SCALE_FACTOR)) * 2), Overlay.cachedTransform.localPosition.y + amountLabelOffsetY - (AmountLabel.height - amountLabelHeight));
			UI.RepositionXY(StatusLabel, StatusLabel.cachedTransform.localPosition.x - statusPaddingWidth, StatusLabel.cachedTransform.localPosition.y + bkgPaddingHeight - (StatusLabel.height - statusLabelHeight));

			// bottom message label
			MessageLabel.fontSize = Mathf.RoundToInt(MessageLabel.fontSize * SCALE_FACTOR);
			MessageLabel.width = Mathf.RoundToInt(MessageLabel.width * SCALE_FACTOR);
			UI.RepositionXY(MessageLabel, MessageLabel.cachedTransform.localPosition.x - messagePaddingWidth, MessageLabel.cachedTransform.localPosition.y - (MessageLabel.height - messageLabelHeight));
			BottomMessageLabel.fontSize = Mathf.RoundToInt(BottomMessageLabel.fontSize * SCALE_FACTOR);
			BottomMessageLabel.width = Mathf.RoundToInt(BottomMessageLabel.width * SCALE_FACTOR);
			// Centred horizontally at x 0 and lowered by half the background height.
			UI.RepositionXY(BottomMessageLabel, 0.0f, BottomMessageLabel.cachedTransform.localPosition.y - bkgPaddingHeight);

			// action buttons
			UILabel leftButtonTitle = leftButton.GetLabel();
			UILabel rightButtonTitle = rightButton.GetLabel();
			leftButtonTitle.fontSize = Mathf.RoundToInt(leftButtonTitle.fontSize * SCALE_FACTOR);
			leftButtonTitle.width = Mathf.RoundToInt(leftButtonTitle.width * SCALE_FACTOR);
			leftButtonTitle.height = Mathf.RoundToInt(leftButtonTitle.height * SCALE_FACTOR);
			rightButtonTitle.fontSize = Mathf.RoundToInt(rightButtonTitle.fontSize * SCALE_FACTOR);
			rightButtonTitle.width = Mathf.RoundToInt(rightButtonTitle.width * SCALE_FACTOR);
			rightButtonTitle.height = Mathf.RoundToInt(rightButtonTitle.height * SCALE_FACTOR);

			if (settings.UseLeftTextureButton && !settings.CenterLeftTexture)
			{
				UITexture texture = leftButton.GetTexture();
				UILabel buttonTitle = leftButton.GetLabel();
				// The texture shifts left by half its width gain (width 64 gives 32), and the
				// title shifts right by the font size gain divided by the factor (font 40 gives
				// 20).
				float leftButtonTexturePaddingWidth = Mathf.Round((texture.width * SCALE_FACTOR - texture.width) * 0.5f);
				float leftButtonTitlePaddingWidth = Mathf.Round((buttonTitle.fontSize * SCALE_FACTOR - buttonTitle.fontSize) / SCALE_FACTOR);
				UI.RepositionX(texture, texture.cachedTransform.localPosition.x - leftButtonTexturePaddingWidth);
				UI.RepositionX(buttonTitle, buttonTitle.cachedTransform.localPosition.x + leftButtonTitlePaddingWidth);
			}
			if (settings.UseRightTextureButton && !settings.CenterRightTexture)
			{
				UITexture texture = rightButton.GetTexture();
				UILabel buttonTitle = rightButton.GetLabel();
				float rightButtonTexturePaddingWidth = Mathf.Round((texture.width * SCALE_FACTOR - texture.width) * 0.5f);
				float rightButtonTitlePaddingWidth = Mathf.Round((buttonTitle.fontSize * SCALE_FACTOR - buttonTitle.fontSize) / SCALE_FACTOR);
				UI.RepositionX(texture, texture.cachedTransform.localPosition.x - rightButtonTexturePaddingWidth);
				UI.RepositionX(buttonTitle, buttonTitle.cachedTransform.localPosition.x + rightButtonTitlePaddingWidth);
			}

			// Contents are scaled only after the paddings above were taken from the current
			// texture widths.
			leftButton.ScaleContents(SCALE_FACTOR, SCALE_FACTOR);
			rightButton.ScaleContents(SCALE_FACTOR, SCALE_FACTOR);
			// Buttons are pushed out by half the background width, pulled back in by half their
			// own unscaled sprite width, and lowered by half the background height.
			UI.RepositionXY(leftButton, leftButton.CachedTransform.localPosition.x - bkgPaddingWidth + leftButtonPaddingWidth, leftButton.CachedTransform.localPosition.y - bkgPaddingHeight);
			UI.RepositionXY(rightButton, rightButton.CachedTransform.localPosition.x + bkgPaddingWidth - rightButtonPaddingWidth, rightButton.CachedTransform.localPosition.y - bkgPaddingHeight);
		}

		// Texts are set after the layout code, for both phone and other resolutions.
		leftButton.Text = settings.LeftButtonText;
		rightButton.Text = settings.RightButtonText;
	}

	protected override void Update()
	{
		base.Update();

		// Runs once when the deadline passes; resetting to zero stops further checks.
		if (inputUnblockTime != 0.0f && Time.realtimeSinceStartup >= inputUnblockTime)
		{
			leftButton.IsClickable = settings.OnLeftButtonClick != null;
			rightButton.IsClickable = settings.OnRightButtonClick != null;

			inputUnblockTime = 0.0f;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Releases the icon texture loaded in Awake, and clears the shared settings that Show set.
		UITexturesManager.Unload(DynamicIcon);

		settings = null;
	}

	protected override void onScreenResize()
	{
		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;

		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		base.onScreenResize();
	}

	private	void	onCloseButtonClick(UICustomButton button)
	{
		if (settings.OnCloseButtonClick != null)
		{
			// The callback is handed to OnAnimationsEnd rather than called now, so the close
			// animation starts first; without a callback the window just closes.
			UIWindowsManager.OnAnimationsEnd = () => { settings.OnCloseButtonClick(); };
		}
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	private	void	onLeftButtonClick(UICustomButton button)
	{
		// When the window is set to stay open, the callback runs directly; Awake and Update keep a
		// side with no callback unclickable.
		if (settings.CloseWindowOnLeftButtonClick)
		{
			if (settings.OnLeftButtonClick != null)
			{
				UIWindowsManager.OnAnimationsEnd = () => { settings.OnLeftButtonClick(); };
			}
			Close(AnimationTypes.FADE_AND_SCALE);
		}
		else
		{
			settings.OnLeftButtonClick();
		}
	}

	private	void	onRightButtonClick(UICustomButton button)
	{
		if (settings.CloseWindowOnRightButtonClick)
		{
			if (settings.OnRightButtonClick != null)
			{
				UIWindowsManager.OnAnimationsEnd = () => { settings.OnRightButtonClick(); };
			}
			Close(AnimationTypes.FADE_AND_SCALE);
		}
		else
		{
			settings.OnRightButtonClick();
		}
	}

	/// <summary>
	/// Written as ints into Background.Phase, so order matters: HAS_SPECIAL_ITEM is 0 and
	/// NO_SPECIAL_ITEM is 1.
	/// </summary>
	public	enum	BackgroundTypes
	{
		HAS_SPECIAL_ITEM,
		NO_SPECIAL_ITEM
	}
}

/// <summary>
/// Option set read by ResurrectionWindow; its defaults give a closable window with plain buttons,
/// no input block and no callbacks.
/// </summary>
public	class	ResurrectionWindowSettings
{
	public	string	Message = string.Empty;
	public	string	BottomMessage = string.Empty;
	public	string	LeftButtonText = string.Empty;
	public	string	RightButtonText = string.Empty;
	public	bool	UseLeftTextureButton = false;
	public	bool	UseRightTextureButton = false;
	public	string	LeftTextureButtonIconName = string.Empty;
	/// <summary>
	/// Icon sub-folder, used only when the matching Use…TextureButton flag is true.
	/// </summary>
	public	string	LeftTextureButtonIconPath = "Items";
	public	string	RightTextureButtonIconName = string.Empty;
	public	string	RightTextureButtonIconPath = "Items";
	public	bool	AllowCloseButton = true;
	public	bool	CloseWindowOnLeftButtonClick = true;
	public	bool	CloseWindowOnRightButtonClick = true;
	public	bool	CenterLeftTexture = false;
	public	bool	CenterRightTexture = false;
	/// <summary>
	/// Seconds of real time during which both buttons ignore clicks; zero or less disables the
	/// block.
	/// </summary>
	public	float	InputBlockingTime = 0.0f;
	public	System.Action	OnCloseButtonClick = null;
	public	System.Action	OnLeftButtonClick = null;
	public	System.Action	OnRightButtonClick = null;

	public	ResurrectionWindowSettings()
	{
	}

	/// <summary>
	/// Convenience constructor; the right button text is optional and defaults to empty.
	/// </summary>
	public	ResurrectionWindowSettings(string message, string leftButtonText, string rightButtonText = "")
	{
		Message = message;

		LeftButtonText = leftButtonText;
		RightButtonText = rightButtonText;
	}
}
