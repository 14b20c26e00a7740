/// <summary>
/// Singleton ID lookup table stored under "ShopIDs"; created and loaded on first access.
/// </summary>
public class ShopIdentifiers : IdentifiersBase<ShopIdentifiers>
{
	override protected string getStorageName()
	{
		return StorageNames.ShopIDs;
	}
}
