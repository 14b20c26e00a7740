/*
 * A single currency-change record sent to the server, written field by field in a fixed binary
 * layout that Deserialize reads back in the same order.
 */
using System.IO;

namespace CommonNetwork
{
	/// <summary>
	/// Класс для передачи данных об изменении валюты из игры на сервер.
	/// </summary>
	public class UserCurrencyData : ISerializable
	{
		public string ID;
		public uint UserID;
		public System.DateTime ChangeTime;

		public CurrencyType Currency;
		/// <summary>
		/// Добавлено или убавлено(если отрицательное) от баланса.
		/// </summary>
		public int Delta;
		public int Final;

		public CurrencyChangeReason Reason;

		/// <summary>
		/// Время изменения из игры.
		/// </summary>
		public System.DateTime RecordTime;
		/// <summary>
		/// Порядковый номер на клиенте.
		/// </summary>
		public int RecordNum;

		public UserCurrencyData()
		{

		}

		#region ISerializable implementation

		public void Deserialize( BinaryReader reader )
		{
			ID = reader.ReadString( );
			UserID = reader.ReadUInt32( );

			// Each DateTime travels as Int64 ticks plus one byte of DateTimeKind, so a Utc or
			// Local kind survives the round trip. Reading these in any other order would shift
			// every later field.
			var ticks = reader.ReadInt64( );
			var kind = ( System.DateTimeKind )reader.ReadByte( );

			ChangeTime = new System.DateTime( ticks, kind );

			// Currency and Reason are each stored as a single byte and cast back to their enums.
			Currency = ( CurrencyType )reader.ReadByte( );
			Delta = reader.ReadInt32( );
			Final = reader.ReadInt32( );
			Reason = ( CurrencyChangeReason )reader.ReadByte( );
			ticks = reader.ReadInt64( );
			kind = ( System.DateTimeKind )reader.ReadByte( );

			RecordTime = new System.DateTime( ticks, kind );
			RecordNum = reader.ReadInt32( );
		}

		/// <summary>
		/// The full layout is: ID string, UInt32 user id, change time, currency byte, Int32 Delta,
		/// Int32 Final, reason byte, record time, and Int32 RecordNum.
		/// </summary>
		public void Serialize( BinaryWriter writer )
		{
			// Null and empty ID are both written as an empty string, so a null ID deserializes as
			// "".
			writer.Write( string.IsNullOrEmpty( ID ) ? string.Empty : ID );
			writer.Write( UserID );
			writer.Write( this.ChangeTime.Ticks );
			writer.Write( ( byte )this.ChangeTime.Kind );
			writer.Write( ( byte )Currency );
			writer.Write( Delta );
			writer.Write( Final );
			writer.Write( ( byte ) Reason );
			writer.Write( this.RecordTime.Ticks );
			writer.Write( ( byte )this.RecordTime.Kind );
			writer.Write( RecordNum );

		}

		#endregion

	}
}
