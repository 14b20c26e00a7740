/*
 * Defines an item that builds a sanctuary and carries its sleep settings, healing rate, blocking
 * quest and outburst protection flag. Construct initializes the Sanctuary component on the
 * construction object from this item. Save writes the sleep settings first and then the other
 * fields; Load reads them back by version.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class SanctuaryItem : Item
{
    private byte innerVersion = 1;

    public SleepSettingsData SleepData = new SleepSettingsData();
    public float HPPerSecond = 0.5f;

    public int BlockingQuestID = -1;
    public bool OffersOutburstProtection = false;

    public SanctuaryItem()
    {        
    }

    public SanctuaryItem(Types type, int typeIndex = 0) : base(type, typeIndex)
    {
    }

    protected override Item cloneItem()
    {
        SanctuaryItem newItem = new SanctuaryItem();

        // CopySettings writes into its argument, so this fills the new item's SleepData from this
        // item's.
        SleepData.CopySettings(newItem.SleepData);
        newItem.HPPerSecond = HPPerSecond;
        newItem.BlockingQuestID = BlockingQuestID;
        newItem.OffersOutburstProtection = OffersOutburstProtection;
        return newItem;
    }

    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        AddExpirationCharacteristics(ref characteristicsList, anotherItem);
        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    public override bool Construct(GameObject construction)
    {
        Sanctuary sanctuary = construction.GetComponent<Sanctuary>();

        // Cleared to -1 before Initialize runs.
        sanctuary.ManualConstructionItemID = -1;
        sanctuary.Initialize(this);

        return true;
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);

        writer.Write(innerVersion);

        SleepData.Save(writer);
        writer.Write(HPPerSecond);
        writer.Write(BlockingQuestID);
        writer.Write(OffersOutburstProtection);        
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        byte version = reader.ReadByte();

        SleepData.Load(reader);
        HPPerSecond = reader.ReadSingle();
        // Version 0 data has no quest ID between HPPerSecond and the flag, so BlockingQuestID
        // keeps its default of -1.
        if (version >= 1)
        {
            BlockingQuestID = reader.ReadInt32();
        }

        OffersOutburstProtection = reader.ReadBoolean();        
    }
}
