using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Groups a spawn zone entry can name, from a data table the subclass names: each group lists its
/// variants with a weight (the entry's probability); one variant is drawn per spawn. One instance per kind T.
/// </summary>
public abstract class SpawnGroupsDescriptions<T> : ISerializable where T : SpawnGroupsDescriptions<T>, new()
{
	private byte version = 0;
	protected Dictionary<int, List<SpawnZonePosition>> groups = new Dictionary<int, List<SpawnZonePosition>>();

	private static T instance;

	public static T S
	{
		get
		{
			if (instance == null)
			{
				instance = new T();
				instance.LoadData();
			}
			return instance;
		}
	}

	public static void Reload()
	{
		if (instance == null)
			instance = new T();
		instance.LoadData();
	}

	protected abstract string getStorageName();

	private bool LoadData()
	{
		return Useful.LoadUpdatableData(getStorageName(), "Data", this, 0d);
	}

	/// <summary>
	/// A copy of one variant of the group, drawn by weight; null for an unknown or empty group.
	/// </summary>
	public SpawnZonePosition GenerateAsSpawnZonePosition(int groupID)
	{
		List<SpawnZonePosition> group;
		if (!groups.TryGetValue(groupID, out group) || group.Count == 0)
			return null;
		float total = 0f;
		for (int i = 0; i < group.Count; i++)
			total += Mathf.Max(0f, group[i].probability);
		if (total <= 0f)
			return group[Random.Range(0, group.Count)].Clone();
		float roll = Random.Range(0f, total);
		for (int i = 0; i < group.Count; i++)
		{
			roll -= Mathf.Max(0f, group[i].probability);
			if (roll <= 0f)
				return group[i].Clone();
		}
		return group[group.Count - 1].Clone();
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(groups.Count);
		foreach (KeyValuePair<int, List<SpawnZonePosition>> pair in groups)
		{
			writer.Write(pair.Key);
			writer.Write(pair.Value.Count);
			for (int i = 0; i < pair.Value.Count; i++)
				pair.Value[i].Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		groups.Clear();
		version = reader.ReadByte();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			int id = reader.ReadInt32();
			int variants = reader.ReadInt32();
			List<SpawnZonePosition> group = new List<SpawnZonePosition>(variants);
			for (int j = 0; j < variants; j++)
			{
				SpawnZonePosition position = new SpawnZonePosition();
				position.Load(reader);
				group.Add(position);
			}
			groups[id] = group;
		}
	}
}
