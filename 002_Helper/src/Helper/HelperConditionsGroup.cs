/*
 * Evaluates a list of conditions under one boolean operation and serializes them. A HelperGroup
 * owns several of these groups and combines their results. Load rebuilds each condition through
 * ConditionsFactory from a type code written ahead of its data.
 */
using System.Collections.Generic;
using System.IO;

namespace Helper
{
  public class HelperConditionsGroup : CachedMonoBehaviour
  {
    //Helper this group belongs to
    public HelperGroup Owner = null;
    //Conditions within this group
    public List<Condition> ConditionsList = new List<Condition>();
    //Operation to apply to all conditions within this group
    public Operations Operation;

    private byte version;

    public bool GetEvaluationResult(bool bDryRun)
    {
      // An empty list yields false, and a single condition yields its own result.
      bool result = ConditionsList.Count > 0 ? ConditionsList[0].GetEvaluationResult(bDryRun) : false;
      if (ConditionsList.Count < 2)
        return result;

      bool nextResult = false;
      // Operation is applied to each adjacent pair rather than folded. With XOR, the results true,
      // false, true pass because every neighbouring pair differs. The first failing pair returns
      // false and leaves later conditions unevaluated.
      for (int i = 1; i < ConditionsList.Count; i++)
      {
        nextResult = ConditionsList[i].GetEvaluationResult(bDryRun);
        if (!HelperData.Compare(result, nextResult, Operation))
          return false;
        result = nextResult;
      }

      return true;
    }

    public void Save(BinaryWriter writer)
    {
      writer.Write(version);
      writer.Write((byte)Operation);
      writer.Write(ConditionsList.Count);
      for (int i = 0; i < ConditionsList.Count; i++)
      {
        Condition condition = ConditionsList[i];
        // The type code goes before the condition's own data so that Load can create the matching
        // subclass first.
        writer.Write((int)condition.Type);
        condition.Save(writer);
      }
    }

    public void Load(BinaryReader reader)
    {
      ConditionsList.Clear();

      byte fileVersion = reader.ReadByte();
      Operation = (Operations)reader.ReadByte();
      int conditionsCount = reader.ReadInt32();
      for (int i = 0; i < conditionsCount; i++)
      {
        ConditionTypes type = (ConditionTypes)reader.ReadInt32();
        Condition condition = ConditionsFactory.CreateCondition(this, type);
        condition.Load(reader);
        ConditionsList.Add(condition);
      }
    }
  }
}
