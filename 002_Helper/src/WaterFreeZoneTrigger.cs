/*
 * Counts, per zone type, how many trigger volumes of that type the player is currently inside, in
 * a static map that physics trigger callbacks update. IsPlayerInWaterFreeZone reads the map, and
 * GetNearestPuddleSqrDistance scans all live zones. Save and Load turn a zone into a box-collider
 * trigger stored in a versioned stream.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class WaterFreeZoneTrigger : CachedMonoBehaviour
{
	public enum ZoneTypes
	{
		WATER,
		ACID
	}

	private static HashSet<WaterFreeZoneTrigger> waterFreeZones = new HashSet<WaterFreeZoneTrigger>();

	public ZoneTypes ZoneType;

	/// <summary>
	/// Holds only types with a positive count; a type is removed when its count drops from 1.
	/// </summary>
	private static Dictionary<ZoneTypes, int> enteredWaterFreeZonesMap = new Dictionary<ZoneTypes, int>();

	/// <summary>
	/// Keeps repeated enter or exit events from counting one zone twice.
	/// </summary>
	private bool bEntered;

	private byte version = 2;

	/// <summary>
	/// When several types are active, it reports whichever key the dictionary enumerates first.
	/// With none it returns false and WATER.
	/// </summary>
	public static bool IsPlayerInWaterFreeZone(out ZoneTypes currentZoneType)
	{
		currentZoneType = ZoneTypes.WATER;
		if (enteredWaterFreeZonesMap.Count > 0)
		{
			foreach (KeyValuePair<ZoneTypes, int> item in enteredWaterFreeZonesMap)
			{
				currentZoneType = item.Key;
				break;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Uses horizontal distance only and returns float.MaxValue when no zone of that type exists.
	/// </summary>
	public static float GetNearestPuddleSqrDistance(Vector3 fromPosition, ZoneTypes puddleType)
	{
		float num = float.MaxValue;
		foreach (WaterFreeZoneTrigger waterFreeZone in waterFreeZones)
		{
			if (waterFreeZone.ZoneType != puddleType)
			{
				continue;
			}
			fromPosition.y = waterFreeZone.CachedTransform.position.y;
			float sqrMagnitude = (fromPosition - waterFreeZone.CachedTransform.position).sqrMagnitude;
			if (sqrMagnitude < num)
			{
				num = sqrMagnitude;
			}
		}
		return num;
	}

	private void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.layer == Layers.PlayerLayerIndex && !bEntered)
		{
			bEntered = true;
			registerZone();
		}
	}

	private void OnTriggerExit(Collider col)
	{
		if (col.gameObject.layer == Layers.PlayerLayerIndex && bEntered)
		{
			bEntered = false;
			removeRegisteredZone();
		}
	}

	private void Awake()
	{
		waterFreeZones.Add(this);
	}

	/// <summary>
	/// A zone destroyed while the player is inside must still drop its count, or the player would
	/// stay flagged.
	/// </summary>
	private void OnDestroy()
	{
		waterFreeZones.Remove(this);
		if (bEntered)
		{
			removeRegisteredZone();
		}
	}

	private void registerZone()
	{
		if (enteredWaterFreeZonesMap.ContainsKey(ZoneType))
		{
			enteredWaterFreeZonesMap[ZoneType]++;
		}
		else
		{
			enteredWaterFreeZonesMap.Add(ZoneType, 1);
		}
	}

	private void removeRegisteredZone()
	{
		int value = 0;
		if (enteredWaterFreeZonesMap.TryGetValue(ZoneType, out value))
		{
			if (value == 1)
			{
				enteredWaterFreeZonesMap.Remove(ZoneType);
			}
			else
			{
				enteredWaterFreeZonesMap[ZoneType]--;
			}
		}
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		NewStringSaver.Save(base.name, writer);
		UsefulServer.SerializeVector3(writer, CachedTransform.position);
		UsefulServer.SerializeVector3(writer, CachedTransform.eulerAngles);
		BoxCollider component = base.gameObject.GetComponent<BoxCollider>();
		UsefulServer.SerializeVector3(writer, component.center);
		UsefulServer.SerializeVector3(writer, component.size);
		writer.Write((byte)ZoneType);
	}

	/// <summary>
	/// Versions below 2 read the name with the obsolete string format. ZoneType is read only from
	/// version 1 on, otherwise it stays WATER.
	/// </summary>
	public static WaterFreeZoneTrigger Load(BinaryReader reader)
	{
		byte b = reader.ReadByte();
		string name = ((b < 2) ? ObsoleteStringSaver.Load(reader) : NewStringSaver.Load(reader));
		GameObject gameObject = new GameObject(name);
		Transform transform = gameObject.transform;
		transform.position = UsefulServer.DeSerializeVector3(reader);
		transform.eulerAngles = UsefulServer.DeSerializeVector3(reader);
		BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
		boxCollider.center = UsefulServer.DeSerializeVector3(reader);
		boxCollider.size = UsefulServer.DeSerializeVector3(reader);
		boxCollider.isTrigger = true;
		WaterFreeZoneTrigger waterFreeZoneTrigger = gameObject.AddComponent<WaterFreeZoneTrigger>();
        SpawnRandomizerServer.LockedTransforms.Add(transform);
        if (b >= 1)
		{
			waterFreeZoneTrigger.ZoneType = (ZoneTypes)reader.ReadByte();
		}
		gameObject.layer = 27;
		return waterFreeZoneTrigger;
	}
}
