/// <summary>
/// Fixed inventory slot numbers named outside InventorySlots; SPECIAL holds the flashlight.
/// </summary>
public enum InventoryItemSlot
{
	SPECIAL = 8,
}
