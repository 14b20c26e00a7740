/*
 * Extends ShopItemBase with an icon string and a string-to-uint items map, both written after the
 * base fields and read back in the same order.
 */
using System.IO;
using System.Collections.Generic;

namespace CommonNetwork
{
    public class IapSet : ShopItemBase
    {
        public string icon;
        public Dictionary<string, uint> items;

        public IapSet()
        {
        }

        public override void Serialize(BinaryWriter writer)
        {
            base.Serialize(writer);
            // Null icon and items are sent as empty values, so the reader always finds both
            // fields.
            writer.Write(icon ?? string.Empty);
            (items ?? new Dictionary<string, uint>()).Serialize(writer, (wr, k) => wr.Write(k), (wr, v) => wr.Write(v));
        }

        public override void Deserialize(BinaryReader reader)
        {
            base.Deserialize(reader);
            icon = reader.ReadString();

            // An existing dictionary is reused and emptied first, so entries from an earlier read
            // do not mix with the new ones.
            if (items == null)
                items = new Dictionary<string, uint>();
            else
                items.Clear();
            items.Deserialize(reader, rd => rd.ReadString(), rd => rd.ReadUInt32());
        }
    }
}
