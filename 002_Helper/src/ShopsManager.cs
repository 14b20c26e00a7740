using System.Collections.Generic;
using System.IO;

/// <summary>
/// The shops (data file ShopsData), in file order; the shop windows address them by index. Shop
/// items are shared descriptions: callers clone them before changing anything.
/// </summary>
public class ShopsManager : ISerializable
{
	private byte version = 0;
	private List<ShopData> shopsList = new List<ShopData>();
	/// <summary>
	/// Item ID to the index of the first shop selling it, and the item there.
	/// </summary>
	private Dictionary<int, KeyValuePair<int, Item>> itemsMap = new Dictionary<int, KeyValuePair<int, Item>>();

	private static ShopsManager _S = null;

	public static ShopsManager S
	{
		get
		{
			if (_S == null)
			{
				_S = new ShopsManager();
				_S.LoadData();
			}
			return _S;
		}
	}

	public static void Reload()
	{
		if (_S == null)
			_S = new ShopsManager();
		_S.LoadData();
	}

	private bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.ShopsData, "Data", this, 0d);
	}

	/// <summary>
	/// Null for an index past the shops.
	/// </summary>
	public ShopData GetShopData(int index)
	{
		return index >= 0 && index < shopsList.Count ? shopsList[index] : null;
	}

	/// <summary>
	/// Index of the first shop selling the item, or -1.
	/// </summary>
	public int GetItemShopDataID(int itemID)
	{
		KeyValuePair<int, Item> entry;
		return itemsMap.TryGetValue(itemID, out entry) ? entry.Key : -1;
	}

	/// <summary>
	/// The item's description from whichever shop sells it, or null.
	/// </summary>
	public Item GetAnyShopItem(int itemID)
	{
		int shopIndex;
		return GetAnyShopItem(itemID, out shopIndex);
	}

	public Item GetAnyShopItem(int itemID, out int shopIndex)
	{
		KeyValuePair<int, Item> entry;
		if (itemsMap.TryGetValue(itemID, out entry))
		{
			shopIndex = entry.Key;
			return entry.Value;
		}
		shopIndex = -1;
		return null;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(shopsList.Count);
		for (int i = 0; i < shopsList.Count; i++)
			shopsList[i].Save(writer);
	}

	public void Load(BinaryReader reader)
	{
		shopsList.Clear();
		itemsMap.Clear();
		byte loadedVersion = reader.ReadByte();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			ShopData shop = new ShopData();
			shop.Load(reader);
			shopsList.Add(shop);
			for (int j = 0; j < shop.ItemsList.size; j++)
			{
				Item item = shop.ItemsList.buffer[j];
				if (!itemsMap.ContainsKey(item.ID))
					itemsMap.Add(item.ID, new KeyValuePair<int, Item>(i, item));
			}
		}
	}
}
