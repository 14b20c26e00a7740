/// <summary>
/// Singleton ID lookup table stored under "MobGroupIDs"; created and loaded on first access.
/// </summary>
public class MobGroupIndentifiers : IdentifiersBase
{
	private static MobGroupIndentifiers instance = null;

	public static MobGroupIndentifiers S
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
		instance = new MobGroupIndentifiers();
		instance.LoadData();
	}

	override protected string getStorageName()
	{
		return StorageNames.MobGroupIDs;
	}

}
