using System;
using System.Collections.Generic;
using System.IO;
using CommonNetwork;

/// <summary>
/// Extra data for an offer that points to an external ad link and grants a currency reward.
/// </summary>
public class SpecialGameAdOfferData : ISerializable
{
	public string AndroidOfferLink = string.Empty;
	public string iOSOfferLink = string.Empty;
	public CurrencyType RewardCurrency = CurrencyType.REAL_MONEY;
	public int RewardAmount = 0;

	// user for restriction for specific countries
	public List<string> SpecificAndroidLocalesList = new List<string>();

	// cache
	private bool? bValidLocale = null;


	public string GetCurrentPlatformLink()
	{
		// The iOS link is returned on iOS and the Android link on every other platform.
#if UNITY_IOS || UNITY_IPHONE
		return this.iOSOfferLink;
#else
		return this.AndroidOfferLink;
#endif
	}

	public bool IsValidLocale()
	{
		// An empty locale list means no restriction. A positive result is returned directly from
		// the cache.
		if ( this.SpecificAndroidLocalesList.Count == 0 || this.bValidLocale.HasValue && this.bValidLocale.Value )
		{
			return true;
		}

		// The locale is checked once and the result cached; it is compared case-insensitively.
		if ( this.bValidLocale == null )
		{
			this.bValidLocale = false;
			string locale = NativePlugin.GetLocale();
			for ( int i = 0; i < this.SpecificAndroidLocalesList.Count; i++ )
			{
				if ( SpecificAndroidLocalesList[i].Equals( locale, StringComparison.InvariantCultureIgnoreCase ) )
				{
					this.bValidLocale = true;
					break;
				}
			}
		}

		return this.bValidLocale.Value;
	}

	public void Save( BinaryWriter writer )
	{
		writer.Write( this.AndroidOfferLink );
		writer.Write( this.iOSOfferLink );
		writer.Write( (byte)this.RewardCurrency );
		writer.Write( this.RewardAmount );

		writer.Write( this.SpecificAndroidLocalesList.Count );
		for ( int i = 0; i < this.SpecificAndroidLocalesList.Count; i++ )
		{
			writer.Write( this.SpecificAndroidLocalesList[i] );
		}
	}

	public void Load( BinaryReader reader )
	{
		this.AndroidOfferLink = reader.ReadString();
		this.iOSOfferLink = reader.ReadString();
		this.RewardCurrency = (CurrencyType)reader.ReadByte();
		this.RewardAmount = reader.ReadInt32();

		this.SpecificAndroidLocalesList.Clear();
		int specificAndroidLocalesListLength = reader.ReadInt32();
		for ( int i = 0; i < specificAndroidLocalesListLength; i++ )
		{
			string locale = reader.ReadString();
			this.SpecificAndroidLocalesList.Add( locale );
		}
	}

}


/// <summary>
/// Definition of one timed offer: which container it sells, for whom, when it appears, how long it
/// lasts and what offer may follow it.
/// </summary>
public class SpecialOfferData : ISerializable
{
	public enum ActivationTypes
	{
		ALWAYS,
		PAYING_CUSTOMER,
		CHEAPSKATE,
	}


	public int ID = -1;
	public int IAPContainerID;
	public ActivationTypes ActivationType;
	public HashSet<GameModes> SupportedGameModes = new HashSet<GameModes>();
	public int DurationInRealHours;
	/// <summary>
	/// -1 means not linked. A linked offer ignores FinalDay and waits LinkDelayInRealHours after
	/// the linked offer completes.
	/// </summary>
	public int LinkedSpecialOfferID = -1;
	public int LinkDelayInRealHours;
	public int StartDay;
	public int FinalDay;
	public byte MinHour;
	public SpecialGameAdOfferData AdOfferData;

	public void Save( System.IO.BinaryWriter writer )
	{
		writer.Write( this.ID );
		writer.Write( this.IAPContainerID );
		writer.Write( (byte)this.ActivationType );
		writer.Write( this.DurationInRealHours );
		writer.Write( this.LinkedSpecialOfferID );
		writer.Write( this.LinkDelayInRealHours );
		writer.Write( this.StartDay );
		writer.Write( this.FinalDay );
		writer.Write( this.MinHour );
		writer.Write( this.SupportedGameModes.Count );
		foreach ( GameModes gameMode in this.SupportedGameModes )
		{
			writer.Write( (byte)gameMode );
		}

		// A presence flag comes first so Load knows whether ad data follows.
		writer.Write( this.AdOfferData != null );
		if ( this.AdOfferData != null )
		{
			this.AdOfferData.Save( writer );
		}
	}

	public void Load( System.IO.BinaryReader reader )
	{
		this.ID = reader.ReadInt32();
		this.IAPContainerID = reader.ReadInt32();
		this.ActivationType = (ActivationTypes)reader.ReadByte();
		this.DurationInRealHours = reader.ReadInt32();
		this.LinkedSpecialOfferID = reader.ReadInt32();
		this.LinkDelayInRealHours = reader.ReadInt32();
		this.StartDay = reader.ReadInt32();
		this.FinalDay = reader.ReadInt32();
		this.MinHour = reader.ReadByte();
		this.SupportedGameModes.Clear();
		int supportedGameModesCount = reader.ReadInt32();
		for ( int i = 0; i < supportedGameModesCount; i++ )
		{
			GameModes gameMode = (GameModes)reader.ReadByte();
			this.SupportedGameModes.Add( gameMode );
		}

		bool hasAdOfferData = reader.ReadBoolean();
		if ( hasAdOfferData )
		{
			this.AdOfferData = new SpecialGameAdOfferData();
			this.AdOfferData.Load( reader );
		}
	}

}


/// <summary>
/// Singleton table of all special offer definitions keyed by offer ID.
/// </summary>
public class SpecialOffers : ISerializable
{
	private static SpecialOffers instance = null;

	private byte version;

	public Dictionary<int,SpecialOfferData> DataMap = new Dictionary<int, SpecialOfferData>();

	public static SpecialOffers S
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

	public static void Reload()
	{
		if ( instance != null )
		{
			instance.LoadData();
		}
		else
		{
			createInstance();
		}
	}

	private static void createInstance()
	{
		instance = new SpecialOffers();
		instance.LoadData();
	}

	public SpecialOfferData this[ int offerID ]
	{
		get
		{
			SpecialOfferData offerData = null;

			return this.DataMap.TryGetValue( offerID, out offerData ) ? offerData : null;
		}
	}

	protected bool LoadData()
	{
		return Useful.LoadUpdatableData( "SpecialOffers", "Data", this );
	}
	
	public void Save( BinaryWriter writer )
	{
		writer.Write( this.version );
		writer.Write( this.DataMap.Count );

		foreach ( KeyValuePair<int,SpecialOfferData> kvp in this.DataMap )
		{
			writer.Write( kvp.Key );
			kvp.Value.Save( writer );
		}
	}
	
	public void Load( BinaryReader reader )
	{
		byte readVersion = reader.ReadByte();
		int mapSize = reader.ReadInt32();

		this.DataMap.Clear();
		for ( int i = 0; i < mapSize; ++i )
		{
			int key = reader.ReadInt32();

			SpecialOfferData container = new SpecialOfferData();
			container.Load( reader );

			this.DataMap.Add( key, container );
		}
	}

}
