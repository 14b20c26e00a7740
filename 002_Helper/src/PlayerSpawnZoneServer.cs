using System.IO;
using UnityEngine;

/// <summary>
/// A box of the map where the player can start (position, Width x Depth, facing Yaw). Spawn
/// puts the player at a random free point of it, on the ground.
/// </summary>
public class PlayerSpawnZoneServer
{
	private const byte version = 1;
	private const int Attempts = 10;

	public Vector3 position;
	public float Width = 1f;
	public float Depth = 1f;
	public float Yaw;
	public bool IsEnabled = true;

	/// <summary>Only enabled zones with an area can take the player.</summary>
	public bool CheckSpawn()
	{
		return IsEnabled && Width > 0f && Depth > 0f;
	}

	public void Spawn(float collisionModifier, LayerMask layers)
	{
		if (FPSPlayer.Instance == null)
			return;
		FPSPlayer.Instance.TeleportToPosition(FindFreePoint(position, Width, Depth, collisionModifier, layers));
		FPSPlayer.Instance.CachedTransform.rotation = Quaternion.Euler(0f, Yaw, 0f);
	}

	/// <summary>
	/// A random point of the box that no collider of the layers occupies, lifted onto the ground
	/// when the ground is found; the box centre when every attempt is taken.
	/// </summary>
	public static Vector3 FindFreePoint(Vector3 center, float width, float depth, float collisionModifier, LayerMask layers)
	{
		float radius = 0.5f * Mathf.Max(collisionModifier, 0.01f);
		for (int i = 0; i < Attempts; i++)
		{
			Vector3 point = center + new Vector3(Random.Range(-width, width) * 0.5f, 0f, Random.Range(-depth, depth) * 0.5f);
			RaycastHit hit;
			if (Physics.Raycast(point + Vector3.up * 50f, Vector3.down, out hit, 100f, layers.value))
				point.y = hit.point.y + 0.1f;
			if (Physics.OverlapSphere(point + Vector3.up * (radius + 0.1f), radius, layers.value).Length == 0)
				return point;
		}
		return center;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(position.x); writer.Write(position.y); writer.Write(position.z);
		writer.Write(Width);
		writer.Write(Depth);
		writer.Write(Yaw);
		writer.Write(IsEnabled);
	}

	public void Load(BinaryReader reader)
	{
		reader.ReadByte();
		position = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
		Width = reader.ReadSingle();
		Depth = reader.ReadSingle();
		Yaw = reader.ReadSingle();
		IsEnabled = reader.ReadBoolean();
	}
}
