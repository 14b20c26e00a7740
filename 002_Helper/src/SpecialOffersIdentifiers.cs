/// <summary>
/// Singleton ID lookup table stored under "SpecialOffersIDs"; created and loaded on first access.
/// </summary>
public class SpecialOffersIdentifiers : IdentifiersBase
{
	private static SpecialOffersIdentifiers instance = null;

	public static SpecialOffersIdentifiers S
	{
		get
		{
			if ( instance == null )
			{
				createInstance();
			}
			return instance;
		}
	}

	public static bool IsInitialized
	{
		get
		{
			return instance != null;
		}
	}

	public static void Reload()
	{
		if ( IsInitialized )
		{
			// An existing instance is refreshed in place, so references that callers hold stay
			// valid.
			instance.ReloadData();
		}
		else
		{
			createInstance();
		}
	}

	private static void createInstance()
	{
		instance = new SpecialOffersIdentifiers();
		instance.LoadData();
	}

	override protected string getStorageName()
	{
		return StorageNames.SpecialOffersIDs;
	}

}
