/*
 * Holds a platform byte, a protocol version, a version string, a udid and a login, serialized in
 * that fixed order.
 */
using System.IO;

namespace CommonNetwork
{
    public class LoginData : ISerializable
    {
        public byte platform;
        /// <summary>
        /// New instances default to 6; Deserialize replaces this with the value received.
        /// </summary>
        public ushort protocolVersion = 6;
        public string version;
        public string udid;
        public string login;

        public LoginData( )
        {
            
        }

        #region overrides

        

        public void Deserialize( BinaryReader reader )
        {
            platform        = reader.ReadByte( );
            protocolVersion = reader.ReadUInt16( );
            version         = reader.ReadString( );
            udid            = reader.ReadString( );
            login           = reader.ReadString( );
        }

        public void Serialize( BinaryWriter writer )
        {
            writer.Write(platform);
            writer.Write(protocolVersion);
            // Null strings are sent as empty strings, so BinaryWriter never receives null and the
            // reader gets "" back.
            writer.Write(version ?? string.Empty);
            writer.Write(udid ?? string.Empty);
            writer.Write(login ?? string.Empty);
        }

        #endregion
    }
}
