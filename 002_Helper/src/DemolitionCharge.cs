/*
 * Counts down a placed charge, blows it up, and writes and restores it so the countdown survives a
 * save. Init copies the item's settings and sets detonationTime as an absolute Time.time, and
 * Update fires once after that moment. Save stores the remaining seconds rather than the absolute
 * time. Load turns them back into an absolute time on the current clock.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// A placed demolition charge: ActivationDelay after it is set it arms, DetonationDelay later it
/// explodes with the item's radius, damage and noise.
/// </summary>
public class DemolitionCharge : CachedMonoBehaviour
{
	private static byte version = 1;

	public string PrefabName = string.Empty;
	public int ItemID = -1;
	public float ActivationDelay = 5f;
	public float DetonationDelay = 2f;
	public float ExplosionRadius = 10f;
	public float ExplosionDamage = 500f;
	public float ExplosionSoundRange;
	public float ExplosionSoundAgressionPoints;
	public float ExplosionSoundMemoryTime;

	private float detonationTime;
	private bool isLoaded;

	public void Init(DemolitionChargeItem item)
	{
		PrefabName = item.PrefabName;
		ItemID = item.ID;
		ActivationDelay = item.ActivationDelay;
		DetonationDelay = item.DetonationDelay;
		ExplosionRadius = item.ExplosionRadius;
		ExplosionDamage = item.ExplosionDamage;
		ExplosionSoundRange = item.ExplosionSoundRange;
		ExplosionSoundAgressionPoints = item.ExplosionSoundAgressionPoints;
		ExplosionSoundMemoryTime = item.ExplosionSoundMemoryTime;
		// Example: set at Time.time 100 with delays of 5 and 2, it explodes at 107.
		detonationTime = Time.time + ActivationDelay + DetonationDelay;
	}

	protected virtual void Start()
	{
		if (GameClient.HasPlayer && !isLoaded)
			GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.DemolitionCharge);
	}

	protected virtual void Update()
	{
		// Zero means no detonation is pending, and clearing it before Explode keeps the blast to a
		// single frame.
		if (detonationTime > 0f && Time.time >= detonationTime)
		{
			detonationTime = 0f;
			ExplosiveObject.Explode(CachedTransform, ExplosionRadius, ExplosionDamage, ExplosionSoundRange, ExplosionSoundMemoryTime, ExplosionSoundAgressionPoints);
			Destroy(CachedGameObject);
		}
	}

	public static void Save(BinaryWriter writer, GameObject go)
	{
		DemolitionCharge charge = go.GetComponent<DemolitionCharge>();
		writer.Write(version);
		writer.Write(charge.PrefabName);
		writer.Write(charge.ItemID);
		Vector3 position = charge.CachedTransform.position;
		writer.Write(position.x); writer.Write(position.y); writer.Write(position.z);
		// Stored as time left: at Time.time 103 a charge due at 107 writes 4. A charge with no
		// pending detonation writes 0.
		writer.Write(charge.detonationTime > 0f ? charge.detonationTime - Time.time : 0f);
	}

	public static GameObject Load(BinaryReader reader)
	{
		reader.ReadByte();
		string prefabName = reader.ReadString();
		int itemID = reader.ReadInt32();
		Vector3 position = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
		float remaining = reader.ReadSingle();
		DemolitionCharge prefab = Resources.Load<DemolitionCharge>(prefabName);
		// Every field has already been read, so returning null here still leaves the stream at the
		// next record.
		if (prefab == null)
			return null;
		DemolitionCharge charge = (DemolitionCharge)Instantiate(prefab, position, Quaternion.identity);
		DemolitionChargeItem item = ShopsManager.S.GetAnyShopItem(itemID) as DemolitionChargeItem;
		// Init resets detonationTime from the full delays, so the saved remaining time must be
		// applied after it. Without the item, the prefab's own settings stay in place.
		if (item != null)
			charge.Init(item);
		charge.ItemID = itemID;
		charge.PrefabName = prefabName;
		// Example: 4 seconds left, loaded at Time.time 30, explodes at 34.
		charge.detonationTime = remaining > 0f ? Time.time + remaining : 0f;
		// Makes Start skip registering this charge with the player.
		charge.isLoaded = true;
		return charge.CachedGameObject;
	}
}
