/*
 * Holds the per-day bonus table in a lazily created shared instance, filled through
 * Useful.LoadUpdatableData with the names Bonuses and Data. The indexer maps a day number onto the
 * table. Save and Load write the table as a count followed by each DayData in order.
 */
using System.IO;
using CommonNetwork;

public class DayBonusesData : ISerializable
{
    private static DayBonusesData instance = null;
    public DayData[] DayBonuses = new DayData[0];

    public static DayBonusesData S
    {
        get
        {
            if (instance == null)
            {
               createInstance();
            }
            return instance;
        }
    }

    /// <summary>
    /// An existing instance is refilled in place, so references already handed out remain the same
    /// object.
    /// </summary>
    public static void Reload()
    {
        if (instance != null)
        {
            instance.LoadData();
        }
        else {
            createInstance();
        }
    }

    private static void createInstance()
    {
        instance = new DayBonusesData();
        instance.LoadData();
    }

    /// <summary>
    /// Days past the end reuse the last entry: with 5 entries, index 7 returns DayBonuses[4]. A
    /// negative index or an empty table gives null.
    /// </summary>
    public DayData this[int i]
    {
        get
        {
            if (DayBonuses.Length > 0 && i >= 0)
            {
                if (i < DayBonuses.Length)
                {
                    return DayBonuses[i];
                }
                else
                {
                    return DayBonuses[DayBonuses.Length - 1];
                }
            }
            else
            {
                return null;
            }
        }
    }

    protected bool LoadData()
    {
        return Useful.LoadUpdatableData("Bonuses", "Data", this, 0);
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(this.DayBonuses.Length);
        for (int i = 0; i < this.DayBonuses.Length; i++)
        {
            DayData data = this.DayBonuses[i];
            data.Save(writer);
        }
    }

    public void Load(BinaryReader reader)
    {
        int length = reader.ReadInt32();
        this.DayBonuses = new DayData[length];
        for (int i = 0; i < length; i++)
        {
            DayData data = new DayData();
            data.Load(reader);
            this.DayBonuses[i] = data;
        }
    }
}
