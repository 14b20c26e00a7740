/// <summary>
/// Singleton ID lookup table stored under "RecipeIDs"; created and loaded on first access.
/// </summary>
public class RecipeIdentifiers : IdentifiersBase<RecipeIdentifiers>
{
	override protected string getStorageName()
	{
		return StorageNames.RecipeIDs;
	}
}
