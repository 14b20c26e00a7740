using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// Binary helpers for saves and scene data: vectors, curves, packed flags, and the encoded block
/// that player saves are written in.
/// </summary>
public static class UsefulServer
{
	private const byte EncodedDataVersion = 1;
	private const int HashLength = 32;

	#region Encoded data

	/// <summary>
	/// Writes what saveAction writes as one encoded block: version byte, int32 length, the data
	/// XOR'ed with a key stream made from GameClient.Salt, then a SHA-256 over the salt and the
	/// plain data, which LoadEncodedData checks.
	/// </summary>
	public static void SaveEncodedData(Action<BinaryWriter> saveAction, BinaryWriter writer)
	{
		byte[] plain;
		using (MemoryStream stream = new MemoryStream())
		{
			using (BinaryWriter blockWriter = new BinaryWriter(stream))
			{
				saveAction(blockWriter);
				blockWriter.Flush();
				plain = stream.ToArray();
			}
		}
		byte[] hash = computeHash(plain);
		applyKeyStream(plain);
		writer.Write(EncodedDataVersion);
		writer.Write(plain.Length);
		writer.Write(plain);
		writer.Write(hash);
	}

	/// <summary>
	/// Reads a block that SaveEncodedData wrote and hands its data to loadAction. False, without
	/// calling loadAction, when the block is cut short, of an unknown version or fails its check;
	/// false as well when loadAction throws.
	/// </summary>
	public static bool LoadEncodedData(Action<BinaryReader> loadAction, BinaryReader reader)
	{
		byte[] data;
		try
		{
			byte blockVersion = reader.ReadByte();
			if (blockVersion != EncodedDataVersion)
			{
				Debug.LogError("Encoded data of unknown version " + blockVersion);
				return false;
			}
			int length = reader.ReadInt32();
			if (length < 0)
			{
				return false;
			}
			data = reader.ReadBytes(length);
			byte[] hash = reader.ReadBytes(HashLength);
			if (data.Length != length || hash.Length != HashLength)
			{
				Debug.LogError("Encoded data is cut short");
				return false;
			}
			applyKeyStream(data);
			if (!CryptographicOperations.FixedTimeEquals(hash, computeHash(data)))
			{
				Debug.LogError("Encoded data failed its check");
				return false;
			}
		}
		catch (Exception ex)
		{
			Debug.LogError("Failed to read encoded data: " + ex.Message);
			return false;
		}

		try
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				using (BinaryReader blockReader = new BinaryReader(stream))
				{
					loadAction(blockReader);
				}
			}
			return true;
		}
		catch (Exception ex)
		{
			Debug.LogError("Failed to load encoded data: " + ex);
			return false;
		}
	}

	private static byte[] computeHash(byte[] plain)
	{
		using (SHA256 sha = SHA256.Create())
		{
			byte[] salt = GameClient.Salt;
			sha.TransformBlock(salt, 0, salt.Length, null, 0);
			sha.TransformFinalBlock(plain, 0, plain.Length);
			return sha.Hash;
		}
	}

	/// <summary>
	/// XORs the data in place with blocks of SHA-256(salt, block index); applying it twice gives the
	/// data back.
	/// </summary>
	private static void applyKeyStream(byte[] data)
	{
		byte[] salt = GameClient.Salt;
		byte[] input = new byte[salt.Length + 4];
		Buffer.BlockCopy(salt, 0, input, 0, salt.Length);
		using (SHA256 sha = SHA256.Create())
		{
			for (int offset = 0, block = 0; offset < data.Length; offset += HashLength, block++)
			{
				input[salt.Length] = (byte)block;
				input[salt.Length + 1] = (byte)(block >> 8);
				input[salt.Length + 2] = (byte)(block >> 16);
				input[salt.Length + 3] = (byte)(block >> 24);
				byte[] key = sha.ComputeHash(input);
				int count = Math.Min(HashLength, data.Length - offset);
				for (int i = 0; i < count; i++)
				{
					data[offset + i] ^= key[i];
				}
			}
		}
	}

	#endregion

	#region Values

	public static void SerializeVector3(BinaryWriter writer, Vector3 value)
	{
		writer.Write(value.x);
		writer.Write(value.y);
		writer.Write(value.z);
	}

	public static Vector3 DeSerializeVector3(BinaryReader reader)
	{
		float x = reader.ReadSingle();
		float y = reader.ReadSingle();
		float z = reader.ReadSingle();
		return new Vector3(x, y, z);
	}

	public static void SerializeVector2(BinaryWriter writer, Vector2 value)
	{
		writer.Write(value.x);
		writer.Write(value.y);
	}

	public static Vector2 DeSerializeVector2(BinaryReader reader)
	{
		float x = reader.ReadSingle();
		float y = reader.ReadSingle();
		return new Vector2(x, y);
	}

	/// <summary>
	/// Layout: int32 key count, then per key time, value, in tangent and out tangent.
	/// </summary>
	public static void SerializeCurve(BinaryWriter writer, AnimationCurve curve)
	{
		Keyframe[] keys = curve != null ? curve.keys : new Keyframe[0];
		writer.Write(keys.Length);
		for (int i = 0; i < keys.Length; i++)
		{
			writer.Write(keys[i].time);
			writer.Write(keys[i].value);
			writer.Write(keys[i].inTangent);
			writer.Write(keys[i].outTangent);
		}
	}

	public static AnimationCurve DeSerializeCurve(BinaryReader reader)
	{
		int count = reader.ReadInt32();
		Keyframe[] keys = new Keyframe[count];
		for (int i = 0; i < count; i++)
		{
			float time = reader.ReadSingle();
			float value = reader.ReadSingle();
			float inTangent = reader.ReadSingle();
			float outTangent = reader.ReadSingle();
			keys[i] = new Keyframe(time, value, inTangent, outTangent);
		}
		return new AnimationCurve(keys);
	}

	/// <summary>
	/// Packs up to eight flags into one byte, the first flag in the lowest bit.
	/// </summary>
	public static void SerializeBoolsToByte(BinaryWriter writer, params bool[] values)
	{
		if (values.Length > 8)
		{
			throw new ArgumentException("At most 8 flags fit in a byte");
		}
		byte packed = 0;
		for (int i = 0; i < values.Length; i++)
		{
			if (values[i])
			{
				packed |= (byte)(1 << i);
			}
		}
		writer.Write(packed);
	}

	/// <summary>
	/// Unpacks a byte written by SerializeBoolsToByte into eight flags.
	/// </summary>
	public static bool[] DeSerializeBoolsToByte(BinaryReader reader)
	{
		byte packed = reader.ReadByte();
		bool[] values = new bool[8];
		for (int i = 0; i < values.Length; i++)
		{
			values[i] = (packed & (1 << i)) != 0;
		}
		return values;
	}

	#endregion
}
