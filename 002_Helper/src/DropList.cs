/*
 * Describes loot drops as a list of variants, each pairing a group id with a chance from 0 to 1,
 * and stores them in a binary format. GenerateDropList rolls every variant on its own, so one call
 * can return none, some or all of the group ids. DropList writes its version byte and variant
 * count and then has each variant write itself, and Load reads the same order back, replacing the
 * current list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class DropListVariant : ISerializable {
    protected byte version { get { return 0; } }

    public float    Probability     = 0.0f;
    public int      GroupID         = -1;

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write(GroupID);
        writer.Write(Probability);
    }
    public void Load(BinaryReader reader)
    {
        byte versionCheck = reader.ReadByte();
        GroupID = reader.ReadInt32();
        Probability = reader.ReadSingle();
    }
}

public class DropList : ISerializable {
    private byte version;
    public List<DropListVariant> VariantsList = new List<DropListVariant>();

    public List<int> GenerateDropList()
    {
        List<int> dropList = new List<int>();
        for (int i = 0; i < VariantsList.Count; i++)
        {
            var variant = VariantsList[i];
            // Unity's float Random.Range includes both ends, so a probability of 1 always passes;
            // with 0.3, a roll of 0.25 adds the group and a roll of 0.4 does not.
            if (variant.Probability >= UnityEngine.Random.Range(0.0f, 1.0f))
            {
                dropList.Add(variant.GroupID);
            }
        }

        return dropList;

    }

    /// <summary>
    /// Returns the first variant with the matching group id, or null when none matches.
    /// </summary>
    public DropListVariant GetSpecificVariant(int id)
    {
        for (int i = 0; i < VariantsList.Count; i++)
        {
            var variant = VariantsList[i];
            if (variant.GroupID == id)
            {
                return variant;
            }
        }
        return null;
    }

    public bool CheckIfContains(int itemID)
    {
        for(int i = 0; i < VariantsList.Count; i++)
        {
            // True as soon as any variant's group, as reported by LootGroupsManager, holds the
            // item.
            if(LootGroupsManager.S.CheckIfContains(VariantsList[i].GroupID, itemID))
            {
                return true;
            }
        }
        return false;
    }

    public virtual void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write(VariantsList.Count);
        for (int i = 0; i < VariantsList.Count; i++)
        {
            var variant = VariantsList[i];
            variant.Save(writer);
        }
    }
    public virtual void Load(BinaryReader reader)
    {
        byte versionCheck = reader.ReadByte();
        // The list is cleared first so loading replaces the variants instead of appending to them.
        VariantsList.Clear();
        int variantsListCount = reader.ReadInt32();

        for (int i = 0; i < variantsListCount; i++)
        {
            var variant = new DropListVariant();
            variant.Load(reader);
            VariantsList.Add(variant);
        }
    }
}
