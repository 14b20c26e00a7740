/// <summary>
/// Singleton ID lookup table stored under "HelperAreasIDs"; created and loaded on first access.
/// </summary>
public class HelperAreasIdentifiers : IdentifiersBase<HelperAreasIdentifiers>
{
	override protected string getStorageName()
	{
		return StorageNames.HelperAreasIDs;
	}
}
