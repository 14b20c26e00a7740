/*
 * Extends the balance statistics record with a product id, a cost string, a uint balance and an
 * int-to-int items map. Serialize writes the base fields first, then productId, cost, balance and
 * items, and Deserialize reads them back in that same order.
 */
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace CommonNetwork
{
    public class PurchaseStatistics : PlayerBalanceStatistics
    {
        public string productId;
        public string cost;
        public uint balance;
        /// <summary>
        /// Being readonly, the same dictionary lasts for the object's life, so Deserialize fills it
        /// in place instead of replacing it.
        /// </summary>
        public readonly Dictionary<int, int> items = new Dictionary<int, int>();

        public PurchaseStatistics()
        {

        }

       #region overrides
       public override string ToString()
        {
            var result = new StringBuilder(base.ToString() + "| ");
            result.Append("id: " + id.ToString());
            result.Append(", productId: " + productId);
            result.Append(", dateTime: " + time.ToString());
            result.Append(", currency: " + currency.ToString());
            result.Append(", cost: " + cost);
            result.Append(", balance: " + balance.ToString());
            if (items != null)
            {
                result.Append(" items: " + items.Count);
                // Each entry is appended in the form " item[id: 5, count: 2],".
                foreach (var pair in items)
                    result.Append($" item[id: {pair.Key.ToString()}, count: {pair.Value.ToString()}],");
            }

            return result.ToString();
        }

        public override void Serialize(BinaryWriter writer)
        {
            base.Serialize(writer);
            // productId and cost are written with no null fallback, and BinaryWriter.Write throws
            // on a null string, so both must be set.
            writer.Write(productId);
            writer.Write(cost);
            writer.Write(balance);
            items.Serialize(writer, (r, v) => r.Write(v), (r, v) => r.Write(v));
        }
        public override void Deserialize(BinaryReader reader)
        {
            base.Deserialize(reader);
            productId = reader.ReadString();
            cost = reader.ReadString();
            balance = reader.ReadUInt32();
            items.Deserialize(reader, r => r.ReadInt32(), r => r.ReadInt32());
        }
        #endregion
    }
}
