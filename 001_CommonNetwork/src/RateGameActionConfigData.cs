/*
 * Configuration made of an id, a banner and one string-to-uint reward map. Serialize writes id,
 * banner and then the map through the shared dictionary extension. Deserialize reads the same
 * three in that order and takes the map from the extension's return value.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace CommonNetwork
{
    public class RateGameActionConfigData : ISerializable
    {
        public string                   id;
        public string                   banner;
        public IDictionary<string,uint> reward;

        public RateGameActionConfigData( )
        {
            
        }

        public override string ToString()
        {
            // The text begins with the type name from base.ToString, followed immediately by the
            // id.
            var builder = new StringBuilder(base.ToString());
            builder.AppendFormat("{0}: {1}", "id", id);
            builder.AppendFormat(", {0}: {1}", "banner", banner);
            // reward is read without a null check, so it must be set before ToString is called.
            if (0 < reward.Count)
            {
                builder.Append("\nrewards: ");
                foreach (var item in reward)
                    builder.AppendFormat("item: {0}, amount: {1}", item.Key, item.Value.ToString());
            }

            return builder.ToString();
        }

        public void Deserialize( BinaryReader reader )
        {
            id              = reader.ReadString();
            banner          = reader.ReadString( );
            reward          = reward.Deserialize( reader , r => r.ReadString( ) , r => r.ReadUInt32( ) );
        }

        public void Serialize( BinaryWriter writer )
        {
            // BinaryWriter.Write throws on a null string, so id and banner must be set before
            // serializing.
            writer.Write(id);
            writer.Write(banner);
            reward.Serialize(writer, (r, v) => r.Write(v), (r, v) => r.Write(v));
        }
    }
}
