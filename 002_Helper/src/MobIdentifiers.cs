/// <summary>
/// Singleton ID lookup table stored under "MobIDs"; created and loaded on first access.
/// </summary>
public class MobIdentifiers : IdentifiersBase<MobIdentifiers>
{
	override protected string getStorageName()
	{
		return StorageNames.MobIDs;
	}
}
