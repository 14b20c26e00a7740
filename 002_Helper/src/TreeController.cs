using UnityEngine;

/// <summary>
/// A tree next to its EntityController: hits shake it, and when its hit points run out it falls
/// away from the blow and gives its drop list.
/// </summary>
public class TreeController : CachedMonoBehaviour
{
	public bool IsInvulnerable;
	public int DropListID = -1;

	private EntityController entity;
	[System.NonSerialized]
	public int HitsCount;
	[System.NonSerialized]
	public Vector3 FallDirection;

	protected virtual void Awake()
	{
		entity = CachedGameObject.GetComponent<EntityController>();
	}

	public void OnHit()
	{
		HitsCount++;
	}

	public void ApplyDamage(float damage, Vector3 direction)
	{
		if (IsInvulnerable || entity == null)
			return;
		if (entity.ReduceHP(damage))
		{
			FallDirection = new Vector3(direction.x, 0f, direction.z).normalized;
			if (DropListID >= 0 && GameClient.HasPlayer)
				GameClient.player.GiveItemsFromChest(DropListID);
		}
	}
}
