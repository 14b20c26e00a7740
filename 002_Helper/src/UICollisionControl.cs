using System;

/// <summary>
/// An invisible clickable area (its collider): a click runs onClickAction.
/// </summary>
public class UICollisionControl : UIControl
{
	public Action onClickAction;

	public override void onClick()
	{
		if (onClickAction != null)
		{
			onClickAction();
		}
	}
}
