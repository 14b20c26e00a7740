/*
 * Frames a typed message: a header of one type byte and a uint id, then a uint length and the raw
 * content bytes. Each new Packet takes the next value of a shared static counter as its id, and
 * Deserialize replaces that id with the one received. Header handling is virtual so that derived
 * packets can add fields, but SerializeHeader and DeserializeHeader must stay mirror images of
 * each other.
 */
using System;
using System.IO;
using System.Threading;

namespace CommonNetwork
{
    public class Packet : ISerializable
    {
        private static int _idCounter;

        public PacketType type;
        public uint id;

        public byte[] content;

        public Packet()
        {
            // Interlocked makes the increment atomic across threads. After int.MaxValue the
            // counter wraps to int.MinValue, which the cast turns into 2147483648.
            id = (uint)Interlocked.Increment(ref _idCounter);
        }

        public override string ToString()
        {
            var length = content == null ? string.Empty : content.Length.ToString();
            return string.Format("Packet {0}, {1}, content: {2}", id.ToString(), type.ToString(), length);
        }

        public void Serialize(BinaryWriter writer)
        {
            // This check runs before the header is written, so a failure leaves nothing partial in
            // the stream.
            if (content == null)
                throw new ArgumentNullException("content");

            SerializeHeader(writer);
            writer.Write((uint)content.Length);
            writer.Write(content);
        }

        public void Deserialize( BinaryReader reader )
        {
            DeserializeHeader(reader);
            var len = reader.ReadUInt32( );
            content = ReadContent( reader, len );
        }

        private static byte[] ReadContent( BinaryReader reader, uint length )
        {
            // Lengths above int.MaxValue are rejected because the remaining count and the buffer
            // sizes are int.
            if( length > int.MaxValue )
                throw new ArgumentOutOfRangeException( "length" );

            using( var buffer = new MemoryStream( ) )
            {
                var remaining = ( int )length;
                while( 0 < remaining )
                {
                    // Reads in chunks of at most 81920 bytes and stops early if the stream ends,
                    // so the array can be shorter than length.
                    var chunk = reader.ReadBytes( Math.Min( remaining, 81920 ) );
                    if( 0 == chunk.Length )
                        break;
                    buffer.Write( chunk, 0, chunk.Length );
                    remaining -= chunk.Length;
                }
                return buffer.ToArray( );
            }
        }

        protected virtual void SerializeHeader( BinaryWriter writer )
        {
            writer.Write( ( byte )type );
            writer.Write( id );
        }

        protected virtual void DeserializeHeader(BinaryReader reader)
        {
            type = (PacketType)reader.ReadByte();
            id = reader.ReadUInt32();
        }
    }
}
