/*
 * Base record holding an id, a timestamp and a currency, written as a Guid string, a tick count
 * and a byte. Derived classes call these virtual methods first and append their own fields
 * afterwards.
 */
using System;
using System.IO;

namespace CommonNetwork
{
    public class PlayerBalanceStatistics : ISerializable
    {
        public Guid id;
        public DateTime time;
        public CurrencyType currency;

        public PlayerBalanceStatistics( )
        {

        }

        public virtual void Serialize(BinaryWriter writer)
        {
            // Guid.ToString gives the 36-character hyphenated form, which the Guid(string)
            // constructor in Deserialize parses back.
            writer.Write(id.ToString());
            writer.Write(time.Ticks);
            writer.Write((byte)currency);
        }
        public virtual void Deserialize(BinaryReader reader)
        {
            id = new Guid(reader.ReadString());
            time = new DateTime(reader.ReadInt64());
            currency = (CurrencyType)reader.ReadByte();
        }
    }
}
