/*
 * Loads item templates on first use and returns them by template ID, or null for an unknown ID.
 * Reload refills the existing instance rather than replacing it, so holders of S see the new
 * templates.
 */
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The item templates (data file ItemTemplates) by template ID.
/// </summary>
public class ItemTemplatesManager : ISerializable
{
	private byte version = 0;
	private Dictionary<int, ItemTemplate> templatesMap = new Dictionary<int, ItemTemplate>();

	private static ItemTemplatesManager _S = null;

	public static ItemTemplatesManager S
	{
		get
		{
			if (_S == null)
			{
				_S = new ItemTemplatesManager();
				_S.LoadData();
			}
			return _S;
		}
	}

	public static void Reload()
	{
		if (_S == null)
			_S = new ItemTemplatesManager();
		_S.LoadData();
	}

	private bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.ItemTemplates, "Data", this, 0d);
	}

	public ItemTemplate GetItemTemplate(int id)
	{
		ItemTemplate template;
		return templatesMap.TryGetValue(id, out template) ? template : null;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		// Written as a version byte, a count, then each ID and its template; Load reads them in
		// the same order.
		writer.Write(templatesMap.Count);
		foreach (KeyValuePair<int, ItemTemplate> pair in templatesMap)
		{
			writer.Write(pair.Key);
			pair.Value.Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		// Clearing first drops templates missing from the new data. A repeated ID keeps the last
		// template read.
		templatesMap.Clear();
		byte loadedVersion = reader.ReadByte();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			int id = reader.ReadInt32();
			ItemTemplate template = new ItemTemplate();
			template.Load(reader);
			templatesMap[id] = template;
		}
	}
}
