/*
 * Extends IapItem with a uint cost, written after the base fields and read back from the same
 * position.
 */
using System.IO;

namespace CommonNetwork
{
    public class ForCrystalsItem : IapItem
    {
        public uint cost;

        public ForCrystalsItem() : base()
       {
            
        }

        public override void Serialize(BinaryWriter writer)
        {
            base.Serialize(writer);
            writer.Write(cost);
        }

        public override void Deserialize(BinaryReader reader)
        {
            base.Deserialize(reader);
            cost = reader.ReadUInt32();
        }
    }
}
