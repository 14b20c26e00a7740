/// <summary>
/// Singleton ID lookup table stored under "ItemPropertyIDs"; created and loaded on first access.
/// </summary>
public class ItemPropertyIdentifiers : IdentifiersBase<ItemPropertyIdentifiers>
{
	override protected string getStorageName()
	{
		return StorageNames.ItemPropertyIDs;
	}
}
