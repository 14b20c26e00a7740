using System.IO;
using UnityEngine;

/// <summary>
/// An object of the map's spawn data placed as is: a prefab path, position and rotation. A
/// one-time object is not registered with the spawner. Files from spawn data version 8 on give
/// each record its own version byte (IsVersioningSupported).
/// </summary>
public class SpecialObject
{
	private const byte version = 1;

	public static bool IsVersioningSupported = true;

	public string prefab = string.Empty;
	public Vector3 pos;
	public Vector3 rot;
	public bool oneTime;

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(prefab);
		UsefulServer.SerializeVector3(writer, pos);
		UsefulServer.SerializeVector3(writer, rot);
		writer.Write(oneTime);
	}

	public void Load(BinaryReader reader)
	{
		if (IsVersioningSupported)
			reader.ReadByte();
		prefab = reader.ReadString();
		pos = UsefulServer.DeSerializeVector3(reader);
		rot = UsefulServer.DeSerializeVector3(reader);
		oneTime = reader.ReadBoolean();
	}
}
