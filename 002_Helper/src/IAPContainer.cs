/*
 * Describes one purchasable offer. It is either a single entity with an amount or a set of nested
 * containers. The icon name, title and total weight are worked out on first use and cached. Each
 * item is looked up first in the shop manager and then in the artifact descriptions. Save and Load
 * write and read fields in one fixed order, and some parts appear only under conditions, so the
 * two methods must change together.
 */
using System;
using System.Collections.Generic;
using CommonNetwork;

public class IAPContainer : ISerializable
{
	public enum EntityTypes
	{
		ITEM,
		RECIPE,
		SET,
	}

	/// <summary>
	/// -1 marks a container whose ID was never loaded.
	/// </summary>
	public int ID = -1;
	public CurrencyType CurrencyType;
	public int CostInVirtualCurrency;
	public int Cooldown;
	public bool IsSpecialOffer = false;

	public EntityTypes Type;
	public int EntityID;
	public int Amount;
	public HashSet<GameModes> SupportedGameModes = new HashSet<GameModes>();

	// used by sets
	public string SetIconName = string.Empty;
	public List<IAPContainer> SetItems = new List<IAPContainer>();


	// cache
	private string iconName = string.Empty;

	/// <summary>
	/// An empty string or -1 in these cache fields means "not computed yet".
	/// </summary>
	private string title = string.Empty;
	private int totalWeight = -1;


	public string IconName
	{
		get
		{
			// A RECIPE, or an item that cannot be found, leaves the cache empty, so the lookup
			// runs again on every access.
			if ( this.iconName.Length == 0 )
			{
				switch ( this.Type )
				{
					case EntityTypes.ITEM:
						Item item = ShopsManager.S.GetAnyShopItem( this.EntityID );
						if ( item == null )
						{
							item = ArtifactsDescriptions.S.GetItemByID( this.EntityID );
						}
						this.iconName = item == null ? string.Empty : item.IconName;
						break;

					case EntityTypes.SET:
						this.iconName = this.SetIconName;
						break;
				}
			}

			return this.iconName;
		}
	}

	public string Title
	{
		get
		{
			if ( this.title.Length == 0 )
			{
				switch ( this.Type )
				{
					case EntityTypes.ITEM:

						Item item = ShopsManager.S.GetAnyShopItem( this.EntityID );
						if ( item == null )
						{
							item = ArtifactsDescriptions.S.GetItemByID( this.EntityID );
						}

						if ( item == null )
						{
							this.title = "?";
						}
						else
						{
							// SPECIAL items show their amount: a title "T" with Amount 3 becomes
							// "T x3".
							this.title = item.Type == Item.Types.SPECIAL ? item.Title + " x" + this.Amount : item.Title;
						}
						break;

					case EntityTypes.SET:
						// A set's title comes from the locale key "IAP/" plus this container ID's
						// identifier string.
						this.title = Locale.Instance.Get( "IAP/" + IAPIdentifiers.S.GetValue( this.ID ) );
						break;
				}
			}

			return this.title;
		}
	}

	public int TotalWeight
	{
		get
		{
			// The -1 sentinel means the sum is computed only once; a RECIPE caches 0.
			if ( this.totalWeight == -1 )
			{
				this.totalWeight = 0;

				switch ( this.Type )
				{
					case EntityTypes.ITEM:
						this.totalWeight = this.getItemWeight( this.EntityID, this.Amount );
						break;

					case EntityTypes.SET:
						// Each member adds getItemWeight of its own EntityID and Amount; a
						// member's own TotalWeight is not used.
						for ( int i = 0; i < this.SetItems.Count; i++ )
						{
							IAPContainer container = this.SetItems[i];
							this.totalWeight += this.getItemWeight( container.EntityID, container.Amount );
						}
						break;
				}
			}

			return this.totalWeight;
		}
	}


	/// <summary>
	/// Returns Weight * amount, for example 2 * 5 = 10, and 0 for an unknown item or a SPECIAL one.
	/// </summary>
	private int getItemWeight( int itemID, int amount )
	{
		int weight = 0;
		Item item = ShopsManager.S.GetAnyShopItem( itemID );
		if ( item == null )
		{
			item = ArtifactsDescriptions.S.GetItemByID( itemID );
		}
		if ( item != null && item.Type != Item.Types.SPECIAL )
		{
			weight = item.Weight * amount;
		}
		return weight;
	}

	public void Save( System.IO.BinaryWriter writer )
	{
		writer.Write( this.ID );
		writer.Write( (byte)this.CurrencyType );
		// The cost is present only when a currency is set, and Load reads it under the same test.
		if ( this.CurrencyType != CurrencyType.NONE )
		{
			writer.Write( this.CostInVirtualCurrency );
		}
		writer.Write( this.IsSpecialOffer );
		writer.Write( this.Cooldown );

		writer.Write( (byte)this.Type );
		// An int32 count is followed by one byte per game mode.
		writer.Write( this.SupportedGameModes.Count );
		foreach ( GameModes gameMode in this.SupportedGameModes )
		{
			writer.Write( (byte)gameMode );
		}

		// Sets write their members recursively, while ITEM and RECIPE write the entity ID and
		// amount instead.
		if ( this.Type == EntityTypes.SET )
		{
			writer.Write( this.SetIconName );
			writer.Write( this.SetItems.Count );
			for ( int i = 0; i < this.SetItems.Count; i++ )
			{
				IAPContainer container = this.SetItems[i];
				container.Save( writer );
			}
		}
		else // =========================================== EntityTypes.ITEM / RECIPE
		{
			writer.Write( this.EntityID );
			writer.Write( this.Amount );
		}
	}

	/// <summary>
	/// This must read in exactly Save's order. When the currency is NONE, CostInVirtualCurrency
	/// keeps whatever value it held before.
	/// </summary>
	public void Load( System.IO.BinaryReader reader )
	{
		this.ID = reader.ReadInt32();
		this.CurrencyType = (CurrencyType)reader.ReadByte();
		if ( this.CurrencyType != CurrencyType.NONE )
		{
			this.CostInVirtualCurrency = reader.ReadInt32();
		}
		this.IsSpecialOffer = reader.ReadBoolean();
		this.Cooldown = reader.ReadInt32();

		this.Type = (EntityTypes)reader.ReadByte();
		// The collections are cleared first so that loading into a reused instance replaces its
		// contents and does not merge with them.
		this.SupportedGameModes.Clear();
		int supportedGameModesCount = reader.ReadInt32();
		for ( int i = 0; i < supportedGameModesCount; i++ )
		{
			GameModes gameMode = (GameModes)reader.ReadByte();
			this.SupportedGameModes.Add( gameMode );
		}

		if ( this.Type == EntityTypes.SET )
		{
			this.SetIconName = reader.ReadString();
			this.SetItems.Clear();
			int itemsCount = reader.ReadInt32();
			for ( int i = 0; i < itemsCount; i++ )
			{
				IAPContainer itemContainer = new IAPContainer();
				itemContainer.Load( reader );
				this.SetItems.Add( itemContainer );
			}
		}
		else // =========================================== EntityTypes.ITEM / RECIPE
		{
			this.EntityID = reader.ReadInt32();
			this.Amount = reader.ReadInt32();
		}
	}

}
