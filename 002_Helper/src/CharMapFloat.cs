/*
 * Holds a float per character ID and map ID, filled by AddItem or Load, and picks one into
 * CurValue with Init. AnyValue (-2) acts as a wildcard key at both levels. Save and Load use the
 * same binary layout.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class CharMapFloat
{
	public const int AnyValue = -2;

	public float CurValue;
	//first - charID,
	//second - mapID, value
	public Dictionary<int, Dictionary<int, float>> Values = new Dictionary<int, Dictionary<int, float>>();

	private byte version = 0;

	/// <summary>
	/// Returns false when the pair already existed and its value was overwritten, and true when a
	/// new entry was added, creating the char's inner dictionary if needed.
	/// </summary>
	public bool AddItem(int charID, int mapID, float val)
	{
		Dictionary<int, float> dict;
		if (Values.TryGetValue(charID, out dict))
		{
			if (dict.ContainsKey(mapID))
			{
				dict[mapID] = val;
				return false; //exists
			} else {
				dict.Add(mapID, val);
			}
		} else {
			dict = new Dictionary<int, float>();
			dict.Add(mapID, val);
			Values.Add(charID, dict);
		}
		return true; //not exists
	}
	
	/// <summary>
	/// The lookup order is: exact char and map, then that char's AnyValue entry, then the AnyValue
	/// char's map entry, then its AnyValue entry. For example, with {5:{2:1.5}, -2:{-2:1.0}},
	/// Init(5,3) falls through to 1.0. If no char dictionary is found at all, CurValue keeps its
	/// previous value.
	/// </summary>
	public void Init(int charID, int mapID)
	{
		Dictionary<int, float> dict;
		bool charIDFound = false;
		if (!Values.TryGetValue(charID, out dict))
		{
			// The flag is set when the AnyValue dictionary replaced the char's own, so the final
			// retry is skipped because it would search the same dictionary again.
			charIDFound = true;
			if (!Values.TryGetValue(AnyValue, out dict))
			{
				Debug.LogError("Could not find char-map value for current char: " + charID);
				return;
			}
		}
		if (!dict.TryGetValue(mapID, out CurValue))
		{
			if (!dict.TryGetValue(AnyValue, out CurValue))
			{
				if (!charIDFound)
				{
					if (!Values.TryGetValue(AnyValue, out dict))
					{
						Debug.LogError("Could not find char-map value for current char and map: " + charID);
						return;
					}
					if (!dict.TryGetValue(mapID, out CurValue) && !dict.TryGetValue(AnyValue, out CurValue))
					{
						Debug.LogError("Could not find char-map value for current char and map: " + charID + ", " + mapID);
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// The layout is the version byte, the char count, and then for each char its ID, its entry
	/// count and its int/float pairs.
	/// </summary>
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		int size = Values.Count;
		writer.Write(size);
		foreach(var kvPair in Values)
		{
			writer.Write(kvPair.Key);
			size = kvPair.Value.Count;
			writer.Write(size);
			foreach(var pair in kvPair.Value)
			{
				writer.Write(pair.Key);
				writer.Write(pair.Value);
			}
		}
	}

	public void Load(BinaryReader reader)
	{
		byte version = reader.ReadByte();
		Values.Clear();
		int dictSize = reader.ReadInt32();
		for (int i = 0; i < dictSize; ++i)
		{
			int charID = reader.ReadInt32();
			Dictionary<int, float> dict = new Dictionary<int, float>();
			int itemCount = reader.ReadInt32();
			for (int j = 0; j < itemCount; ++j)
			{
				// Dictionary.Add throws on a repeated map ID, and likewise on a repeated char ID
				// below.
				dict.Add(reader.ReadInt32(), reader.ReadSingle());
			}
			Values.Add(charID, dict);
		}
	}
}
