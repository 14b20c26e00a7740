using System.IO;
using UnityEngine;

/// <summary>
/// Save state for one helper group's trigger history.
/// </summary>
public class HelperGroupState : ISerializable
{
  public float TriggerTime = 0;
  public int TriggerCounter = 0;

  //Version number of the binary save file format
  private byte version;

  public void Save(BinaryWriter writer)
  {
    writer.Write(version);
    // The time is stored relative to now, because Time.time restarts with each session. For
    // example, a trigger 30s ago at 100 is saved as 70 and becomes Time.time - 70 on load.
    writer.Write(Time.time - TriggerTime);
    writer.Write(TriggerCounter);
  }

  public void Load(BinaryReader reader)
  {
    byte fileVersion = reader.ReadByte();
    // Subtracts the saved elapsed time from now, which reverses the subtraction made on save.
    TriggerTime = Time.time - reader.ReadSingle();
    TriggerCounter = reader.ReadInt32();
  }
}
