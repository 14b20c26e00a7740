/// <summary>
/// Singleton ID lookup table stored under "SpawnZoneIDs"; created and loaded on first access.
/// </summary>
public class SpawnZoneIdentifiers : IdentifiersBase<SpawnZoneIdentifiers>
{
	override protected string getStorageName()
	{
		return StorageNames.SpawnZoneIDs;
	}
}
