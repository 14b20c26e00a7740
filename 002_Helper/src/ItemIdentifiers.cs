/// <summary>
/// Singleton ID lookup table stored under "ItemIDs"; created and loaded on first access.
/// </summary>
public class ItemIdentifiers : IdentifiersBase<ItemIdentifiers>
{
	override protected string getStorageName()
	{
		return StorageNames.ItemIDs;
	}
}
