/*
 * Defines a plain item type with no fields of its own. Cloning creates a fresh instance, the
 * characteristics show weight, expiration and description, and Save and Load add only a version
 * byte after the base item data.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class PlasmItem : Item
{
    private byte innerVersion = 0;    
    
    public PlasmItem()
    {        
    }

    public PlasmItem(Types type, int typeIndex = 0) : base(type, typeIndex)
    {
    }

    protected override Item cloneItem()
    {
        PlasmItem newItem = new PlasmItem();
        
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

        // Read only to consume the byte that Save wrote.
        byte version = reader.ReadByte();        
    }
}
