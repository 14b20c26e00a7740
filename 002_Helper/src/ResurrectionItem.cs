/*
 * Defines an item type with no fields of its own. Its characteristics list gains a localized
 * "requires activation" entry, with no value, while RequiresActivation is set; that entry sits
 * between the expiration and description entries. Serialization adds only a version byte.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class ResurrectionItem : Item
{
    private byte innerVersion = 0;

    public ResurrectionItem()
    {
    }

    public ResurrectionItem(Types type, int typeIndex = 0)
        : base(type, typeIndex)
    {
    }

    protected override Item cloneItem()
    {        
        ResurrectionItem newItem = new ResurrectionItem();

        return newItem;
    }

    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        AddWeightCharacterisitc(ref characteristicsList, anotherItem);
        AddExpirationCharacteristics(ref characteristicsList, anotherItem);

        if (RequiresActivation)
        {
            ItemCharacteristic characteristic = new ItemCharacteristic();
            characteristic.Title = Locale.Instance.Get("UI/RequiresActivation");
            characteristicsList.Add(characteristic);
        }
        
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

        // Read to keep the stream aligned; no field depends on it.
        byte version = reader.ReadByte();

    }
}
