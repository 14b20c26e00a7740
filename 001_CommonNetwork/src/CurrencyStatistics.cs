/*
 * Records one change to a currency balance. The base class writes id, time and currency, and this
 * type appends the signed delta and the reason, reading them back in the same order.
 */
using System.Linq;
using System.Text;
using System.IO;

namespace CommonNetwork
{
    public class CurrencyStatistics : PlayerBalanceStatistics
    {
        public int delta;
        public CurrencyChangeReason reason;

        public CurrencyStatistics()
        {

        }

        #region overrides
        public override string ToString()
        {
            // PlayerBalanceStatistics does not override ToString, so base.ToString yields the type
            // name ahead of the field list.
            var result = new StringBuilder(base.ToString() + "| ");
            result.Append("id: " + id.ToString());
            result.Append(", time: " + time.ToString());
            result.Append(", currency: " +  currency.ToString());
            result.Append(", delta: " + delta.ToString());
            result.Append(", reason: " + reason.ToString());
            return result.ToString();
        }

        public override void Serialize(BinaryWriter writer)
        {
            base.Serialize(writer);
            writer.Write(delta);
            // The reason travels as one byte, so CurrencyChangeReason values must lie in 0–255 to
            // come back unchanged.
            writer.Write((byte)reason);
        }
        public override void Deserialize(BinaryReader reader)
        {
            base.Deserialize(reader);
            delta = reader.ReadInt32();
            reason = (CurrencyChangeReason)reader.ReadByte();
        }
        #endregion
    }
}
