/*
 * Holds the requirements for a shop: a minimum level, whether a camp fire is needed, and required
 * collectibles as ID-to-count pairs. Clone copies the map entry by entry, so the copy's map can be
 * edited on its own. Save and Load use a version byte, the two scalars, and then a count followed
 * by key and value pairs.
 */
using System.Collections.Generic;
using System.IO;

public class ShopInfo : ISerializable
{
    public int RequiredLevel = 0;
    public bool RequiredCampFire = false;
    private byte version = 0;

    public Dictionary<int, int> RequiredCollectiblesMap = new Dictionary<int, int>();

    public ShopInfo()
    {
    }

    public ShopInfo Clone()
    {
        ShopInfo newInfo = new ShopInfo();
        newInfo.RequiredLevel = RequiredLevel;
        newInfo.RequiredCampFire = RequiredCampFire;

        foreach (KeyValuePair<int, int> pair in RequiredCollectiblesMap)
        {
            newInfo.RequiredCollectiblesMap.Add(pair.Key, pair.Value);
        }

        return newInfo;
    }

    public virtual void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write(RequiredLevel);
        writer.Write(RequiredCampFire);

        writer.Write(RequiredCollectiblesMap.Count);
        foreach (KeyValuePair<int, int> pair in RequiredCollectiblesMap)
        {
            writer.Write(pair.Key);
            writer.Write(pair.Value);
        }
    }

    public virtual void Load(BinaryReader reader)
    {
        byte version = reader.ReadByte();

        RequiredLevel = reader.ReadInt32();
        RequiredCampFire = reader.ReadBoolean();

        // Cleared before reading, so loading into a used instance replaces the map rather than
        // merging into it. A duplicate key in the data would make Add throw.
        RequiredCollectiblesMap.Clear();
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {

            int key = reader.ReadInt32();
            int value = reader.ReadInt32();

            RequiredCollectiblesMap.Add(key, value);
        }
    }
}
