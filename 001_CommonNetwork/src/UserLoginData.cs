/*
 * A login record passed between game and server, holding the user id, the login names, the last
 * login time, a cheater flag and a validation status in a fixed binary order.
 */
using System.IO;

namespace CommonNetwork
{
	/// <summary>
	/// Класс для передачи данных c результатом выполнения input.
	/// </summary>
	public class UserLoginData : ISerializable
	{
		public uint ID;
		public string Login;

		public string SocialLoginName;
		
		public System.DateTime LastLoginDate;

		public bool IsCheater;
		public ClientValidationStatus ValidationStatus;

		public UserLoginData()
		{
		}

		#region ISerializable implementation

		public void Deserialize( BinaryReader reader )
		{
			this.ID = reader.ReadUInt32( );
			this.Login = reader.ReadString( );
			this.SocialLoginName = reader.ReadString( );

			var ticks = reader.ReadInt64( );
			var kind = ( System.DateTimeKind )reader.ReadByte( );

			LastLoginDate = new System.DateTime( ticks, kind );
			// The flag is a raw byte rather than ReadBoolean. Only 1 counts as true, so a stored
			// byte of 2 reads back as false.
			IsCheater = reader.ReadByte( ) == 1;
			ValidationStatus = ( ClientValidationStatus )reader.ReadByte( );

		}

		public void Serialize( BinaryWriter writer )
		{
			writer.Write( this.ID );
			// Null login names are written as empty strings, so they return as "" after a round
			// trip.
			writer.Write( string.IsNullOrEmpty( Login ) ? string.Empty : Login );
			writer.Write( string.IsNullOrEmpty( SocialLoginName ) ? string.Empty : SocialLoginName );
			// The date is written as ticks plus a kind byte, the same DateTime encoding the other
			// user records use.
			writer.Write( this.LastLoginDate.Ticks );
			writer.Write( ( byte )this.LastLoginDate.Kind );
			writer.Write( ( byte )( this.IsCheater ? 1 : 0 ) );
			writer.Write( ( byte )this.ValidationStatus );
		}

		#endregion
	}
}
