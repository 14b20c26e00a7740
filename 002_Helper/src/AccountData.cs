/*
 * Holds one player's account state: identity, progress, currencies and four counters that hand out
 * increasing IDs. Save and Load stream a fixed subset of fields through BinaryWriter/BinaryReader,
 * so both must keep the same order and types. Fields such as Password, Age or the session values
 * are not written and keep their defaults after Load.
 */
using System;
using System.IO;

public class AccountData : ISerializable
{
    public int ID;
    public string Login;
    public string Password;
    public uint LockedUntil;
    public int Rating;
    public int TimeInGame;
    public DateTime SessionStart = new DateTime();
    private long SessionTime;
    private bool IsPaused;

    public int Level = 1;
    public int Location = -1;
    public int ItemSeed;
    public int StorageSeed;
    public int SessionSeed;
    public int TaskSeed;
    public long Experience;
    public long Gold;
    public long Crystals;

    private long SaveGold;
    private long SaveCrystals;

    public int Age;
    public int Sex;

    public string FBData = null;
    public int ExceptionCount = 0;

    /// <summary>
    /// Clears level and balances but keeps ID, login and seed counters, so IDs issued later do not
    /// repeat earlier ones.
    /// </summary>
    public void Reset()
    {
        Level = 1;

        Experience = 0L;
        Gold = 0L;
        Crystals = 0L;
    }

    public static AccountData CreateNew()
    {
        return new AccountData();
    }

    /// <summary>
    /// Pre-increment returns the new value: with ItemSeed at 0 the first call returns 1 and the
    /// field stays at 1.
    /// </summary>
    public int GetNewItemServerID()
    {
        return ++ItemSeed;
    }

    public int GetNewStorageServerID()
    {
        return ++StorageSeed;
    }

    public int GetNewSessionServerID()
    {
        return ++SessionSeed;
    }

    public int GetNewTaskServerID()
    {
        UnityEngine.Debug.Log("New Task ID: " + (TaskSeed + 1));

        return ++TaskSeed;
    }

    public void Save(BinaryWriter Writer)
    {
        // BinaryWriter.Write throws on a null string, so an empty string is stored in the field
        // and written instead.
        if (Login == null)
        {
            Login = string.Empty;
        }

        Writer.Write(ID);
        Writer.Write(Login);
        Writer.Write(Rating);

        Writer.Write(ItemSeed);
        Writer.Write(StorageSeed);

        Writer.Write(SessionSeed);
        Writer.Write(TaskSeed);

        Writer.Write(Level);
        Writer.Write(Experience);
        Writer.Write(Gold);
        Writer.Write(Crystals);
    }

    public void Load(BinaryReader Reader)
    {
        ID = Reader.ReadInt32();
        Login = Reader.ReadString();
        Rating = Reader.ReadInt32();

        ItemSeed = Reader.ReadInt32();
        StorageSeed = Reader.ReadInt32();

        SessionSeed = Reader.ReadInt32();
        TaskSeed = Reader.ReadInt32();

        Level = Reader.ReadInt32();
        Experience = Reader.ReadInt64();
        Gold = Reader.ReadInt64();
        Crystals = Reader.ReadInt64();
    }
}
