using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the buildings the player puts up. Each frame it works out the squared distance to the
/// player and whether the player can see it, then hands the distance to OnUpdate. Constructions
/// that may be switched off far from the player are listed in AllDeactivatableConstructions.
/// </summary>
public class Construction : CachedMonoBehaviour
{
	public static HashSet<Construction> AllDeactivatableConstructions = new HashSet<Construction>();

	/// <summary>
	/// Squared distance within which deactivatable constructions stay switched on.
	/// </summary>
	private const float DeactivationSqrDistance = 150f * 150f;

	public int ItemID = -1;
	public string PrefabName = string.Empty;
	/// <summary>
	/// ID of the item that builds this construction when it is placed by hand; -1 once built.
	/// </summary>
	public int ManualConstructionItemID = -1;
	public bool IsPlacedManually = false;
	public bool IsVisibleByPlayer = false;
	public float SquareDistanceToPlayer = float.MaxValue;

	public GameObject gameObjectRef;
	public Transform transformRef;

	/// <summary>
	/// Switches every deactivatable construction on or off by its distance to the player, at once
	/// (after a teleport).
	/// </summary>
	public static void UpdateDeactivatableConstructions()
	{
		if (FPSPlayer.Instance == null)
			return;
		Vector3 playerPosition = FPSPlayer.Instance.CachedTransform.position;
		foreach (Construction construction in AllDeactivatableConstructions)
		{
			if (construction.transformRef == null || construction.gameObjectRef == null)
				continue;
			bool bIsWithinRange = (construction.transformRef.position - playerPosition).sqrMagnitude < DeactivationSqrDistance;
			if (construction.gameObjectRef.activeSelf != bIsWithinRange)
				construction.gameObjectRef.SetActive(bIsWithinRange);
		}
	}

	public virtual void Initialize(Item item)
	{
		PrefabName = item.PrefabName;
		ItemID = item.ID;
	}

	public virtual RecipeData.Types GetConstructionType()
	{
		return RecipeData.Types.UNDEFINED;
	}

	/// <summary>
	/// Seconds left to live, or a negative value for a construction that stays.
	/// </summary>
	public virtual float GetTTL()
	{
		return -1f;
	}

	public virtual bool CanBeDeactivated()
	{
		return true;
	}

	protected virtual void Awake()
	{
		gameObjectRef = CachedGameObject;
		transformRef = CachedTransform;
	}

	protected virtual void Start()
	{
		if (CanBeDeactivated())
			AllDeactivatableConstructions.Add(this);
	}

	protected virtual void Update()
	{
		if (FPSPlayer.Instance != null)
		{
			Transform playerTransform = FPSPlayer.Instance.CachedTransform;
			Vector3 toConstruction = CachedTransform.position - playerTransform.position;
			SquareDistanceToPlayer = toConstruction.sqrMagnitude;
			// Seen when it is in front of the player, or so close that it fills the view.
			IsVisibleByPlayer = SquareDistanceToPlayer < 4f || Vector3.Dot(playerTransform.forward, toConstruction) > 0f;
		}
		else
		{
			SquareDistanceToPlayer = float.MaxValue;
			IsVisibleByPlayer = false;
		}
		OnUpdate(SquareDistanceToPlayer);
	}

	protected virtual void OnUpdate(float sqrDistanceToPlayer)
	{
	}

	protected virtual void OnDestroy()
	{
		AllDeactivatableConstructions.Remove(this);
	}
}
