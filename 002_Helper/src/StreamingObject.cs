using System.IO;
using UnityEngine;

/// <summary>
/// A spawned world object as the spawner keeps it: what it is, where, and (while its chunk is
/// loaded) the live game object. Spawn conditions say when a delayed object may appear: higher
/// than MaxHeight above its place is never, closer than MinDisappearSqrDist to the player or,
/// with CheckAngle, in the player's view (dot above MaxDotValue) is not yet.
/// </summary>
public class StreamingObject
{
	public ObjectType Kind = ObjectType.PREFAB;
	public int ObjectID = -1;
	public int Amount = 1;
	public string Prefab = string.Empty;
	public Vector3 Position;
	public Vector3 EulerAngles;
	public int SpawnerID = -1;
	public bool DestroyOffTime;
	public byte TimeFrom;
	public byte TimeTo = 24;
	public int RemovalQuestID = -1;
	public bool IsMarker;

	public float MaxHeight = float.MaxValue;
	public float MinDisappearSqrDist;
	public bool CheckAngle;
	public float MaxDotValue = 1f;
	public float StartAgression;
	public HeardSoundData? SoungAgressionData;

	public GameObject Instance;

	public bool IsAlive
	{
		get { return Instance != null; }
	}

	public void Save(BinaryWriter writer)
	{
		if (Instance != null)
		{
			Position = Instance.transform.position;
			EulerAngles = Instance.transform.eulerAngles;
		}
		writer.Write((int)Kind);
		writer.Write(ObjectID);
		writer.Write(Amount);
		writer.Write(Prefab);
		writer.Write(Position.x); writer.Write(Position.y); writer.Write(Position.z);
		writer.Write(EulerAngles.x); writer.Write(EulerAngles.y); writer.Write(EulerAngles.z);
		writer.Write(SpawnerID);
		writer.Write(DestroyOffTime);
		writer.Write(TimeFrom);
		writer.Write(TimeTo);
		writer.Write(RemovalQuestID);
	}

	public void Load(BinaryReader reader)
	{
		Kind = (ObjectType)reader.ReadInt32();
		ObjectID = reader.ReadInt32();
		Amount = reader.ReadInt32();
		Prefab = reader.ReadString();
		Position = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
		EulerAngles = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
		SpawnerID = reader.ReadInt32();
		DestroyOffTime = reader.ReadBoolean();
		TimeFrom = reader.ReadByte();
		TimeTo = reader.ReadByte();
		RemovalQuestID = reader.ReadInt32();
	}
}
