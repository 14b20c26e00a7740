/// <summary>
/// Singleton ID lookup table stored under "LootGroupIDs"; created and loaded on first access.
/// </summary>
public class LootGroupIdentifiers : IdentifiersBase<LootGroupIdentifiers>
{
	override protected string getStorageName()
	{
		return StorageNames.LootGroupIDs;
	}
}
