/*
 * Configuration made of an id, a banner, an overall string-to-uint reward map and per-day reward
 * maps keyed by a ushort day number. Serialize writes id, banner and the rewards map through the
 * shared dictionary extension, then a ushort day count followed by each day's key and map.
 * Deserialize reads them back in exactly that order. ToString renders the same data for logging,
 * with days listed in ascending key order.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace CommonNetwork
{
    public class DailyMaraphoneConfigData : ISerializable
    {
        public string id;
        public IDictionary<string, uint> rewards;
        public IDictionary<ushort, IDictionary<string, uint>> days;
        public string banner;

        public DailyMaraphoneConfigData( )
        {
        }

        public override string ToString()
        {
            var builder = new StringBuilder(base.ToString());
            builder.AppendFormat("{0}: {1}", "id", id);
            builder.AppendFormat(", {0}: {1}", "banner", banner);
            if (0 < rewards.Count)
            {
                builder.AppendFormat("\n{0}: ", "rewards");
                foreach (var item in rewards)
                    builder.AppendFormat(", item: {0} amount: {1}", item.Key, item.Value.ToString());
            }

            if (0 < days.Count)
            {
                builder.AppendFormat("\n{0}: ", "days");
                // Days are sorted here only for display; Serialize writes them in the dictionary's
                // own enumeration order.
                foreach (var day in days.OrderBy(p => p.Key))
                {
                    builder.AppendFormat("\nday {0}: rewadrs: {1}", day.Key.ToString(), day.Value.Count.ToString());
                    foreach (var item in day.Value)
                        builder.AppendFormat(", item: {0} amount: {1}", item.Key, item.Value.ToString());
                }
            }

            return builder.ToString();
        }

        public void Deserialize( BinaryReader reader )
        {
            id              = reader.ReadString( );
            banner          = reader.ReadString( );
            rewards = rewards.Deserialize(reader, r => r.ReadString(), r => r.ReadUInt32());
            // days is created only when absent, and each day is stored through the indexer, so a
            // repeated day key keeps the last map read.
            if (days == null)
                days = new Dictionary<ushort, IDictionary<string, uint>>();
            var numDay = reader.ReadUInt16();
            for (int i = 0; i < numDay; ++i)
            {
                var d = reader.ReadUInt16();
                var v = new Dictionary<string, uint>();
                v.Deserialize(reader, r => r.ReadString(), r => r.ReadUInt32());
                days[d] = v;
            }
        }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(id);
            writer.Write(banner);
            rewards.Serialize(writer, (r, v) => r.Write(v), (r, v) => r.Write(v));
            // The count is cast to ushort to match the ReadUInt16 in Deserialize.
            writer.Write((ushort)days.Count);
            foreach (var i in days)
            {
                writer.Write(i.Key);
                i.Value.Serialize(writer, ( r, v ) => r.Write( v ), ( r, v ) => r.Write( v ));
            }
        }
    }
}
