/*
 * Defines a consumable that applies a set of effects to the player and starts a cooldown for its
 * item ID. Use refuses when there is no player, or when the effects report they are not needed for
 * the player's current debuff controller; otherwise it applies them and starts the cooldown.
 * Cloning and Load both tag the effects with this item's source and the SUICIDE death reason.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class RemedyItem : Item
{
    private byte innerVersion = 0;

    public float CooldownTime = 0; //The cooldown initiated when item is used

    public Debuffs.IndependentDebuffsManager MyEffects = new Debuffs.IndependentDebuffsManager();

    public Debuffs.DebuffSource source = Debuffs.DebuffSource.POTION;

    public RemedyItem()
    {        
    }

    public RemedyItem(Types type, int typeIndex = 0) : base(type, typeIndex)
    {
    }

    protected override Item cloneItem()
    {
        RemedyItem newItem = new RemedyItem();
        newItem.MyEffects = MyEffects.Clone();
        newItem.source = source;
        newItem.CooldownTime = CooldownTime;
        // Applied after copying so the clone's effects carry the clone's source, the same step
        // Load performs after reading.
        newItem.MyEffects.SetDamageSource(source, DeathReason.SUICIDE,null);
        return newItem;
    }

    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        AddWeightCharacterisitc(ref characteristicsList, anotherItem);
        AddExpirationCharacteristics(ref characteristicsList, anotherItem);
        MyEffects.GetCharacteristics(ref characteristicsList);
        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    public override void Use(Action<bool> callback)
    {
        if (FPSPlayer.Instance == null)
        {
            if (callback != null)
            {
                callback(false);
            }

            return;
        }

        // A remedy that would have no effect reports false and starts no cooldown.
        if (MyEffects.CheckIfIsNeeded(GameClient.player.PlayerData.myDebuffsController) == false)
        {
            if (callback != null)
                callback(false);
            return;
        }

        MyEffects.ApplyDebuffs(GameClient.player.PlayerData);
       
        // The cooldown is started for this item's ID, using the CooldownTime copied by clone or
        // read by Load.
        GameClient.player.PlayerData.StartItemCooldown(this.ID, this.CooldownTime);

        if (callback != null)
            callback(true);
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);

        writer.Write(innerVersion);

        // The order is source as an int, then cooldown, then effects; Load reads them back in the
        // same order.
        writer.Write((int)this.source);

        writer.Write(this.CooldownTime);
        MyEffects.SaveToFile(writer);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        byte version = reader.ReadByte();
        this.source = (Debuffs.DebuffSource)reader.ReadInt32();
        this.CooldownTime = reader.ReadSingle();

        MyEffects.LoadFromFile(reader);
        MyEffects.SetDamageSource(source, DeathReason.SUICIDE,null);
    }
}
