using System.IO;
using UnityEngine;

/// <summary>
/// An interaction zone of old map files (before spawn data version 3). It is still read so the
/// stream stays in step; the zone itself does nothing any more.
/// </summary>
public class ObjectInteractionTrigger : CachedMonoBehaviour
{
	public int InteractionID = -1;

	public static ObjectInteractionTrigger Load(BinaryReader reader)
	{
		reader.ReadByte();
		string name = ObsoleteStringSaver.Load(reader);
		Vector3 position = UsefulServer.DeSerializeVector3(reader);
		Vector3 eulerAngles = UsefulServer.DeSerializeVector3(reader);
		Vector3 center = UsefulServer.DeSerializeVector3(reader);
		Vector3 size = UsefulServer.DeSerializeVector3(reader);
		int id = reader.ReadInt32();

		GameObject go = new GameObject(name);
		go.transform.position = position;
		go.transform.eulerAngles = eulerAngles;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = center;
		box.size = size;
		box.isTrigger = true;
		ObjectInteractionTrigger trigger = go.AddComponent<ObjectInteractionTrigger>();
		trigger.InteractionID = id;
		return trigger;
	}
}
