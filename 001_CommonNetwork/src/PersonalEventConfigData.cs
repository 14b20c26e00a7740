/*
 * Configuration made of an id, a banner and three string-to-uint maps labelled kill, gather and
 * reward. Serialize writes id and banner, then the three maps in that order through the shared
 * dictionary extensions. Deserialize reads them in the same order and assigns each map from the
 * extension's return value. ToString lists each non-empty map on its own line for logging.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace CommonNetwork
{
    public class PersonalEventConfigData : ISerializable
    {
        public string					id;
        public string					banner;
        public IDictionary<string,uint>	kill;
        public IDictionary<string,uint>	gather;
        public IDictionary<string,uint>	reward;

        public PersonalEventConfigData( )
        {
            
        }

        public override string ToString()
        {
            // base.ToString gives the type name, and the id text is appended directly after it
            // with no separator.
            var builder = new StringBuilder(base.ToString());
            builder.AppendFormat("{0}: {1}", "id", id);
            builder.AppendFormat(", {0}: {1}", "banner", banner);
            // The map counts are read without null checks, so all three maps must be set before
            // ToString is called.
            if (0 < kill.Count)
            {
                builder.AppendFormat("\n{0}: ", "kill");
                foreach (var item in kill)
                    builder.AppendFormat(", mob: {0} amount: {1}", item.Key, item.Value.ToString());
            }

            if (0 < gather.Count)
            {
                builder.AppendFormat("\n{0}: ", "gather");
                foreach (var item in gather)
                    builder.AppendFormat(", item: {0} amount: {1}", item.Key, item.Value.ToString());
            }

            if (0 < reward.Count)
            {
                builder.AppendFormat("\n{0}: ","reward");
                foreach (var item in reward)
                    builder.AppendFormat(", reward: {0} amount: {1}", item.Key, item.Value.ToString());
            }
            return builder.ToString();
        }

        public void Deserialize( BinaryReader reader )
        {
            id              = reader.ReadString( );
            banner          = reader.ReadString( );
            kill            = kill.Deserialize( reader, r => r.ReadString( ), r => r.ReadUInt32( ) );
            gather          = gather.Deserialize( reader , r => r.ReadString( ) , r => r.ReadUInt32( ) );
            reward          = reward.Deserialize( reader , r => r.ReadString( ) , r => r.ReadUInt32( ) );
        }

        public void Serialize( BinaryWriter writer )
        {
            // BinaryWriter.Write throws on a null string, so id and banner must be set before
            // serializing.
            writer.Write(id);
            writer.Write(banner);
            kill.Serialize( writer , ( r , v ) => r.Write( v ) , ( r , v ) => r.Write( v ) );
            gather.Serialize( writer , ( r , v ) => r.Write( v ) , ( r , v ) => r.Write( v ) );
            reward.Serialize( writer , ( r , v ) => r.Write( v ) , ( r , v ) => r.Write( v ) );
        }
    }


}
