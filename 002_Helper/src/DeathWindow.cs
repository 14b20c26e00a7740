using System;

/// <summary>
/// The window shown when the player dies. OnClosed runs once the window has closed.
/// </summary>
public class DeathWindow : UIWindow
{
	public static Action OnClosed;

	public UICustomButton ActionButton;

	protected override void Awake()
	{
		base.Awake();
		ActionButton.onClickAction = onActionButtonClick;
		ActionButton.Text = Locale.Instance.Get("UI/DeathWindow/Continue");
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

	private void onActionButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
