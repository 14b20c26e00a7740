/*
 * Loads item spawn limits on first use and looks them up by item ID. S creates and fills the
 * instance lazily, and Reload refills that same instance, so code holding S sees the new data.
 * Load clears the map first, so IDs missing from fresh data disappear, and a repeated ID keeps the
 * last record read.
 */
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The spawn limits of limited items (data file ItemLimits) by item ID.
/// </summary>
public class ItemLimitDescriptions : ISerializable
{
	private byte version = 0;
	private Dictionary<int, ItemLimitDescription> limitsMap = new Dictionary<int, ItemLimitDescription>();

	private static ItemLimitDescriptions _S = null;

	public static ItemLimitDescriptions S
	{
		get
		{
			if (_S == null)
			{
				_S = new ItemLimitDescriptions();
				_S.LoadData();
			}
			return _S;
		}
	}

	public static void Reload()
	{
		if (_S == null)
			_S = new ItemLimitDescriptions();
		_S.LoadData();
	}

	private bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.ItemLimits, "Data", this, 0d);
	}

	/// <summary>
	/// Null when the item has no limits.
	/// </summary>
	public ItemLimitDescription GetItemLimits(int itemID)
	{
		ItemLimitDescription limits;
		return limitsMap.TryGetValue(itemID, out limits) ? limits : null;
	}

	public void Save(BinaryWriter writer)
	{
		// Stream layout: a version byte, a count, then each ID followed by its record.
		writer.Write(version);
		writer.Write(limitsMap.Count);
		foreach (KeyValuePair<int, ItemLimitDescription> pair in limitsMap)
		{
			writer.Write(pair.Key);
			pair.Value.Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		limitsMap.Clear();
		byte loadedVersion = reader.ReadByte();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			int id = reader.ReadInt32();
			ItemLimitDescription limits = new ItemLimitDescription();
			limits.Load(reader);
			limitsMap[id] = limits;
		}
	}
}
