using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A built building piece. Pieces are listed by kind for snapping; a piece with an upgrade recipe
/// near the player can be upgraded.
/// </summary>
public class ConstructionBlock : CachedMonoBehaviour
{
	private static Dictionary<ConstructionBlockItem.ConstructionTypes, HashSet<ConstructionBlock>> blocksMap = new Dictionary<ConstructionBlockItem.ConstructionTypes, HashSet<ConstructionBlock>>();
	private static byte version = 0;

	/// <summary>
	/// How close the player must be to upgrade a piece.
	/// </summary>
	public float UpgradeDistance = 3f;
	public ConstructionBlockItem.ConstructionTypes ConstructionType = ConstructionBlockItem.ConstructionTypes.NONE;
	public int UpgradeRecipeID = -1;
	public int ItemID = -1;
	public string PrefabName = string.Empty;

	private bool bLoaded = false;
	private bool bRegistered = false;

	/// <summary>
	/// The built pieces of this kind, or null when there are none.
	/// </summary>
	public static HashSet<ConstructionBlock> GetBlocks(ConstructionBlockItem.ConstructionTypes constructionType)
	{
		HashSet<ConstructionBlock> blocks;
		return blocksMap.TryGetValue(constructionType, out blocks) ? blocks : null;
	}

	/// <summary>
	/// The nearest piece with an upgrade recipe within its upgrade distance of the player.
	/// </summary>
	public static ConstructionBlock GetNearestUpgradableBlock()
	{
		if (FPSPlayer.Instance == null)
			return null;
		Vector3 playerPosition = FPSPlayer.Instance.CachedTransform.position;
		ConstructionBlock nearest = null;
		float nearestSqrDistance = float.MaxValue;
		foreach (HashSet<ConstructionBlock> blocks in blocksMap.Values)
		{
			foreach (ConstructionBlock block in blocks)
			{
				if (block.UpgradeRecipeID < 0)
					continue;
				float sqrDistance = (block.CachedTransform.position - playerPosition).sqrMagnitude;
				if (sqrDistance <= block.UpgradeDistance * block.UpgradeDistance && sqrDistance < nearestSqrDistance)
				{
					nearest = block;
					nearestSqrDistance = sqrDistance;
				}
			}
		}
		return nearest;
	}

	/// <summary>
	/// The snapping points for a piece of the given kind: the child "Links/&lt;kind&gt;", or
	/// "Links" itself.
	/// </summary>
	public Transform GetLinks(ConstructionBlockItem.ConstructionTypes constructionType)
	{
		Transform links = CachedTransform.Find("Links");
		if (links == null)
			return null;
		Transform typed = links.Find(constructionType.ToString());
		return typed != null ? typed : links;
	}

	public void Initialize(ConstructionBlockItem item)
	{
		unregister();
		ConstructionType = item.ConstructionType;
		UpgradeRecipeID = item.UpgradeRecipeID;
		ItemID = item.ID;
		PrefabName = item.PrefabName;
		register();
	}

	private void register()
	{
		if (bRegistered)
			return;
		HashSet<ConstructionBlock> blocks;
		if (!blocksMap.TryGetValue(ConstructionType, out blocks))
		{
			blocks = new HashSet<ConstructionBlock>();
			blocksMap.Add(ConstructionType, blocks);
		}
		blocks.Add(this);
		bRegistered = true;
	}

	private void unregister()
	{
		if (!bRegistered)
			return;
		HashSet<ConstructionBlock> blocks;
		if (blocksMap.TryGetValue(ConstructionType, out blocks))
		{
			blocks.Remove(this);
			if (blocks.Count == 0)
				blocksMap.Remove(ConstructionType);
		}
		bRegistered = false;
	}

	private void Start()
	{
		register();
		if (!bLoaded && GameClient.HasPlayer)
		{
			GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.ConstructionBlock);
			bLoaded = true;
		}
	}

	private void OnDestroy()
	{
		unregister();
	}

	public static void Save(BinaryWriter writer, GameObject go)
	{
		ConstructionBlock block = go.GetComponent<ConstructionBlock>();
		writer.Write(version);
		writer.Write(block.PrefabName ?? string.Empty);
		writer.Write(block.ItemID);
		writer.Write((byte)block.ConstructionType);
		writer.Write(block.UpgradeRecipeID);
	}

	public static GameObject Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		string prefabName = reader.ReadString();
		GameObject prefab = Resources.Load<GameObject>(prefabName);
		GameObject loadedGO = prefab != null ? (GameObject)Instantiate(prefab) : new GameObject(prefabName);
		ConstructionBlock block = loadedGO.GetComponent<ConstructionBlock>();
		if (block == null)
			block = loadedGO.AddComponent<ConstructionBlock>();
		block.PrefabName = prefabName;
		block.ItemID = reader.ReadInt32();
		block.ConstructionType = (ConstructionBlockItem.ConstructionTypes)reader.ReadByte();
		block.UpgradeRecipeID = reader.ReadInt32();
		block.bLoaded = true;
		return block.CachedGameObject;
	}
}
