using System.Collections.Generic;
using System.IO;

/// <summary>
/// What the global profile keeps per game mode: the chosen character and how many times each IAP
/// container was bought with virtual currency in that mode.
/// </summary>
public class GlobalModeData
{
	private byte version = 0;

	public int CurrentCharacterID = 0;
	public Dictionary<int, int> PurchasedForVirtualCurrencyContainersMap = new Dictionary<int, int>();

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(CurrentCharacterID);
		writer.Write(PurchasedForVirtualCurrencyContainersMap.Count);
		foreach (KeyValuePair<int, int> pair in PurchasedForVirtualCurrencyContainersMap)
		{
			writer.Write(pair.Key);
			writer.Write(pair.Value);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		CurrentCharacterID = reader.ReadInt32();
		PurchasedForVirtualCurrencyContainersMap.Clear();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			int key = reader.ReadInt32();
			PurchasedForVirtualCurrencyContainersMap[key] = reader.ReadInt32();
		}
	}
}
