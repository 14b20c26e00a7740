using System.IO;
using UnityEngine;

/// <summary>
/// When the player first walks into the house, the mobs of spawn zone SpawnZoneID appear in it (once).
/// It is saved with the special objects, so a fired trigger stays fired.
/// </summary>
public class HouseSpawnerTrigger : CachedMonoBehaviour
{
	private static byte version = 1;

	public string PrefabName = string.Empty;
	public int SpawnZoneID = -1;
	public float Width = 6f;
	public float Depth = 6f;

	private bool isTriggered;

	protected virtual void OnTriggerEnter(Collider col)
	{
		if (isTriggered || col.gameObject.layer != (int)CollisionLayer.Player)
			return;
		isTriggered = true;
		SpawnRandomizerServer spawner = new SpawnRandomizerServer();
		spawner.SelectedZone = SpawnZoneID;
		spawner.position = CachedTransform.position;
		spawner.Width = Width;
		spawner.Depth = Depth;
		spawner.SpawnType = SpawnZoneType.Once;
		spawner.JustSpawnItThere = false;
		if (MasterSpawner.S != null && DayController.S != null && GameClient.HasPlayer)
			MasterSpawner.S.SpawnSpecificSpawner(spawner, false, DayController.S.CurrentHour, GameClient.player.PlayerData.Day, false);
	}

	public static void Save(BinaryWriter writer, GameObject go)
	{
		HouseSpawnerTrigger trigger = go.GetComponent<HouseSpawnerTrigger>();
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
		HouseSpawnerTrigger prefab = Resources.Load<HouseSpawnerTrigger>(prefabName);
		if (prefab == null)
			return null;
		HouseSpawnerTrigger trigger = (HouseSpawnerTrigger)Instantiate(prefab, position, Quaternion.Euler(0f, yaw, 0f));
		trigger.PrefabName = prefabName;
		trigger.isTriggered = triggered;
		return trigger.CachedGameObject;
	}
}
