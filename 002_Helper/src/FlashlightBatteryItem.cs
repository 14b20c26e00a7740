/*
 * Battery item carrying one BatteryAmount float, shown with weight, expiry and description rows
 * and saved after the base record and a version byte.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class FlashlightBatteryItem : Item
{
	public float BatteryAmount;
	byte innerVersion = 0;

	public FlashlightBatteryItem() { }

	public FlashlightBatteryItem(Types type, int typeIndex = 0)
		: base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		return new FlashlightBatteryItem()
		{
			BatteryAmount = BatteryAmount
		};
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
		writer.Write(BatteryAmount);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		// The version byte must be read before the float, mirroring Save, or BatteryAmount would
		// be taken from the wrong bytes.
		byte localVersion = reader.ReadByte();
		BatteryAmount = reader.ReadSingle();
	}
}
