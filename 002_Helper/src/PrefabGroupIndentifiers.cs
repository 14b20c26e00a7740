/// <summary>
/// Singleton ID lookup table stored under "PrefabGroupIDs"; created and loaded on first access.
/// </summary>
public class PrefabGroupIndentifiers : IdentifiersBase<PrefabGroupIndentifiers>
{
	override protected string getStorageName()
	{
		return StorageNames.PrefabGroupIDs;
	}
}
