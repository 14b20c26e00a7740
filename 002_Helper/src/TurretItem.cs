/*
 * Item subtype for turrets with no data of its own. It shows expiration and description rows,
 * passes itself to the Turret component on construction, and persists only a version byte after
 * the base data.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class TurretItem : Item
{
	byte innerVersion = 0;

	public TurretItem() {}
	public TurretItem(Item.Types type, int typeIndex = 0) : base(type, typeIndex) {}

	protected override Item cloneItem()
	{
		return new TurretItem();
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);

        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    public override bool Construct(GameObject construction)
	{
		Turret turret = construction.GetComponent<Turret>();
		// As with the other buildable items, the ID is set to -1 before Initialize receives this
		// item.
		turret.ManualConstructionItemID = -1;
		turret.Initialize(this);
		return true;
	}

	public override void Save (BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
	}
	
	public override void Load (BinaryReader reader)
	{
		base.Load (reader);
		byte version = reader.ReadByte ();
	}
}
