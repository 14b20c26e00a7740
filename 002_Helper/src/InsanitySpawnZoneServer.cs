using System.IO;
using UnityEngine;

/// <summary>
/// A place an insane player can be warped to. MapZoneIndex ties it to one zone of the map
/// (-1: any). Spawn moves the player there if a free point is found.
/// </summary>
public class InsanitySpawnZoneServer
{
	private const byte version = 1;

	public Vector3 position;
	public float Width = 2f;
	public float Depth = 2f;
	public int MapZoneIndex = -1;

	public bool Spawn(float collisionModifier, LayerMask layers)
	{
		if (FPSPlayer.Instance == null)
			return false;
		Vector3 point = PlayerSpawnZoneServer.FindFreePoint(position, Width, Depth, collisionModifier, layers);
		float radius = 0.5f * Mathf.Max(collisionModifier, 0.01f);
		if (Physics.OverlapSphere(point + Vector3.up * (radius + 0.1f), radius, layers.value).Length > 0)
			return false;
		FPSPlayer.Instance.TeleportToPosition(point);
		return true;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(position.x); writer.Write(position.y); writer.Write(position.z);
		writer.Write(Width);
		writer.Write(Depth);
		writer.Write(MapZoneIndex);
	}

	public void Load(BinaryReader reader)
	{
		reader.ReadByte();
		position = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
		Width = reader.ReadSingle();
		Depth = reader.ReadSingle();
		MapZoneIndex = reader.ReadInt32();
	}
}
