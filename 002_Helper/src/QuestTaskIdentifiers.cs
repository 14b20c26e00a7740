/// <summary>
/// Singleton ID lookup table stored under "QuestTaskIDs"; created and loaded on first access.
/// </summary>
public class QuestTaskIdentifiers : IdentifiersBase<QuestTaskIdentifiers>
{
	override protected string getStorageName()
	{
		return StorageNames.QuestTaskIDs;
	}
}
