/// <summary>
/// The window of a blueprint the player has found.
/// </summary>
public class BlueprintWindow : UIWindow
{
	public static BlueprintData Blueprint;

	public UICustomButton CloseButton;

	protected override void Awake()
	{
		base.Awake();
		CloseButton.onClickAction = onCloseButtonClick;
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
