/*
 * Keeps one shared NPC table: S creates and loads it on first use, and Reload reloads the same
 * instance. Save and Load share one layout: a version byte, an int32 count, then each record as
 * NPCData writes it.
 */
using System.Collections.Generic;
using System.IO;

/// <summary>
/// All NPCs by identifier, loaded from the "NPCs" data table on first use; an unknown
/// identifier gives null.
/// </summary>
public class NPCsManager : ISerializable
{
	private byte version = 0;
	private Dictionary<int, NPCData> npcs = new Dictionary<int, NPCData>();

	private static NPCsManager instance;

	public static NPCsManager S
	{
		get
		{
			if (instance == null)
			{
				instance = new NPCsManager();
				instance.LoadData();
			}
			return instance;
		}
	}

	public static void Reload()
	{
		if (instance == null)
			instance = new NPCsManager();
		instance.LoadData();
	}

	private bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.NPCs, "Data", this, 0d);
	}

	public NPCData this[int id]
	{
		get
		{
			NPCData npc;
			return npcs.TryGetValue(id, out npc) ? npc : null;
		}
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(npcs.Count);
		foreach (NPCData npc in npcs.Values)
			npc.Save(writer);
	}

	public void Load(BinaryReader reader)
	{
		// Cleared first, so a reload drops NPCs missing from the new data.
		npcs.Clear();
		version = reader.ReadByte();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			NPCData npc = new NPCData();
			npc.Load(reader);
			// A repeated ID overwrites the earlier record, so the next Save writes fewer records
			// than were read.
			npcs[npc.ID] = npc;
		}
	}
}
