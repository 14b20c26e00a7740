using System;
using System.IO;
using UnityEngine;

/// <summary>
/// One death of the player: why, when and where. Kept per location in the player's data.
/// </summary>
public class DeathDescription
{
	private const byte version = 1;

	public DeathReason Reason = DeathReason.UNKNOWN;
	public DateTime DTime;
	public Vector3 Position;

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write((int)Reason);
		writer.Write(DTime.Ticks);
		writer.Write(Position.x);
		writer.Write(Position.y);
		writer.Write(Position.z);
	}

	public void Load(BinaryReader reader)
	{
		reader.ReadByte();
		Reason = (DeathReason)reader.ReadInt32();
		DTime = new DateTime(reader.ReadInt64());
		Position = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
	}
}
