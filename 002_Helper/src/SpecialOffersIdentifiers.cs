/// <summary>
/// Singleton ID lookup table stored under "SpecialOffersIDs"; created and loaded on first access.
/// </summary>
public class SpecialOffersIdentifiers : IdentifiersBase<SpecialOffersIdentifiers>
{
	override protected string getStorageName()
	{
		return StorageNames.SpecialOffersIDs;
	}
}
