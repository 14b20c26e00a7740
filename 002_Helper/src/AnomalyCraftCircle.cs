using System.IO;

/// <summary>
/// One circle of an anomaly's craft system: the item that must be brought into it and how many.
/// </summary>
public class AnomalyCraftCircle
{
	public int RequiredItemID = -1;
	public int RequiredAmount = 1;

	public void Save(BinaryWriter writer)
	{
		writer.Write(RequiredItemID);
		writer.Write(RequiredAmount);
	}

	public void Load(BinaryReader reader)
	{
		RequiredItemID = reader.ReadInt32();
		RequiredAmount = reader.ReadInt32();
	}
}
