/*
 * Defines an item that builds a pot still. Construct takes the PotStill component from the given
 * construction object, sets its manual construction item ID to -1, initializes it from this item,
 * and reports success. Save and Load add only a version byte.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class PotStillItem : Item
{
    private byte innerVersion = 0;

    public PotStillItem()
    {
    }

    public PotStillItem(Types type, int typeIndex = 0) : base(type, typeIndex)
    {
    }

    protected override Item cloneItem()
    {
        PotStillItem newItem = new PotStillItem();

        return newItem;
    }

    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        AddExpirationCharacteristics(ref characteristicsList, anotherItem);
        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    public override bool Construct(GameObject construction)
    {
        PotStill potStill = construction.GetComponent<PotStill>();

        // Set before Initialize runs, so Initialize sees -1.
        potStill.ManualConstructionItemID = -1;
        potStill.Initialize(this);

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

        byte version = reader.ReadByte();
    }
}
