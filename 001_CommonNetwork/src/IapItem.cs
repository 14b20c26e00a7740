/*
 * Extends ShopItemBase with a uint amount and an entity id, appended after the base fields in
 * Serialize and read in the same order in Deserialize.
 */
using System.IO;

namespace CommonNetwork
{
    public class IapItem : ShopItemBase
    {
        public uint amount;
        public string entityId;
        public IapItem( ) : base()
        {

        }

        public override void Deserialize(System.IO.BinaryReader reader)
        {
            base.Deserialize(reader);
            amount = reader.ReadUInt32( );
            entityId = reader.ReadString( );
        }

        public override void Serialize( System.IO.BinaryWriter writer )
        {
            base.Serialize(writer);
            writer.Write(amount);
            // A null entityId is written as an empty string, so it comes back as "" rather than
            // null.
            writer.Write(entityId ?? string.Empty);
        }
    }
}
