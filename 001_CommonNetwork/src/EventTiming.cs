/*
 * Holds an id, a start instant, a duration and an optional repeat interval. All times are written
 * as tick counts, with a flag marking whether the interval is present.
 */
using System;
using System.IO;

namespace CommonNetwork
{
    public class EventTiming : ISerializable
    {
        public string id;
        public DateTime start;
        public TimeSpan duration;
        public TimeSpan? repeateInterval;

        public EventTiming()
        {

        }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(id);
            writer.Write( start.Ticks);
            writer.Write( duration.Ticks);
            // The flag tells Deserialize whether interval ticks follow; without it the reader
            // could not tell an absent interval from the next bytes.
            writer.Write( repeateInterval.HasValue);
            if (repeateInterval.HasValue)
                writer.Write(repeateInterval.Value.Ticks);
        }

        public void Deserialize(BinaryReader reader)
        {
            id = reader.ReadString();
            // Only the tick count travels, so the rebuilt DateTime has Kind Unspecified.
            start = new DateTime(reader.ReadInt64());
            duration = new TimeSpan(reader.ReadInt64());
            var hasInterval = reader.ReadBoolean();
            if( hasInterval )
            {
                repeateInterval = new TimeSpan(reader.ReadInt64());     
            }
        }
    }
}
