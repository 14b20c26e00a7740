using System;
using System.IO;

/// <summary>
/// A backpack: it sets how much the inventory carries and may open extra artifact slots.
/// </summary>
[Serializable]
public class BackpackItem : Item
{
	private byte innerVersion = 0;

	/// <summary>
	/// Carrying limit in grams.
	/// </summary>
	public int WeightLimit = 0;
	public int AdditionalArtifactSlots = 0;
	/// <summary>
	/// The backpack every player starts with; it cannot be lost.
	/// </summary>
	public bool IsDefault = false;

	public BackpackItem() { }
	public BackpackItem(Item.Types type, int typeIndex = 0) : base(type, typeIndex) { }

	protected override Item cloneItem()
	{
		return new BackpackItem()
		{
			WeightLimit = WeightLimit,
			AdditionalArtifactSlots = AdditionalArtifactSlots,
			IsDefault = IsDefault,
		};
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		BackpackItem shown = anotherItem as BackpackItem ?? this;
		ItemCharacteristic characteristic = new ItemCharacteristic();
		characteristic.Title = Locale.Instance.Get("UI/Characteristics/WeightLimit");
		characteristic.Value = WeightToString(shown.WeightLimit);
		characteristic.OldValue = anotherItem is BackpackItem ? WeightToString(WeightLimit) : string.Empty;
		characteristicsList.Add(characteristic);
		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
		writer.Write(WeightLimit);
		writer.Write(AdditionalArtifactSlots);
		writer.Write(IsDefault);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		byte version = reader.ReadByte();
		WeightLimit = reader.ReadInt32();
		AdditionalArtifactSlots = reader.ReadInt32();
		IsDefault = reader.ReadBoolean();
	}
}
