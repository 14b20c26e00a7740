/*
 * A shop action record carried over the wire, holding two identifier strings, an unsigned amount,
 * a visibility flag and a map from extra item ids to amounts, plus a readable text form for
 * logging.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CommonNetwork
{
	public class ShopActionConfigData : ISerializable
	{
		public string id;
		public string productId;
		public uint newAmount;
		public bool isVisible;
		public Dictionary<string, uint> additionalItems = new Dictionary<string, uint>( );

		public ShopActionConfigData( )
		{
		}

		public override string ToString( )
		{
			// Starts from object.ToString, which gives the full type name, then appends each
			// field. Additional items go on a new line only when there are any.
			StringBuilder str = new StringBuilder( base.ToString( ) );

			str.AppendFormat( " {0}: {1}", "id", this.id );
			str.AppendFormat( ", {0}: {1}", "productId", this.productId );
			str.AppendFormat( ", {0}: {1}", "newAmount", this.newAmount.ToString( ) );
			str.AppendFormat( ", {0}: {1}", "isVisible", this.isVisible.ToString( ) );

			if( additionalItems.Count > 0 )
			{
				str.AppendFormat( "\n{0}:", "additionalItems" );
				foreach( var item in this.additionalItems )
					str.AppendFormat( ", item: {0} amount: {1}", item.Key, item.Value.ToString( ) );
			}

			return str.ToString( );
		}

		// ISerializable implementation
		public void Deserialize( BinaryReader reader )
		{
			this.id = reader.ReadString( );
			this.productId = reader.ReadString( );
			this.newAmount = reader.ReadUInt32( );
			this.isVisible = reader.ReadBoolean( );

			// additionalItems is not cleared here. Deserializing into a reused instance therefore
			// merges the new pairs into the old ones, and a key read again overwrites its earlier
			// amount.
			this.additionalItems.Deserialize( reader, ( BinaryReader r ) => r.ReadString( ), ( BinaryReader r ) => r.ReadUInt32( ) );

		}

		public void Serialize( BinaryWriter writer )
		{
			// Unlike ShopItemBase, this writes id and productId with no empty-string substitute,
			// so both must be set before Serialize. The write order here is the exact order
			// Deserialize reads.
			writer.Write( this.id );
			writer.Write( this.productId );
			writer.Write( this.newAmount );
			writer.Write( this.isVisible );

			this.additionalItems.Serialize( writer, ( BinaryWriter r, string v ) => r.Write( v ), ( BinaryWriter r, uint v ) => r.Write( v ) );
		}
	}
}
