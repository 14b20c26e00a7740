/// <summary>
/// One line of a text list.
/// </summary>
public class UITextListEntry : UIControl
{
	public UILabel TextLabel;
}
