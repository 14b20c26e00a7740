/*
 * Item with a single TTL value that it shows as a camp lifetime row and saves after the base
 * record and a version byte; its Construct leaves the built object untouched.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class FireplaceItem : Item
{
	byte innerVersion = 0;
	public float TTL = 120f;

	public FireplaceItem() { }

	public FireplaceItem(Types type, int typeIndex = 0)
		: base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		return new FireplaceItem()
		{
			TTL = TTL
		};
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);

		ItemCharacteristic characteristic;

		characteristic = new ItemCharacteristic();
		characteristic.Title = Locale.Instance.Get("UI/Characteristics/CampLifeTime");
		// TTL is printed as a plain whole number rather than through the game-hour formatter, and
		// no old value is shown even when another item is compared.
		characteristic.Value = TTL.ToString("0");
		characteristic.OldValue = string.Empty;
		characteristicsList.Add(characteristic);

		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override bool Construct(GameObject construction)
	{
		Debug.LogError("There is no fireplace item anymore");
		return true;
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
		writer.Write(TTL);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		byte localVersion = reader.ReadByte();
		TTL = reader.ReadSingle();
	}
}
