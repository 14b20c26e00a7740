/// <summary>
/// Singleton ID lookup table stored under "MapIDs"; created and loaded on first access.
/// </summary>
public class MapIdentifiers : IdentifiersBase<MapIdentifiers>
{
	override protected string getStorageName()
	{
		return StorageNames.MapIDs;
	}
}
