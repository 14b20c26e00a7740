/*
 * Holds the highest value each artifact stat can reach, keyed by stat and filled from the
 * ArtifactStats data. Reload creates the one shared instance on first call and lets
 * Useful.LoadUpdatableData fill it through Load. Save and Load share one layout: a version byte,
 * an entry count, then an int stat key and a float value for each entry.
 */
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The limits of every artifact stat (data file ArtifactStats): the highest value each stat can
/// reach through transmutation.
/// </summary>
public class AllArtifactsStats : ISerializable
{
	private byte version = 0;
	private Dictionary<ArtifactStatName, float> maxStatValues = new Dictionary<ArtifactStatName, float>();

	private static AllArtifactsStats _S = null;

	public static void Reload()
	{
		if (_S == null)
			_S = new AllArtifactsStats();
		Useful.LoadUpdatableData(StorageNames.ArtifactStats, "Data", _S, 0d);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(maxStatValues.Count);
		foreach (KeyValuePair<ArtifactStatName, float> pair in maxStatValues)
		{
			writer.Write((int)pair.Key);
			writer.Write(pair.Value);
		}
	}

	public void Load(BinaryReader reader)
	{
		// Clearing first makes a reload replace the table rather than merge into it; a stat listed
		// twice keeps the last value read.
		maxStatValues.Clear();
		byte loadedVersion = reader.ReadByte();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			ArtifactStatName stat = (ArtifactStatName)reader.ReadInt32();
			maxStatValues[stat] = reader.ReadSingle();
		}
	}
}
