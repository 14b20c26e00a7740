/*
 * Item with one extra string, BoltPrefabName, that lists weight, expiry and description rows and
 * saves the string after the base record and a version byte.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class CollectibleItem : Item
{
	public string BoltPrefabName = string.Empty;

	byte innerVersion = 0;

	public CollectibleItem() { }

	public CollectibleItem(Types type, int typeIndex = 0)
		: base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		return new CollectibleItem()
		{
			BoltPrefabName = BoltPrefabName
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
		// BinaryWriter writes the string with a length prefix and throws on null, so
		// BoltPrefabName must stay non-null when saving.
		writer.Write(BoltPrefabName);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		byte localVersion = reader.ReadByte();
		BoltPrefabName = reader.ReadString();
	}
}
