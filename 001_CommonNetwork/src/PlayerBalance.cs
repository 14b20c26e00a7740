/*
 * Holds a flag and a per-currency integer balance. On the wire this is the flag, a one-byte entry
 * count, then for each entry a one-byte currency followed by an int32 amount.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CommonNetwork
{
    public class PlayerBalance : ISerializable
    {
        public bool isCheather;
        public Dictionary<CurrencyType,int> currency;

        public PlayerBalance( )
        {
        }

        public override string ToString( ) 
        {
            var sb = new StringBuilder( "PlayerBalance. isCheather: " + isCheather );

            if( null != currency && 0 < currency.Count )
            {
                sb.Append( ", currency list: ");
                foreach( var pair in currency )
                    sb.AppendFormat( "{0}:{1}, " , pair.Key.ToString( ) , pair.Value.ToString( ) );
            }

            return sb.ToString( );
        }

        public void Deserialize( BinaryReader reader )
        {
            isCheather      = reader.ReadBoolean( );
            // A fresh dictionary is built on every read, replacing any earlier contents; a
            // repeated currency key keeps the last value read.
            currency        = new Dictionary<CurrencyType , int >();
            var countCurecy = reader.ReadByte( );
            while(0 < countCurecy )
            {
                var key   = ( CurrencyType )reader.ReadByte( );
                var value = reader.ReadInt32( );
                currency[key] = value;
                --countCurecy;
            }
        }

        public void Serialize( BinaryWriter writer )
        {
            writer.Write( isCheather );
            // A null map is written as count 0 and the method returns, so it comes back as an
            // empty dictionary rather than null.
            writer.Write( ( byte )( null == currency ? 0 : currency.Count ) );

            if( null == currency )
                return;

            foreach( var item in currency )
            {
                // Currency keys travel as single bytes, so CurrencyType values must lie in 0–255.
                writer.Write( ( byte )( item.Key ) );
                writer.Write( item.Value );
            }
        }
    }
}
