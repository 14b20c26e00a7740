using System;
using UnityEngine;

/// <summary>
/// A button with a checked state. A click toggles it (or, when it is already checked and has an
/// onCheckedClickAction, reports that instead); a change of IsChecked reports to onCheckAction. Radio
/// buttons share a CheckButtonsGroup on their parent, where checking one unchecks the other.
/// </summary>
public class UICheckButton : UICustomButton
{
	public Action<UICheckButton> onCheckAction;
	public Action<UICheckButton> onCheckedClickAction;

	/// <summary>
	/// Set on the prefab: the button belongs to the radio group of its siblings.
	/// </summary>
	public bool IsRadioButton;

	[NonSerialized]
	public CheckButtonsGroup ButtonsGroup;

	private bool bChecked;

	public bool IsChecked
	{
		get
		{
			return bChecked;
		}
		set
		{
			if (bChecked == value)
				return;
			bChecked = value;
			// A button added from a prefab wakes before it has its parent, so it joins its siblings' group here.
			if (IsRadioButton && ButtonsGroup == null && CachedTransform.parent != null)
			{
				CheckButtonsGroup.GetOrCreate(this);
			}
			if (ButtonsGroup != null)
			{
				if (bChecked)
				{
					UICheckButton previous = ButtonsGroup.CurrentCheckedButton;
					ButtonsGroup.CurrentCheckedButton = this;
					if (previous != null && previous != this)
						previous.IsChecked = false;
				}
				else if (ButtonsGroup.CurrentCheckedButton == this)
				{
					ButtonsGroup.CurrentCheckedButton = null;
				}
			}
			RefreshState();
			if (onCheckAction != null)
			{
				onCheckAction(this);
			}
		}
	}

	public override void onClick()
	{
		if (!IsClickable || IsDisabled || (UICamera.currentTouchID == -2 && onRightClickAction != null))
		{
			base.onClick();
			return;
		}
		if (bChecked && onCheckedClickAction != null)
		{
			onCheckedClickAction(this);
		}
		else if (!(bChecked && ButtonsGroup != null))
		{
			IsChecked = !bChecked;
		}
		if (onClickAction != null)
		{
			onClickAction(this);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (ButtonsGroup != null)
		{
			CheckButtonsGroup.Remove(this);
		}
	}

	protected override VisualStates getVisualState()
	{
		VisualStates state = base.getVisualState();
		return (state == VisualStates.DEFAULT && bChecked) ? VisualStates.CUSTOM : state;
	}
}
