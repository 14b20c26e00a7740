using System;

/// <summary>
/// The window of a book item: its title and text. OnClosed runs once the window has closed.
/// </summary>
public class BookWindow : UIWindow
{
	public static Item CurrentItem;
	public static Action OnClosed;

	public UILabel TitleLabel;
	public UICustomButton CloseButton;

	protected override void Awake()
	{
		base.Awake();
		CloseButton.onClickAction = onCloseButtonClick;
		TitleLabel.text = CurrentItem != null ? CurrentItem.Title : string.Empty;
	}

	public override void Close(AnimationTypes animationType)
	{
		if (OnClosed != null)
		{
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		}
		base.Close(animationType);
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
