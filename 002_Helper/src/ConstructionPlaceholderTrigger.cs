using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A construction site in the world. It holds the placeholder (the ingredients brought and the
/// building progress), tells the HUD which site the player stands at, and supports placing a
/// building piece by hand: the piece being placed, its start position and whether its current
/// position is allowed.
/// </summary>
public class ConstructionPlaceholderTrigger : CachedMonoBehaviour
{
	public static List<ConstructionPlaceholderTrigger> AllPlaceholders = new List<ConstructionPlaceholderTrigger>();
	public static ConstructionPlaceholderTrigger LastPlacedPlaceholder;
	public static ConstructionPlaceholderTrigger NearestPlaceholder;
	public static ConstructionPlaceholderTrigger ManuallyPlacedPlaceholder;

	/// <summary>
	/// Building pieces are placed by hand (dragged, rotated, snapped) instead of dropped in front of
	/// the player.
	/// </summary>
	public static bool UseManualPlaceholderPlacementMode = false;
	public static bool AllowManualPlaceholderPlacementModeAlignToGround = false;
	public static ConstructionBlockItem.ConstructionTypes ManuallyPlacedPlaceholderConstructionType = ConstructionBlockItem.ConstructionTypes.NONE;
	public static Vector3? ManuallyPlacedPlaceholderInitialValidPosition;
	public static Vector3 ManuallyPlacedPlaceholderInitialValidRotation;
	public static bool ManuallyPlacedPlaceholderPositionIsValid = false;
	/// <summary>
	/// The touch dragging the piece; -1 when none.
	/// </summary>
	public static int ManuallyPlacedPlaceholderTouchID = -1;

	private static byte version = 0;

	/// <summary>
	/// Two pieces closer than this are overlapping.
	/// </summary>
	public float MinLinkedObjectsDistance = 1f;
	/// <summary>
	/// The site's label shows within this distance of the player.
	/// </summary>
	public float LabelVisibilityDistance = 15f;
	/// <summary>
	/// The kind of building piece this site makes, for manual placement and snapping.
	/// </summary>
	public ConstructionBlockItem.ConstructionTypes ConstructionType = ConstructionBlockItem.ConstructionTypes.NONE;

	public ConstructionPlaceholder Placeholder;
	public string PrefabName = string.Empty;
	/// <summary>
	/// Recipe of a site placed for an upgrade; -1 for a site the player placed from the shop.
	/// </summary>
	public int ManualPlaceholderRecipeID = -1;
	/// <summary>
	/// Building starts by itself once every ingredient is in.
	/// </summary>
	public bool BuildAutomatically = false;
	public Rigidbody TempRigidBody;
	public float TempRigidbodyRemovalTime = 0f;
	public float SquareDistanceToPlayer = float.MaxValue;

	private bool bLoaded = false;

	/// <summary>
	/// Ends manual placement: the piece stays where it is.
	/// </summary>
	public static void ResetDragging()
	{
		ManuallyPlacedPlaceholder = null;
		ManuallyPlacedPlaceholderTouchID = -1;
		ManuallyPlacedPlaceholderInitialValidPosition = null;
		ManuallyPlacedPlaceholderPositionIsValid = false;
	}

	/// <summary>
	/// The snapping points for a piece of the given kind: the child "Links/&lt;kind&gt;", or the
	/// child "Links" itself when it has no per-kind groups.
	/// </summary>
	public Transform GetLinks(ConstructionBlockItem.ConstructionTypes constructionType)
	{
		Transform links = CachedTransform.Find("Links");
		if (links == null)
			return null;
		Transform typed = links.Find(constructionType.ToString());
		return typed != null ? typed : links;
	}

	public bool IsLabelVisible()
	{
		return SquareDistanceToPlayer <= LabelVisibilityDistance * LabelVisibilityDistance;
	}

	/// <summary>
	/// A hand-placed piece may stand where no other site or building piece is closer than
	/// MinLinkedObjectsDistance (less the given clearance) and the player can reach it.
	/// </summary>
	public void ValidatePlacementPosition(float clearance)
	{
		Vector3 position = CachedTransform.position;
		float minDistance = Mathf.Max(0f, MinLinkedObjectsDistance - clearance);
		float minSqrDistance = minDistance * minDistance;
		bool bValid = true;

		for (int i = 0; i < AllPlaceholders.Count && bValid; i++)
		{
			ConstructionPlaceholderTrigger other = AllPlaceholders[i];
			if (other != this && (other.CachedTransform.position - position).sqrMagnitude < minSqrDistance)
				bValid = false;
		}

		HashSet<ConstructionBlock> blocks = ConstructionBlock.GetBlocks(ConstructionType);
		if (bValid && blocks != null)
		{
			foreach (ConstructionBlock block in blocks)
			{
				if ((block.CachedTransform.position - position).sqrMagnitude < minSqrDistance)
				{
					bValid = false;
					break;
				}
			}
		}

		if (bValid && FPSPlayer.Instance != null)
		{
			float maxDistance = GameSettings.S.InteractiveObjectMaxDistance * 4f;
			if (maxDistance > 0f && (FPSPlayer.Instance.CachedTransform.position - position).sqrMagnitude > maxDistance * maxDistance)
				bValid = false;
		}

		if (this == ManuallyPlacedPlaceholder)
			ManuallyPlacedPlaceholderPositionIsValid = bValid;
	}

	private void Start()
	{
		if (Placeholder == null && ManualPlaceholderRecipeID >= 0)
		{
			Placeholder = new ConstructionPlaceholder();
			Placeholder.RecipeID = ManualPlaceholderRecipeID;
			Placeholder.WeightLimit = int.MaxValue;
			Placeholder.ServerID = Player.ConstructionPlaceholdersInitialServerID + AllPlaceholders.Count;
		}

		AllPlaceholders.Add(this);

		if (!bLoaded)
		{
			if (GameClient.HasPlayer)
				GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.Placeholder);
			bLoaded = true;
			LastPlacedPlaceholder = this;

			if (UseManualPlaceholderPlacementMode && ManualPlaceholderRecipeID == -1)
			{
				ManuallyPlacedPlaceholder = this;
				ManuallyPlacedPlaceholderConstructionType = ConstructionType;
				ValidatePlacementPosition(0);
			}
		}
	}

	private void Update()
	{
		if (FPSPlayer.Instance != null)
			SquareDistanceToPlayer = (CachedTransform.position - FPSPlayer.Instance.CachedTransform.position).sqrMagnitude;

		if (TempRigidBody != null && Time.time >= TempRigidbodyRemovalTime)
		{
			Destroy(TempRigidBody);
			TempRigidBody = null;
		}

		if (BuildAutomatically && Placeholder != null && !Placeholder.IsConstructionInProgress() && GameClient.HasPlayer)
			tryStartBuilding();
	}

	private void tryStartBuilding()
	{
		RecipeData recipe = Placeholder.Recipe;
		if (recipe == null)
			return;
		foreach (KeyValuePair<int, int> ingredient in recipe.RequiredIngredientsMap)
		{
			if (Placeholder.GetTotalAmount(ingredient.Key, true, true) < ingredient.Value)
				return;
		}
		Item item = ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID);
		if (item != null)
			GameClient.player.StartBuildingConstruction(Placeholder, item, recipe);
	}

	public void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.layer == Layers.PlayerLayerIndex)
			NearestPlaceholder = this;
	}

	public void OnTriggerExit(Collider col)
	{
		if (col.gameObject.layer == Layers.PlayerLayerIndex && NearestPlaceholder == this)
			NearestPlaceholder = null;
	}

	private void OnDestroy()
	{
		AllPlaceholders.Remove(this);
		if (NearestPlaceholder == this)
			NearestPlaceholder = null;
		if (LastPlacedPlaceholder == this)
			LastPlacedPlaceholder = null;
		if (ManuallyPlacedPlaceholder == this)
			ResetDragging();
	}

	public static void Save(BinaryWriter writer, GameObject go)
	{
		ConstructionPlaceholderTrigger trigger = go.GetComponent<ConstructionPlaceholderTrigger>();
		writer.Write(version);
		writer.Write(trigger.PrefabName ?? string.Empty);
		writer.Write(trigger.ManualPlaceholderRecipeID);
		writer.Write(trigger.BuildAutomatically);
		writer.Write(trigger.Placeholder != null);
		if (trigger.Placeholder != null)
			trigger.Placeholder.Save(writer);
	}

	public static GameObject Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		string prefabName = reader.ReadString();
		GameObject prefab = Resources.Load<GameObject>(prefabName);
		GameObject loadedGO = prefab != null ? (GameObject)Instantiate(prefab) : new GameObject(prefabName);
		ConstructionPlaceholderTrigger trigger = loadedGO.GetComponent<ConstructionPlaceholderTrigger>();
		if (trigger == null)
			trigger = loadedGO.AddComponent<ConstructionPlaceholderTrigger>();
		trigger.PrefabName = prefabName;
		trigger.ManualPlaceholderRecipeID = reader.ReadInt32();
		trigger.BuildAutomatically = reader.ReadBoolean();
		if (reader.ReadBoolean())
		{
			trigger.Placeholder = new ConstructionPlaceholder();
			trigger.Placeholder.Load(reader);
		}
		trigger.bLoaded = true;
		return trigger.CachedGameObject;
	}
}
