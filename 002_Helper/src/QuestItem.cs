/*
 * Defines a quest item type with no fields of its own. Cloning returns a fresh instance, the
 * characteristics list gets weight, expiration and description entries, and serialization adds
 * only a version byte after the base data.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class QuestItem : Item
{
    private byte innerVersion = 0;

    public QuestItem()
    {        
    }

    public QuestItem(Types type, int typeIndex = 0) : base(type, typeIndex)
    {
    }

    protected override Item cloneItem()
    {        
        QuestItem newItem = new QuestItem();

        return newItem;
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

        // Consumed only to keep the stream in step with Save.
        byte version = reader.ReadByte();

    }
}
