/*
 * A world battery pickup that keeps a BatteryItem descriptor, marks it non-stacking battery in
 * Awake, and on pickup either plays a full sound or removes itself.
 */
using UnityEngine;

public class BatteryPickup : PickupObject {
	public AudioClip fullSound;
	
	[HideInInspector]
	[SerializeField]
	private BatteryItem ItemDescriptor = ItemsFactory.CreateItem<BatteryItem>();
	
	protected override void Awake() {
		base.Awake();
		
		ItemDescriptor.Type = Item.Types.BATTERY;
		ItemDescriptor.AlwaysStacks = false;
	}
	
	public override Item GetItemData() {
		return ItemDescriptor;
	}
	
	public override void SetItemData(Item item) {
		// The cast throws if the item is not a BatteryItem.
		ItemDescriptor = (BatteryItem) item;
	}
	
	public override void PickUpItem() {
		ItemsStorage.AdditionStatus enoughSpace = onItemPickup(ItemDescriptor.Amount);
		
		// Only NOT_ENOUGH_SPACE leaves the pickup in the scene; any other status consumes it.
		if (enoughSpace == ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE)
		{
			if(fullSound)
			{
				AudioSource.PlayClipAtPoint( fullSound, CachedTransform.position, 0.75f );	
			}					
		}
		else
		{
			if(FPSPlayer.Instance!=null)
			{
				FPSPlayer.Instance.PlayItemPickupSound(CachedTransform.position);
			}
			Dispose();
		}
	}
}
