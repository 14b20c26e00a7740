using System.Collections.Generic;
using System.IO;

/// <summary>
/// The help topics, loaded as updatable data under "Help": version byte, int32 count, then the
/// locale key of each topic.
/// </summary>
public class HelpManager : ISerializable
{
	private const byte version = 0;

	private static HelpManager instance = null;

	private readonly List<string> topicKeys = new List<string>();

	/// <summary>
	/// The topics' locale keys, loaded on first use.
	/// </summary>
	public static List<string> TopicKeys
	{
		get
		{
			if (instance == null)
			{
				Reload();
			}
			return instance.topicKeys;
		}
	}

	public static void Reload()
	{
		if (instance == null)
		{
			instance = new HelpManager();
		}
		Useful.LoadUpdatableData(StorageNames.HelpData, "Data", instance);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(topicKeys.Count);
		for (int i = 0; i < topicKeys.Count; i++)
		{
			writer.Write(topicKeys[i]);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte readVersion = reader.ReadByte();
		int count = reader.ReadInt32();
		topicKeys.Clear();
		for (int i = 0; i < count; i++)
		{
			topicKeys.Add(reader.ReadString());
		}
	}
}
