using System.IO;
using UnityEngine;

/// <summary>
/// A house trigger that fires once, when the player first walks in (what it does is the subclass's
/// Fire). It is saved with the special objects, so a fired trigger stays fired.
/// </summary>
public abstract class HouseTrigger<T> : CachedMonoBehaviour where T : HouseTrigger<T>
{
	private static byte version = 1;

	public string PrefabName = string.Empty;

	private bool isTriggered;

	protected abstract void Fire();

	protected virtual void OnTriggerEnter(Collider col)
	{
		if (isTriggered || col.gameObject.layer != (int)CollisionLayer.Player)
			return;
		isTriggered = true;
		Fire();
	}

	public static void Save(BinaryWriter writer, GameObject go)
	{
		T trigger = go.GetComponent<T>();
		writer.Write(version);
		writer.Write(trigger.PrefabName);
		Vector3 position = trigger.CachedTransform.position;
		writer.Write(position.x); writer.Write(position.y); writer.Write(position.z);
		writer.Write(trigger.CachedTransform.eulerAngles.y);
		writer.Write(trigger.isTriggered);
	}

	public static GameObject Load(BinaryReader reader)
	{
		reader.ReadByte();
		string prefabName = reader.ReadString();
		Vector3 position = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
		float yaw = reader.ReadSingle();
		bool triggered = reader.ReadBoolean();
		T prefab = Resources.Load<T>(prefabName);
		if (prefab == null)
			return null;
		T trigger = (T)Instantiate(prefab, position, Quaternion.Euler(0f, yaw, 0f));
		trigger.PrefabName = prefabName;
		trigger.isTriggered = triggered;
		return trigger.CachedGameObject;
	}
}
