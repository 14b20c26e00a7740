using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A smokehouse: it cures the fumatory recipes handed to it. While the player stands in its trigger and sees it, PlayerData.IsNearFumatory is set.
/// </summary>
public class Fumatory : Construction
{
	public static List<Fumatory> AllFumatories = new List<Fumatory>();

	private static byte version = 0;
	private bool bLoaded;
	private bool bHasPlayerInside;
	private bool bIsNear;

	/// <summary>
	/// A built fumatory always works, so any one of them counts.
	/// </summary>
	public static bool IsActiveFumatoryPresent
	{
		get { return AllFumatories.Count > 0; }
	}

	public static Fumatory GetNearest(Vector3 position, bool bCheckPlayerVisibility, out float nearestSqrDistance)
	{
		Fumatory nearest = null;
		nearestSqrDistance = float.MaxValue;
		for (int i = 0; i < AllFumatories.Count; i++)
		{
			Fumatory station = AllFumatories[i];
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

	public static void GetFumatories(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		if (FPSPlayer.Instance == null)
			return;
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;
		for (int i = 0; i < AllFumatories.Count; i++)
		{
			Fumatory station = AllFumatories[i];
			position.y = station.CachedTransform.position.y;
			float sqrDistance = (position - station.CachedTransform.position).sqrMagnitude;
			if (sqrDistance >= minSquareDistance && sqrDistance <= maxSquareDistance)
				objectsList.Add(new ConstructionData(station.CachedTransform, sqrDistance, ConstructionData.ConstructionTypes.FUMATORY, true));
		}
	}

	/// <summary>
	/// Built ones made from this item; every built one works, so bActiveOnly changes nothing.
	/// </summary>
	public static int GetFumatoriesCount(int itemID, bool bActiveOnly)
	{
		int count = 0;
		for (int i = 0; i < AllFumatories.Count; i++)
		{
			if (AllFumatories[i].ItemID == itemID)
				count++;
		}
		return count;
	}

	public override RecipeData.Types GetConstructionType()
	{
		return RecipeData.Types.FUMATORY;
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
			GameClient.player.PlayerData.IsNearFumatory = bNewState;
		}
	}

	protected override void Start()
	{
		base.Start();
		if (!bLoaded && GameClient.HasPlayer)
		{
			GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.Fumatory);
			bLoaded = true;
		}
		AllFumatories.Add(this);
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
			GameClient.player.PlayerData.IsNearFumatory = false;
		}
		AllFumatories.Remove(this);
	}

	public static void Save(BinaryWriter writer, GameObject go)
	{
		writer.Write(version);
		Fumatory station = go.GetComponent<Fumatory>();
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
		Fumatory station = loadedGO.GetComponent<Fumatory>();
		if (station == null)
			station = loadedGO.AddComponent<Fumatory>();
		station.PrefabName = prefabName;
		station.ItemID = reader.ReadInt32();
		station.IsPlacedManually = reader.ReadBoolean();
		station.ManualConstructionItemID = -1;
		station.bLoaded = true;
		return station.CachedGameObject;
	}
}
