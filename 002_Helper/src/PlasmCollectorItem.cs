/*
 * Defines an equippable collector item with a plasm capacity and a multiplier. Equip and UnEquip
 * run the base behaviour first, then register or unregister this instance with GameClient.player.
 * The capacity is shown as a characteristic, and both fields are saved after the base data.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class PlasmCollectorItem : Item
{
    private byte innerVersion = 0;

    public int MaxPlasm = 1000000;

    public float Multiplicator = 1.5f;

    public PlasmCollectorItem()
    {        
    }

    public PlasmCollectorItem(Types type, int typeIndex = 0)
        : base(type, typeIndex)
    {
    }

    protected override Item cloneItem()
    {
        return new PlasmCollectorItem()
        {
            MaxPlasm = MaxPlasm,
            Multiplicator = Multiplicator
        };
    }

    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        ItemCharacteristic characteristic;
        
        //Max Capacity
        {
            characteristic = new ItemCharacteristic();

            characteristic.Title = Locale.Instance.Get("UI/Characteristics/MaxPlasm");            
            // Shown as a whole number with no comparison value, even when anotherItem is given.
            characteristic.Value = Mathf.FloorToInt(MaxPlasm).ToString();
            characteristic.OldValue = string.Empty;

            characteristicsList.Add(characteristic);
        }

        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

    public override void Equip()
    {
        base.Equip();

        GameClient.player.EquipPlasmCollector(this);
    }

    public override void UnEquip()
    {
        base.UnEquip();
        GameClient.player.UnEquipPlasmCollector(this);
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);

        writer.Write(innerVersion);

        // MaxPlasm is written before Multiplicator, and Load must read them in that same order.
        writer.Write(MaxPlasm);  
        writer.Write(Multiplicator);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        byte version = reader.ReadByte();

        MaxPlasm = reader.ReadInt32();  
        Multiplicator = reader.ReadSingle();
    }
}
