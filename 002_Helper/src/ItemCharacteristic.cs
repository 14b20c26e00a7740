/// <summary>
/// One row of an item's stats table: a title, the shown value and, when two items are compared,
/// the value of the item it is compared with.
/// </summary>
public class ItemCharacteristic
{
	public string Title = string.Empty;
	public string Value = string.Empty;
	public string OldValue = string.Empty;
}
