/*
 * Holds every challenge descriptor, both in load order and in a map by ID. S creates and loads the
 * instance on first access, while Reload refills the existing one or creates it. Load rebuilds the
 * list and the map together so the two always match.
 */
using System.Collections.Generic;
using System.IO;

/// <summary>
/// All challenge descriptors, loaded from the "ChallengeTasks" data table on first use.
/// </summary>
public class ChallengeTasksSettings : ISerializable
{
	private byte version = 0;
	public List<ChallengeTaskDescriptor> ChallengeTaskDescriptors = new List<ChallengeTaskDescriptor>();
	/// <summary>
	/// With duplicate IDs the list keeps both descriptors and the map keeps the last one.
	/// </summary>
	private Dictionary<int, ChallengeTaskDescriptor> descriptorsMap = new Dictionary<int, ChallengeTaskDescriptor>();

	private static ChallengeTasksSettings instance = null;

	public static ChallengeTasksSettings S
	{
		get
		{
			if (instance == null)
			{
				instance = new ChallengeTasksSettings();
				instance.LoadData();
			}
			return instance;
		}
	}

	public static void Reload()
	{
		if (instance == null)
			instance = new ChallengeTasksSettings();
		instance.LoadData();
	}

	private bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.ChallengeTasks, "Data", this, 0d);
	}

	public ChallengeTaskDescriptor GetDescriptor(int id)
	{
		ChallengeTaskDescriptor descriptor = null;
		// An unknown id gives null.
		return descriptorsMap.TryGetValue(id, out descriptor) ? descriptor : null;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ChallengeTaskDescriptors.Count);
		for (int i = 0; i < ChallengeTaskDescriptors.Count; i++)
			ChallengeTaskDescriptors[i].Save(writer);
	}

	public void Load(BinaryReader reader)
	{
		ChallengeTaskDescriptors.Clear();
		descriptorsMap.Clear();
		// The version read replaces the field, so a later Save writes it back.
		version = reader.ReadByte();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			ChallengeTaskDescriptor descriptor = new ChallengeTaskDescriptor();
			descriptor.Load(reader);
			ChallengeTaskDescriptors.Add(descriptor);
			descriptorsMap[descriptor.ID] = descriptor;
		}
	}
}
