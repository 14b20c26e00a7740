/// <summary>
/// A button of the HUD's throwables selector: shows a throwable item's icon and amount.
/// </summary>
public class UIThrowableButton : UICustomButton
{
	private Item currentItem;

	public Item CurrentItem
	{
		get
		{
			return currentItem;
		}
		set
		{
			currentItem = value;
			Refresh();
		}
	}

	/// <summary>
	/// Shows the current item's icon and amount again (nothing when there is no item).
	/// </summary>
	public void Refresh()
	{
		DynamicIconSubFolder = "Items";
		if (currentItem != null)
		{
			DynamicIcon = currentItem.IconName;
			Text = currentItem.Amount.ToString();
		}
		else
		{
			DynamicIcon = string.Empty;
			Text = string.Empty;
		}
	}
}
