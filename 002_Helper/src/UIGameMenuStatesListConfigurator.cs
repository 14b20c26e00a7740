/// <summary>
/// Fills one game-menu state button from this item's data. The button is checked when the menu's
/// current state and current state ID both match this item, and a checked button is recorded as the
/// menu's checked button. Its phase, text, state and linked ID are then set, and its page indicator
/// is hidden.
/// </summary>
public class UIGameMenuStatesListConfigurator : UIListItemConfigurator<UIMenuStateButton>
{
	public bool IsAllowed;
	public UIGameMenu.States State;
	public int LinkedID = -1;
	public string Title = string.Empty;

	#region Public methods
	//
	public override void UpdateData(UIMenuStateButton control, bool bForced)
	{
		base.UpdateData(control, bForced);

		bool bChecked = UIGameMenu.Instance.CurrentState == State && UIGameMenu.Instance.CurrentStateID == LinkedID;

		if (control.IsChecked != bChecked)
		{
			// The check handler is detached while IsChecked and IsDisabled are assigned and
			// restored afterwards, so this refresh cannot reach it as a user check.
			System.Action<UICheckButton> tempAction = control.onCheckAction;
			control.onCheckAction = null;
			control.IsDisabled = false;
			control.IsChecked = bChecked;
			control.onCheckAction = tempAction;
		}

		if (bChecked && UIGameMenu.Instance.CheckedStateButton != control)
		{
			UIGameMenu.Instance.CheckedStateButton = control;
		}

		// Items not allowed show the FORBIDDEN phase, whatever their checked state.
		control.Phase = IsAllowed ? (int)StateButtonPhases.DEFAULT : (int)StateButtonPhases.FORBIDDEN;
		control.Text = Title;
		control.State = State;
		control.LinkedID = LinkedID;

		UILabel l = control.GetLabel((int)UIMenuStateButton.Labels.PAGE_INDICATOR);
		if (l != null)
			l.Visible = false;
	}
	#endregion

	#region Private data types declaration
	//
	private enum StateButtonPhases
	{
		DEFAULT = 0,
		FORBIDDEN
	}
	#endregion
}
