/// <summary>
/// Holds an item ID and an amount, both zero until set.
/// </summary>
public class CraftReplacementData
{
	public int ItemID = 0;
	public int Amount = 0;
}
