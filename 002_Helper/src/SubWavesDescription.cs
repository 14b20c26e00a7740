/*
 * Models a wave of spawned monsters that finishes on a kill count, a timer, or both.
 * SubWaveDescription spawns from all its spawners when started and counts kills through KillOne.
 * It is polled through IsComplete, which also starts it on the first poll. WaveDescription adds a
 * queue of subwaves that run one after another while the wave's own conditions are tracked, and it
 * finishes only when both are done. Save and Load write running state as well as settings, so a
 * loaded wave keeps its counters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class SubWaveDescription
{
    private byte version;

    public bool AfterKillAll;
    public bool AfterKillAmount;
    public int KillAmountLimit;
    public bool AfterTimePassed;
    public float TimeLimit;

    public bool IsRunning;
    /// <summary>
    /// TimeEnd holds an absolute Time.time deadline, with -1 meaning no timer is armed;
    /// MonstersLeft counts the kills still required.
    /// </summary>
    protected float TimeEnd;
    protected int MonstersLeft;

    /// <summary>
    /// Unity serialization skips this list, so Save and Load write the spawners explicitly.
    /// </summary>
    [NonSerialized] public List<SpawnRandomizerServer> Spawners = new List<SpawnRandomizerServer>();

    public SubWaveDescription()
    {
    }

    public virtual void Save(BinaryWriter writer)
    {
        writer.Write(version);
        // The flags are packed in this order, and Load reads them back by the same indexes 0–3.
        UsefulServer.SerializeBoolsToByte(writer, new[] {AfterKillAll, AfterKillAmount, AfterTimePassed, IsRunning});
        writer.Write(KillAmountLimit);
        writer.Write(TimeLimit);
        writer.Write(TimeEnd);
        writer.Write(MonstersLeft);
        var len = Spawners.Count;
        writer.Write(len);
        for (int i = 0; i < len; i++)
        {
            Spawners[i].Save(writer);
        }
    }

    public virtual void Load(BinaryReader reader)
    {
        var ver = reader.ReadByte();
        bool[] data = UsefulServer.DeSerializeBoolsToByte(reader);
        AfterKillAll = data[0];
        AfterKillAmount = data[1];
        AfterTimePassed = data[2];
        IsRunning = data[3];
        KillAmountLimit = reader.ReadInt32();
        TimeLimit = reader.ReadSingle();
        TimeEnd = reader.ReadSingle();
        MonstersLeft = reader.ReadInt32();
        Spawners.Clear();
        var len = reader.ReadInt32();
        for (int i = 0; i < len; i++)
        {
            var spawner = new SpawnRandomizerServer();
            spawner.Load(reader);
            Spawners.Add(spawner);
        }
    }

    /// <summary>
    /// Example: KillAmountLimit 5 with 8 spawned sets MonstersLeft to 5. After five kills with
    /// AfterTimePassed and TimeLimit 10, the timer is armed here and the wave completes ten seconds
    /// later. Without AfterTimePassed, TimeEnd stays -1 and the wave completes on that poll.
    /// </summary>
    public virtual bool IsComplete()
    {
        if (!IsRunning)
        {
            Start();
            return false;
        }

        if (AfterTimePassed && MonstersLeft <= 0 && TimeEnd < 0)
        {
            TimeEnd = Time.time + TimeLimit;
        }

        if (TimeEnd < Time.time && MonstersLeft <= 0)
            return true;

        return false;
    }

    /// <summary>
    /// Kill-amount takes priority over kill-all. Capping by monstersTotal lets a wave that spawned
    /// fewer monsters than the limit still finish. A timer is armed at start only when neither kill
    /// condition is set; otherwise IsComplete arms it once the kills are done.
    /// </summary>
    public virtual void Start()
    {
        if (!IsRunning)
        {
            var monstersTotal = 0;
            for (int i = 0; i < Spawners.Count; i++)
            {
                monstersTotal += MasterSpawner.S.SpawnSpecificSpawner(Spawners[i], true, 23, 10000000, false);
            }

            TimeEnd = -1;
            MonstersLeft = 0;
            if (AfterKillAmount)
            {
                MonstersLeft = Mathf.Min(monstersTotal, KillAmountLimit);
            }
            else if (AfterKillAll)
            {
                MonstersLeft = monstersTotal;
            }
            else if (AfterTimePassed && !AfterKillAll && !AfterKillAmount)
            {
                TimeEnd = Time.time + TimeLimit;
            }

            IsRunning = true;
        }
    }

    public virtual void KillOne()
    {
        if (IsRunning)
            MonstersLeft -= 1;
    }
}

[Serializable]
public class WaveDescription : SubWaveDescription
{
    private byte innerVersion;
    public List<SubWaveDescription> Subwaves = new List<SubWaveDescription>();

    public WaveDescription()
    {
    }

    public override void Save(BinaryWriter writer)
    {
        writer.Write(innerVersion);
        var len = Subwaves.Count;
        writer.Write(len);
        for (int i = 0; i < len; i++)
        {
            Subwaves[i].Save(writer);
        }

        base.Save(writer);
    }

    /// <summary>
    /// Each subwave is read back as a plain SubWaveDescription, and the base fields follow the
    /// list, matching the order Save writes.
    /// </summary>
    public override void Load(BinaryReader reader)
    {
        var ver = reader.ReadByte();
        Subwaves.Clear();
        var len = reader.ReadInt32();
        for (int i = 0; i < len; i++)
        {
            var val = new SubWaveDescription();
            val.Load(reader);
            Subwaves.Add(val);
        }

        base.Load(reader);
    }

    /// <summary>
    /// base.IsComplete calls the virtual Start, so on the first poll this class's Start also starts
    /// the first subwave. Each poll retires at most one finished subwave and starts the next.
    /// </summary>
    public override bool IsComplete()
    {
        var res = base.IsComplete();
        if (Subwaves.Count > 0)
        {
            var curSub = Subwaves[0];
            if (curSub.IsComplete())
            {
                Subwaves.RemoveAt(0);
                if (Subwaves.Count > 0)
                    Subwaves[0].Start();
            }
        }

        return res && Subwaves.Count == 0;
    }

    public override void Start()
    {
        base.Start();
        if (Subwaves.Count > 0)
            Subwaves[0].Start();
    }

    /// <summary>
    /// Each kill counts toward both the wave and its current subwave.
    /// </summary>
    public override void KillOne()
    {
        base.KillOne();
        if (Subwaves.Count > 0)
            Subwaves[0].KillOne();
    }
}
