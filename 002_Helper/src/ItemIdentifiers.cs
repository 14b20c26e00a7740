/// <summary>
/// Singleton ID lookup table stored under "ItemIDs"; created and loaded on first access.
/// </summary>
public class ItemIdentifiers : IdentifiersBase
{
	private static ItemIdentifiers instance = null;

	public static ItemIdentifiers S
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
		instance = new ItemIdentifiers();
		instance.LoadData();
	}

	override protected string getStorageName()
	{
		return StorageNames.ItemIDs;
	}

}
