/*
 * Throwable explosive item whose blast settings are saved after the base record. Use turns it into
 * a live ExplosivePickup in the world. It loads the pickup prefab by name and picks a spot in
 * front of the player, snapping it first to the navigation mesh and then to the ground. It then
 * spawns, orients and activates the pickup and reports the outcome through the callback.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class ExplosiveItem : Item
{
	public float ActivationDelay;
	public float ExplosionDamage;
	public float DamageDelay;
	public float BlastForce;
	public float BlastSoundRange;
	public float BlastSoundAgressionPoints;
	public float BlastSoundMemoryTime;

	byte innerVersion = 0;

	public ExplosiveItem() { }

	public ExplosiveItem(Types type, int typeIndex = 0)
		: base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		return new ExplosiveItem()
		{
			ActivationDelay = ActivationDelay,
			ExplosionDamage = ExplosionDamage,
			DamageDelay = DamageDelay,
			BlastForce = BlastForce,
			BlastSoundRange = BlastSoundRange,
			BlastSoundAgressionPoints = BlastSoundAgressionPoints,
			BlastSoundMemoryTime = BlastSoundMemoryTime
		};
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override void Use(System.Action<bool> callback)
	{
		// Without a player there is no position to spawn from, so use fails at once.
		if (FPSPlayer.Instance == null)
		{
			if (callback != null)
				callback(false);
			return;
		}

		// The prefab path is "Pickups/" followed by PrefabName; if it cannot be loaded, an error
		// is logged and the callback gets false.
		GameObject prefab = Resources.Load<GameObject>("Pickups/" + PrefabName);
		if (prefab == null)
		{
			Debug.LogError("Can't spawn explosive pickup item - prefab " + PrefabName + " can't be loaded!");
			if (callback != null)
				callback(false);
			return;
		}

		// Start point: PlayerExplosivesSpawnDistance units along the player's facing direction.
		Vector3 position = FPSPlayer.Instance.CachedTransform.position + FPSPlayer.Instance.CachedTransform.forward * GameSettings.S.PlayerExplosivesSpawnDistance;

		// keep the spawn position on the navmesh
		if (AstarPath.active != null)
		{
			position = AstarPath.active.GetNearest(position).clampedPosition;
		}
		else
		{
			NavMeshHit navItem = new NavMeshHit();
			// Used when no A* graph is active: this searches Unity's navmesh within 10 units using
			// area mask 1. If nothing is found, the unsnapped point is kept.
			if (NavMesh.SamplePosition(position, out navItem, 10, 1))
				position = navItem.position;
		}

		// place on the ground surface
		position += FPSPlayer.Instance.CachedTransform.up * FPSPlayer.Instance.Collision.height * 2f;
		// The point was first raised by twice the player's collider height so the downward ray
		// starts above the surface. The ray only hits layers in the 5120 mask, and a hit replaces
		// only the height. On a miss, the raised point is used as is.
		RaycastHit raycastInfo = new RaycastHit();
		int RCLayerMask = 5120;
		if (Physics.Raycast(position, -FPSPlayer.Instance.CachedTransform.up, out raycastInfo, Mathf.Infinity, RCLayerMask))
		{
			position.y = raycastInfo.point.y;
		}

		// The spawned pickup gets this item's data, the chosen position and a parent from
		// G.S.GetObjectParent, and is turned toward the player before Activate runs.
		GameObject go = (GameObject)GameObject.Instantiate(prefab);
		ExplosivePickup explosiveItem = go.GetComponent<ExplosivePickup>();
		explosiveItem.SetItemData(this);
		explosiveItem.CachedTransform.position = position;
		explosiveItem.CachedTransform.parent = G.S.GetObjectParent(go);
		explosiveItem.CachedTransform.LookAt(FPSPlayer.Instance.CachedTransform);

		explosiveItem.Activate();
		if (callback != null)
			callback(true);
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
		writer.Write(ActivationDelay);
		writer.Write(ExplosionDamage);
		writer.Write(DamageDelay);
		writer.Write(BlastForce);
		writer.Write(BlastSoundRange);
		writer.Write(BlastSoundAgressionPoints);
		writer.Write(BlastSoundMemoryTime);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		byte localVersion = reader.ReadByte();
		ActivationDelay = reader.ReadSingle();
		ExplosionDamage = reader.ReadSingle();
		DamageDelay = reader.ReadSingle();
		BlastForce = reader.ReadSingle();
		BlastSoundRange = reader.ReadSingle();
		BlastSoundAgressionPoints = reader.ReadSingle();
		BlastSoundMemoryTime = reader.ReadSingle();
	}
}
