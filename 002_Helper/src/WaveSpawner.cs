/*
 * Keeps wave data on a scene component that removes its own GameObject on Awake, and runs those
 * waves through WavesController. The controller waits until a required quest has been taken or
 * completed. It then advances its waves in order as each one finishes and forwards kills to the
 * wave in front.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class WaveSpawner : MonoBehaviour
{
    public WavesController WavesController = new WavesController();

    protected void Awake()
    {
        Destroy(gameObject);
    }
}

[Serializable]
public class WavesController
{
    private byte version;
    public List<WaveDescription> Waves = new List<WaveDescription>();
    public int RequiredQuestID = -1;

    public WavesController()
    {
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);
        writer.Write(RequiredQuestID);
        var len = Waves.Count;
        writer.Write(len);
        for (int i = 0; i < len; i++)
        {
            Waves[i].Save(writer);
        }
    }

    public void Load(BinaryReader reader)
    {
        byte ver = reader.ReadByte();
        RequiredQuestID = reader.ReadInt32();

        Waves.Clear();
        var len = reader.ReadInt32();
        for (int i = 0; i < len; i++)
        {
            var wave = new WaveDescription();
            wave.Load(reader);
            Waves.Add(wave);
        }
    }

    /// <summary>
    /// Resets RequiredQuestID to -1 once the quest condition holds, so the quest is not checked
    /// again. The loop stops at the first unfinished wave; because IsComplete starts a wave that is
    /// not running, each new front wave starts on the poll that reaches it.
    /// </summary>
    public bool IsComplete()
    {
        if (RequiredQuestID >= 0 && GameClient.player.PlayerData.IsQuestTakenOrCompleted(RequiredQuestID))
            RequiredQuestID = -1;

        if (RequiredQuestID <= 0)
        {
            while (Waves.Count > 0 && Waves[0].IsComplete())
                Waves.RemoveAt(0);
        }

        return Waves.Count == 0;
    }

    /// <summary>
    /// Kills that arrive before the front wave starts are not counted.
    /// </summary>
    public void KillOne()
    {
        if (Waves.Count > 0 && Waves[0].IsRunning)
        {
            Waves[0].KillOne();
        }
    }
}
