/*
 * A purchase record sent to the server, holding the record and user ids, the product id, the
 * purchase time, the cost as text, the currency, the balance and the record time, all written and
 * read in the same fixed order.
 */
using System.IO;

namespace CommonNetwork
{
	/// <summary>
	/// Класс для передачи данных о покупках пользователей.
	/// </summary>
	public class UserPurchaseData : ISerializable
	{
		public string ID;
		public uint UserID;
		public string ProductID;
		public System.DateTime PurchaseTime;
		public string Cost;
		public CurrencyType Currency;
		public uint Balance;
		public System.DateTime RecordTime;

		public UserPurchaseData()
		{

		}

		#region ISerializable implementation

		public void Deserialize( BinaryReader reader )
		{
			ID = reader.ReadString( );
			UserID = reader.ReadUInt32( );
			ProductID = reader.ReadString( );

			// Each time is read as Int64 ticks followed by a DateTimeKind byte, matching the two
			// writes per DateTime in Serialize.
			var ticks = reader.ReadInt64( );
			var kind = ( System.DateTimeKind )reader.ReadByte( );

			PurchaseTime = new System.DateTime( ticks, kind );
			Cost = reader.ReadString( );
			// Currency takes one byte, and Balance follows it as an unsigned 32-bit value.
			Currency = ( CurrencyType ) reader.ReadByte();
			Balance = reader.ReadUInt32( );

			ticks = reader.ReadInt64( );

			kind = ( System.DateTimeKind ) reader.ReadByte( );
			RecordTime = new System.DateTime( ticks, kind );
		}

		public void Serialize( BinaryWriter writer )
		{
			// Null or empty string fields are written as empty strings, so they come back as ""
			// rather than null.
			writer.Write( string.IsNullOrEmpty( ID ) ? string.Empty : ID );
			writer.Write( UserID );
			writer.Write( string.IsNullOrEmpty( ProductID ) ? string.Empty : ProductID );
			writer.Write( PurchaseTime.Ticks );
			writer.Write( ( byte )PurchaseTime.Kind );
			writer.Write( string.IsNullOrEmpty(Cost) ? string.Empty : Cost );
			writer.Write( ( byte )Currency );
			writer.Write( Balance );
			writer.Write( RecordTime.Ticks );
			writer.Write( ( byte )RecordTime.Kind );
		}

		#endregion
	}
}
