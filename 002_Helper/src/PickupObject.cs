using UnityEngine;

/// <summary>
/// An item lying in the world. The enabled pickups are gathered each frame into the nearest one
/// the player can take by hand (within the manual pickup distance): the nearest in view, and the
/// nearest behind the player. Picking it up puts a copy of its item in the inventory; with automatic
/// pickup that nearest one is picked up by itself.
/// </summary>
public class PickupObject : CachedMonoBehaviour
{
	private static NearestPickups<PickupObject> pickups = new NearestPickups<PickupObject>(pickup => pickup.GetItemData() != null);

	[SerializeField]
	protected Item itemData;

	public static PickupObject NearestPickupObject
	{
		get { return pickups.NearestVisible; }
	}

	public static PickupObject NearestNonVisbilePickupObject
	{
		get { return pickups.NearestNonVisible; }
	}

	public static void ResetAggregationData()
	{
		pickups.Reset();
	}

	protected virtual void Awake()
	{
	}

	protected virtual void OnEnable()
	{
		pickups.Add(this);
	}

	protected virtual void OnDisable()
	{
		pickups.Remove(this);
	}

	protected virtual void Update()
	{
		if (pickups.IsTakenAutomatically(this))
			TryToPickItem();
	}

	public virtual Item GetItemData()
	{
		return itemData;
	}

	public virtual void SetItemData(Item item)
	{
		itemData = item;
	}

	public void TryToPickItem()
	{
		if (GameClient.HasPlayer && GetItemData() != null)
			PickUpItem();
	}

	public virtual void PickUpItem()
	{
		ItemsStorage.AdditionStatus status = onItemPickup(GetItemData().Amount);
		if (status != ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE)
		{
			if (FPSPlayer.Instance != null)
				FPSPlayer.Instance.PlayItemPickupSound(CachedTransform.position);
			Dispose();
		}
	}

	/// <summary>
	/// Adds a copy of the item (amount pieces) to the inventory and reports the pickup.
	/// </summary>
	protected ItemsStorage.AdditionStatus onItemPickup(int amount)
	{
		Item item = GetItemData();
		Item copy = item.Clone();
		copy.Amount = amount;
		ItemsStorage.AdditionStatus status = GameClient.player.Inventory.AddItem(copy, true);
		if (status != ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE && FPSPlayer.Instance != null)
			FPSPlayer.Instance.OnItemPickup(item, amount, true);
		return status;
	}

	protected void Dispose()
	{
		pickups.Forget(this);
		Destroy(CachedGameObject);
	}
}
