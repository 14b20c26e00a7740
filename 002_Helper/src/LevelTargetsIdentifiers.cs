/// <summary>
/// Singleton ID lookup table stored under "LevelTargetsIDs"; created and loaded on first access.
/// </summary>
public class LevelTargetsIdentifiers : IdentifiersBase<LevelTargetsIdentifiers>
{
	override protected string getStorageName()
	{
		return StorageNames.LevelTargetsIDs;
	}
}
