using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// What the built crafting stations (anvil, fumatory, lab bench, pot still) share: the list of built ones of a kind,
/// the nearest/indicator/count look-ups, the "player is near" flag while the player stands in the trigger and sees it,
/// and saving/loading. T is the station class itself, so each kind keeps its own list.
/// </summary>
public abstract class CraftingStation<T> : Construction where T : CraftingStation<T>
{
	protected static readonly List<T> Stations = new List<T>();

	private static byte version = 0;
	private bool bLoaded;
	private bool bHasPlayerInside;
	private bool bIsNear;

	/// <summary>How the player registers this station.</summary>
	protected abstract SpecialObjectType SpecialType { get; }

	/// <summary>Sets this kind's "near" flag on the player's data.</summary>
	protected abstract void SetPlayerNear(PlayerData playerData, bool bNear);

	protected static T FindNearest(Vector3 position, bool bCheckPlayerVisibility, out float nearestSqrDistance)
	{
		T nearest = null;
		nearestSqrDistance = float.MaxValue;
		for (int i = 0; i < Stations.Count; i++)
		{
			T station = Stations[i];
			if (bCheckPlayerVisibility && !station.IsVisibleByPlayer)
				continue;
			// Only the horizontal distance counts.
			position.y = station.CachedTransform.position.y;
			float sqrDistance = (station.CachedTransform.position - position).sqrMagnitude;
			if (sqrDistance <= nearestSqrDistance)
			{
				nearest = station;
				nearestSqrDistance = sqrDistance;
			}
		}
		return nearest;
	}

	protected static void CollectStations(float minSquareDistance, float maxSquareDistance, ConstructionData.ConstructionTypes type, ref BetterList<ConstructionData> objectsList)
	{
		if (FPSPlayer.Instance == null)
			return;
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;
		for (int i = 0; i < Stations.Count; i++)
		{
			T station = Stations[i];
			position.y = station.CachedTransform.position.y;
			float sqrDistance = (position - station.CachedTransform.position).sqrMagnitude;
			if (sqrDistance >= minSquareDistance && sqrDistance <= maxSquareDistance)
				objectsList.Add(new ConstructionData(station.CachedTransform, sqrDistance, type, true));
		}
	}

	protected static int CountStations(int itemID)
	{
		int count = 0;
		for (int i = 0; i < Stations.Count; i++)
		{
			if (Stations[i].ItemID == itemID)
				count++;
		}
		return count;
	}

	/// <summary>
	/// A batch handed over by the crafting queue is finished here: the player gets the result.
	/// </summary>
	public void AddCraftData(CraftedItemData craftData)
	{
		if (GameClient.HasPlayer)
			GameClient.player.CompleteItemCraft(craftData);
	}

	private void checkState()
	{
		bool bNewState = bHasPlayerInside && IsVisibleByPlayer;
		if (bIsNear != bNewState && GameClient.HasPlayer)
		{
			bIsNear = bNewState;
			SetPlayerNear(GameClient.player.PlayerData, bNewState);
		}
	}

	protected override void Start()
	{
		base.Start();
		if (!bLoaded && GameClient.HasPlayer)
		{
			GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialType);
			bLoaded = true;
		}
		Stations.Add((T)this);
	}

	protected override void OnUpdate(float sqrDistanceToPlayer)
	{
		checkState();
	}

	public void OnTriggerEnter(Collider col)
	{
		if (!bHasPlayerInside && col.gameObject.layer == Layers.PlayerLayerIndex)
		{
			bHasPlayerInside = true;
			checkState();
		}
	}

	public void OnTriggerExit(Collider col)
	{
		if (bHasPlayerInside && col.gameObject.layer == Layers.PlayerLayerIndex)
		{
			bHasPlayerInside = false;
			checkState();
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		bHasPlayerInside = false;
		if (bIsNear && GameClient.HasPlayer)
		{
			bIsNear = false;
			SetPlayerNear(GameClient.player.PlayerData, false);
		}
		Stations.Remove((T)this);
	}

	public static void Save(BinaryWriter writer, GameObject go)
	{
		writer.Write(version);
		T station = go.GetComponent<T>();
		writer.Write(station.PrefabName ?? string.Empty);
		writer.Write(station.ItemID);
		writer.Write(station.IsPlacedManually);
	}

	public static GameObject Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		string prefabName = reader.ReadString();
		GameObject prefab = Resources.Load<GameObject>(prefabName);
		GameObject loadedGO = prefab != null ? (GameObject)Instantiate(prefab) : new GameObject(prefabName);
		T station = loadedGO.GetComponent<T>();
		if (station == null)
			station = loadedGO.AddComponent<T>();
		station.PrefabName = prefabName;
		station.ItemID = reader.ReadInt32();
		station.IsPlacedManually = reader.ReadBoolean();
		station.ManualConstructionItemID = -1;
		station.bLoaded = true;
		return station.CachedGameObject;
	}
}
