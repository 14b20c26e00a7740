/*
 * Adds an ID filter to value comparison conditions, defaulting to HelperData.AnyID, which is
 * cloned and serialized after the inherited fields.
 */
using System.IO;

namespace Helper
{
  public abstract class ValueComparisonConditionWithID : ValueComparisonCondition
  {
    // ID to compare with
    public int ID = HelperData.AnyID;

    protected abstract IdentifiersBase GetIdentifiers();

    public ValueComparisonConditionWithID(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type)
    {
    }

    protected override void cloneCondition(Condition newCondition)
    {
      base.cloneCondition(newCondition);

      ValueComparisonConditionWithID targetCondition = (ValueComparisonConditionWithID)newCondition;
      targetCondition.ID = ID;
    }

    public override void Save(BinaryWriter writer)
    {
      base.Save (writer);
      // The ID is written last, after every field the parent writes, and Load reads it at the same
      // position.
      writer.Write(ID);
    }

    public override void Load(BinaryReader reader)
    {
      base.Load (reader);
      ID = reader.ReadInt32();
    }
  }
}
