/*
 * Extension methods that turn ISerializable objects, collections and dictionaries into
 * BinaryWriter byte layouts and read them back with BinaryReader. Each reader mirrors a writer.
 * Both use a length prefix followed by items handled either by the item's own
 * Serialize/Deserialize or by caller-supplied delegates, so a type's Serialize and Deserialize
 * must touch its fields in the same order. The collection and dictionary readers add into the
 * target instead of replacing its contents, so callers clear the target first when they want a
 * fresh copy. Collections use an Int32 count prefix and dictionaries a UInt16 one, so a stream
 * written by one helper can only be read by its counterpart.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

namespace CommonNetwork
{
	#region ISerializable extensions
	public static class SerializationExtensions
	{
		#region Serialization
		/// <summary>
		/// Returns every byte the object's own Serialize wrote into an in-memory stream. The array
		/// is taken before the writer and stream are disposed.
		/// </summary>
		public static byte[] SerializeToBytes( this ISerializable toSerialize )
		{
			if (toSerialize == null) throw new ArgumentNullException("toSerialize");
			using (var result = new MemoryStream())
			{
				using (var writer = new BinaryWriter(result))
				{
					toSerialize.Serialize(writer);
					result.Seek(0, SeekOrigin.Begin); // if got crash here - you should override Serialize() method of your class.
					return result.ToArray();
				}
			}
		}

		/// <summary>
		/// Deserializes instance of T with given reader.
		/// If <paramref name="toDeserialize"/> is null new instance will be created.
		/// </summary>
		public static T DeserializeWith<T>( this T toDeserialize, BinaryReader reader ) where T : ISerializable, new()
		{
			if (reader == null) throw new ArgumentNullException("reader");
			// Only a reference-type T can be null here. In that case the instance created through
			// the new() constraint is filled and returned, so callers must use the return value.
			if (toDeserialize == null) toDeserialize = new T();
			toDeserialize.Deserialize(reader);
			return toDeserialize;
		}

		/// <summary>
		/// Deserializes instance of T from given byte array.
		/// </summary>
		public static T DeserializeFrom<T>( this T toDeserialize, byte[] bytes ) where T : ISerializable, new()
		{
			// Null and empty input are both rejected before any stream is opened.
			if (bytes == null || bytes.Length == 0) throw new ArgumentException( "bytes" );
			using (var input = new MemoryStream( bytes ))
			using (var reader = new BinaryReader( input ))
				return toDeserialize.DeserializeWith( reader );
		}

		/// <summary>
		/// Creates new instances of Titem and tries to deserialize it with reader.
		/// </summary>
		public static Tcollection DeserializeCollectionWith<Tcollection, Titem>( this Tcollection toDeserialize, BinaryReader reader ) 
			where Tcollection : ICollection<Titem> where Titem : ISerializable, new()
		{
			if (toDeserialize == null) throw new ArgumentNullException("toDeserialize");
			if (reader == null) throw new ArgumentNullException("reader");

			// A zero or negative count adds nothing. Items are appended after whatever the
			// collection already holds, and each one is freshly constructed and filled by its own
			// Deserialize.
			int count = reader.ReadInt32();
			for (int i = 0; i < count; ++i)
			{
				Titem item = new Titem();
				item.Deserialize(reader);
				toDeserialize.Add(item);
			}

			return toDeserialize;
		}

		/// <summary>
		/// The same as above for a collection whose item type is known from the collection.
		/// </summary>
		public static ICollection<T> DeserializeCollectionWith<T>( this ICollection<T> toDeserialize, BinaryReader reader ) where T : ISerializable, new()
		{
			// Binds Tcollection to ICollection<T>, so callers need not spell out both type
			// arguments.
			return toDeserialize.DeserializeCollectionWith<ICollection<T>, T>( reader );
		}

		/// <summary>
		/// Writes the layout DeserializeCollectionWith reads: Int32 count, then each item's own fields.
		/// </summary>
		public static void SerializeCollectionWith<T>( this ICollection<T> toSerialize, BinaryWriter writer ) where T : ISerializable
		{
			// Delegates to the generic Serialize<T> below, which writes an Int32 count and then
			// each item. This keeps the layout identical to what DeserializeCollectionWith reads
			// back.
			toSerialize.Serialize( writer, ( w, item ) => item.Serialize( w ) );
		}

		public static IDictionary<Tkey, Tvalue> Serialize<Tkey, Tvalue>( this IDictionary<Tkey, Tvalue> from, BinaryWriter writer, Action<BinaryWriter, Tkey> serializeKey, Action<BinaryWriter, Tvalue> serializeValue )
		{
			if (from == null) throw new ArgumentNullException( "from" );
			if (writer == null) throw new ArgumentNullException( "writer" );
			if (serializeKey == null) throw new ArgumentNullException( "serializeKey" );
			if (serializeValue == null) throw new ArgumentNullException( "serializeValue" );

			// The dictionary count is a two-byte UInt16, unlike the Int32 count used for
			// collections, and Deserialize below reads the same width. Pairs are written key
			// first, then value, in enumeration order.
			writer.Write( (UInt16)from.Count );
			foreach(var pair in from )
			{
				serializeKey( writer, pair.Key );
				serializeValue( writer, pair.Value );
			}
			return from;
		}

		public static IDictionary<Tkey, Tvalue> Deserialize<Tkey, Tvalue>( this IDictionary<Tkey, Tvalue> to, BinaryReader reader, Func<BinaryReader, Tkey> deserializeKey, Func<BinaryReader, Tvalue> deserializeValue )
		{
			if (reader == null) throw new ArgumentNullException( "reader" );
			if (deserializeKey == null) throw new ArgumentNullException( "deserializeKey" );
			if (deserializeValue == null) throw new ArgumentNullException( "deserializeValue" );

			// A fresh dictionary is created for a null target, but it reaches the caller only
			// through the return value.
			if (to == null)
				to = new Dictionary<Tkey, Tvalue>();

			UInt16 count = reader.ReadUInt16();
			while (count > 0)
			{
				var key = deserializeKey(reader);
				var value = deserializeValue(reader);
				// Indexer assignment is used instead of Add. A duplicate key read later overwrites
				// the earlier value instead of throwing, and keys already present in the target
				// are replaced.
				to[key] = value;
				--count;
			}

			return to;
		}

		/// <summary>
		/// Produces a byte array from an ad-hoc sequence of writes, the same way SerializeToBytes
		/// does for an ISerializable.
		/// </summary>
		public static byte[] ToByteArray( this Action<BinaryWriter> action )
		{
			using (var result = new MemoryStream())
			{
				using (var writer = new BinaryWriter(result))
				{
					action(writer);
					result.Seek(0, SeekOrigin.Begin);
					return result.ToArray();
				}
			}
		}

		public static void Serialize<T>( this ICollection<T> toSerialize, BinaryWriter writer, Action<BinaryWriter, T> serializeItem )
		{
			if (toSerialize == null) throw new ArgumentNullException("toSerialize");
			if (writer == null) throw new ArgumentNullException("writer");
			if (serializeItem == null) throw new ArgumentNullException("serializeItem");


			int count = toSerialize.Count;
			// The count is written once, before enumeration. serializeItem must produce exactly
			// what the matching deserializeItem consumes; for example, ShopItemBase writes each
			// game mode as one byte and reads one byte back.
			writer.Write( count );
			foreach (var item in toSerialize)
				serializeItem( writer, item );
		}

		public static void Deserialize<T>( this ICollection<T> toDeserialize, BinaryReader reader, Func<BinaryReader, T> deserializeItem )
		{
			if (toDeserialize == null) throw new ArgumentNullException("toSerialize");
			if (reader == null) throw new ArgumentNullException("reader");
			if (deserializeItem == null) throw new ArgumentNullException("serializeItem");

			// Reads the Int32 count written by Serialize<T>. Items are added to the existing
			// contents, so for a HashSet, repeated values collapse into one entry.
			var itemsCount = reader.ReadInt32();
			while (itemsCount > 0)
			{
				var item = deserializeItem( reader );
				toDeserialize.Add( item );
				--itemsCount;
			}
		}

		#endregion Serialization
	}
	#endregion ISerializable extensions
}
