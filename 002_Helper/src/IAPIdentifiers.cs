/// <summary>
/// Singleton ID lookup table stored under "IAPIDs"; created and loaded on first access.
/// </summary>
public class IAPIdentifiers : IdentifiersBase<IAPIdentifiers>
{
	override protected string getStorageName()
	{
		return StorageNames.IAPIDs;
	}
}
