/// <summary>
/// Singleton ID lookup table stored under "MobTypeIDs"; created and loaded on first access.
/// </summary>
public class MobTypeIdentifiers : IdentifiersBase<MobTypeIdentifiers>
{
	override protected string getStorageName()
	{
		return StorageNames.MobTypeIDs;
	}
}
