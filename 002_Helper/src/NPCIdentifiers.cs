/// <summary>
/// Singleton ID lookup table stored under "NPCIDs"; created and loaded on first access.
/// </summary>
public class NPCIdentifiers : IdentifiersBase<NPCIdentifiers>
{
	override protected string getStorageName()
	{
		return StorageNames.NPCIDs;
	}
}
