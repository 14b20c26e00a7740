/*
 * Holds a weight-limited collection of items and keeps a flat list plus lookup maps by ID, server
 * ID, type and typed key in step with it. It also keeps per-property counts and a bit mask. Items
 * enter through AddItem, which clamps the amount to the free weight, either stacks onto an
 * existing entry or registers the item (or a clone), and hooks onItemAmountChange to it. That
 * callback recomputes the weight and, when an amount reaches zero, calls RemoveItem, which unwinds
 * every map. Save and Load write and read the same field order. bReportChanges lets Load,
 * Lock/Unlock and Merge batch many edits into a single onChange.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;
//
public class ItemsStorage : ISerializable
{
	/// <summary>
	/// A value of -1 means no limit; every weight check tests for it first.
	/// </summary>
	public int WeightLimit = 64000;
	//
	public const int STORAGE_INVENTORY = -1;
	public const int STORAGE_WAREHOUSE = -2;
	//
	public int ServerID = 0;
	/// <summary>
	/// Sum of 1 &lt;&lt; p for each property number p in Properties, rebuilt by RefreshProperties.
	/// </summary>
	public long PropertiesMask = 0;
	//
	protected byte version = 1;
	//
	public float ExpirationRateMultiplicator = 1f;
	//
	public bool bFoodOnly = false;
	public bool bNoExpiration = false;
	public bool bWithdrawalOnly = false;
	public bool bStoveWarehouse = false;
	//
	private bool bReportChanges = true;
	private int currentWeight = 0;
	//
	protected List<Item> itemsList = new List<Item>(128);
	//
	private Dictionary<Item.Types, List<Item>> typesMap = new Dictionary<Item.Types, List<Item>>();
	private Dictionary<int, List<Item>> typedItemsMap = new Dictionary<int, List<Item>>();		// Has index-sensitive type including type value and index
	private Dictionary<int, List<Item>> itemIDsItemsMap = new Dictionary<int, List<Item>>();
	private Dictionary<int, Item> serverIDsItemsMap = new Dictionary<int, Item>();
	//
	public Action onChange;
	public Action<int, int> onItemAdded;
	public Action<Item> onEquippedItemRemoved;
	//
	public List<int> Properties = new List<int>();
	public List<int> PropertiesAmount = new List<int>();
	//
	public enum AdditionStatus
	{
		ADDED,						// Fully added
		ADDED_PARTIALLY,			// Only partially added (for example not enough space)
		NOT_ENOUGH_SPACE			// Not added, not enough space
	}
	//
	public int CurrentWeight
	{
		get { return currentWeight; }
		private set { currentWeight = value; }
	}
	//
	public int ItemsCount
	{
		get { return itemsList.Count; }
	}
	//
	public Item this[int i]
	{
		get { return itemsList[i]; }
	}
	//
	public int GetItemIndex(Item item)
	{
		return itemsList.IndexOf(item);
	}
	//
	public List<Item> GetItemsListAccess()
	{
		// Returns the live internal list, so changes made through it bypass the maps and weight
		// tracking.
		return itemsList;
	}
	//
	public virtual void Save(System.IO.BinaryWriter writer)
	{
		// Layout: version, limit, weight, four flags, multiplier, item count, then per item its
		// type, type index and own data, and finally ServerID; Load reads the same order.
		writer.Write(version);
		writer.Write(WeightLimit);
		writer.Write(currentWeight);
		writer.Write(bFoodOnly);
		writer.Write(bNoExpiration);
		writer.Write(bWithdrawalOnly);
		writer.Write(bStoveWarehouse);
		writer.Write(ExpirationRateMultiplicator);
		//
		writer.Write(itemsList.Count);
		for (int i = 0; i < itemsList.Count; i++)
		{
			Item it = itemsList[i];
			//
			writer.Write((int)it.Type);
			writer.Write(it.TypeIndex);
			it.Save(writer);
		}
		//
		writer.Write(ServerID);
	}
	//
	public virtual void Load(System.IO.BinaryReader reader)
	{
		// Reporting stays off until every item is in, so Clear and each registration do not fire
		// onChange; a single report is sent at the end.
		bReportChanges = false;
		Clear();
		//
		byte instanceVersion = reader.ReadByte();
		//
		WeightLimit = reader.ReadInt32();
		// The stored weight is taken as is instead of being summed from the loaded items; only a
		// negative value is corrected, to 0.
		currentWeight = reader.ReadInt32();
		//
		if (currentWeight < 0)
			currentWeight = 0;
		//
		bFoodOnly = reader.ReadBoolean();
		bNoExpiration = reader.ReadBoolean();
		bWithdrawalOnly = reader.ReadBoolean();
		// The stove flag exists only from version 1 on; older data leaves the current value.
		if (instanceVersion >= 1)
			bStoveWarehouse = reader.ReadBoolean();
		ExpirationRateMultiplicator = reader.ReadSingle();
		//
		Item.Types lastItemType = Item.Types.UNKNOWN;
		int count = reader.ReadInt32();
		//
		for (int i = 0; i < count; i++)
		{
			Item.Types type = (Item.Types)reader.ReadInt32();
			//
			int index = reader.ReadInt32();
			//
			Item it = ItemsFactory.CreateItem(type, index);
			// An unknown type or index stops the loop; the log names the last type that loaded so
			// the bad record can be found.
			if (it == null)
			{
				Debug.LogError("Previously loaded item type: " + lastItemType);
				break;
			}
			//
			it.Load(reader);
			//
			it.OnAmountChange = onItemAmountChange;
			registerItem(it);
			//
			lastItemType = type;
		}
		//
		ServerID = reader.ReadInt32();
		//
		bReportChanges = true;
		//
		reportChanges();
	}
	//
	public void Clear()
	{
		// Resets contents, maps and property data only; the limit and flags are kept.
		CurrentWeight = 0;
		//
		itemsList.Clear();
		itemIDsItemsMap.Clear();
		serverIDsItemsMap.Clear();
		//
		typesMap.Clear();
		typedItemsMap.Clear();
		//
		Properties.Clear();
		PropertiesAmount.Clear();
		// With Properties now empty this sets the mask back to 0.
		RefreshProperties();
		//
		reportChanges();
	}
	//
	public void RefreshProperties()
	{
		PropertiesMask = 0;
		//
		for (int p = 0; p < Properties.Count; p++)
		{
			// Example: Properties {0, 3} gives 1 + 8 = 9.
			long mask = 1 << Properties[p];
			PropertiesMask += mask;
		}
	}
	//
	public bool WillItemStack(Item item)
	{
		// Looks only at AlwaysStacks and whether the ID is already stored.
		return item.AlwaysStacks && itemIDsItemsMap.ContainsKey(item.ID);
	}
	//
	public bool IsEnoughSpace(Item item)
	{
		if (WeightLimit == -1)
			return true;
		//
		int resultingWeight = item.Amount * item.Weight;
		return currentWeight + resultingWeight <= WeightLimit;
	}
	//
	public void Lock()
	{
		bReportChanges = false;
	}
	//
	public void Unlock()
	{
		// Always reports once, even if nothing changed while locked.
		bReportChanges = true;
		//
		reportChanges();
	}
	//
	public delegate int NumberGeneratingDelegate();
	//
	public AdditionStatus AddClonedItem(Item item, int amount)
	{
		Item resultItem;
		// With bModifyItem false the source item's amount is left as is, and a clone is stored
		// whenever amount differs from item.Amount.
		return AddItem(item, amount, out resultItem, false);
	}
	//
	public AdditionStatus AddItem(Item item, bool bModifyItem = true)
	{
		Item resultItem;
		return AddItem(item, item.Amount, out resultItem, bModifyItem);
	}
	//
	public AdditionStatus AddItem(Item item, out Item existingItem, bool bModifyItem = true, NumberGeneratingDelegate newIdGen = null)
	{
		return AddItem(item, item.Amount, out existingItem, bModifyItem, newIdGen);
	}
	//
	private AdditionStatus AddItem(Item item, int amount, out Item existingItem, bool bModifyItem = true, NumberGeneratingDelegate newIdGen = null)
	{
		existingItem = null;
		//
		// Checks
		//
		if (WeightLimit != -1 && currentWeight + item.Weight > WeightLimit)
			return AdditionStatus.NOT_ENOUGH_SPACE;
		//
		AdditionStatus statusToReturn = AdditionStatus.ADDED;
		//
		int resultingWeight = amount * item.Weight;
		if (WeightLimit != -1 && currentWeight + resultingWeight > WeightLimit)
		{
			statusToReturn = AdditionStatus.ADDED_PARTIALLY;
			//
			amount = (WeightLimit - currentWeight)/item.Weight;
		}
		//
		bool bNewItemCreated = item.Amount != amount || newIdGen != null;
		//
		if (bModifyItem)
			item.Amount -= amount;
		//
		List<Item> existingIDItemsList = null;
		//
		if (item.AlwaysStacks && itemIDsItemsMap.TryGetValue(item.ID, out existingIDItemsList) && !item.Expires && !item.RequiresActivation && item.ActivationsCount == 0)
		{
			existingItem = existingIDItemsList[0];
			existingItem.Amount += amount;
		}
		else
		{
			//
			// Clone item if needed
			//
			if (bNewItemCreated)
			{
				existingItem = item.Clone();
				if (newIdGen != null)
					existingItem.ServerID = newIdGen();
			}
			else
				existingItem = item;
			//
			existingItem.Amount = 0;							// We need amount = 0, otherwise weight calculations (and inner OnAmountChange callback) might break
			existingItem.OnAmountChange = onItemAmountChange;
			registerItem(existingItem);
			//
			existingItem.Amount = amount;
			//
			if (!bNoExpiration && existingItem.Expires && !item.RequiresActivation)					// It hasn't to require activation - grenades don't.
				existingItem.Activate();
		}
		//
		if (onItemAdded != null)
			onItemAdded(existingItem.ID, amount);
		//
		return statusToReturn;
	}
	//
	public void RemoveItem(Item item)
	{
		if (item == null)
			return;
		//
		List<Item> ids = null;
		if (itemIDsItemsMap.TryGetValue(item.ID, out ids))
		{
			if (ids != null)
			{
				Item itemToRemove = null;
				//
				if (item.AlwaysStacks)
				{
					// Stacked items share one entry per ID, so the first entry under that ID is
					// the one removed.
					itemToRemove = ids.Count > 0 ? ids[0] : null;
				}
				else
				{
					// Non-stacking items with the same ID are told apart by reference.
					for (int i = 0; i < ids.Count; i++)
					{
						Item id = ids[i];
						if (id == item)
						{
							itemToRemove = id;
							break;
						}
					}
					//
					if (itemToRemove == null)
					{
						Debug.LogError("Can't remove item " + item + " from item storage, because it is not registered!");
						return;
					}
				}
				//
				if(itemToRemove == null)
					return;
				//
				if (itemToRemove.SlotID > 0)
					onEquippedItemRemoved(itemToRemove);
				//
				List<int> itemProperties = itemToRemove.Properties;
				for (int p = 0; p < itemProperties.Count; p++)
				{
					// Each property carried by the item lowers its count, and the mask is rebuilt
					// only when a property disappears entirely.
					int index = Properties.IndexOf(itemProperties[p]);
					if (index >= 0)
					{
						PropertiesAmount[index]--;
						//
						if (PropertiesAmount[index] <= 0)
						{
							Properties.RemoveAt(index);
							PropertiesAmount.RemoveAt(index);
							RefreshProperties();
						}
					}
				}
				//
				itemsList.Remove(itemToRemove);
				ids.Remove(itemToRemove);
				//
				if (ids.Count == 0)
					itemIDsItemsMap.Remove(itemToRemove.ID);
				//
				if (serverIDsItemsMap.ContainsKey(item.ServerID))
					serverIDsItemsMap.Remove(item.ServerID);
				//
				List<Item> typeList = null;
				if (typesMap.TryGetValue(itemToRemove.Type, out typeList))
				{
					if (typeList != null)
					{
						typeList.Remove(itemToRemove);
						if (typeList.Count == 0)
							typesMap.Remove(itemToRemove.Type);
					}
				}
				else
					Debug.LogError("Inventory types map desycnhronisation detected! Item " + item + " is not registered!");

				//
				List<Item> typedItemList = null;
				if (typedItemsMap.TryGetValue(itemToRemove.TypeKey, out typedItemList) == true)
				{
					if (typedItemList != null)
					{
						typedItemList.Remove(itemToRemove);
						if (typedItemList.Count == 0)
							typedItemsMap.Remove(itemToRemove.TypeKey);
					}
				}
				else Debug.LogError("Inventory typed items map desycnhronisation detected! Item " + item + " is not registered!");

				//********************************************************
				reportChanges();
				//********************************************************
			}
		}
	}
	//
	public List<Item> GetItemsByID(int id)
	{
		// Returns the live list or null when the ID is absent; callers must check for null and
		// must not modify it.
		List<Item> all = null;
		itemIDsItemsMap.TryGetValue(id, out all);
		//
		return all;
	}
	//
	public Item GetItemByServerID(int serverID)
	{
		Item item = null;
		if (serverIDsItemsMap.TryGetValue(serverID, out item))
			return item;
		return null;
	}
	//
	public List<Item> GetItems(Item.Types type, int typeIndex = 0)
	{
		List<Item> items = null;
		// The key is the type's enum value plus typeIndex, matched against the TypeKey values
		// registerItem stored; for example type value 100 with index 2 looks up 102.
		typedItemsMap.TryGetValue((int)type + typeIndex, out items);
		//
		return items;
	}
	//
	public List<Item> GetItemsByType(Item.Types type)
	{
		List<Item> items = null;
		typesMap.TryGetValue(type, out items);
		//
		return items;
	}
	//
	public void GetItems(ref BetterList<Item> itemsList, List<Item.Types> typesList, List<int> typeIndexesList = null)
	{
		// The passed list is cleared first and then filled in the order of typesList;
		// typeIndexesList, when given, must be at least as long as typesList.
		itemsList.Clear();
		//
		for (int i = 0; i < typesList.Count; i++)
		{
			//
			int typeIndex = 0;
			if (typeIndexesList != null)
				typeIndex = typeIndexesList[i];
			//
			List<Item> itemsForCurrentType = null;
			typedItemsMap.TryGetValue((int)typesList[i] + typeIndex, out itemsForCurrentType);
			//
			if (itemsForCurrentType != null)
				for (int j = 0; j < itemsForCurrentType.Count; j++)
					itemsList.Add(itemsForCurrentType[j]);
		}
	}
	//
	public int GetTotalAmount(int itemID, bool bConsiderEquipped = true, bool bSkipInactiveArtifacts = true)
	{
		int amount = 0;
		//
		List<Item> itemsList = GetItemsByID(itemID);
		if (itemsList != null)
		{
			for (int i = 0; i < itemsList.Count; i++)
			{
				Item item = itemsList[i];
				//
				if(item.RequiresActivation && (((item.Type == Item.Types.ARTIFACT) && bSkipInactiveArtifacts) || item.Type == Item.Types.BATTERY || item.Type == Item.Types.RESURRECTION))
					continue;
				//
				if (!bConsiderEquipped && item.SlotID > 0)
					continue;
				//
				amount += item.Amount;
			}
		}
		//
		return amount;
	}
	//
	public void Clone(ItemsStorage clonedInventory)
	{
		// Adds copies of the items without changing the source amounts and reports once at the end.
		clonedInventory.bReportChanges = false;
		//
		for (int i = 0; i < itemsList.Count; i++)
		{
			Item copy = itemsList[i].Clone();
			// The target's weight limit still applies, so a copy can be added partially or not at
			// all; the status is not checked.
			clonedInventory.AddItem(copy, false);
		}
		//
		clonedInventory.bReportChanges = true;
		clonedInventory.reportChanges();
	}
	//
	public Item MoveItem(Item item, ItemsStorage source, out AdditionStatus status, bool bResetSlotID = true)
	{
		//
		if (item.Type == Item.Types.ARTIFACT && ((ArtifactItem)item).IsActive)
		{
			// Player should decide what to do
		}
		//
		if(bResetSlotID)
			item.SlotID = 0;

		//
		Item createdItem = null;
		// Removes from the item the amount that was added; the returned object is the stack, the
		// item itself or its clone, or null when nothing fit.
		status = AddItem(item, out createdItem);
		return createdItem;
	}
	//
	public AdditionStatus Merge(ItemsStorage source)
	{
		bReportChanges = false;
		source.bReportChanges = false;
		//
		AdditionStatus lastAdditionStatus = AdditionStatus.NOT_ENOUGH_SPACE;
		//
		for (int i = 0; i < source.itemsList.Count; i++)
		{
			AdditionStatus curStatus = AddItem(source.itemsList[i]);
			//
			if (curStatus == AdditionStatus.ADDED_PARTIALLY)
				lastAdditionStatus = curStatus;
			//
			if (curStatus == AdditionStatus.ADDED)
			{
				if(lastAdditionStatus != AdditionStatus.ADDED_PARTIALLY)
					lastAdditionStatus = curStatus;
				//
				--i;
				continue;
			}
			//
			else if (WeightLimit != -1 && currentWeight >= WeightLimit)			// For merging we use order wise complete stop when weight is >= limit
				break;
		}
		//
		bReportChanges = true;
		source.bReportChanges = true;
		//
		if (lastAdditionStatus != AdditionStatus.NOT_ENOUGH_SPACE)
		{
			// Nothing is reported when nothing was added.
			reportChanges();
			source.reportChanges();
		}
		//
		return lastAdditionStatus;
	}
	//
	public void DropSingleItems(Vector3 point)
	{
		for (int i = 0; i < itemsList.Count; i++)
		{
			Item item = itemsList[i];
			// One pickup is spawned per stored entry at the same point, whatever its amount.
			GameObject pickupPrefab = Resources.Load<GameObject>("Pickups/" + item.PrefabName);
			if (pickupPrefab == null)
			{
				Debug.LogError("Can't spawn item - prefab " + item.PrefabName + " can't be loaded!");
				continue;
			}
			//
			GameObject pickupGo = (GameObject)UnityEngine.Object.Instantiate(pickupPrefab);
			pickupGo.transform.parent = G.S.GetObjectParent(pickupGo);
			pickupGo.transform.position = point;
		}
		//
		Clear();
		//
		reportChanges();
	}
	//
	public void registerItem(Item item)
	{
		// Adding
		itemsList.Add(item);
		//
		List<Item> itemIDList = null;
		List<Item> typeList = null;
		List<Item> typedItemList = null;
		//
		if (!itemIDsItemsMap.TryGetValue(item.ID, out itemIDList))
		{
			itemIDList = new List<Item>();
			itemIDsItemsMap.Add(item.ID, itemIDList);
		}
		//
		if (!serverIDsItemsMap.ContainsKey(item.ServerID))
			serverIDsItemsMap.Add(item.ServerID, item);
		//
		if (!typesMap.TryGetValue(item.Type, out typeList))
		{
			typeList = new List<Item>();
			typesMap.Add(item.Type, typeList);
		}
		//
		if (!typedItemsMap.TryGetValue(item.TypeKey, out typedItemList))
		{
			typedItemList = new List<Item>();
			typedItemsMap.Add(item.TypeKey, typedItemList);
		}

		itemIDList.Add(item);
		typeList.Add(item);
		typedItemList.Add(item);
		//
		List<int> itemProperties = item.Properties;
		for (int p = 0; p < itemProperties.Count; p++)
		{
			int index = Properties.IndexOf(itemProperties[p]);
			if (index >= 0)
				PropertiesAmount[index]++;
			else
			{
				Properties.Add(itemProperties[p]);
				PropertiesAmount.Add(1);
				RefreshProperties();
			}
		}
	}
	//
	private void reportChanges()
	{
		// onChange fires only while reporting is enabled and a listener is attached.
		if (bReportChanges && onChange != null)
			onChange();
	}
	//
	protected virtual void onItemAmountChange(Item item, int oldAmount, int newAmount)
	{
		// The current weight is rebuilt before a removal, so weight is already correct when
		// RemoveItem runs.
		RecalculateWeight((newAmount-oldAmount) * item.Weight);
		//
		if (newAmount <= 0)
			RemoveItem(item);
		else
			reportChanges();
	}
	//
	protected virtual void RecalculateWeight(int difference)
	{
		// Sums Weight times Amount over all stored items, so the result does not depend on the
		// passed difference.
		int totalWeight = 0;

		for (int i = 0; i < itemsList.Count; i++)
		{
			totalWeight += itemsList[i].Weight * itemsList[i].Amount;
		}

		CurrentWeight = totalWeight;
	}
}
