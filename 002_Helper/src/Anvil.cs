using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// An anvil: smithing recipes need the player standing at one. While the player stands in its trigger and sees it, PlayerData.IsNearAnvil is set.
/// </summary>
public class Anvil : Construction
{
	public static List<Anvil> AllAnvils = new List<Anvil>();

	private static byte version = 0;
	private bool bLoaded;
	private bool bHasPlayerInside;
	private bool bIsNear;

	public static Anvil GetNearest(Vector3 position, out float nearestSqrDistance)
	{
		Anvil nearest = null;
		nearestSqrDistance = float.MaxValue;
		for (int i = 0; i < AllAnvils.Count; i++)
		{
			Anvil station = AllAnvils[i];
			if (!station.IsVisibleByPlayer)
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

	public static void GetAnvils(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		if (FPSPlayer.Instance == null)
			return;
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;
		for (int i = 0; i < AllAnvils.Count; i++)
		{
			Anvil station = AllAnvils[i];
			position.y = station.CachedTransform.position.y;
			float sqrDistance = (position - station.CachedTransform.position).sqrMagnitude;
			if (sqrDistance >= minSquareDistance && sqrDistance <= maxSquareDistance)
				objectsList.Add(new ConstructionData(station.CachedTransform, sqrDistance, ConstructionData.ConstructionTypes.ANVIL, true));
		}
	}

	public static int GetAnvilsCount(int itemID)
	{
		int count = 0;
		for (int i = 0; i < AllAnvils.Count; i++)
		{
			if (AllAnvils[i].ItemID == itemID)
				count++;
		}
		return count;
	}

	public override RecipeData.Types GetConstructionType()
	{
		return RecipeData.Types.ANVIL;
	}

	private void checkState()
	{
		bool bNewState = bHasPlayerInside && IsVisibleByPlayer;
		if (bIsNear != bNewState && GameClient.HasPlayer)
		{
			bIsNear = bNewState;
			GameClient.player.PlayerData.IsNearAnvil = bNewState;
		}
	}

	protected override void Start()
	{
		base.Start();
		if (!bLoaded && GameClient.HasPlayer)
		{
			GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.Anvil);
			bLoaded = true;
		}
		AllAnvils.Add(this);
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
			GameClient.player.PlayerData.IsNearAnvil = false;
		}
		AllAnvils.Remove(this);
	}

	public static void Save(BinaryWriter writer, GameObject go)
	{
		writer.Write(version);
		Anvil station = go.GetComponent<Anvil>();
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
		Anvil station = loadedGO.GetComponent<Anvil>();
		if (station == null)
			station = loadedGO.AddComponent<Anvil>();
		station.PrefabName = prefabName;
		station.ItemID = reader.ReadInt32();
		station.IsPlacedManually = reader.ReadBoolean();
		station.ManualConstructionItemID = -1;
		station.bLoaded = true;
		return station.CachedGameObject;
	}
}
