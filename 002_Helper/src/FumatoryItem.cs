/*
 * Item that builds a fumatory: Construct hands itself to the Fumatory component on the built
 * object, and saving adds only a version byte to the base record.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class FumatoryItem : Item
{
	byte innerVersion = 0;

	public FumatoryItem() { }

	public FumatoryItem(Types type, int typeIndex = 0)
		: base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		return new FumatoryItem();
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public override bool Construct(GameObject construction)
	{
		// The built object is expected to carry a Fumatory component; success is reported once it
		// has been initialized with this item.
		Fumatory fumatory = construction.GetComponent<Fumatory>();
		fumatory.ManualConstructionItemID = -1;
		fumatory.Initialize(this);
		return true;
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		byte localVersion = reader.ReadByte();
	}
}
