/*
 * Loads loot groups on first use, looks them up by group ID and tests whether an item belongs to a
 * group. Reload refills the same instance. Load clears the map first and keeps the last of any
 * repeated IDs. The stream is a version byte, a count, then each ID and its group.
 */
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The loot groups (data file LootGroups) by ID.
/// </summary>
public class LootGroupsManager : ISerializable
{
	private byte version = 0;
	private Dictionary<int, LootGroup> lootGroupsMap = new Dictionary<int, LootGroup>();

	private static LootGroupsManager _S = null;

	public static LootGroupsManager S
	{
		get
		{
			if (_S == null)
			{
				_S = new LootGroupsManager();
				_S.LoadData();
			}
			return _S;
		}
	}

	public static void Reload()
	{
		if (_S == null)
			_S = new LootGroupsManager();
		_S.LoadData();
	}

	private bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.LootGroups, "Data", this, 0d);
	}

	public LootGroup GetLootGroup(int id)
	{
		LootGroup group;
		return lootGroupsMap.TryGetValue(id, out group) ? group : null;
	}

	public bool CheckIfContains(int groupID, int itemID)
	{
		LootGroup group = GetLootGroup(groupID);
		// False both for an unknown group and for an item the group holds no variant for.
		return group != null && group.GetSpecificVariant(itemID) != null;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(lootGroupsMap.Count);
		foreach (KeyValuePair<int, LootGroup> pair in lootGroupsMap)
		{
			writer.Write(pair.Key);
			pair.Value.Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		lootGroupsMap.Clear();
		byte loadedVersion = reader.ReadByte();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			int id = reader.ReadInt32();
			LootGroup group = new LootGroup();
			group.Load(reader);
			lootGroupsMap[id] = group;
		}
	}
}
