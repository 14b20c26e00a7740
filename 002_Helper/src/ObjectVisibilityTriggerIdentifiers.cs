/// <summary>
/// Singleton ID lookup table stored under "ObjectVisibilityTriggerIDs"; created and loaded on first access.
/// </summary>
public class ObjectVisibilityTriggerIdentifiers : IdentifiersBase<ObjectVisibilityTriggerIdentifiers>
{
	override protected string getStorageName()
	{
		return StorageNames.ObjectVisibilityTriggerIDs;
	}
}
