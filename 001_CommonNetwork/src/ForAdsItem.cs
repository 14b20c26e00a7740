/*
 * Extends IapItem with a time interval, sent after the base fields as a double count of
 * milliseconds and rebuilt with TimeSpan.FromMilliseconds.
 */
using System;
using System.IO;

namespace CommonNetwork
{
    public class ForAdsItem : IapItem
    {
        public TimeSpan adInterval;

        public ForAdsItem() : base()
        {
            
        }

        public override void Serialize(BinaryWriter writer)
        {
            base.Serialize(writer);
            writer.Write(adInterval.TotalMilliseconds);
        }

        public override void Deserialize(BinaryReader reader)
        {
            base.Deserialize(reader);
            adInterval = TimeSpan.FromMilliseconds(reader.ReadDouble());
        }
    }
}
