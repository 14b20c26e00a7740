using UnityEngine;

/// <summary>
/// A harvestable or breakable object (bush, mushroom, rock, barrel...) next to its
/// EntityController. Hits may drop items from its drop list; when its hit points run out it
/// vanishes, and an invulnerable one only drops items.
/// </summary>
public class FarmingController : CachedMonoBehaviour
{
	public EntityController.EntityTypes Type;
	/// <summary>Quest that must be taken or completed before the object can be hit; -1 for none.</summary>
	public int RequiredQuestID = -1;
	public bool IsInvulnerable;
	public bool CanShowIndicator = true;
	public bool CanDropItemsOnHit;
	public int DropListID = -1;
	/// <summary>Seconds the object takes to vanish.</summary>
	public float VanishingTime = 1f;

	private EntityController entity;
	private float vanishingEndTime;

	protected virtual void Awake()
	{
		entity = CachedGameObject.GetComponent<EntityController>();
	}

	/// <summary>
	/// Invulnerability is honoured only for objects that are hit for their loot.
	/// </summary>
	public bool IsInvulnerabilitySupported()
	{
		return Type == EntityController.EntityTypes.BARREL ||
			Type == EntityController.EntityTypes.PIPE ||
			Type == EntityController.EntityTypes.POWER_SOURCE;
	}

	public void OnHit()
	{
		if (CanDropItemsOnHit && DropListID >= 0 && GameClient.HasPlayer)
			GameClient.player.GiveItemsFromChest(DropListID);
	}

	public void ApplyDamage(float damage)
	{
		if (IsInvulnerable && IsInvulnerabilitySupported())
			return;
		if (entity != null && entity.ReduceHP(damage))
		{
			if (!CanDropItemsOnHit && DropListID >= 0 && GameClient.HasPlayer)
				GameClient.player.GiveItemsFromChest(DropListID);
			StartVanishing();
		}
	}

	public void StartVanishing()
	{
		if (vanishingEndTime == 0f)
			vanishingEndTime = Time.time + VanishingTime;
	}

	protected virtual void Update()
	{
		if (vanishingEndTime > 0f && Time.time >= vanishingEndTime)
		{
			vanishingEndTime = 0f;
			CachedGameObject.SetActive(false);
		}
	}
}
