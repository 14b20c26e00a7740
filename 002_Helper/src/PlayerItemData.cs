/*
 * Holds one item entry, an ID and an amount, saved as a version byte followed by two 32-bit
 * integers.
 */
using System.IO;
using UnityEngine;

public class PlayerItemData : ISerializable
{
    private byte version;

    public int ItemID = -1;
    public int Amount = 1;

    public PlayerItemData() { }

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);

        writer.Write(ItemID);
        writer.Write(Amount);
    }

    public void Load(BinaryReader reader)
    {
        // Reads the version byte so the reads that follow line up with the layout that Save
        // writes.
        byte readVer = reader.ReadByte();

        ItemID = reader.ReadInt32();
        Amount = reader.ReadInt32();
    }

}
