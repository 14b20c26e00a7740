using System.Collections.Generic;
using System.IO;

/// <summary>
/// The artifact descriptions (data file Artifacts). GetItemByID gives a fresh copy each time, so
/// callers may change and keep it.
/// </summary>
public class ArtifactsDescriptions : ISerializable
{
	private byte version = 0;
	private Dictionary<int, ArtifactItem> artifactsMap = new Dictionary<int, ArtifactItem>();

	private static ArtifactsDescriptions _S = null;

	public static ArtifactsDescriptions S
	{
		get
		{
			if (_S == null)
			{
				_S = new ArtifactsDescriptions();
				_S.LoadData();
			}
			return _S;
		}
	}

	public static void Reload()
	{
		if (_S == null)
			_S = new ArtifactsDescriptions();
		_S.LoadData();
	}

	private bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.Artifacts, "Data", this, 0d);
	}

	/// <summary>
	/// A copy of the artifact, or null for an unknown ID.
	/// </summary>
	public ArtifactItem GetItemByID(int id)
	{
		ArtifactItem artifact;
		return artifactsMap.TryGetValue(id, out artifact) ? (ArtifactItem)artifact.Clone() : null;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(artifactsMap.Count);
		foreach (ArtifactItem artifact in artifactsMap.Values)
		{
			writer.Write(artifact.TypeIndex);
			artifact.Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		artifactsMap.Clear();
		byte loadedVersion = reader.ReadByte();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			ArtifactItem artifact = new ArtifactItem(Item.Types.ARTIFACT, reader.ReadInt32());
			artifact.Load(reader);
			artifactsMap[artifact.ID] = artifact;
		}
	}
}
