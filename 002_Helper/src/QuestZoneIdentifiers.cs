/// <summary>
/// Singleton ID lookup table stored under "QuestZoneIDs"; created and loaded on first access.
/// </summary>
public class QuestZoneIdentifiers : IdentifiersBase<QuestZoneIdentifiers>
{
	override protected string getStorageName()
	{
		return StorageNames.QuestZoneIDs;
	}
}
