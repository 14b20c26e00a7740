/*
 * Keeps every DropList by integer id in one shared instance that loads itself on first access to
 * S. Reload reads the data again into the existing instance, or into a new one when none exists
 * yet. Load clears the map and then reads a count followed by id and DropList pairs, the same
 * layout Save writes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class DropListsManager : ISerializable{
    private byte                    version;
    public Dictionary<int, DropList> DropListsMap = new Dictionary<int, DropList>();
    
    // =======================================
    private static DropListsManager _S = null;
    public static DropListsManager S
    {
        get
        {
            if (_S == null)
            {
                _S = new DropListsManager();
                // Loading happens only when the instance is first created; later reads of S return
                // the same instance without reloading.
                _S.LoadData();
            }
            return _S;
        }
    }

    public static void Reload()
    {
        if (_S == null)
        {
            _S = new DropListsManager();
        }
        _S.LoadData();
    }

    // =======================================
    public List<int> GetDropList(int id)
    {
        DropList dropList = null;
        if(DropListsMap.TryGetValue(id, out dropList))
        {
            return dropList.GenerateDropList();
        }
        return null;
    }

    private bool LoadData()
    {
        // Hands this instance to Useful.LoadUpdatableData under the names "DropLists" and "Data";
        // the bool result is ignored by both callers.
        return Useful.LoadUpdatableData("DropLists", "Data", this, 0d);
    }

    public bool CheckIfContains(int id, int itemID)
    {
        if(DropListsMap.ContainsKey(id))
        {
            return DropListsMap[id].CheckIfContains(itemID);
        }
        return false;
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write(DropListsMap.Count);
        foreach (var keypair in DropListsMap)
        {
            writer.Write(keypair.Key);
            keypair.Value.Save(writer);
        }
    }
    public void Load(BinaryReader reader)
    {
        DropListsMap.Clear();
        byte versionCheck = reader.ReadByte();
        int dropListsCount = reader.ReadInt32();
        for (int i = 0; i < dropListsCount; i++)
        {
            int id = reader.ReadInt32();
            DropList value = new DropList();
            value.Load(reader);
            // Dictionary.Add throws on a repeated id, so the data must hold each id once.
            DropListsMap.Add(id, value);
        }
    }
}
