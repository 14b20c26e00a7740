/*
 * Holds the whole shop configuration as a revision stamp followed by four catalogs keyed by string
 * id: real-money single items, real-money sets, crystal items and ad items. Serialize writes them
 * in a fixed order, and Deserialize reads them back in the same order. Each catalog goes through
 * the dictionary helpers in SerializationExtensions as a UInt16 count followed by id/value pairs.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace CommonNetwork
{
	public class ShopCfg : ISerializable
	{
		// -- data --
		public Int64 revision; // actually is DateTime.Ticks
		public Dictionary<string, IapItem> realSingle;
		public Dictionary<string, IapSet> realSet;
		public Dictionary<string, ForCrystalsItem> crystal;
		public Dictionary<string, ForAdsItem> ad;

		public ShopCfg()
		{

		}

		// -- ISerializable implementation --
		public void Serialize( BinaryWriter writer )
		{
			Action<BinaryWriter, string> serializeKey = ( wr, id ) => wr.Write( id );
			// One delegate serves all four value types because each is an ISerializable. The
			// per-catalog lambdas only adapt it to the concrete dictionary value type.
			Action<BinaryWriter, ISerializable> serializeValue = ( wr, val ) => val.Serialize( wr );

			// A null catalog is written as an empty one with count zero, so the reader always
			// finds four catalogs after the revision.
			writer.Write( revision );
			( realSingle ?? new Dictionary<string, IapItem>( ) ).Serialize( writer, serializeKey, ( wr, v ) => serializeValue( wr, v ) );
			( realSet ?? new Dictionary<string, IapSet>( ) ).Serialize( writer, serializeKey, ( wr, v ) => serializeValue( wr, v ) );
			( crystal ?? new Dictionary<string, ForCrystalsItem>( ) ).Serialize( writer, serializeKey, ( wr, v ) => serializeValue( wr, v ) );
			( ad ?? new Dictionary<string, ForAdsItem>( ) ).Serialize( writer, serializeKey, ( wr, v ) => serializeValue( wr, v ) );
		}

		public void Deserialize( BinaryReader reader )
		{
			Func<BinaryReader, string> keyDeserializeFunction = ( rd ) => rd.ReadString( );
			revision = reader.ReadInt64( );

			// Each catalog is created or emptied before reading because the dictionary helper only
			// adds or overwrites. Without Clear, entries absent from the new data would survive
			// from a previous load. After Deserialize, all four fields are non-null.
			if( realSingle == null )
				realSingle = new Dictionary<string, IapItem>( );
			else realSingle.Clear( );
			// Every value is a new instance filled by DeserializeWith, so no item object is
			// carried over from a previous load.
			realSingle.Deserialize( reader, keyDeserializeFunction, ( rd ) => new IapItem( ).DeserializeWith( rd ) );

			if( realSet == null )
				realSet = new Dictionary<string, IapSet>( );
			else realSet.Clear( );
			realSet.Deserialize( reader, keyDeserializeFunction, ( rd ) => new IapSet( ).DeserializeWith( rd ) );

			if( crystal == null )
				crystal = new Dictionary<string, ForCrystalsItem>( );
			else crystal.Clear( );
			crystal.Deserialize( reader, keyDeserializeFunction, ( rd ) => new ForCrystalsItem( ).DeserializeWith( rd ) );

			if( ad == null )
				ad = new Dictionary<string, ForAdsItem>( );
			else ad.Clear( );
			ad.Deserialize( reader, keyDeserializeFunction, ( rd ) => new ForAdsItem( ).DeserializeWith( rd ) );
		}
	}
}
