using System.IO;
using UnityEngine;

/// <summary>
/// A trap in a house: when the player first walks in it goes off, hurting the player for Damage and making a noise the mobs around hear.
/// It is saved with the special objects, so a fired trigger stays fired.
/// </summary>
public class HouseTrapTrigger : CachedMonoBehaviour
{
	private static byte version = 1;

	public string PrefabName = string.Empty;
	public float Damage = 25f;
	public float SoundRange = 30f;
	public float SoundMemoryTime = 15f;
	public float SoundAgressionPoints = 30f;

	private bool isTriggered;

	protected virtual void OnTriggerEnter(Collider col)
	{
		if (isTriggered || col.gameObject.layer != (int)CollisionLayer.Player)
			return;
		isTriggered = true;
		if (GameClient.HasPlayer)
			GameClient.player.PlayerData.ApplyDamage(CachedTransform, Damage, Debuffs.DamageType.PHYSICAL, false, DeathReason.UNKNOWN, false, false, 0f, null);
		AI.OnHeardSound(new HeardSoundData(SoundRange, CachedTransform.position, SoundMemoryTime, SoundAgressionPoints, true));
	}

	public static void Save(BinaryWriter writer, GameObject go)
	{
		HouseTrapTrigger trigger = go.GetComponent<HouseTrapTrigger>();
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
		HouseTrapTrigger prefab = Resources.Load<HouseTrapTrigger>(prefabName);
		if (prefab == null)
			return null;
		HouseTrapTrigger trigger = (HouseTrapTrigger)Instantiate(prefab, position, Quaternion.Euler(0f, yaw, 0f));
		trigger.PrefabName = prefabName;
		trigger.isTriggered = triggered;
		return trigger.CachedGameObject;
	}
}
