/*
 * Armour data on top of a durable item: resisted damage types, extra artifact slots, a drop list
 * for when it breaks, and how far its resistances have faded. Cloning copies these fields,
 * GetCharacteristics builds the rows shown in the item panel, and Save and Load write and read the
 * base data first, then a version byte, then the armour fields in one fixed order that both must
 * keep.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Worn armour: it resists some damage types, wears down with the damage it takes, and may open
/// extra artifact slots.
/// </summary>
[Serializable]
public class ArmorItem : DurableItem
{
	/// <summary>
	/// Written as one byte right after the base data, so every saved armour piece has this slot in
	/// its layout.
	/// </summary>
	private byte innerVersion = 0;

	public float DurabilityPerTakenDamage = 0f;
	public int AdditionalArtifactSlots = 0;
	/// <summary>
	/// Drop list given when the piece breaks; -1 for none.
	/// </summary>
	public int BrokenDropListID = -1;
	/// <summary>
	/// How much of the resistances a worn-out piece has lost, 0..1.
	/// </summary>
	public float ResistancesDecreaseFactor = 0f;
	public List<Debuffs.DamageType> ResistedDamageTypes = new List<Debuffs.DamageType>();

	public ArmorItem() { }
	public ArmorItem(Item.Types type, int typeIndex = 0) : base(type, typeIndex) { }

	public bool HasResist(Debuffs.DamageType damageType)
	{
		return ResistedDamageTypes.Contains(damageType);
	}

	public override bool IsBroken
	{
		// Durability is on a 0..1 scale (the panel shows it times 100), while the setting is a
		// percentage; with a threshold of 10 the piece counts as broken at Durability 0.1 or
		// below.
		get { return Durability <= GameSettings.S.ArmorDurabilityThreshold / 100f; }
	}

	/// <summary>
	/// At Durability 0 the piece leaves its slot and one is taken from the stack; a repair also
	/// restores its resistances.
	/// </summary>
	public override bool Repair()
	{
		// Reset before the base repair, so the resistances come back whatever the base call
		// returns.
		ResistancesDecreaseFactor = 0f;
		return base.Repair();
	}

	protected override Item cloneItem()
	{
		ArmorItem item = new ArmorItem();
		item.Durability = Durability;
		item.DurabilityPerTakenDamage = DurabilityPerTakenDamage;
		item.AdditionalArtifactSlots = AdditionalArtifactSlots;
		item.BrokenDropListID = BrokenDropListID;
		item.ResistancesDecreaseFactor = ResistancesDecreaseFactor;
		// Copied into the clone's own list, so the two items don't share one list.
		item.ResistedDamageTypes.AddRange(ResistedDamageTypes);
		return item;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		// When comparing with another armour piece, Value shows that piece and OldValue shows this
		// one; for example Durability 0.8 against this 0.5 gives "80" and "50".
		ArmorItem shown = anotherItem as ArmorItem ?? this;
		bool bCompare = anotherItem is ArmorItem;
		ItemCharacteristic characteristic = new ItemCharacteristic();
		characteristic.Title = Locale.Instance.Get("UI/Characteristics/Durability");
		characteristic.Value = (shown.Durability * 100f).ToString("0");
		characteristic.OldValue = bCompare ? (Durability * 100f).ToString("0") : string.Empty;
		characteristicsList.Add(characteristic);
		// If the shown piece has no extra slots, the row is left out, even when this one has some.
		if (shown.AdditionalArtifactSlots > 0)
		{
			characteristic = new ItemCharacteristic();
			characteristic.Title = Locale.Instance.Get("UI/Characteristics/ArtifactSlots");
			characteristic.Value = "+" + shown.AdditionalArtifactSlots;
			characteristic.OldValue = bCompare ? "+" + AdditionalArtifactSlots : string.Empty;
			characteristicsList.Add(characteristic);
		}
		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
		writer.Write(Durability);
		writer.Write(DurabilityPerTakenDamage);
		writer.Write(AdditionalArtifactSlots);
		writer.Write(BrokenDropListID);
		writer.Write(ResistancesDecreaseFactor);
		writer.Write(ResistedDamageTypes.Count);
		for (int i = 0; i < ResistedDamageTypes.Count; i++)
			writer.Write((int)ResistedDamageTypes[i]);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		byte version = reader.ReadByte();
		Durability = reader.ReadSingle();
		DurabilityPerTakenDamage = reader.ReadSingle();
		AdditionalArtifactSlots = reader.ReadInt32();
		BrokenDropListID = reader.ReadInt32();
		ResistancesDecreaseFactor = reader.ReadSingle();
		// Cleared first so that loading into an existing item replaces its list; the count written
		// by Save tells how many entries follow.
		ResistedDamageTypes.Clear();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
			ResistedDamageTypes.Add((Debuffs.DamageType)reader.ReadInt32());
	}
}
