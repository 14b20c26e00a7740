using System.IO;
using UnityEngine;

/// <summary>
/// The part that the trigger boxes saved with the map's spawn data share: version, name, position,
/// rotation and the box collider's center and size. The caller writes/reads its own fields after it.
/// </summary>
public static class SavedTriggerBox
{
	public static void Save(BinaryWriter writer, byte version, CachedMonoBehaviour trigger)
	{
		writer.Write(version);
		NewStringSaver.Save(trigger.name, writer);
		UsefulServer.SerializeVector3(writer, trigger.CachedTransform.position);
		UsefulServer.SerializeVector3(writer, trigger.CachedTransform.eulerAngles);
		BoxCollider box = trigger.CachedGameObject.GetComponent<BoxCollider>();
		UsefulServer.SerializeVector3(writer, box != null ? box.center : Vector3.zero);
		UsefulServer.SerializeVector3(writer, box != null ? box.size : Vector3.one);
	}

	/// <summary>
	/// A new object with a trigger box and a T on it; its transform is locked against the spawn randomizer.
	/// </summary>
	public static T Load<T>(BinaryReader reader) where T : Component
	{
		reader.ReadByte();
		GameObject go = new GameObject(NewStringSaver.Load(reader));
		Transform transform = go.transform;
		transform.position = UsefulServer.DeSerializeVector3(reader);
		transform.eulerAngles = UsefulServer.DeSerializeVector3(reader);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = UsefulServer.DeSerializeVector3(reader);
		box.size = UsefulServer.DeSerializeVector3(reader);
		box.isTrigger = true;
		T trigger = go.AddComponent<T>();
		SpawnRandomizerServer.LockedTransforms.Add(transform);
		return trigger;
	}
}
