/// <summary>
/// Gives lazy, process-wide access to one AnomalyIdentifiers instance: the first read of S creates
/// it and calls the inherited LoadData. Reload calls ReloadData on an existing instance or creates
/// one. Its storage name is "AnomalyIDs".
/// </summary>
public class AnomalyIdentifiers : IdentifiersBase
{
	private static AnomalyIdentifiers instance = null;

	public static AnomalyIdentifiers S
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
			instance.ReloadData();
		}
		else
		{
			createInstance();
		}
	}

	private static void createInstance()
	{
		instance = new AnomalyIdentifiers();
		instance.LoadData();
	}

	override protected string getStorageName()
	{
		return "AnomalyIDs";
	}

}
