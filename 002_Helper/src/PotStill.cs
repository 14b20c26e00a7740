using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A pot still: it brews the pot still recipes handed to it. While the player stands in its trigger and sees it, PlayerData.IsNearPotStill is set.
/// </summary>
public class PotStill : Construction
{
	public static List<PotStill> AllPotStills = new List<PotStill>();

	private static byte version = 0;
	private bool bLoaded;
	private bool bHasPlayerInside;
	private bool bIsNear;

	public static PotStill GetNearest(Vector3 position, bool bCheckPlayerVisibility, out float nearestSqrDistance)
	{
		PotStill nearest = null;
		nearestSqrDistance = float.MaxValue;
		for (int i = 0; i < AllPotStills.Count; i++)
		{
			PotStill station = AllPotStills[i];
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

	public static void GetPotStills(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		if (FPSPlayer.Instance == null)
			return;
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;
		for (int i = 0; i < AllPotStills.Count; i++)
		{
			PotStill station = AllPotStills[i];
			position.y = station.CachedTransform.position.y;
			float sqrDistance = (position - station.CachedTransform.position).sqrMagnitude;
			if (sqrDistance >= minSquareDistance && sqrDistance <= maxSquareDistance)
				objectsList.Add(new ConstructionData(station.CachedTransform, sqrDistance, ConstructionData.ConstructionTypes.POT_STILL, true));
		}
	}

	public static int GetPotStillsCount(int itemID)
	{
		int count = 0;
		for (int i = 0; i < AllPotStills.Count; i++)
		{
			if (AllPotStills[i].ItemID == itemID)
				count++;
		}
		return count;
	}

	public override RecipeData.Types GetConstructionType()
	{
		return RecipeData.Types.POT_STILL;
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
			GameClient.player.PlayerData.IsNearPotStill = bNewState;
		}
	}

	protected override void Start()
	{
		base.Start();
		if (!bLoaded && GameClient.HasPlayer)
		{
			GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.PotStill);
			bLoaded = true;
		}
		AllPotStills.Add(this);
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
			GameClient.player.PlayerData.IsNearPotStill = false;
		}
		AllPotStills.Remove(this);
	}

	public static void Save(BinaryWriter writer, GameObject go)
	{
		writer.Write(version);
		PotStill station = go.GetComponent<PotStill>();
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
		PotStill station = loadedGO.GetComponent<PotStill>();
		if (station == null)
			station = loadedGO.AddComponent<PotStill>();
		station.PrefabName = prefabName;
		station.ItemID = reader.ReadInt32();
		station.IsPlacedManually = reader.ReadBoolean();
		station.ManualConstructionItemID = -1;
		station.bLoaded = true;
		return station.CachedGameObject;
	}
}
