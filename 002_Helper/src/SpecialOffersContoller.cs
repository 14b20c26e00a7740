/*
 * Tracks one player's timed special offers in three maps. Offers that were ever activated go in
 * processedOffersMap; offers currently running go in activeOffersMap with their start time;
 * finished offers go in completedOffersMap with their end time. Tick first expires running offers,
 * then activates every offer in SpecialOffers that canActivateOffer allows. Active offers are
 * saved by ID and resolved against SpecialOffers on load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CommonNetwork;

public class SpecialOffersContoller : ISerializable
{
	private Player player;
	private SpecialOffers specialOffers;
	private GlobalPlayerData globalPlayerData;

	/// <summary>
	/// An ID stays here after its offer expires, so an offer activates at most once until Reset or
	/// Load.
	/// </summary>
	private HashSet<int> processedOffersMap = new HashSet<int>();
	private Dictionary<SpecialOfferData,DateTime> activeOffersMap = new Dictionary<SpecialOfferData, DateTime>();
	private Dictionary<int,DateTime> completedOffersMap = new Dictionary<int, DateTime>();

	/// <summary>
	/// A scratch list, used because a dictionary cannot be changed while it is enumerated; it is
	/// cleared after each use.
	/// </summary>
	private BetterList<SpecialOfferData> tempOffersList = new BetterList<SpecialOfferData>();

	/// <summary>
	/// Version 1 adds the completed-offers section.
	/// </summary>
	private byte version = 1;

	public SpecialOffersContoller( Player player )
	{
		this.player = player;
		this.specialOffers = SpecialOffers.S;
		this.globalPlayerData = GlobalPlayerData.S;
	}

	public Dictionary<SpecialOfferData,DateTime> GetActiveOffers()
	{
		// Returns the live map, so changes by callers affect this controller.
		return this.activeOffersMap;
	}

	public void Reset()
	{
		this.processedOffersMap.Clear();
		this.activeOffersMap.Clear();
		this.completedOffersMap.Clear();
	}

	/// <summary>
	/// Subtracts hours from each start time, which brings expiry earlier. A start of 10:00 with
	/// hours 3 becomes 07:00.
	/// </summary>
	public void DebugChangeExpirationTimes( int hours )
	{
		foreach ( KeyValuePair<SpecialOfferData,DateTime> kvp in this.activeOffersMap )
		{
			this.tempOffersList.Add( kvp.Key );
		}

		for ( int i = 0; i < tempOffersList.Count; i++ )
		{
			SpecialOfferData offerData = tempOffersList[i];
			this.activeOffersMap[offerData] = this.activeOffersMap[offerData].AddHours( -hours );
		}

		this.tempOffersList.Clear();
	}

	/// <summary>
	/// Returns the time left, or zero if the offer is not active or has expired. With 26h30m left,
	/// Days 1 and Hours 2 give 26 hours and 30 minutes.
	/// </summary>
	public string GetOfferTTL( SpecialOfferData offerData, Locale locale, bool bShort = false )
	{
		int hours = 0;
		int minutes = 0;

		DateTime startTime = DateTime.MinValue;
		DateTime currentTime = Useful.GetCurrentTime();

		if ( this.activeOffersMap.TryGetValue( offerData, out startTime ) )
		{
			DateTime expirationTime = startTime.AddHours( offerData.DurationInRealHours );
			if ( expirationTime >= currentTime )
			{
				TimeSpan deltaTime = expirationTime - currentTime;
				hours = deltaTime.Hours + deltaTime.Days * 24;
				minutes = deltaTime.Minutes;
			}
		}

		return String.Format( locale.Get( bShort ? "UI/OfferTTLShort" : "UI/OfferTTL" ), UI.ConvertTime( hours ), UI.ConvertTime( minutes ) );
	}

	public void Tick()
	{
		DateTime currentTime = Useful.GetCurrentTime();

		foreach ( KeyValuePair<SpecialOfferData,DateTime> kvp in this.activeOffersMap )
		{
			DateTime expirationTime = kvp.Value.AddHours( kvp.Key.DurationInRealHours );
			if ( currentTime >= expirationTime )
			{
				this.tempOffersList.Add( kvp.Key );
				// Completion is recorded at the real expiry time, not the tick time, so link
				// delays count from when the offer actually ended.
				this.completedOffersMap.Add( kvp.Key.ID, expirationTime );
			}
		}

		for ( int i = 0; i < this.tempOffersList.Count; i++ )
		{
			this.activeOffersMap.Remove( this.tempOffersList[i] );
		}

		this.tempOffersList.Clear();

		// Activation runs after expiry so that a linked offer can start in the same tick as its
		// predecessor ends.
		foreach ( KeyValuePair<int,SpecialOfferData> kvp in this.specialOffers.DataMap )
		{
			if ( !this.canActivateOffer( kvp.Value, currentTime ) )
			{
				continue;
			}

			this.processedOffersMap.Add( kvp.Key );
			this.activeOffersMap.Add( kvp.Value, currentTime );
		}
	}

	/// <summary>
	/// Finds the first offer that sells this container. The loop breaks right after Remove so
	/// enumeration does not continue over the changed map.
	/// </summary>
	public void RemoveOffer( IAPContainer container )
	{
		int offerID = -1;

		foreach ( KeyValuePair<int,SpecialOfferData> kvp in this.specialOffers.DataMap )
		{
			if ( kvp.Value.IAPContainerID == container.ID )
			{
				offerID = kvp.Key;
				break;
			}
		}

		foreach ( KeyValuePair <SpecialOfferData,DateTime> kvp in this.activeOffersMap )
		{
			if ( kvp.Key.ID == offerID )
			{
				this.activeOffersMap.Remove( kvp.Key );
				// The current time becomes the completion time, so linked offers start counting
				// their delay now.
				this.completedOffersMap.Add( kvp.Key.ID, Useful.GetCurrentTime() );
				break;
			}
		}
	}

	public void RemoveGameAdOffer( SpecialOfferData offerData )
	{
		this.activeOffersMap.Remove( offerData );
		// Completion is recorded even if the offer was not active; an ID that is already completed
		// keeps its first completion time.
		if ( !this.completedOffersMap.ContainsKey( offerData.ID ) )
		{
			this.completedOffersMap.Add( offerData.ID, Useful.GetCurrentTime() );
		}
	}

	/// <summary>
	/// For example, with StartDay 3 and MinHour 12, day 3 at hour 10 fails. A linked offer with
	/// completion at 08:00 and LinkDelayInRealHours 4 passes from 12:00 on.
	/// </summary>
	private bool canActivateOffer( SpecialOfferData offer, DateTime currentTime )
	{
		if ( !offer.SupportedGameModes.Contains( this.globalPlayerData.CurrentGameMode ) ||
		     this.processedOffersMap.Contains( offer.ID ) ||
		     this.player.PlayerData.Day < offer.StartDay )
		{
			return false;
		}

		if ( offer.LinkedSpecialOfferID >= 0 )
		{
			DateTime completionTime = DateTime.MinValue;
			if ( !this.completedOffersMap.TryGetValue( offer.LinkedSpecialOfferID, out completionTime ) ||
			     completionTime.AddHours( offer.LinkDelayInRealHours ) > currentTime )
			{
				return false;
			}
		}
		else if ( player.PlayerData.Day > offer.FinalDay )
		{
			return false;
		}

		if ( player.PlayerData.Day == offer.StartDay && DayController.S.CurrentHour < offer.MinHour )
		{
			return false;
		}

		// PAYING_CUSTOMER requires a paying player and CHEAPSKATE requires a non-paying one.
		if ( offer.ActivationType != SpecialOfferData.ActivationTypes.ALWAYS )
		{
			bool expectsPayingCustomer = offer.ActivationType == SpecialOfferData.ActivationTypes.PAYING_CUSTOMER;
			if ( expectsPayingCustomer != this.isPayingCustomer() )
			{
				return false;
			}
		}

		// skip ad offers that were already claimed or that don't have any links (feature turned off)
		if ( offer.AdOfferData != null &&
		     ( offer.AdOfferData.GetCurrentPlatformLink().Length == 0 ||
		       this.globalPlayerData.WasSpecialGameAdOfferCompleted( offer.ID ) ||
		       !offer.AdOfferData.IsValidLocale() ) )
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// A player counts as paying if any real-money purchase is recorded globally or the player data
	/// reports it.
	/// </summary>
	private bool isPayingCustomer()
	{
		return
			this.globalPlayerData.RealMoneyPurchasesCount > 0 ||
			this.player.PlayerData.IsPlayerAPayingCustomer();
	}

	/// <summary>
	/// Layout: version; the processed count and IDs; the active count with (ID, ticks) pairs; the
	/// completed count with (ID, ticks) pairs.
	/// </summary>
	public void Save( BinaryWriter writer )
	{
		writer.Write( version );

		writer.Write( this.processedOffersMap.Count );
		foreach ( int offerID in this.processedOffersMap )
		{
			writer.Write( offerID );
		}

		writer.Write( this.activeOffersMap.Count );
		foreach ( KeyValuePair<SpecialOfferData,DateTime> kvp in this.activeOffersMap )
		{
			writer.Write( kvp.Key.ID );
			writer.Write( kvp.Value.Ticks );
		}

		writer.Write( this.completedOffersMap.Count );
		foreach ( KeyValuePair<int,DateTime> kvp in this.completedOffersMap )
		{
			writer.Write( kvp.Key );
			writer.Write( kvp.Value.Ticks );
		}
	}
	
	public void Load( BinaryReader reader )
	{
		byte readVersion = reader.ReadByte();

		this.processedOffersMap.Clear();
		this.activeOffersMap.Clear();
		this.completedOffersMap.Clear();

		int count = reader.ReadInt32();
		for ( int i = 0; i < count; i++ )
		{
			int offerID = reader.ReadInt32();
			this.processedOffersMap.Add( offerID );
		}

		count = reader.ReadInt32();
		for ( int i = 0; i < count; i++ )
		{
			int offerID = reader.ReadInt32();
			long ticks = reader.ReadInt64();

			// Active entries whose offer is no longer in the table are dropped, but their ticks
			// are still read so the stream stays aligned.
			SpecialOfferData offerData = this.specialOffers[offerID];

			if ( offerData != null )
			{
				this.activeOffersMap.Add( offerData, new DateTime( ticks ) );
			}
		}

		// Version 0 data ends before the completed section.
		if ( readVersion >= 1 )
		{
			count = reader.ReadInt32();
			for ( int i = 0; i < count; i++ )
			{
				int offerID = reader.ReadInt32();
				long ticks = reader.ReadInt64();

				this.completedOffersMap.Add( offerID, new DateTime( ticks ) );
			}
		}
	}

}
