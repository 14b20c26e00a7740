using System;

/// <summary>
/// A clickable area of the HUD: a click runs OnClickAction, a press or release OnPressAction.
/// </summary>
public class UIInteracitveArea : UIControl
{
	public Action OnClickAction;
	public Action<bool> OnPressAction;

	public override void onClick()
	{
		if (OnClickAction != null)
		{
			OnClickAction();
		}
	}

	/// <summary>
	/// NGUI's press message.
	/// </summary>
	public void OnPress(bool isPressed)
	{
		if (bVisible && OnPressAction != null)
		{
			OnPressAction(isPressed);
		}
	}
}
