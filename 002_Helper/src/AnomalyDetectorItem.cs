/*
 * Describes an anomaly radar: how far it detects, whether interference blinds it, and which
 * anomaly property and monster identifiers it can show. cloneItem copies these four into a new
 * item with lists of its own. Save and Load put them after the base Item data: an inner version
 * byte, the distance, the flag, then two counted int lists, read in exactly the order written.
 */
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The anomaly radar: how far it finds things, which anomaly properties and monsters it shows,
/// and whether interference blinds it. Extensions add to these in place.
/// </summary>
[Serializable]
public class AnomalyDetectorItem : Item
{
	/// <summary>
	/// Version of this class's own block, written right after the base Item data.
	/// </summary>
	private byte innerVersion = 0;

	public float PelengationDistance = 0f;
	public bool DoesResistInterference = false;
	public List<int> SupportedAnomalyPropertyIdentifiers = new List<int>();
	public List<int> SupportedMonsterIdentifiers = new List<int>();

	public AnomalyDetectorItem() { }
	public AnomalyDetectorItem(Item.Types type, int typeIndex = 0) : base(type, typeIndex) { }

	protected override Item cloneItem()
	{
		AnomalyDetectorItem item = new AnomalyDetectorItem();
		item.PelengationDistance = PelengationDistance;
		item.DoesResistInterference = DoesResistInterference;
		// AddRange copies the ids into the clone's own lists, so editing the clone leaves this
		// item's lists unchanged.
		item.SupportedAnomalyPropertyIdentifiers.AddRange(SupportedAnomalyPropertyIdentifiers);
		item.SupportedMonsterIdentifiers.AddRange(SupportedMonsterIdentifiers);
		return item;
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
		writer.Write(PelengationDistance);
		writer.Write(DoesResistInterference);
		writer.Write(SupportedAnomalyPropertyIdentifiers.Count);
		for (int i = 0; i < SupportedAnomalyPropertyIdentifiers.Count; i++)
			writer.Write(SupportedAnomalyPropertyIdentifiers[i]);
		writer.Write(SupportedMonsterIdentifiers.Count);
		for (int i = 0; i < SupportedMonsterIdentifiers.Count; i++)
			writer.Write(SupportedMonsterIdentifiers[i]);
	}

	public override void Load(BinaryReader reader)
	{
		// The base data comes first in the stream, as in Save.
		base.Load(reader);
		byte version = reader.ReadByte();
		PelengationDistance = reader.ReadSingle();
		DoesResistInterference = reader.ReadBoolean();
		// The lists are cleared before reading so that loading into a used item does not append to
		// old entries.
		SupportedAnomalyPropertyIdentifiers.Clear();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
			SupportedAnomalyPropertyIdentifiers.Add(reader.ReadInt32());
		SupportedMonsterIdentifiers.Clear();
		count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
			SupportedMonsterIdentifiers.Add(reader.ReadInt32());
	}
}
