/// <summary>
/// The hot keys settings window of the PC version (also embedded in other screens).
/// </summary>
public class HotKeysWindow : UIWindow
{
	public UICustomButton CloseButton;

	protected virtual void Start()
	{
		CloseButton.onClickAction = onCloseButtonClick;
		// An embedded copy is closed by its host, not by its own button.
		CloseButton.Visible = !IsEmbedded();
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
