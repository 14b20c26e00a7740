/*
 * Defines an item that, when used, gives the player the contents of one drop list through
 * GameClient.player.GiveItemsFromChest, and saves that drop list ID after the base item data.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class PackedItem : Item
{
    private byte innerVersion = 0;

    public int DroplistID = -1;
    
    public PackedItem()
    {        
    }

    public PackedItem(Types type, int typeIndex = 0) : base(type, typeIndex)
    {
    }

    protected override Item cloneItem()
    {
        return new PackedItem()
        {
            DroplistID = DroplistID
        };
    }

    public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
    {
        AddWeightCharacterisitc(ref characteristicsList, anotherItem);
        AddExpirationCharacteristics(ref characteristicsList, anotherItem);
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
        
        // A negative DroplistID, such as the default -1, makes Use report false without giving
        // anything.
        if (DroplistID >= 0)
        {
            // The callback reports true as soon as this request has been made.
            GameClient.player.GiveItemsFromChest(DroplistID, false);
    
            if (callback != null)
            {
                callback(true);
            }

            return;
        }

        if (callback != null)
        {
            callback(false);
        }
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);

        writer.Write(innerVersion);

        writer.Write(DroplistID);

    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        // Read only to keep the stream aligned; the single int follows whatever its value is.
        byte version = reader.ReadByte();

        DroplistID = reader.ReadInt32();
    }
}
