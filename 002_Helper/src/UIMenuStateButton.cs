/// <summary>
/// A tab of the game menu: a check button bound to a menu state (and the ID the state is about).
/// </summary>
public class UIMenuStateButton : UICheckButton
{
	public enum Labels
	{
		PAGE_INDICATOR = 2
	}

	public UIGameMenu.States State;
	public int LinkedID = -1;
}
