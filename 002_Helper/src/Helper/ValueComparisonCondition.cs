/*
 * Base for conditions that compare a value supplied by a subclass against a configured threshold.
 * The comparison is either direct or against a rounded percentage of a subclass-supplied maximum.
 * Cloning and serialization handle these settings after the base condition's own.
 */
using System.IO;

namespace Helper
{
  public abstract class ValueComparisonCondition : Condition
  {
    public enum Modes
    {
      NUMERIC = 0,
      PERCENTS = 1,
    }

    // Current mode to use
    public Modes Mode = Modes.NUMERIC;
    // Comparison criterion
    public ComparisonTypes ComparisonType = ComparisonTypes.EQUALS;
    // Value to compare with precalced treshhold
    public float Value = 0.0f;

    public ValueComparisonCondition(HelperConditionsGroup owner, ConditionTypes type) : base(owner, type)
    {
    }

    protected abstract float GetCurrentValue();
    protected virtual bool IsPercentsModeSupported()
    {
      return false;
    }
    /// <summary>
    /// The default maximum of zero makes PERCENTS mode compute 0 percent for subclasses that do not
    /// override it.
    /// </summary>
    protected virtual float GetMaxValue()
    {
      return 0.0f;
    }

    protected override bool Evaluate(bool bDryRun)
    {
      if (Mode == Modes.PERCENTS)
      {
        float maxValue = GetMaxValue();
        // The current value as a whole percent of the max (30 of 120 gives 25), compared with Value in percent. A max of
        // zero always yields 0.
        float relativePercentsDone = maxValue == 0.0f ? 0.0f : UnityEngine.Mathf.Round(GetCurrentValue() / maxValue * 100.0f);
        // Value is rounded too, so a threshold of 24.6 compares as 25 against the whole-percent
        // current value.
        float requestedPercents = UnityEngine.Mathf.Round(Value);
        return HelperData.Compare(relativePercentsDone, requestedPercents, ComparisonType);
      }
      else
        return HelperData.Compare(GetCurrentValue(), Value, ComparisonType);
    }

    protected override void cloneCondition(Condition newCondition)
    {
      base.cloneCondition(newCondition);

      // The cast requires newCondition to be a ValueComparisonCondition; any other type throws
      // InvalidCastException.
      ValueComparisonCondition targetCondition = (ValueComparisonCondition)newCondition;
      targetCondition.Mode = Mode;
      targetCondition.ComparisonType = ComparisonType;
      targetCondition.Value = Value;
    }

    public override void Save(BinaryWriter writer)
    {
      base.Save (writer);
      // These fields follow the base condition's data in this order, and Load reads them back in
      // the same order.
      writer.Write((byte)Mode);
      writer.Write((byte)ComparisonType);
      writer.Write(Value);
    }

    public override void Load(BinaryReader reader)
    {
      base.Load (reader);
      Mode = (Modes)reader.ReadByte();
      ComparisonType = (ComparisonTypes)reader.ReadByte();
      Value = reader.ReadSingle();
    }
  }
}
