/*
 * Keeps trigger time and count per helper group ID so they survive a save and load.
 * HelperGroup.IsTriggered registers changes here, and player death drops entries for non-permanent
 * groups. Load pushes saved state back into groups that HelperSystem has already loaded.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Helper;

// This class contains only history of helper states
// - data that must be restored after game loading
public class HelperState : ISerializable
{
  //Version number of the binary save file format
  private byte version;

  Dictionary<int, HelperGroupState> triggeredGroupsMap = new Dictionary<int, HelperGroupState>();

  public void Reset()
  {
    triggeredGroupsMap.Clear();
  }

  public void RegisterTriggeredGroup(HelperGroup group, float triggerTime, int triggerCounter)
  {
    HelperGroupState state = null;
    // A group's first trigger creates its entry; later triggers overwrite time and count in place.
    if (triggeredGroupsMap.TryGetValue(group.UniqueID, out state) == false)
    {
      state = new HelperGroupState();
      triggeredGroupsMap.Add(group.UniqueID, state);
    }

    state.TriggerTime = triggerTime;
    state.TriggerCounter = triggerCounter;
  }

  public void ProcessPlayerDeath()
  {
    // IDs are gathered first and removed afterwards because removing from a Dictionary during
    // foreach throws InvalidOperationException.
    List<int> removed = new List<int>();
    foreach (var item in triggeredGroupsMap)
    {
      HelperGroup group = HelperSystem.S.GetConditionsGroup(item.Key);
      // An ID with no loaded group is logged, and its entry is kept.
      if (group == null)
      {
        Debug.LogError("Helper system reset logic failure!");
        continue;
      }

      if (group.IsPermanent == false)
        removed.Add(item.Key);
    }

    for (int i = 0; i < removed.Count; i++)
    {
      int id = removed[i];
      triggeredGroupsMap.Remove(id);
    }
  }

  public void Save(BinaryWriter writer)
  {
    writer.Write(version);
    writer.Write(triggeredGroupsMap.Count);
    foreach (var item in triggeredGroupsMap)
    {
      writer.Write(item.Key);
      item.Value.Save(writer);
    }
  }

  public void Load(BinaryReader reader)
  {
    byte fileVersion = reader.ReadByte();
    triggeredGroupsMap.Clear();
    int groupsCount = reader.ReadInt32();
    for (int i = 0; i < groupsCount; i++)
    {
      HelperGroupState groupState = new HelperGroupState();
      int uniqueID = reader.ReadInt32();
      // The state is read before the group lookup so the stream stays aligned even when the ID
      // matches no loaded group; that entry is then dropped.
      groupState.Load(reader);

      HelperGroup group = HelperSystem.S.GetConditionsGroup(uniqueID);
      if (group != null)
      {
        group.ApplyState(groupState);
        if (group.IsSingleShot && group.GetTriggerCounter() > 0)
        {
          // Single-shot groups must be removed from the list to prevent firing again
          HelperSystem.S.RemoveGroup(group);
        }

        triggeredGroupsMap.Add(uniqueID, groupState);
      }
    }
  }
}
