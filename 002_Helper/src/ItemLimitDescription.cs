using System.IO;

/// <summary>
/// How many of one item may spawn per day and overall (0 or less: no limit), and where the item
/// is looked up.
/// </summary>
public class ItemLimitDescription
{
	private byte version = 0;

	public int DailyLimit = 0;
	public int OverallLimit = 0;
	public LootGroupVariant.SourceTypes Source = LootGroupVariant.SourceTypes.SHOPS;

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(DailyLimit);
		writer.Write(OverallLimit);
		writer.Write((byte)Source);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		DailyLimit = reader.ReadInt32();
		OverallLimit = reader.ReadInt32();
		Source = (LootGroupVariant.SourceTypes)reader.ReadByte();
	}
}
