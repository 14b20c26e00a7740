using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An item lying in the world. The enabled pickups are gathered each frame into the nearest one
/// the player can take by hand (within the manual pickup distance): the nearest in view, and the
/// nearest behind the player. Picking it up puts a copy of its item in the inventory.
/// </summary>
public class PickupObject : CachedMonoBehaviour
{
	private static List<PickupObject> allPickups = new List<PickupObject>();
	private static int lastAggregationFrame = -1;
	private static PickupObject nearestVisible;
	private static PickupObject nearestNonVisible;

	[SerializeField]
	protected Item itemData;

	public static PickupObject NearestPickupObject
	{
		get { aggregate(); return nearestVisible; }
	}

	public static PickupObject NearestNonVisbilePickupObject
	{
		get { aggregate(); return nearestNonVisible; }
	}

	public static void ResetAggregationData()
	{
		lastAggregationFrame = -1;
		nearestVisible = null;
		nearestNonVisible = null;
	}

	private static void aggregate()
	{
		if (lastAggregationFrame == Time.frameCount)
			return;
		lastAggregationFrame = Time.frameCount;
		nearestVisible = null;
		nearestNonVisible = null;
		if (FPSPlayer.Instance == null)
			return;

		Transform player = FPSPlayer.Instance.CachedTransform;
		float maxSqr = GameSettings.S.SqrManualPickupMaxDistance;
		float bestVisible = maxSqr, bestNonVisible = maxSqr;
		for (int i = 0; i < allPickups.Count; i++)
		{
			PickupObject pickup = allPickups[i];
			if (pickup.GetItemData() == null)
				continue;
			Vector3 toPickup = pickup.CachedTransform.position - player.position;
			float sqr = toPickup.sqrMagnitude;
			if (Vector3.Dot(player.forward, toPickup) >= 0f)
			{
				if (sqr <= bestVisible) { bestVisible = sqr; nearestVisible = pickup; }
			}
			else if (sqr <= bestNonVisible)
			{
				bestNonVisible = sqr;
				nearestNonVisible = pickup;
			}
		}
	}

	protected virtual void Awake()
	{
	}

	protected virtual void OnEnable()
	{
		allPickups.Add(this);
	}

	protected virtual void OnDisable()
	{
		allPickups.Remove(this);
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
		allPickups.Remove(this);
		if (nearestVisible == this || nearestNonVisible == this)
			ResetAggregationData();
		Destroy(CachedGameObject);
	}
}
