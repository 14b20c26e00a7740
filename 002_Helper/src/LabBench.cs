using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A lab bench: it finishes the lab recipes handed to it. While the player stands in its trigger and sees it, PlayerData.IsNearLabBench is set.
/// </summary>
public class LabBench : Construction
{
	public static List<LabBench> AllLabBenches = new List<LabBench>();

	private static byte version = 0;
	private bool bLoaded;
	private bool bHasPlayerInside;
	private bool bIsNear;

	public static LabBench GetNearest(Vector3 position, bool bCheckPlayerVisibility, out float nearestSqrDistance)
	{
		LabBench nearest = null;
		nearestSqrDistance = float.MaxValue;
		for (int i = 0; i < AllLabBenches.Count; i++)
		{
			LabBench station = AllLabBenches[i];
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

	public static void GetLabBenches(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		if (FPSPlayer.Instance == null)
			return;
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;
		for (int i = 0; i < AllLabBenches.Count; i++)
		{
			LabBench station = AllLabBenches[i];
			position.y = station.CachedTransform.position.y;
			float sqrDistance = (position - station.CachedTransform.position).sqrMagnitude;
			if (sqrDistance >= minSquareDistance && sqrDistance <= maxSquareDistance)
				objectsList.Add(new ConstructionData(station.CachedTransform, sqrDistance, ConstructionData.ConstructionTypes.LAB_BENCH, true));
		}
	}

	public static int GetLabBenchesCount(int itemID)
	{
		int count = 0;
		for (int i = 0; i < AllLabBenches.Count; i++)
		{
			if (AllLabBenches[i].ItemID == itemID)
				count++;
		}
		return count;
	}

	public override RecipeData.Types GetConstructionType()
	{
		return RecipeData.Types.LAB_BENCH;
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
			GameClient.player.PlayerData.IsNearLabBench = bNewState;
		}
	}

	protected override void Start()
	{
		base.Start();
		if (!bLoaded && GameClient.HasPlayer)
		{
			GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.LabBench);
			bLoaded = true;
		}
		AllLabBenches.Add(this);
	}

	protected override void OnUpdate(float sqrDistanceToPlayer)
	{
		checkState();
	}

	public void OnTriggerEnter(Collider col)
	{
		if (!bHasPlayerInside && col.gameObject.layer == 11)
		{
			bHasPlayerInside = true;
			checkState();
		}
	}

	public void OnTriggerExit(Collider col)
	{
		if (bHasPlayerInside && col.gameObject.layer == 11)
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
			GameClient.player.PlayerData.IsNearLabBench = false;
		}
		AllLabBenches.Remove(this);
	}

	public static void Save(BinaryWriter writer, GameObject go)
	{
		writer.Write(version);
		LabBench station = go.GetComponent<LabBench>();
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
		LabBench station = loadedGO.GetComponent<LabBench>();
		if (station == null)
			station = loadedGO.AddComponent<LabBench>();
		station.PrefabName = prefabName;
		station.ItemID = reader.ReadInt32();
		station.IsPlacedManually = reader.ReadBoolean();
		station.ManualConstructionItemID = -1;
		station.bLoaded = true;
		return station.CachedGameObject;
	}
}
