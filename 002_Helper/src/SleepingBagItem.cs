/*
 * Defines a reusable sleeping bag that opens a sleep confirmation and, if the player accepts,
 * makes the player sleep with its SleepData. It tracks durability from 0 to 1 for each bag in a
 * stack. LowerDurability spends it and consumes one bag when it runs out, Repair restores it, and
 * IsBroken and DamageFactor are derived from it.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class SleepingBagItem : Item
{
    private byte innerVersion = 0;

    public SleepSettingsData SleepData = new SleepSettingsData();

    public float Durability = 1.0f;    
    public float DurabilityPerUse = 0.1f;

    public SleepingBagItem()
    {        
    }

    public SleepingBagItem(Types type, int typeIndex = 0) : base(type, typeIndex)
    {
    }

    protected override Item cloneItem()
    {
        SleepingBagItem newItem = new SleepingBagItem();

        SleepData.CopySettings(newItem.SleepData);

        newItem.Durability = Durability;
        newItem.DurabilityPerUse = DurabilityPerUse;

        return newItem;
    }

    /// <summary>
    /// Also counts as broken once durability falls to the settings threshold, which is given in
    /// percent. A threshold of 10 breaks the bag at 0.1 or below.
    /// </summary>
    public override bool IsBroken { get { return base.IsBroken || (Durability <= GameSettings.S.ArmorDurabilityThreshold / 100.0f); } }

    /// <summary>
    /// Stays 1 while the base factor is exactly 1; otherwise it is the durability lost, so
    /// durability 0.7 gives 0.3.
    /// </summary>
    public override float DamageFactor { get { return ((base.DamageFactor == 1.0f) ? 1.0f : 1 - Durability); } }

    public override bool CanLowerDurability()
    {
        return true;
    }

    public override void LowerDurability(float cost)
    {
        // Durability is reset after Amount drops, so the next bag in the stack starts at full
        // durability.
        Durability -= cost;

        // With durability 0.05 and a cost of 0.1, one bag is consumed; the extra 0.05 is not
        // carried over to the next bag.
        if (Durability <= 0)
        {          
            Amount--;
            Durability = 1.0f;
        }
    }

    public override bool Repair()
    {
        Durability = 1.0f;

        return true;
    }

    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    public override void Use(Action<bool> callback)
    {
        if ((FPSPlayer.Instance == null) || (DayController.S == null))
        {
            if (callback != null)
            {
                callback(false);
            }

            return;
        }

        // The callback fires only from the confirm or cancel handler, so Use returns before it
        // reports.
        UI.ShowSleepConfirmationMessageBox(SleepData, false, 
            delegate () 
            {
                FPSPlayer.Instance.Sleep(SleepData, false);

                if (callback != null)
                {
                    callback(true);
                }
            }, 
            delegate () 
            {
                if (callback != null)
                {
                    callback(false);
                }
            });
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);

        writer.Write(innerVersion);

        SleepData.Save(writer);
        writer.Write(Durability);
        writer.Write(DurabilityPerUse);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        byte version = reader.ReadByte();

        SleepData.Load(reader);
        Durability = reader.ReadSingle();
        DurabilityPerUse = reader.ReadSingle();
    }
}
