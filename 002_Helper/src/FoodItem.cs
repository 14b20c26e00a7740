/*
 * Food item with no fields of its own; it lists weight, expiry and description rows and adds only
 * a version byte to the base saved record.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class FoodItem : Item
{
	byte innerVersion = 0;

	public FoodItem() { }

	public FoodItem(Types type, int typeIndex = 0)
		: base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		return new FoodItem();
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		// Consumes the version byte written by Save so the reader ends exactly at the end of this
		// record.
		byte localVersion = reader.ReadByte();
	}
}
