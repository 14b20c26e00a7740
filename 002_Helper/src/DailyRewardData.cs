/*
 * Holds a reward item id and amount, both -1 until set, and stores them as a version byte followed
 * by two 32-bit integers.
 */
using System.IO;
using UnityEngine;

public class DailyRewardData : ISerializable {

    const byte version = 0;

    public int RewardItemID     = -1;
    public int Amount           = -1;

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write(RewardItemID);
        writer.Write(Amount);
    }

    public void Load(BinaryReader reader)
    {
        // Reads in the same order Save writes, so the two methods must change together.
        byte versionCheck = reader.ReadByte();
        RewardItemID = reader.ReadInt32();
        Amount = reader.ReadInt32();
    }
}
