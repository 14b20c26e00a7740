/// <summary>
/// One line of a text list: puts Text on the entry's label.
/// </summary>
public class TextListEntryConfigurator : UIListItemConfigurator<UITextListEntry>
{
	public string Text = string.Empty;

	public override void UpdateData(UITextListEntry control, bool bForced)
	{
		base.UpdateData(control, bForced);
		control.TextLabel.text = Text;
	}
}
