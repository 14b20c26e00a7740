/// <summary>
/// Singleton ID lookup table stored under "MobGroupIDs"; created and loaded on first access.
/// </summary>
public class MobGroupIndentifiers : IdentifiersBase<MobGroupIndentifiers>
{
	override protected string getStorageName()
	{
		return StorageNames.MobGroupIDs;
	}
}
