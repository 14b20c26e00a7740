using System.IO;

/// <summary>
/// One possible drop of a loot group: which entity (an item from a given source), how many, and
/// how likely relative to the other variants.
/// </summary>
public class LootGroupVariant
{
	/// <summary>
	/// Where the entity ID is looked up. Saved as a byte; SHOPS is the default.
	/// </summary>
	public enum SourceTypes
	{
		SHOPS = 0,
		ARTIFACTS,
		TEMPLATES,
		BUILDING,
		LIMITS,
	}

	private byte version = 0;

	public int EntityID = -1;
	public SourceTypes SourceType = SourceTypes.SHOPS;
	/// <summary>
	/// Smallest and largest amount, both inclusive.
	/// </summary>
	public int[] EntityAmountRange = new int[] { 1, 1 };
	public float Weight = 1f;

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(EntityID);
		writer.Write((byte)SourceType);
		writer.Write(EntityAmountRange[0]);
		writer.Write(EntityAmountRange[1]);
		writer.Write(Weight);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		EntityID = reader.ReadInt32();
		SourceType = (SourceTypes)reader.ReadByte();
		EntityAmountRange = new int[] { reader.ReadInt32(), reader.ReadInt32() };
		Weight = reader.ReadSingle();
	}
}
