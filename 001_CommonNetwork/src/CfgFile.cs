/*
 * Holds a named byte payload together with a recorded uncompressed length, and moves it over a
 * binary stream. Serialize writes the name, the length, a byte count and then the bytes.
 * Deserialize reads the same fields in that order and uses ReadContent to pull the bytes in
 * bounded chunks.
 */
using System;
using System.IO;

namespace CommonNetwork
{
    public class CfgFile : ISerializable
    {
        public string localName;
        public int uncompressedLength;

        public byte[] content;

        public CfgFile()
        {


        }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(localName);
            writer.Write(uncompressedLength);
            // The byte count goes before the bytes so Deserialize knows how many to read; an empty
            // array writes only the count 0.
            writer.Write(content.Length);
            if (0 < content.Length)
                writer.Write(content);
        }

        public void Deserialize(BinaryReader reader)
        {
            localName = reader.ReadString();
            uncompressedLength = reader.ReadInt32();
            var numBytes = reader.ReadInt32();
            // A zero count yields an empty array without touching the stream again.
            if (0 == numBytes)
                content = new byte[] { };
            else
                content = ReadContent(reader, numBytes);
        }

        private static byte[] ReadContent(BinaryReader reader, int count)
        {
            if (count < 0)
                throw new ArgumentOutOfRangeException("count");

            using (var buffer = new MemoryStream())
            {
                var remaining = count;
                while (0 < remaining)
                {
                    // Reads at most 81920 bytes per pass, so for count 200000 the passes are
                    // 81920, 81920 and 36160. ReadBytes returns an empty array at end of stream,
                    // which stops the loop, so the result can then be shorter than count.
                    var chunk = reader.ReadBytes(Math.Min(remaining, 81920));
                    if (0 == chunk.Length)
                        break;
                    buffer.Write(chunk, 0, chunk.Length);
                    remaining -= chunk.Length;
                }
                return buffer.ToArray();
            }
        }
    }
}
