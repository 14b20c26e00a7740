/*
 * A base shop item with an id, a special-offer flag and the set of game modes it applies to. Its
 * virtual Serialize and Deserialize handle these fields, and subclasses can extend them.
 */
using System.Collections.Generic;
using System.IO;

namespace CommonNetwork
{
	public class ShopItemBase : ISerializable
	{
		public string id;
		public bool isSpecialOffer = false;
		public HashSet<GameModes> modes;

		public ShopItemBase( )
		{
		}

		// ISerializable implementation
		public virtual void Deserialize( BinaryReader reader )
		{
			this.id = reader.ReadString( );
			this.isSpecialOffer = reader.ReadBoolean( );
			if( this.modes == null )
				this.modes = new HashSet<GameModes>( );
			else modes.Clear( );
			// Modes are read as an Int32 count followed by one byte per mode, mirroring Serialize
			// below. The set is cleared first so old modes do not survive.
			this.modes.Deserialize( reader, ( BinaryReader rd ) => ( GameModes )rd.ReadByte( ) );
		}

		public virtual void Serialize( BinaryWriter writer )
		{
			// A null id is written as an empty string, so it comes back as "" rather than null.
			writer.Write( this.id ?? string.Empty );
			writer.Write( this.isSpecialOffer );
			( this.modes ?? new HashSet<GameModes>( ) ).Serialize( writer, ( BinaryWriter wr, GameModes mode ) => wr.Write( ( byte )mode ) );
		}
	}
}
