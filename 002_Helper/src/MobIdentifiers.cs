/// <summary>
/// Singleton ID lookup table stored under "MobIDs"; created and loaded on first access.
/// </summary>
public class MobIdentifiers : IdentifiersBase
{
	private static MobIdentifiers instance = null;

	public static MobIdentifiers S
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
		instance = new MobIdentifiers();
		instance.LoadData();
	}

	override protected string getStorageName()
	{
		return StorageNames.MobIDs;
	}

}
