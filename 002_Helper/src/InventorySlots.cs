using System;
using System.Collections.Generic;

/// <summary>
/// The player's equipment: which inventory item sits in which numbered slot, and which weapon slot
/// is the active one. The items stay in the inventory; a slot only points at one.
/// </summary>
public class InventorySlots
{
	/// <summary>
	/// Slot numbers. Belt slots run from BeltItem1 to BeltItem7 and artifact slots from
	/// FirstArtifactSlot to MaxArtifactSlots, both inclusive.
	/// </summary>
	public enum MainSlotGroupIDs
	{
		Helmet = 1,
		AnomalyDetector = 2,
		SecondaryWeapon = 3,
		Vest = 4,
		MeleeWeapon = 5,
		PrimaryWeapon = 6,
		SpecialWeapon = 7,
		Flashlight = 8,
		PlasmCollector = 9,
		Body = 10,
		FishingRod = 11,
		Backpack = 12,
		BeltItem1 = 20,
		BeltItem7 = 26,
		FirstArtifactSlot = 40,
		MaxArtifactSlots = 46,
	}

	/// <summary>
	/// Weapon slots in weapon-index order.
	/// </summary>
	private static readonly int[] weaponSlots = new int[]
	{
		(int)MainSlotGroupIDs.MeleeWeapon,
		(int)MainSlotGroupIDs.PrimaryWeapon,
		(int)MainSlotGroupIDs.SecondaryWeapon,
		(int)MainSlotGroupIDs.SpecialWeapon,
		(int)MainSlotGroupIDs.FishingRod,
	};

	private Dictionary<int, Item> slotsMap = new Dictionary<int, Item>();
	private int weaponIndex = 0;

	/// <summary>
	/// Slot number, item that left the slot (or null), item now in it (or null).
	/// </summary>
	public Action<int, Item, Item> onSlotChanged;
	public Action onWeaponIndexChanged;

	public int WeaponsCount
	{
		get { return weaponSlots.Length; }
	}

	public int WeaponSlotID
	{
		get { return weaponSlots[weaponIndex]; }
	}

	public Item GetItemForSlot(int slotID)
	{
		Item item;
		return slotsMap.TryGetValue(slotID, out item) ? item : null;
	}

	public Item GetItemForSlot(Item.EquipmentTypes equipmentType)
	{
		int slotID = GetSlotID(equipmentType);
		return slotID > 0 ? GetItemForSlot(slotID) : null;
	}

	/// <summary>
	/// The slot an item of this equipment type goes to, or -1 for items that are not worn.
	/// </summary>
	public int GetSlotID(Item.EquipmentTypes equipmentType)
	{
		switch (equipmentType)
		{
			case Item.EquipmentTypes.HELMET: return (int)MainSlotGroupIDs.Helmet;
			case Item.EquipmentTypes.VEST: return (int)MainSlotGroupIDs.Vest;
			case Item.EquipmentTypes.BODY: return (int)MainSlotGroupIDs.Body;
			case Item.EquipmentTypes.BACKPACK: return (int)MainSlotGroupIDs.Backpack;
			case Item.EquipmentTypes.ANOMALY_DETECTOR: return (int)MainSlotGroupIDs.AnomalyDetector;
			case Item.EquipmentTypes.PLASM_COLLECTOR: return (int)MainSlotGroupIDs.PlasmCollector;
			case Item.EquipmentTypes.MELEE_WEAPON: return (int)MainSlotGroupIDs.MeleeWeapon;
			case Item.EquipmentTypes.PRIMARY_WEAPON: return (int)MainSlotGroupIDs.PrimaryWeapon;
			case Item.EquipmentTypes.SECONDARY_WEAPON: return (int)MainSlotGroupIDs.SecondaryWeapon;
			case Item.EquipmentTypes.SPECIAL_WEAPON: return (int)MainSlotGroupIDs.SpecialWeapon;
			case Item.EquipmentTypes.FISHING_ROD: return (int)MainSlotGroupIDs.FishingRod;
			case Item.EquipmentTypes.FLASHLIGHT: return (int)MainSlotGroupIDs.Flashlight;
			case Item.EquipmentTypes.ARTIFACT: return (int)MainSlotGroupIDs.FirstArtifactSlot;
			case Item.EquipmentTypes.BELT_ITEM: return (int)MainSlotGroupIDs.BeltItem1;
			default: return -1;
		}
	}

	/// <summary>
	/// Puts the item into the slot, taking out whatever was there. bEquip runs the item's Equip
	/// hook; loading passes false and calls ReEquipItems later.
	/// </summary>
	public void InsertItem(Item item, int slotID, bool bEquip)
	{
		if (item == null || slotID <= 0)
			return;

		if (item.SlotID > 0 && item.SlotID != slotID)
			RemoveItem(item);

		Item oldItem = GetItemForSlot(slotID);
		if (oldItem == item)
			return;
		if (oldItem != null)
		{
			slotsMap.Remove(slotID);
			oldItem.SlotID = 0;
			oldItem.UnEquip();
		}

		slotsMap[slotID] = item;
		item.SlotID = slotID;
		if (bEquip)
			item.Equip();

		if (onSlotChanged != null)
			onSlotChanged(slotID, oldItem, item);
	}

	public void RemoveItem(Item item)
	{
		if (item == null)
			return;

		int slotID = -1;
		foreach (KeyValuePair<int, Item> pair in slotsMap)
		{
			if (pair.Value == item)
			{
				slotID = pair.Key;
				break;
			}
		}

		item.SlotID = 0;
		if (slotID < 0)
			return;

		slotsMap.Remove(slotID);
		item.UnEquip();

		if (onSlotChanged != null)
			onSlotChanged(slotID, item, null);
	}

	/// <summary>
	/// Runs every slotted item's Equip hook again, after a load.
	/// </summary>
	public void ReEquipItems()
	{
		List<Item> items = new List<Item>(slotsMap.Values);
		for (int i = 0; i < items.Count; i++)
			items[i].Equip();
	}

	public bool IsItemEquipped(int itemID)
	{
		foreach (Item item in slotsMap.Values)
		{
			if (item.ID == itemID)
				return true;
		}
		return false;
	}

	public bool IsItemEquipped(Item item, out int slotID)
	{
		slotID = -1;
		foreach (KeyValuePair<int, Item> pair in slotsMap)
		{
			if (pair.Value == item)
			{
				slotID = pair.Key;
				return true;
			}
		}
		return false;
	}

	public WeaponItem GetWeapon(int index)
	{
		if (index < 0 || index >= weaponSlots.Length)
			return null;
		return GetItemForSlot(weaponSlots[index]) as WeaponItem;
	}

	public int GetWeaponIndex()
	{
		return weaponIndex;
	}

	/// <summary>
	/// Sets the active weapon index without notifying (used when a save is restored).
	/// </summary>
	public void ForceWeaponIndex(int index)
	{
		if (index >= 0 && index < weaponSlots.Length)
			weaponIndex = index;
	}

	/// <summary>
	/// Makes the slot holding this weapon the active one; a weapon in no weapon slot is ignored.
	/// </summary>
	public void SetWeapon(WeaponItem weapon)
	{
		if (weapon == null)
			return;

		int index = Array.IndexOf(weaponSlots, weapon.SlotID);
		if (index < 0)
			return;

		weaponIndex = index;
		if (GameClient.HasPlayer)
			GameClient.player.PlayerData.WeaponIndex = index;

		if (onWeaponIndexChanged != null)
			onWeaponIndexChanged();
	}

	public void Reset()
	{
		foreach (Item item in slotsMap.Values)
			item.SlotID = 0;
		slotsMap.Clear();
		weaponIndex = 0;
	}
}
