/*
 * Defines an item that builds a simple construction with an activation time and an optional linked
 * quest. Construct sets the SimpleConstruction component's manual construction item ID to -1 and
 * then initializes the component from this item.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class SimpleConstructionItem : Item
{
    private byte innerVersion = 1;

    public float ActivationTime = 0;

    public int LinkedQuestID = -1;

    public SimpleConstructionItem()
    {
    }

    public SimpleConstructionItem(Types type, int typeIndex = 0) : base(type, typeIndex)
    {
    }

    protected override Item cloneItem()
    {        
        return new SimpleConstructionItem()
        {
            ActivationTime = ActivationTime,
            LinkedQuestID = LinkedQuestID
        };
    }

    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    public override bool Construct(GameObject construction)
    {
        SimpleConstruction simpleConstruction = construction.GetComponent<SimpleConstruction>();

        simpleConstruction.ManualConstructionItemID = -1;
        simpleConstruction.Initialize(this);

        return true;
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);

        writer.Write(innerVersion);

        // LinkedQuestID is written before ActivationTime; Load reads it first, but only from
        // version 1 on.
        writer.Write(LinkedQuestID);
        writer.Write(ActivationTime);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        byte version = reader.ReadByte();

        // Version 0 data holds only ActivationTime, so LinkedQuestID stays at its default of -1.
        if (version >= 1)
        {
            LinkedQuestID = reader.ReadInt32();
        }
        ActivationTime = reader.ReadSingle();
    }
}
